/*
 * Resource dictionary filled from its compiled XAML by InitializeComponent; the static
 * SharedInstance gives callers one reusable copy.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderOfflineStyleSmall : ResourceDictionary
    {

        public static HeaderOfflineStyleSmall SharedInstance { get; } = new HeaderOfflineStyleSmall();

        public HeaderOfflineStyleSmall()
        {
            InitializeComponent();
        }

    }
}
