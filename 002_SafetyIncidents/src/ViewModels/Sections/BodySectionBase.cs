/*
 * Shows an incident's injury or illness locations on one side of a body as a grid of tappable
 * regions, and records which features are marked at each region. Load fetches the locations and
 * the saved feature text in parallel. Tapping a region runs BodyPartSelected, which either toggles
 * that region's first feature and saves at once, or opens the features page and saves only when
 * that page closes with its result saved. Each save sends the features as an id~flag list tied to
 * the last tapped location, and a successful save reloads the whole section. Subclasses choose the
 * side through FrontOrBack, which is sent with every fetch.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;

#endregion

namespace SafetyIncidents.ViewModels.Sections
{
    /// <inheritdoc />
    public abstract class BodySectionBase : SectionBase
    {
        /// <summary>
        /// Feature text for this side. LoadInjuryDescription may replace it item by item with
        /// translated text.
        /// </summary>
        private string _Description;
        private string _DescriptionTitle;
        private readonly IRoutingService _RoutingService;
        private readonly Sri.Xamarin.Services.IDialogService _DialogService;
        private readonly IVariables _Variables;
        private readonly Utilities.ResourceManager _resourceManager;
        /// <summary>
        /// The region tapped most recently. SaveFeaturesList reads its View and InjuryLocationId,
        /// so it has to be set before any save.
        /// </summary>
        private InjuryLocation _LastSelectedLocation;

        /// <inheritdoc />
        protected BodySectionBase(Incident incident, AccountSettings accountSettings, IRestService restService,
            IRoutingService routingService, Sri.Xamarin.Services.IDialogService dialogService,
            IVariables variables) : base(incident, accountSettings, restService)
        {
            Locations = new ObservableCollection<List<InjuryLocation>>();
            // An injected service that is null falls back to the one registered with Splat's
            // Locator, so subclass constructors can pass nulls.
            _RoutingService = routingService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<Sri.Xamarin.Services.IDialogService>();
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            BodyPartSelectedCommand =
                new AsyncCommand<InjuryLocation>(BodyPartSelected);
            _resourceManager = new Utilities.ResourceManager();
        }

        /// <summary>
        ///     Selected body part view (front or back)
        /// </summary>
        public abstract string FrontOrBack { get; }

        /// <summary>
        ///     Rows and columns of available body locations
        /// </summary>
        public ObservableCollection<List<InjuryLocation>> Locations { get; }

        /// <inheritdoc />
        public string Description
        {
            get => _Description;
            set => SetProperty(ref _Description, value);
        }

        /// <inheritdoc />
        public string DescriptionTitle
        {
            get => _DescriptionTitle;
            set => SetProperty(ref _DescriptionTitle, value);
        }

        /// <inheritdoc />
        public IAsyncCommand<InjuryLocation> BodyPartSelectedCommand { get; }

        #region methods

        /// <inheritdoc />
        public override async Task Load()
        {
            // Locations and description load at the same time. They write different properties, so
            // the order they finish in does not matter.
            await Task.WhenAll(
                LoadInjuryLocations(),
                LoadInjuryDescription());
        }

        /// <inheritdoc />
        public override async Task Unload()
        {
        }

        /// <summary>
        /// Runs once per visit to the features page: it detaches itself first, ignores a close
        /// without saving, and reloads the section only if saving the edited features succeeds.
        /// </summary>
        private async void BodyFeaturesViewModel_PageClosed(object sender, BodyFeaturesClosedEventArgs e)
        {
            BodyFeaturesViewModel.PageClosed -= BodyFeaturesViewModel_PageClosed;
            if (!e.WasSaved)
            {
                return;
            }

            if (await SaveFeaturesList(BodyFeaturesViewModel.PassedFeatures))
            {
                await Load();
            }
        }

        private async Task BodyPartSelected(InjuryLocation location)
        {
            // A failed or empty fetch returns here and leaves _LastSelectedLocation unchanged.
            var methodResult = await TryToGetInjuryLocationFromTheService(location);
            if (methodResult == null || methodResult.Count == 0)
            {
                return;
            }

            _LastSelectedLocation = location;
            // Accounts with an ID of 100000 or more skip the features page: only the first feature
            // is flipped, then saved, then the section is reloaded.
            if (_Variables.AccountID >= 100000)
            {
                methodResult[0].Selected = !methodResult[0].Selected;
                await SaveFeaturesList(new List<InjuryLocationFeature>() { methodResult[0] });
                await Load();
            }
            else
            {
                // Builds a resource key from the body part name by removing parentheses,
                // whitespace and plus signs, so "Left Arm (Upper)" becomes "LeftArmUpper". The
                // regex match is limited to 2 ms.
                var getKeyName = Regex.Replace(
                    methodResult[0].BodyPart,
                    @"[()\s+]",
                    "",
                    RegexOptions.None,
                    TimeSpan.FromMilliseconds(2));

                // The translated name becomes the page title only when the key exists in
                // AppResources and SelectedApp is 2. Otherwise the service's own body part text is
                // used.
                var result =
                    !string.IsNullOrEmpty(AppResources.ResourceManager.GetString(getKeyName)) &&
                    _Variables.SelectedApp == 2
                        ? AppResources.ResourceManager.GetString(getKeyName)
                        : methodResult[0].BodyPart;

                // Removing the handler before adding it keeps exactly one subscription, even if a
                // region is tapped again before the page closes.
                BodyFeaturesViewModel.PageClosed -= BodyFeaturesViewModel_PageClosed;
                BodyFeaturesViewModel.PageClosed += BodyFeaturesViewModel_PageClosed;

                await _RoutingService.BodyFeatures(result, methodResult);
            }
        }

        /// <summary>
        /// Returns true only when the service replies with an empty or whitespace string. Any other
        /// reply text is shown as the error alert, and a null reply from a thrown call also shows
        /// the alert; both return false.
        /// </summary>
        private async Task<bool> SaveFeaturesList(List<InjuryLocationFeature> features)
        {
            var message = new UpdateIncidentInjuryFeaturesListMessage
            {
                IncidentId = Incident.IncidentId,
                FrontOrBack = _LastSelectedLocation.View,
                InjuryLocationId = _LastSelectedLocation.InjuryLocationId,
                IncidentInjuryFeaturesList = CreateFeatureList(features)
            };

            var methodResult = await TryToUpdateIncidentInService(message);
            if (methodResult == null || !string.IsNullOrWhiteSpace(methodResult))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving,
                    methodResult,
                    AppResources.DialogOK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Encodes each feature as id~1 when selected or id~0 otherwise, joined by commas. Features
        /// 12 (selected) and 15 (not selected) give "12~1,15~0"; an empty list gives an empty
        /// string.
        /// </summary>
        private string CreateFeatureList(List<InjuryLocationFeature> passedFeatures)
        {
            var result = passedFeatures
                .Select(
                    x =>
                        x.InjuryLocationFeatureId + "~" + (x.Selected
                            ? "1"
                            : "0"))
                .ToArray();
            return string.Join(",", result);
        }

        /// <summary>
        /// Multiplies every location's width and height by 1.5 in place, so 40 by 60 becomes 60 by
        /// 90.
        /// </summary>
        private static void AdjustImageSizesForScreen(List<InjuryLocation> results)
        {
            results.ForEach(
                x =>
                {
                    x.Width *= 1.5;
                    x.Height *= 1.5;
                });
        }

        private async Task LoadInjuryLocations()
        {
            // Clearing first means a reload never appends to the old grid, and a failed fetch
            // leaves the grid empty.
            Locations.Clear();
            var methodResult = await TryToGetInjuryLocationsFromService();
            if (methodResult == null || methodResult.Count == 0)
            {
                return;
            }

            AdjustImageSizesForScreen(methodResult);
            // Sorting by row and then column before grouping by row makes each inner list one row
            // in column order. Cells (1,2), (0,1) and (1,0) give the rows [(0,1)] and
            // [(1,0),(1,2)].
            var grouped = methodResult
                          .OrderBy(x => x.Row)
                          .ThenBy(x => x.Column)
                          .GroupBy(x => x.Row);
            foreach (var group in grouped)
            {
                Locations.Add(group.ToList());
            }
        }

        private async Task LoadInjuryDescription()
        {
            // A null result from a failed fetch leaves the previous Description in place.
            var incidentFeature = await TryToGetInjuryLocationFeaturesFromTheService();
            if (incidentFeature == null)
            {
                return;
            }

            Description = incidentFeature;
            // For a non-English language with SelectedApp 2, each comma-separated item is trimmed,
            // looked up through the resource manager, and rejoined with ", ". So "Cut, Bruise" is
            // looked up as the keys "Cut" and "Bruise".
            if (_Variables.IsEnglish() == false && _Variables.SelectedApp == 2)
            {
                var methodResult = incidentFeature.Split(',');
                if (!methodResult.Any())
                {
                    return;
                }

                var injuryCheck = new List<string>();
                foreach (var se in methodResult)
                {
                    injuryCheck.Add(_resourceManager.GetKeyValueFromResource(se.Trim()));
                }

                var result = string.Join(", ", injuryCheck);
                Description = result;
            }
        }

        /// <summary>
        /// Each Try method catches any exception and returns null, and every caller treats null as
        /// failure.
        /// </summary>
        private async Task<string> TryToGetInjuryLocationFeaturesFromTheService()
        {
            try
            {
                return await RestService.GetInjuryLocationFeatures(Incident.IncidentId, FrontOrBack);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<InjuryLocation>> TryToGetInjuryLocationsFromService()
        {
            try
            {
                return await RestService.GetInjuryLocations(Incident.IncidentId, FrontOrBack);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private async Task<List<InjuryLocationFeature>> TryToGetInjuryLocationFromTheService(InjuryLocation location)
        {
            try
            {
                return await RestService.GetInjuryLocation(
                    Incident.IncidentId,
                    location.View,
                    location.ImageId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<string> TryToUpdateIncidentInService(UpdateIncidentInjuryFeaturesListMessage message)
        {
            try
            {
                return await RestService.UpdateIncident(message);
            }
            catch
            {
                return null;
            }
        }

        #endregion
    }
}
