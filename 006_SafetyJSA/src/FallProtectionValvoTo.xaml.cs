using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class FallProtectionValvoTo : ContentPage
    {
        public FallProtectionValvoTo() : base()
        {
            Title = "Fall Protection ValvoTo";
            InitializeComponent();

            // Heightwork here opens GeneralProtectionValvoTo, whose own Heightwork button then
            // opens the fall FAQ.
            Heightwork.Clicked += (s,e) => Navigation.PushAsync(new GeneralProtectionValvoTo());
        }
    }
}
