using SafetyTraining.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewMeetingPage : ContentPage
    {
        /// <summary>
        /// Layout and bindings come from the paired XAML file, compiled at build time.
        /// </summary>
        public CreateNewMeetingPage()
        {
            // Must run first; named XAML elements are null until it has built the tree.
            InitializeComponent();
        }
    }
}
