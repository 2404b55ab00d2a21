/*
 * Shows the weather for the device's location and lets the user store it on the current job or
 * clear it. When the page appears with a network connection, the location is read and passed to
 * LoadWx, which fills the Current* properties from the service reply, builds SavedWx from the same
 * reading, and fills the Saved* properties from whatever the server already holds for the job.
 * SaveWx posts SavedWx through TryToUpdateJobWx and then reloads, so the stored section shows the
 * new record. RemoveWx swaps SavedWx for a record whose city is "Remove", which SaveWx and
 * TryToUpdateJobWx treat as a request to clear the stored weather.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using SafetyReports.Resources;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// The Current* properties show the live reading and the Saved* properties show the record
    /// already stored on the job; all of them are bound display strings or images set by LoadWx.
    /// </summary>
    public class WeatherViewModel : BaseViewModel
    {
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;

        private string _HeaderImg;
        public string HeaderImg
        {
            get { return _HeaderImg; }
            set { SetProperty(ref _HeaderImg, value); }
        }

        private string _CurrentLocation = "";
        public string CurrentLocation
        {
            get { return _CurrentLocation; }
            set { SetProperty(ref _CurrentLocation, value); }
        }
        private string _CurrentAsOf = "";
        public string CurrentAsOf
        {
            get { return _CurrentAsOf; }
            set { SetProperty(ref _CurrentAsOf, value); }
        }
        private ImageSource _CurrentImg;
        public ImageSource CurrentImg
        {
            get { return _CurrentImg; }
            set { SetProperty(ref _CurrentImg, value); }
        }
        private string _CurrentConditions = "";
        public string CurrentConditions
        {
            get { return _CurrentConditions; }
            set { SetProperty(ref _CurrentConditions, value); }
        }
        private string _CurrentTemp = "";
        public string CurrentTemp
        {
            get { return _CurrentTemp; }
            set { SetProperty(ref _CurrentTemp, value); }
        }
        private string _CurrentTempMore = "";
        public string CurrentTempMore
        {
            get { return _CurrentTempMore; }
            set { SetProperty(ref _CurrentTempMore, value); }
        }
        private string _CurrentHumidity = "";
        public string CurrentHumidity
        {
            get { return _CurrentHumidity; }
            set { SetProperty(ref _CurrentHumidity, value); }
        }
        private string _CurrentWind = "";
        public string CurrentWind
        {
            get { return _CurrentWind; }
            set { SetProperty(ref _CurrentWind, value); }
        }
        private string _CurrentWindGust = "";
        public string CurrentWindGust
        {
            get { return _CurrentWindGust; }
            set { SetProperty(ref _CurrentWindGust, value); }
        }
        public Command SaveWxCommand { get; }

        private string _SavedLocation = "";
        public string SavedLocation
        {
            get { return _SavedLocation; }
            set { SetProperty(ref _SavedLocation, value); }
        }
        private string _SavedTime = "";
        public string SavedTime
        {
            get { return _SavedTime; }
            set { SetProperty(ref _SavedTime, value); }
        }
        private ImageSource _SavedImg;
        public ImageSource SavedImg
        {
            get { return _SavedImg; }
            set { SetProperty(ref _SavedImg, value); }
        }
        private string _SavedConditions = "";
        public string SavedConditions
        {
            get { return _SavedConditions; }
            set { SetProperty(ref _SavedConditions, value); }
        }
        private string _SavedTemp = "";
        public string SavedTemp
        {
            get { return _SavedTemp; }
            set { SetProperty(ref _SavedTemp, value); }
        }
        private string _SavedTempMore = "";
        public string SavedTempMore
        {
            get { return _SavedTempMore; }
            set { SetProperty(ref _SavedTempMore, value); }
        }
        private string _SavedHumidity = "";
        public string SavedHumidity
        {
            get { return _SavedHumidity; }
            set { SetProperty(ref _SavedHumidity, value); }
        }
        private string _SavedWind = "";
        public string SavedWind
        {
            get { return _SavedWind; }
            set { SetProperty(ref _SavedWind, value); }
        }
        private string _SavedWindGust = "";
        public string SavedWindGust
        {
            get { return _SavedWindGust; }
            set { SetProperty(ref _SavedWindGust, value); }
        }
        public Command RemoveWxCommand { get; }
        public Command CancelWxCommand { get; }

        /// <summary>
        /// Starts empty and is replaced on each LoadWx pass and by RemoveWx; SaveWx posts whatever
        /// this holds at that moment, so saving before any load sends an empty record.
        /// </summary>
        private jobSaveWx SavedWx = new jobSaveWx();

        #region Constructors
        public WeatherViewModel()
        : this(null, null) { }

        /// <summary>
        /// Services that are passed as null are resolved from the Splat locator; the variables and
        /// dialog services always come from the locator.
        /// </summary>
        public WeatherViewModel(IRestService service, IRoutingService routing) : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();

            // The commands run async lambdas that nothing awaits, so an exception not caught
            // inside these methods is not seen by the caller.
            SaveWxCommand = new Command(async () => await SaveWx());
            RemoveWxCommand = new Command(async () => await RemoveWx());
            CancelWxCommand = new Command(async () => await CancelWx());
        }
        #endregion

        #region Methods
        /// <summary>
        /// The whole sequence sits in a catch-all, so a network, permission or geolocation failure
        /// leaves the page with its earlier values and no message; without a network nothing
        /// happens at all.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            try
            {
                var hasNetwork = await _Variables.HasNetwork(true);
                if (hasNetwork == true)
                {
                    // The header logo is set only when the selected app is not SafetyReports, and
                    // the red variant is used whenever the job status is anything other than
                    // "online".
                    if (_Variables.SelectedApp != Enums.App.SafetyReports)
                    {
                        if (_Variables.JobStat == "online")
                        {
                            HeaderImg = "safety_reports_logo.png";
                        } else
                        {
                            HeaderImg = "safety_reports_logo_red.png";
                        }
                    }
                    // The cached fix is tried first because it returns quickly; a fresh fix is
                    // requested only when no cached one exists.
                    var location = await Geolocation.GetLastKnownLocationAsync();
                    if (location == null)
                    {
                        location = await Geolocation.GetLocationAsync();
                    }
                    if (location != null)
                    {
                        // Invariant culture keeps a dot as the decimal separator, so 51.5 is sent
                        // as "51.5" and not "51,5" on a comma locale.
                        await LoadWx(location.Latitude.ToString(CultureInfo.InvariantCulture), location.Longitude.ToString(CultureInfo.InvariantCulture));
                    } else
                    {
                        await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.ErrorGettingLocationMsg, AppResources.BtnOkay);
                    }
                }
            }
            catch
            {
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// IsBusy is cleared on every exit path, including the early return and the catch-all.
        /// </summary>
        private async Task LoadWx(string lat, string lon)
        {
            try {
                IsBusy = true;
                // Gets the current wx from the API
                var jwx = await TryToGetJobWx(lat, lon);
                // A null result, produced when the service call throws, is handled the same way as
                // an empty list, and the displayed values are left as they were.
                if (jwx == null || !jwx.Any())
                {
                    IsBusy = false;
                    return;
                }
                // Every item writes to the same properties, so with several items the last one is
                // what the page shows and what SavedWx holds.
                foreach (var wx in jwx)
                {
                    CurrentLocation = wx.c + ", " + wx.s;
                    CurrentAsOf = wx.wxtime;
                    if (wx.wxicon != "")
                    {
                        try
                        {
                            // The icon is downloaded as bytes, and the stream factory builds a new
                            // MemoryStream each time the image source is read; any failure here
                            // leaves the earlier image in place.
                            var uriCr = new Uri(wx.wxicon);
                            var byteAray = await TryToGetByteArrayWithExtraHeaders(uriCr);
                            byte[] imgBytes = byteAray;
                            CurrentImg = ImageSource.FromStream(() => new System.IO.MemoryStream(imgBytes));
                        }
                        catch (Exception) { }
                    }
                    CurrentConditions = wx.wxdesc;
                    CurrentTemp = AppResources.LblTemp + ": " + wx.wxtemp;
                    // Wind chill wins over heat index; when both are empty, CurrentTempMore keeps
                    // its earlier value. The same applies to CurrentWindGust when the gust is
                    // empty.
                    if (wx.wxwindchill != "")
                    {
                        CurrentTempMore = " " + AppResources.LblFeelsLike + ": " + wx.wxwindchill;
                    } else if (wx.wxheatindex != "")
                    {
                        CurrentTempMore = " " + AppResources.LblFeelsLike + ": " + wx.wxheatindex;
                    }
                    CurrentHumidity = AppResources.LblHumidity + ": " + wx.wxhumidity;
                    CurrentWind = AppResources.LblWind + ": " + wx.wxwinddir + " " + wx.wxwindspeed + " mph";
                    if (wx.wxwindgust != "")
                    {
                        CurrentWindGust = AppResources.LblWindGust + ": " + wx.wxwindgust + " mph";
                    }
                    // now we build the saved wx if it gets updated
                    SavedWx = new jobSaveWx();
                    SavedWx.city = wx.c;
                    SavedWx.state = wx.s;
                    SavedWx.timestamp = wx.wxtime;
                    SavedWx.saveddatetime = wx.saveddatetime;
                    SavedWx.desc = wx.wxdesc;
                    SavedWx.icon = wx.wxicon;
                    SavedWx.temp = wx.wxtemp;
                    SavedWx.windchill = wx.wxwindchill;
                    SavedWx.heatindex = wx.wxheatindex;
                    SavedWx.humidity = wx.wxhumidity;
                    SavedWx.stationone = wx.sone;
                    SavedWx.stationtwo = wx.stwo;
                    SavedWx.stationthree = wx.sthree;
                    // The coordinates are stored as the same invariant-culture strings that were
                    // used for the request.
                    SavedWx.lat = lat;
                    SavedWx.lon = lon;
                    SavedWx.wind = wx.wxwinddir + " " + wx.wxwindspeed + " mph";
                    // " mph" is always appended, so a reading with no gust is stored as " mph";
                    // this is the value that the check on the stored gust further down filters
                    // out.
                    SavedWx.windgust = wx.wxwindgust + " mph";

                    // now we set the saved wx which will appear near bottom as stored
                    if (wx.savedwxcity != "")
                    {
                        SavedLocation = wx.savedwxcity + ", " + wx.savedwxstate;
                        SavedTime = wx.savedwxtime;
                        if (wx.wxicon != "")
                        {
                            try
                            {
                                var uriCr = new Uri(wx.savedwxicon);
                                var byteAray = await TryToGetByteArrayWithExtraHeaders(uriCr);
                                byte[] imgBytes = byteAray;
                                SavedImg = ImageSource.FromStream(() => new System.IO.MemoryStream(imgBytes));
                            }
                            catch (Exception) { }
                        }
                        SavedConditions = wx.savedwxdesc;
                        SavedTemp = AppResources.LblTemp + ": " + wx.savedwxtemp;
                        if (wx.savedwxwindchill != "")
                        {
                            SavedTempMore = AppResources.LblFeelsLike + ": " + wx.savedwxwindchill;
                        } else if (wx.savedwxheatindex != "")
                        {
                            SavedTempMore = AppResources.LblFeelsLike + ": " + wx.savedwxheatindex;
                        }
                        SavedHumidity = AppResources.LblHumidity + ": " + wx.savedwxhumidity;
                        SavedWind = AppResources.LblWind + ": " + wx.wxwinddir + " " + wx.wxwindspeed + " mph";
                        // Both an empty gust and a bare " mph" (an empty gust saved by this view
                        // model) are treated as having no gust.
                        if (wx.savedwxwindgust != "" && wx.savedwxwindgust != " mph")
                        {
                            SavedWindGust = " " + AppResources.LblGust + ": " + wx.savedwxwindgust;
                        }
                    }
                }
                IsBusy = false;
            }
            catch
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// TryToUpdateJobWx catches its own errors and shows them, so the steps after it run even
        /// when the post failed.
        /// </summary>
        private async Task SaveWx()
        {
            await TryToUpdateJobWx();
            // After a removal, CurrentWxSet becomes "0" and no reload is done; after a save it
            // becomes "1" and the weather is reloaded so the stored section shows what was just
            // sent.
            if (SavedWx.city == "Remove")
            {
                await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.RemovedWeatherMsg, AppResources.BtnOkay);
                _Variables.CurrentWxSet = "0";
            } else
            {
                _Variables.CurrentWxSet = "1";
                // Same location order as on page appearing: the cached fix first, then a fresh
                // request.
                var location = await Geolocation.GetLastKnownLocationAsync() ?? await Geolocation.GetLocationAsync();
                if (location != null)
                    await LoadWx(location.Latitude.ToString(CultureInfo.InvariantCulture), location.Longitude.ToString(CultureInfo.InvariantCulture));
                else
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.ErrorGettingLocationMsg, AppResources.BtnOkay);
            }
        }
        /// <summary>
        /// On confirmation the loaded reading in SavedWx is discarded in favour of the "Remove"
        /// marker; only the next LoadWx rebuilds a real record from the service.
        /// </summary>
        private async Task RemoveWx()
        {
            var delPicAnswer = await Application.Current.MainPage.DisplayAlert(AppResources.RemoveWeatherConfirmTitle, AppResources.RemoveWeatherConfirmMsg, AppResources.BtnOkay, AppResources.BtnNo);
            if (delPicAnswer == true)
            {
                SavedWx = new jobSaveWx();
                SavedWx.city = "Remove";
                await SaveWx();
            }
        }
        /// <summary>
        /// Closes the page by popping the modal stack, so this page is expected to have been shown
        /// modally.
        /// </summary>
        private async Task CancelWx()
        {
            await Application.Current.MainPage.Navigation.PopModalAsync();
        }
        #endregion

        #region Try To Methods
        /// <summary>
        /// Any exception from the service is turned into null, which LoadWx reads as no data.
        /// </summary>
        private async Task<List<jobwx>> TryToGetJobWx(string lat, string lon)
        {
            try
            {
                return await _Service.GetJobWxAsync(lat, lon);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Returns null on any failure.
        /// </summary>
        private async Task<byte[]> TryToGetByteArrayWithExtraHeaders(Uri uri)
        {
            try
            {
                return await _Service.GetByteArrayAsyncWithExtraHeaders(uri);
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Sends userid, jobid, jsonWx and syskey as a form-encoded post to the server's
        /// UpdateJobWx endpoint; the reply is not read.
        /// </summary>
        private async Task TryToUpdateJobWx()
        {
            try
            {
                var parameters = new Dictionary<string, string> {
                    {"userid", _Variables.Userid},
                    {"jobid", _Variables.CurrentJobId},
                };
                // The "Remove" marker is sent as an empty jsonWx, and any other record is sent as
                // its JSON serialization.
                if (SavedWx.city == "Remove")
                {
                    parameters["jsonWx"] = "";
                } else
                {
                    parameters["jsonWx"] = JsonConvert.SerializeObject(SavedWx);
                }
                parameters["syskey"] = "SYSTEM_KEY_PLACEHOLDER";
                await _Service.PostAsync(_Variables.GetServerDomain() + "/loginserv.asmx/UpdateJobWx", new FormUrlEncodedContent(parameters));
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UpdateJobWxErrorMsg, AppResources.BtnOkay);
            }
        }
        #endregion
    }
}
