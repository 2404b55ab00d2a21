using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Loads the styles declared in the paired XAML into this dictionary.
        /// </summary>
        public DevicesStyleGeneralValvoto()
        {
            // Without this call the dictionary stays empty and no style resolves.
            InitializeComponent();
        }
    }
}
