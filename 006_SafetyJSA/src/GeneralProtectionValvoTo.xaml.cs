/*
 * Titles the page, loads its XAML, and makes Heightwork push a new FallProtectionFAQPage, the last
 * page in the ValvoTo chain.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class GeneralProtectionValvoTo : ContentPage
    {
        public GeneralProtectionValvoTo() : base()
        {
            Title = "General ValvoTo";
            InitializeComponent();

            Heightwork.Clicked += (s,e) => Navigation.PushAsync(new FallProtectionFAQPage());
        }
    }
}
