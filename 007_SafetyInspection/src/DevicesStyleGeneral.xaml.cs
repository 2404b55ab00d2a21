/*
 * Loads a XAML-compiled resource dictionary of styles and exposes one shared static instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();

        public DevicesStyleGeneral()
        {
            // Loads the resources declared in the paired XAML, so skipping it leaves the
            // dictionary empty.
            InitializeComponent();
        }
    }
}
