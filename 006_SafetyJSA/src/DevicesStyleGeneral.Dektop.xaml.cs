using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("DevicesStyleGeneralValvoto.xaml")]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for a XAML resource dictionary; it holds only styles declared in markup.
        /// </summary>
        public DevicesStyleGeneralValvoto()
        {
            // Loads the compiled XAML; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
