/*
 * Code-behind that titles its page, loads the XAML, and wires one button for forward navigation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class ConfinedSpaceValvoTo : ContentPage
    {
        public ConfinedSpaceValvoTo() : base()
        {
            Title = "Confined Space ValvoTo";
            InitializeComponent();

            // Heightwork is set by InitializeComponent; each tap stacks a new
            // FallProtectionValvoTo.
            Heightwork.Clicked += (s,e) => Navigation.PushAsync(new FallProtectionValvoTo());
        }
    }
}
