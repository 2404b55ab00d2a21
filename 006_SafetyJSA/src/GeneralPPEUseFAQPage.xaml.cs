/*
 * Only loads the XAML layout; sets no title or handlers.
 */
using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class GeneralPPEUseFAQPage : ContentPage
    {
        public GeneralPPEUseFAQPage() : base()
        {
            InitializeComponent();
        }
    }
}
