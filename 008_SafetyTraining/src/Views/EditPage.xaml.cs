/*
 * Xamarin.Forms page whose behavior comes entirely from its compiled XAML markup and bindings.
 */
using Sri.Xamarin.Behaviors;
using SafetyTraining.Helpers;
using SafetyTraining.ViewModels;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditPage : ContentPage
    {
        /// <summary>
        /// Without InitializeComponent, none of the XAML-declared controls would be built.
        /// </summary>
        public EditPage() => InitializeComponent();
    }
}
