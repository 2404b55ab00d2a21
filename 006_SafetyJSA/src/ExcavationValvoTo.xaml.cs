/*
 * One step in a chain of pages, Excavation to ConfinedSpace to FallProtection to General, that
 * ends at FallProtectionFAQPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.Mime.MediaTypeNames;
using Xamarin.Essentials;
using SQLite;

namespace SafetyJSA
{
    public partial class ExcavationValvoTo : ContentPage
    {
        public ExcavationValvoTo() : base()
        {
            Title = "Excavation ValvoTo";
            // Must run before the handler line, which reads Confined_space.
            InitializeComponent();

            // PushAsync needs a NavigationPage host; each tap stacks another
            // ConfinedSpaceValvoTo.
            Confined_space.Clicked += (s,e) => Navigation.PushAsync(new ConfinedSpaceValvoTo());
        }
    }
}
