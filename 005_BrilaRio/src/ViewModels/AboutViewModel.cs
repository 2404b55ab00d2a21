using BrilaRio.Services;
using Splat;
using Xamarin.Forms;

namespace BrilaRio.ViewModels
{
    /// <summary>
    /// The About page's tiles start the Forms and Incidents modules.
    /// </summary>
    public class AboutViewModel : BaseViewModel
    {
        public Command OpenFormsCommand { get; }
        public Command OpenIncidentsCommand { get; }

        public AboutViewModel() : base(Locator.Current.GetService<IAppNavigation>())
        {
            OpenFormsCommand = new Command(async () => await AppNavigation.StartSRForms());
            OpenIncidentsCommand = new Command(async () => await AppNavigation.StartSRIncidents());
        }
    }
}
