using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for the XAML resource dictionary; merge it into page or app resources.
        /// </summary>
        public DevicesStyleGeneral()
        {
            // Loads the XAML-defined styles; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
