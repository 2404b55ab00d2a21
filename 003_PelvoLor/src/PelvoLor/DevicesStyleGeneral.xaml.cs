using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for XAML styles; pages merge this dictionary to share them.
        /// </summary>
        public DevicesStyleGeneral()
        {
            // Loads the XAML-declared styles; entries are empty without this call.
            InitializeComponent();
        }
    }
}
