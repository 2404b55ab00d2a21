/*
 * Builds the address of a server geolocation page from the device position, current job, user,
 * time and language, and closes the modal page when the inspection is cancelled. When the page
 * appears, OnPageAppearing checks the network, picks a header logo and gets a location. It then
 * sets GeoURL, whose setter raises change notification through SetProperty. Any failure ends in
 * the same alert. CancelInspectionCommand fetches jobs and records in the shared IVariables
 * whether a job has coordinates before popping the modal page.
 */
using System;
using System.Threading.Tasks;
using System.Globalization;
using Xamarin.Forms;
using SafetyInspection.Services;
using Xamarin.Essentials;
using SafetyInspection.Models;
using SQLite;
using System.Linq;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using Splat;
using SafetyReports.Resources;
using SafetyReports.Models;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.ViewModels
{
    public class GeoLocationViewModel : BaseViewModel
    {
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        private string _HeaderImg;
        private string _GeoURL;
        public string HeaderImg { 
           get
            {
                return _HeaderImg;
            }
            set
            {
                SetProperty(ref _HeaderImg, value);
            }
        }

        public string GeoURL
        {
            get
            {
                return _GeoURL;
            }
            set
            {
                SetProperty(ref _GeoURL, value);
            }
        }
        
        public Command CancelInspectionCommand { get; }
        #region Constructor
        public GeoLocationViewModel(IRestService service, IRoutingService routing) : base(routing)
        {
            // A null argument falls back to Splat's Locator, so the parameterless constructor
            // resolves both services from it; IVariables and IDialogService always come from
            // Locator.
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();

            CancelInspectionCommand = new Command(async () =>
            {
                await CancelInspection();
            });
        }

        public GeoLocationViewModel() : this(null, null)
        {
        }
        #endregion
        #region Override
        protected override async Task OnPageAppearing()
        {
            try
            {
                if (await _Variables.HasNetwork(true))
                {

                    // For the SafetyMeetings app HeaderImg is not set here and keeps whatever
                    // value it already had.
                    if (_Variables.SelectedApp != (int)Apps.SafetyMeetings)
                    {
                        if (_Variables.JobStat == "online")
                        {
                            HeaderImg = "safety_reports_logo.png";
                        }
                        else
                        {
                            HeaderImg = "safety_reports_logo_red.png";
                        }
                    }

                    // The cached last known fix is tried first and may be stale; a fresh fix is
                    // requested only when none is cached.
                    Location location = await Geolocation.GetLastKnownLocationAsync();

                    if (location == null){
                        location = await Geolocation.GetLocationAsync();
                    }
                        // The format uses the current culture and pairs 24-hour HH with the tt
                        // marker, so the hour is 24-hour with AM/PM appended.
                        var date = DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss tt");
                    if (location != null)
                    {
                        // Falls back to English unless a preferred language is stored; the name is
                        // turned into the query value by GetLangInt.
                        var selectedlang = AppsLanguages.en.ToString();
                        if (Preferences.Get("UserPreferedLanguage",null) != null)
                        {
                            selectedlang = Preferences.Get("UserPreferedLanguage", null);
                        }
                        // Coordinates use the invariant culture so the decimal separator stays a
                        // dot under any device locale, e.g. 45.5 rather than 45,5.
                        GeoURL = $"{_Variables.GetServerDomain()}/geoLocation.aspx" +
                           $"?lat={location.Latitude.ToString(CultureInfo.InvariantCulture)}&lon={location.Longitude.ToString(CultureInfo.InvariantCulture)}&" +
                           $"jobId={_Variables.CurrentJobId}&userId={_Variables.Userid}" +
                           $"&dt={date}&lang={selectedlang.GetLangInt()}";


                    }
                    else
                    {
                        await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.ErrorGettingLocationMsg, AppResources.BtnOkay);
                    }
                }
            }
            catch
            {
                // Any exception, such as a refused location permission, shows the same alert as a
                // null location.
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.ErrorGettingLocationMsg, AppResources.BtnOkay);
            }

        }
        #endregion

        private async Task CancelInspection()
        {
            if (await _Variables.HasNetwork(true))
            {
                var job = await _Service.GetJobAsync();
                // With no network or no jobs the method returns without popping, so the modal page
                // stays open.
                if (job == null || !job.Any())
                {
                    return;
                }
                foreach (var _job in job)
                {
                    // A job counts as located only when both lat and lon are non-null and not the
                    // string "0". PopModalAsync runs once per job, and CurrentGeoSet keeps the
                    // last job's value.
                    if (_job.lat != "0" && _job.lon != "0" && _job.lat != null && _job.lon != null)
                    {
                        _Variables.CurrentGeoSet = "1";
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }

                    else
                    {
                        _Variables.CurrentGeoSet = "0";
                        await Application.Current.MainPage.Navigation.PopModalAsync();
                    }

                }
            }
        }

    }
}
