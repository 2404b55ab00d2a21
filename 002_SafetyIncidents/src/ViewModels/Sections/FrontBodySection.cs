/*
 * Sets the body section's side code to "F", which the base class sends with every location and
 * feature fetch. It picks its title and description heading from the incident type, appears for
 * injury and illness incidents, and sorts at 15.
 */
#region

using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Services;

#endregion

namespace SafetyIncidents.ViewModels.Sections
{
    /// <inheritdoc />
    public class FrontBodySection : BodySectionBase
    {
        private string _Title;

        /// <inheritdoc />
        public FrontBodySection(Incident incident, AccountSettings accountSettings, IRestService restService,
            IRoutingService routingService, IDialogService dialogService,
            IVariables variables) : base(incident, accountSettings, restService,
            routingService, dialogService,
            variables)
        {
            // A null incident, or any type other than Injury, gets the illness texts for both the
            // title and the description heading.
            _Title = incident?.Type == IncidentType.Injury
                ? AppResources.LblTitleInjuryLocationsFront
                : AppResources.LblTitleIllnessLocationsFront;

            DescriptionTitle = incident?.Type == IncidentType.Injury
                ? AppResources.LblDescInjuryDescriptionFront
                : AppResources.LblDescIllnessDescriptionFront;
        }

        /// <inheritdoc />
        public FrontBodySection(Incident incident, AccountSettings accountSettings, IRestService restService) : this(
            incident, accountSettings, restService, null, null, null)
        {
        }

        /// <inheritdoc />
        public override string FrontOrBack => "F";

        /// <inheritdoc />
        public override int SortOrder => 15;

        /// <inheritdoc />
        public override string Title => _Title;

        #region methods

        /// <inheritdoc />
        public override bool AppliesTo(IncidentType type)
        {
            return type == IncidentType.Injury || type == IncidentType.Illness;
        }

        #endregion
    }
}
