using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyTraining
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Loads the styles declared in the paired XAML file into this dictionary.
        /// </summary>
        public DevicesStyleGeneralValvoto()
        {
            // Without this call the dictionary stays empty and no styles apply.
            InitializeComponent();
        }
    }
}
