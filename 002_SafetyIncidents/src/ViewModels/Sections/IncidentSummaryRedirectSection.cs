/*
 * A redirect section that holds no data and instead navigates to the incident summary page when
 * loaded. It applies to every incident type, sorts at 99, and has nothing to save on unload.
 */
#region

using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;

#endregion

namespace SafetyIncidents.ViewModels.Sections
{
    /// <inheritdoc />
    public class IncidentSummaryRedirectSection : RedirectSection
    {
        private readonly IRoutingService _RoutingService;

        /// <inheritdoc />
        public IncidentSummaryRedirectSection(
            Incident incident,
            AccountSettings accountSettings,
            IRestService restService, IRoutingService routingService) : base(incident, accountSettings, restService)
        {
            // A null routing service, as passed by the short constructor, falls back to the one
            // registered with Splat.
            _RoutingService = routingService ?? Locator.Current.GetService<IRoutingService>();
        }

        /// <inheritdoc />
        public IncidentSummaryRedirectSection(Incident incident, AccountSettings accountSettings,
            IRestService restService) : this(incident, accountSettings, restService, null)
        {
        }

        /// <inheritdoc />
        public override int SortOrder => 99;

        /// <inheritdoc />
        public override string Title => AppResources.LblTitleIncidentSummary;

        /// <inheritdoc />
        public override bool AppliesTo(IncidentType type)
        {
            return true;
        }

        /// <inheritdoc />
        public override async Task Load()
        {
            // The route carries the incident ID, the numeric value of its type, and pager=true. ID
            // 42 with a type value of 3 gives "incidentsummary?id=42&type=3&pager=true".
            await _RoutingService.NavigateTo("incidentsummary?id=" + Incident.IncidentId + "&type=" + ((int) Incident.Type) + "&pager=true");
        }

        /// <inheritdoc />
        public override Task Unload()
        {
            return Task.CompletedTask;
        }
    }
}
