/*
 * Supplies the accident-diagram section, which applies only to vehicle incidents on tablets and
 * sorts at position 43. The diagram URL is built once in the constructor, and the small traffic
 * layout is picked when the adjusted screen width is under 751. Load and Unload do no work, so Url
 * is the section's only state.
 */
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using Xamarin.Forms;

namespace SafetyIncidents.ViewModels.Sections
{
    public class AccidentDiagramSection : SectionBase
    {
        private string _Url;

        private readonly IVariables _Variables;

        public override int SortOrder => 43;

        public override string Title => AppResources.LblTitleAccidentDiagram;

        public string Url
        {
            get => _Url;
            set => SetProperty(ref _Url, value);
        }

        public AccidentDiagramSection(Incident incident, AccountSettings accountSettings, IRestService restService, IVariables variables)
           : base(incident, accountSettings, restService)
        {
            // The three-argument constructor passes null here, so the variables come from the
            // Splat locator unless a caller injects them.
            _Variables = variables ?? Locator.Current.GetService<IVariables>();

            VehicleDiagramType type = VehicleDiagramType.TrafficLarge;

            // A width of 750 picks TrafficSmall; 751 or more keeps TrafficLarge.
            if (_Variables.AdjustedScreenWidth < 751)
            {
                type = VehicleDiagramType.TrafficSmall;
            }

            // With no RestService Url stays null; a null incident passes a null id on to
            // GetAccidentDiagramUrl.
            Url = RestService?.GetAccidentDiagramUrl(incident?.IncidentId, type);
        }

        public AccidentDiagramSection(Incident incident, AccountSettings accountSettings, IRestService restService)
           : this(incident, accountSettings, restService, null)
        {
        }

        /// <summary>
        /// Both conditions must hold, so a vehicle incident on a phone gets no diagram section.
        /// </summary>
        public override bool AppliesTo(IncidentType type)
        {
            return type == IncidentType.Vehicle && Device.Idiom == TargetIdiom.Tablet;
        }

        public override async Task Load()
        {
        }

        public override async Task Unload()
        {
        }
    }
}
