using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralSRUnified : ResourceDictionary
    {
        /// <summary>
        /// Loads the compiled XAML style definitions, so merging this dictionary exposes them
        /// immediately.
        /// </summary>
        public DevicesStyleGeneralSRUnified()
        {
            // Required before use; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
}
