using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary {
        /// <summary>
        /// Code-behind class lets pages merge these styles as one typed dictionary.
        /// </summary>
        public DevicesStyleGeneral() {
            // Loads the compiled XAML entries; without it the dictionary stays empty.
            InitializeComponent();
        }
    }
} 
