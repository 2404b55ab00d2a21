using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// One instance built at type initialization; XAML parsing happens once, and every screen
        /// shares these styles.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
        public DevicesStyleGeneral()
        {
            // Loads the styles from the compiled markup; the dictionary stays empty without it.
            InitializeComponent();
        }
    }
}
