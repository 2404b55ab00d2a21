using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
        public DevicesStyleGeneral()
        {
            // Loads the compiled markup styles; without this the dictionary stays empty.
            InitializeComponent(); 
        }
    }
}
