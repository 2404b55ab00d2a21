/*
 * Configures the back-of-body location page for injury and illness incidents, passing every
 * dependency to BodySectionBase and marking the page with the "B" side code. Its page title and
 * description title come from injury resources when the incident is an injury, and from illness
 * resources for any other type, including a null incident.
 */
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Services;

namespace SafetyIncidents.ViewModels.Sections
{
    public class BackBodySection : BodySectionBase
    {
        private string _Title;

        public override string FrontOrBack => "B";

        public override int SortOrder => 16;

        public override string Title => _Title;

        public BackBodySection(Incident incident, AccountSettings accountSettings, IRestService restService, IRoutingService routingService, IDialogService dialogService, IVariables variables)
            : base(incident, accountSettings, restService, routingService, dialogService, variables)
        {
            _Title = incident?.Type == IncidentType.Injury ? AppResources.LblTitleInjuryLocationBack : AppResources.LblTitleIllnessLocationBack;
            DescriptionTitle = incident?.Type == IncidentType.Injury ? AppResources.LblDescInjuryDescriptionBack : AppResources.LblDescIllenessDescriptionBack;
        }

        public BackBodySection(Incident incident, AccountSettings accountSettings, IRestService restService) : this(incident, accountSettings, restService, null, null, null)
        {
        }

        public override bool AppliesTo(IncidentType type)
        {
            // Only injury and illness incidents get this page; all other types skip it.
            return type == IncidentType.Injury || type == IncidentType.Illness;
        }
    }
}
