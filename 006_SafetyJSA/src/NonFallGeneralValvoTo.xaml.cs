using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class NonFallGeneralValvoTo : ContentPage
    {
        public NonFallGeneralValvoTo() : base()
        {
            InitializeComponent();
            // Needs PPEuse from InitializeComponent; each tap pushes a fresh PPEValvoTo.
            PPEuse.Clicked += (s,e) => Navigation.PushAsync(new PPEValvoTo());

            Title = "Non-Fall General ValvoTo";
        }
    }
}
