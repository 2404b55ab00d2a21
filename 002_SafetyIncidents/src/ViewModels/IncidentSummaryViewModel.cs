/*
 * Shows a read-only summary of one incident, identified by the id, type and pager values that
 * Shell routing passes in the query, and lets the user preview or submit it. When the page appears
 * it fetches the summary, optionally translates its text values into Spanish, then loads incident
 * photos and, for vehicle incidents, vehicle and other-damage photos in parallel, and finally
 * picks the time zone shown beside the report time. Most display flags are computed from Summary
 * and the incident type, so LoadIncident raises their change notifications itself. Preview and
 * Submit share one submission call, are enabled only while a summary exists and nothing is busy,
 * and send the user back to the edit page when the service answers with anything but a URL.
 */
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyIncidents.ViewModels
{
    /// <summary>
    /// Shell sets these three from the "id", "type" and "pager" query parameters; they are plain
    /// auto-properties that raise no notifications themselves.
    /// </summary>
    [QueryProperty(nameof(IncidentId), "id")]
    [QueryProperty(nameof(IncidentType), "type")]
    [QueryProperty(nameof(IsPagerShown), "pager")]
    public class IncidentSummaryViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        private readonly IVariables _Variables;
        private IncidentSummary _Summary;
        /// <summary>
        /// _ReportDate holds the day at midnight and _ReportTime the time since midnight; their sum
        /// is the moment the summary was loaded and becomes the submitted report date.
        /// </summary>
        private DateTime _ReportDate;
        private TimeSpan _ReportTime;
        private string _ReportTimeZoneName;
        private string _ReportDateTimeTitle;

        public string IncidentId { get; set; }
        public int IncidentType { get; set; }
        public bool IsPagerShown { get; set; }

        public IncidentSummary Summary
        {
            get => _Summary;
            set => SetProperty(ref _Summary, value);
        }

        public string PersonInvolved => Summary is null ? string.Empty : $"{Summary.PersonType}: {Summary.Person}";

        /// <summary>
        /// An integer with no named enum member still casts, and then every Is* flag below is
        /// false.
        /// </summary>
        public IncidentType Type => (IncidentType)IncidentType;

        public string TreatmentFacilityCityStateZip => Summary is null ? string.Empty : $"{Summary.TreatmentCity}, {Summary.TreatmentState} {Summary.TreatmentZip}";

        public bool IsVehicle => Type == Models.IncidentType.Vehicle;
        public bool IsInjury => Type == Models.IncidentType.Injury;
        public bool IsIllness => Type == Models.IncidentType.Illness;
        /// <summary>
        /// General liability and property damage share the liability section.
        /// </summary>
        public bool IsGeneralLiabilityShown => Type == Models.IncidentType.GeneralLiability || Type == Models.IncidentType.PropertyDamage;
        /// <summary>
        /// Needs both an injury or illness type and a non-empty facility name.
        /// </summary>
        public bool IsTreatmentFacilityShown => (IsInjury || IsIllness) && !string.IsNullOrEmpty(Summary?.TreatmentFacility);
        public bool IsTreatmentShown => IsInjury || IsIllness;
        public bool IsConditionsAndBehaviorsShown => IsInjury || IsIllness;

        public string GeneralLiabilityStatusLabel
        {
            get
            {
                if (Summary is null)
                {
                    return string.Empty;
                }

                // Only the code "R" gives the no-claim text; any other value, null included, shows
                // claim filed.
                return Summary.GlStatus == "R" ? AppResources.TxtGLStatusNoClaim : AppResources.TxtGLStatusClaimFiled;
            }
        }

        /// <summary>
        /// ShowAccidentLocation and ShowLocation are exact opposites: a vehicle incident with blank
        /// name and detail shows the accident location, and every other case shows the location.
        /// </summary>
        public bool ShowAccidentLocation => IsVehicle && (string.IsNullOrWhiteSpace(Summary?.LocationName) && string.IsNullOrWhiteSpace(Summary?.LocationDetail));
        public bool ShowLocation => !IsVehicle || (!string.IsNullOrWhiteSpace(Summary?.LocationName) || !string.IsNullOrWhiteSpace(Summary?.LocationDetail));
        public DateTime ReportDate
        {
            get => _ReportDate;
            set => SetProperty(ref _ReportDate, value);
        }
        public TimeSpan ReportTime
        {
            get => _ReportTime;
            set => SetProperty(ref _ReportTime, value);
        }
        public string ReportTimeZoneName
        {
            get => _ReportTimeZoneName;
            set => SetProperty(ref _ReportTimeZoneName, value);
        }
        public string ReportDateTimeTitle
        {
            get => _ReportDateTimeTitle;
            set => SetProperty(ref _ReportDateTimeTitle, value);
        }
        public bool ShowPersonInvolved
        {
            // False only when the raw type number is 5 or 6.
            get => (IncidentType == 5 || IncidentType == 6) ? false : true;
        }
        public bool IsValvoToEHS
        {
            // Returns the opposite of _Variables.IsValvoToEHS, so bindings get true when that
            // setting is off.
            get => _Variables.IsValvoToEHS ? false : true;
        }

        public ObservableCollection<Photo> Photos { get; }
        public ObservableCollection<Photo> VehiclePhotos { get; }
        public ObservableCollection<Photo> OtherDamagePhotos { get; }

        public IAsyncCommand PreviewCommand { get; }
        public IAsyncCommand SubmitCommand { get; }
        public IAsyncCommand BackToHomeCommand { get; }
        public IAsyncCommand BackToEditCommand { get; }

        public IncidentSummaryViewModel(IRoutingService routing, IRestService restService, IDialogService dialogService) : base(routing)
        {
            _RestService = restService ?? Splat.Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Splat.Locator.Current.GetService<IDialogService>();
            _Variables = Splat.Locator.Current.GetService<IVariables>();

            Photos = new ObservableCollection<Photo>();
            VehiclePhotos = new ObservableCollection<Photo>();
            OtherDamagePhotos = new ObservableCollection<Photo>();

            // Their can-execute checks depend on Summary and IsBusy, so
            // RaiseExecuteChangedOnCommands is called whenever either changes.
            PreviewCommand = new AsyncCommand(Preview, CanPreview);
            SubmitCommand = new AsyncCommand(Submit, CanSubmit);

            BackToHomeCommand = new AsyncCommand(BackToHome);
            BackToEditCommand = new AsyncCommand(BackToEdit);
        }

        public IncidentSummaryViewModel() : this(null, null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            // IsBusy stays true through all loading, keeping Preview and Submit disabled until the
            // summary and photos are in.
            IsBusy = true;

            await LoadIncident();
            // The photo loads start only after the summary is loaded and fill separate
            // collections, so they can run together.
            await Task.WhenAll(LoadPhotos(), LoadVehiclePhotos(), LoadOtherDamagePhotos());
            // Runs last because the title prefers the time zone stored in the loaded summary.
            SetTimeZoneName();

            IsBusy = false;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            // Changes to IsBusy re-evaluate whether Preview and Submit can run.
            if (propertyName == nameof(IsBusy))
            {
                RaiseExecuteChangedOnCommands();
            }
        }

        private async Task LoadIncident()
        {
            IncidentSummary incidentSummary = await TryToGetSummaryFromService();

            // Translation runs only for the TWS app when the saved language preference is "es";
            // otherwise the summary is shown as the service returned it.
            if (_Variables.SelectedApp == AppValues.TWS && incidentSummary != null)
            {
                if (string.Equals(Preferences.Get("UserPreferedLanguage", null), "es"))
                {
                    // Every property whose name lacks "Date" and whose value is not null is
                    // rewritten through the resource lookup: its value is turned into a key and,
                    // when a resource matches, replaced by that text.
                    foreach (var prop in typeof(IncidentSummary).GetProperties().Where(prop => !prop.Name.Contains("Date")).ToArray())
                    {
                        if (prop.GetValue(incidentSummary, null) is null)
                        {
                            continue;
                        }

                        // PersonType is first mapped through GetSummaryPersonType, and the mapped
                        // value then also goes through the general lookup below.
                        if (prop.Name == "PersonType")
                        {
                            var personTypeInSpanish = GetSummaryPersonType(prop.GetValue(incidentSummary, null).ToString());
                            prop.SetValue(incidentSummary, personTypeInSpanish);
                        }

                        var valueInSpanish = GetKeyValueFromResource(prop.GetValue(incidentSummary, null).ToString());
                        prop.SetValue(incidentSummary, valueInSpanish);
                    }
                }
            }
            // The summary is assigned after translation, and every property derived from it or
            // from Type is announced by hand because none of them has its own setter.
            Summary = incidentSummary;
            OnPropertyChanged(nameof(PersonInvolved));
            OnPropertyChanged(nameof(Type));
            OnPropertyChanged(nameof(ShowAccidentLocation));
            OnPropertyChanged(nameof(ShowLocation));
            OnPropertyChanged(nameof(IsVehicle));
            OnPropertyChanged(nameof(IsGeneralLiabilityShown));
            OnPropertyChanged(nameof(GeneralLiabilityStatusLabel));
            OnPropertyChanged(nameof(IsInjury));
            OnPropertyChanged(nameof(IsIllness));
            OnPropertyChanged(nameof(IsTreatmentFacilityShown));
            OnPropertyChanged(nameof(IsTreatmentShown));
            OnPropertyChanged(nameof(TreatmentFacilityCityStateZip));
            OnPropertyChanged(nameof(IsConditionsAndBehaviorsShown));
            OnPropertyChanged(nameof(IsPagerShown));
            OnPropertyChanged(nameof(ShowPersonInvolved));

            // Summary is now set, so the can-execute checks are refreshed.
            RaiseExecuteChangedOnCommands();
            // Example: loaded at 14:30:15, ReportDate is today at 00:00 and ReportTime 14:30:15,
            // which the submission adds back together.
            ReportDate = DateTime.Now.Date;
            ReportTime = DateTime.Now - ReportDate;
        }

        private void RaiseExecuteChangedOnCommands()
        {
            // Posted to the main thread, where the controls bound to these commands are updated.
            Device.BeginInvokeOnMainThread(() =>
            {
                SubmitCommand.RaiseCanExecuteChanged();
                PreviewCommand.RaiseCanExecuteChanged();
            });
        }

        private void SetTimeZoneName()
        {
            // The abbreviation of the device's local zone at the current time; a zone stored on
            // the summary overrides it in the title and in the submission.
            ReportTimeZoneName = System.TimeZoneInfo.Local.GetAbbreviation(DateTime.Now);
            ReportDateTimeTitle = !string.IsNullOrWhiteSpace(Summary?.ReportDateTimeTimeZone) ? $"{AppResources.TxtReportDateTime} ({Summary.ReportDateTimeTimeZone})" : $"{AppResources.TxtReportDateTime} ({ReportTimeZoneName})";
        }

        private async Task LoadPhotos()
        {
            // Cleared first so reappearing does not duplicate photos; a failed fetch leaves the
            // collection empty.
            Photos.Clear();
            List<Photo> photos = await TryToGetPhotosFromService(PhotoType.Incident);
            if (photos is null)
            {
                return;
            }
            photos.ForEach(x => Photos.Add(x));
        }

        private async Task LoadVehiclePhotos()
        {
            VehiclePhotos.Clear();
            // Vehicle and other-damage photos are loaded only for vehicle incidents; for other
            // types the collection is just emptied.
            if (!IsVehicle)
            {
                return;
            }
            List<Photo> photos = await TryToGetPhotosFromService(PhotoType.Vehicle);
            if (photos is null)
            {
                return;
            }
            photos.ForEach(x => VehiclePhotos.Add(x));
        }

        private async Task LoadOtherDamagePhotos()
        {
            OtherDamagePhotos.Clear();
            if (!IsVehicle)
            {
                return;
            }
            List<Photo> photos = await TryToGetPhotosFromService(PhotoType.OtherDamage);
            if (photos is null)
            {
                return;
            }
            photos.ForEach(x => OtherDamagePhotos.Add(x));
        }

        private bool CanPreview()
        {
            // Needs a loaded summary and no operation in progress; the same rule guards Submit.
            return Summary != null && !IsBusy;
        }

        private async Task Preview()
        {
            IsBusy = true;

            string response = await TryToSubmitIncidentToService(true);
            // A response beginning with "http" is the preview link and is opened; anything else,
            // including the empty string from a failed call, is shown as the error text.
            if (response.StartsWith("http"))
            {
                await _DialogService.OpenUrl(response);

                IsBusy = false;
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorCreatingPreview, response, AppResources.DialogOK);

                // After an error the user returns to section 2 of the edit page, whereas
                // BackToEdit opens section 0.
                await NavigateBackToEditAfterUDFValidation();

                IsBusy = false;
            }
        }

        private Task BackToHome()
        {
            // The absolute "///main" route resets Shell navigation to the main page.
            return Routing.NavigateTo("///main");
        }

        private Task BackToEdit()
        {
            // ".." goes up one level in the Shell stack, passing the incident id and the first
            // section.
            return Routing.NavigateTo($"..?id={IncidentId}&section=0");
        }

        private bool CanSubmit()
        {
            return Summary != null && !IsBusy;
        }

        private async Task Submit()
        {
            // A No answer returns before IsBusy is touched, so nothing is sent.
            if (!await _DialogService.DisplayYesNoAlert(AppResources.AlertTitleConfirmSubmission,
                                                        AppResources.AlertMessageConfirmSubmission,
                                                        AppResources.DialogYes,
                                                        AppResources.DialogNo))
            {
                return;
            }

            IsBusy = true;

            string result = await TryToSubmitIncidentToService(false);

            // The service's "OK~<report URL>" reaches here as the URL, as in Preview; anything else
            // is the error. Navigation to main happens before the toast so the toast shows over the
            // home page.
            if (result.StartsWith("http"))
            {
                await Routing.NavigateTo("///main");
                await _DialogService.DisplayToast(AppResources.TxtToastMessageIncidentSubmitted, 5);

                IsBusy = false;
            }
            else
            {
                await _DialogService.DisplayAlert(AppResources.AlertTitleWhileSubmit, result, AppResources.DialogOK);

                await NavigateBackToEditAfterUDFValidation();

                IsBusy = false;
            }
        }

        private Task NavigateBackToEditAfterUDFValidation()
        {
            return Routing.NavigateTo($"..?id={IncidentId}&section=2");
        }

        private async Task<string> TryToSubmitIncidentToService(bool forPreview)
        {
            try
            {
                // The loading moment, formatted with a 24-hour hour followed by the culture's
                // AM/PM designator, so 2:05 in the afternoon gives a time part of "14:05 PM" where
                // that designator is "PM".
                string reportDate = (ReportDate + ReportTime).ToString("MM/dd/yyyy HH:mm tt");
                string reportTimeZone = "";
                string reportTimeZoneOffset = "";

                // With no zone on the summary, the device's zone abbreviation and its current UTC
                // offset are sent, the offset as a TimeSpan string such as "-05:00:00"; otherwise
                // both come from the summary so they stay paired.
                if (String.IsNullOrWhiteSpace(Summary.ReportDateTimeTimeZone))
                {
                    reportTimeZone = ReportTimeZoneName;
                    reportTimeZoneOffset = DateTimeOffset.Now.Offset.ToString();
                }
                else
                {
                    reportTimeZone = Summary.ReportDateTimeTimeZone;
                    reportTimeZoneOffset = Summary.ReportDateTimeOffset;
                }
                return await _RestService.SubmitIncident(IncidentId, forPreview, reportDate, reportTimeZone, reportTimeZoneOffset);
            }
            catch
            {
                // Any failure, including a missing Summary, becomes an empty string, which the
                // callers show as the error message.
                return string.Empty;
            }
        }

        private async Task<List<Photo>> TryToGetPhotosFromService(PhotoType type)
        {
            try
            {
                // Errors give null, which the loaders treat as no photos.
                return await _RestService.GetPhotos(IncidentId, type);
            }
            catch
            {
                return null;
            }
        }

        private async Task<IncidentSummary> TryToGetSummaryFromService()
        {
            try
            {
                return await _RestService.GetSummary(IncidentId);
            }
            catch
            {
                // Null leaves Summary null, which empties the person and facility texts and keeps
                // Preview and Submit disabled.
                return null;
            }
        }

        /// <summary>
        /// Turns a displayed value into a resource key by deleting every run of characters outside
        /// 1-9, a-z and A-Z, so the digit 0 is removed too; for example "3rd Party/Visitor" becomes
        /// the key "3rdPartyVisitor". The resource text is returned when that key exists and is
        /// non-empty, otherwise the original value, and the regex has a 2 ms match timeout.
        /// </summary>
        string GetKeyValueFromResource(string text)
        {
            //only alfa numeric chars allowed
            Regex rgx = new Regex(@"[^1-9a-zA-Z]+", RegexOptions.None, TimeSpan.FromMilliseconds(2));
            var result = rgx.Replace(text, "");

            if (!string.IsNullOrEmpty(AppResources.ResourceManager.GetString(result)))
                return AppResources.ResourceManager.GetString(result);
            else
                return text;
        }

        /// <summary>
        /// Maps the three English person types the service sends to their localized texts; any
        /// other value passes through unchanged.
        /// </summary>
        string GetSummaryPersonType(string personType)
        {
            switch(personType)
            {
                case "Employee":
                    return AppResources.TxtPersonTypeEmployee;
                case "N/A":
                    return AppResources.TxtPersonTypeNA;
                case "3rd Party/Visitor":
                    return AppResources.TxtPersonTypeVisitor;
            }
            return personType;
        }
    }
}
