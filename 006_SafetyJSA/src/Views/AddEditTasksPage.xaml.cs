/*
 * Xamarin.Forms page whose content is defined entirely by its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddEditTasksPage : ContentPage
    {
        public AddEditTasksPage()
        {
            // Builds the XAML-declared controls; they do not exist before this call.
            InitializeComponent();
        }
    }
}
