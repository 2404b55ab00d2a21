using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Code-behind for a XAML resource dictionary; styles live in the paired XAML.
        /// </summary>
        public DevicesStyleGeneral()
        {
            // Without this call the dictionary stays empty and no styles load.
            InitializeComponent();
        }
    }
}
