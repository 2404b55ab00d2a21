/*
 * A XAML-compiled resource dictionary that also offers one static shared instance.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderOnlineStyleSmall : ResourceDictionary
    {
        public static HeaderOnlineStyleSmall SharedInstance { get; } = new HeaderOnlineStyleSmall();

        public HeaderOnlineStyleSmall()
        {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent();
        }
    }
}
