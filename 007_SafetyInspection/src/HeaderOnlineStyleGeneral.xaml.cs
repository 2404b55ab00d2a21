/*
 * Loads a XAML-compiled resource dictionary and exposes a shared instance, created once when the
 * type initializes.
 */
namespace SafetyInspection
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HeaderOnlineStyleGeneral : ResourceDictionary
    {
        public static HeaderOnlineStyleGeneral SharedInstance { get; } = new HeaderOnlineStyleGeneral();

        public HeaderOnlineStyleGeneral()
        {
            // Fills the entries from the XAML; without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
