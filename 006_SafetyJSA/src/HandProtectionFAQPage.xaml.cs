/*
 * Loads the XAML layout, then titles the page; no controls are wired in code.
 */
using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class HandProtectionFAQPage : ContentPage
    {
        public HandProtectionFAQPage() : base()
        {
            InitializeComponent();

            Title = "Hand Protection FAQ";
        }
    }
}
