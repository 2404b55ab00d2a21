using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for the small-screen style dictionary, paired with its XAML file.
        /// </summary>
        public DevicesStyleSmall()
        {
            // Loads the XAML-defined styles; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
