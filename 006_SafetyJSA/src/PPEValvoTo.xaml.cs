/*
 * Titles the page, loads its XAML, and makes the PPEuse button push a new FallProtectionValvoTo.
 */
using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class PPEValvoTo : ContentPage
    {
        public PPEValvoTo() : base()
        {
            Title = "PPE ValvoTo";
            InitializeComponent();
            PPEuse.Clicked += (s,e) => Navigation.PushAsync(new FallProtectionValvoTo());
        }
    }
}
