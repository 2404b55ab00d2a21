/*
 * A resource dictionary of styles compiled from XAML, with one static shared instance alongside
 * any that are built directly.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        // SharedInstance
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();

        public DevicesStyleSmall()
        {
            // Fills this dictionary from its compiled XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
