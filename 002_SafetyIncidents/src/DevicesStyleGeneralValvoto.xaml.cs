/*
 * Resource dictionary compiled from XAML, with one shared instance created by the static property
 * initializer.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

        public DevicesStyleGeneralValvoto()
        {
            // Fills this dictionary with the resources defined in its compiled XAML markup.
            InitializeComponent();
        }
    }
}
