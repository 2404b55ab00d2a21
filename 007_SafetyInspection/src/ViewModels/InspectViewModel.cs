/*
 * Drives the inspection tab. Each time the page appears, it sets the spacing of the rating-column
 * header for the platform, language and screen density. It then stops or switches tabs when the
 * user is not authenticated, a download is running or no valid job is chosen. Otherwise it fills
 * header labels and status icons from the shared IVariables state. Job type 6 loads observations
 * and other jobs load categories, from the web service when JobStat is "online" and from the local
 * database otherwise; the safety score and, in app mode "B", server observation stats follow.
 * Choosing a category or observation routes to a detail page through the overridden
 * OnPropertyChanged.
 */
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyInspection.Views;
using SafetyReports.Services;
using SafetyReports.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Forms;
using Xamarin.Essentials;
using Splat;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// Implements IHasListViewModel so the hosting page can hand its list view in through View,
    /// which ScrollToLastCat uses to return to a remembered category after reloading.
    /// </summary>
    public class InspectViewModel : BaseViewModel, IHasListViewModel
    {
        #region Fields

        /// <summary>
        /// Only the service and routing handles can be injected; each falls back to the Splat
        /// locator when null, and the other three always come from the locator.
        /// </summary>
        private readonly IRestService _Service;
        private readonly IRoutingService _Routing;
        private readonly IVariables _Variables;
        private readonly IDialogService _DialogService;
        private readonly INavigation _Navigation;

        private bool _IsTablet;
        private bool _IsPhone;
        private bool _IsOnlineMode;
        private bool _IsNormalInspection;
        private bool _IsNormalInspectionAndOnline;
        private bool _IsAdHocInspection;
        private string _Company;
        private string _Inspection;
        private string _InspectionDate;
        private string _Location;
        private string _SafetyScore;
        /// <summary>
        /// The three status icons start red and are replaced in OnPageAppearing according to the
        /// geo, weather and signature flags.
        /// </summary>
        private string _LocationPinImg = "RedLocationPin.png";
        private string _WXImg = "wxRed.png";
        private string _sigImg = "wxRed.png";
        private string _ObservationsCount;
        private bool _ShowObservationStats;
        private string _ObservationStats;
        private string _NAPoorFairGood;
        /// <summary>
        /// Starts at 10 and becomes 19 on tablets or 12 on phones once an online-connected
        /// appearance finishes loading.
        /// </summary>
        private int _fontSizeToUse = 10;
        private jobcat _SelectedCategory;
        /// <summary>
        /// Holds the category whose j and c values match _Variables.SelectedCatId after a load, so
        /// the list can scroll back to it.
        /// </summary>
        private jobcat _PreviousSelectedCategory;
        private jobobs _SelectedObservation;

        #endregion

        #region Constructor

        public InspectViewModel(IRestService service, IRoutingService routing) : base(routing)
        {
            // The parameterless constructor passes nulls here, so in that case every service comes
            // from the Splat locator.
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            _Navigation = Locator.Current.GetService<INavigation>();

            Categories = new ObservableCollection<jobcat>();
            Observations = new ObservableCollection<jobobs>();

            // Command takes an Action, so each async operation is wrapped in an async lambda; the
            // command does not await or return the task.
            EditCommand = new Command(async () => await EditInspection());
            SubmitCommand = new Command(SubmitInspection);

            SearchCommand = new Command(async () => await SearchCategories());

            GeoCommand = new Command(async () => await Geo());
            WxCommand = new Command(async () => await Wx());
            SigCommand = new Command(async () => await Sig());
            NewObsCommand = new Command(async () => await NewObs());
        }

        public InspectViewModel() : this(null, null)
        {

        }

        #endregion
        
        #region Interactables
        /// <summary>
        /// Set by the hosting page; ScrollToLastCat dereferences its LView, so it must be assigned
        /// before categories load whenever a remembered category matches.
        /// </summary>
        public IHasListView View { get; set; }
        public static jobobs UpdatedItemFromObservationPage { get; set; }
        public bool IsTablet
        {
            get { return _IsTablet; }
            set { SetProperty(ref _IsTablet, value); }
        }
        public bool IsPhone
        {
            get { return _IsPhone; }
            set { SetProperty(ref _IsPhone, value); }
        }
        public bool IsOnlineMode
        {
            get { return _IsOnlineMode; }
            set { SetProperty(ref _IsOnlineMode, value); }
        }
        public bool IsNormalInspection
        {
            get { return _IsNormalInspection; }
            set { SetProperty(ref _IsNormalInspection, value); }
        }
        public bool IsNormalInspectionAndOnline
        {
            get { return _IsNormalInspectionAndOnline; }
            set { SetProperty(ref _IsNormalInspectionAndOnline, value); }
        }
        public bool IsAdHocInspection
        {
            get { return _IsAdHocInspection; }
            set { SetProperty(ref _IsAdHocInspection, value); }
        }
        public string Company
        {
            get { return _Company; }
            set { SetProperty(ref _Company, value); }
        }
        public string Inspection
        {
            get { return _Inspection; }
            set { SetProperty(ref _Inspection, value); }
        }
        public string InspectionDate
        {
            get { return _InspectionDate; }
            set { SetProperty(ref _InspectionDate, value); }
        }
        public string Location
        {
            get { return _Location; }
            set { SetProperty(ref _Location, value); }
        }
        public string SafetyScore
        {
            get { return _SafetyScore; }
            set { SetProperty(ref _SafetyScore, value); }
        }
        public string LocationPinImg
        {
            get { return _LocationPinImg; }
            set { SetProperty(ref _LocationPinImg, value); }
        }
        public string WXImg
        {
            get { return _WXImg; }
            set { SetProperty(ref _WXImg, value); }
        }
        public string SigImg
        {
            get { return _sigImg; }
            set { SetProperty(ref _sigImg, value); }
        }
        public string ObservationsCount
        {
            get { return _ObservationsCount; }
            set { SetProperty(ref _ObservationsCount, value); }
        }
        public bool ShowObservationStats
        {
            get { return _ShowObservationStats; }
            set { SetProperty(ref _ShowObservationStats, value); }
        }
        public string ObservationStats
        {
            get { return _ObservationStats; }
            set { SetProperty(ref _ObservationStats, value); }
        }
        /// <summary>
        /// Header listing the NA, Poor, Fair and Good labels, with spacing chosen per platform,
        /// language and density so the words sit over their rating columns.
        /// </summary>
        public string NAPoorFairGood
        {
            get { return _NAPoorFairGood; }
            set { SetProperty(ref _NAPoorFairGood, value); }
        }
        public ObservableCollection<jobcat> Categories { get; }
        /// <summary>
        /// Assigning a non-null category starts navigation in OnPropertyChanged; null is ignored
        /// there.
        /// </summary>
        public jobcat SelectedCategory
        {
            get { return _SelectedCategory; }
            set { SetProperty(ref _SelectedCategory, value); }
        }
        public jobcat PreviousSelectedCategory
        {
            get { return _PreviousSelectedCategory; }
            set { SetProperty(ref _PreviousSelectedCategory, value); }
        }
        public ObservableCollection<jobobs> Observations { get; }
        /// <summary>
        /// Assigning a non-null observation opens the observation page via OnPropertyChanged.
        /// </summary>
        public jobobs SelectedObservation
        {
            get { return _SelectedObservation; }
            set { SetProperty(ref _SelectedObservation, value); }
        }
        public int FontSizeToUse
        {
            get { return _fontSizeToUse; }
            set { SetProperty(ref _fontSizeToUse, value); }
        }
        #endregion

        #region Commands

        public Command EditCommand { get; }
        public Command SubmitCommand { get; }
        public Command SearchCommand { get; }
        public Command GeoCommand { get; }
        public Command WxCommand { get; }
        public Command SigCommand { get; }
        public Command NewObsCommand { get; }

        #endregion



        #region Methods

        /// <summary>
        /// Runs on every appearance; the whole body sits inside one try, so any failure only clears
        /// IsBusy and leaves whatever was already filled on screen.
        /// </summary>
        protected override async Task OnPageAppearing()

        {
            
            try
            {
                IsAdHocInspection = false;
                ShowObservationStats = false;
                // The platform name is lower-cased before comparing, so "Android" matches.
                if (DeviceInfo.Platform.ToString().ToLower() == "android")
                {
                    if (_Variables.IsTablet())
                    {
                        NAPoorFairGood = " " + AppResources.LblNA + "  " + AppResources.LblPoor + "  " + AppResources.LblFair + "  " + AppResources.LblGood + " ";
                        IsTablet = true;
                        IsPhone = false;
                    }
                    else if (Preferences.Get("UserPreferedLanguage", null) != null && Preferences.Get("UserPreferedLanguage", null) == "es")
                    {
                        // Spanish phones, keyed on the stored "UserPreferedLanguage" value "es",
                        // get their own spacing because the labels differ in length.
                        NAPoorFairGood = AppResources.LblNA + "   " + AppResources.LblPoor + "   " + AppResources.LblFair + "  " + AppResources.LblGood + "   ";
                        IsTablet = false;
                        IsPhone = true;
                    }
                    else
                    {
                        NAPoorFairGood = AppResources.LblNA + "      " + AppResources.LblPoor + "       " + AppResources.LblFair + "      " + AppResources.LblGood + "    ";
                        IsTablet = false;
                        IsPhone = true;
                    }
                }
                else
                {
                    if (_Variables.IsTablet())
                    {
                        NAPoorFairGood = AppResources.LblNA + " " + AppResources.LblPoor + " " + AppResources.LblFair + " " + AppResources.LblGood;
                        IsTablet = true;
                        IsPhone = false;
                    }
                    else
                    {
                        var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
                        // Non-tablet devices on other platforms choose spacing by screen density:
                        // exactly 1.0 and 2.0 get padded layouts, and any other density, for
                        // example 3.0, gets single spaces.
                        if (mainDisplayInfo.Density == 1.0)
                        {
                            NAPoorFairGood = " " + AppResources.LblNA + "    " + AppResources.LblPoor + "    " + AppResources.LblFair + "   " + AppResources.LblGood + "  ";
                        }
                        else if (mainDisplayInfo.Density == 2.0)
                        {
                            NAPoorFairGood = AppResources.LblNA + "    " + AppResources.LblPoor + "    " + AppResources.LblFair + "    " + AppResources.LblGood + "  ";
                        }
                        else
                        {
                            NAPoorFairGood = AppResources.LblNA + " " + AppResources.LblPoor + " " + AppResources.LblFair + " " + AppResources.LblGood;
                        }
                        IsTablet = false;
                        IsPhone = true;
                    }
                }
                // The shell and its bottom tabs are fetched up front because several branches
                // below switch tabs; both casts assume the main page is an AppShell currently
                // showing a BottomTabsPage.
                var parentShell = Xamarin.Forms.Application.Current.MainPage as AppShell;
                var tabbedPage = parentShell.CurrentPage as BottomTabsPage;
                // With Auth 0 nothing is loaded, although the layout flags set above still apply.
                if (_Variables.Auth == 0)
                {
                    return;
                }
                // While Downloading is 1 the user is alerted and moved to tab 5 instead of the job
                // loading.
                if (_Variables.Downloading == 1)
                {
                    await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.InspectionDownloadingAlertMsg, AppResources.BtnOkay);
                    tabbedPage.SwitchToTab5();
                    return;
                }
                // Only when the Inspect tab is the one showing, job id 0, or a negative id while
                // online, alerts and sends the user to tab 1; execution then continues rather than
                // returning. A non-numeric CurrentJobId makes int.Parse throw into the catch
                // below.
                if (tabbedPage.CurrentPage.Title == AppResources.BottomMenuInspect)
                {
                    if (int.Parse(_Variables.CurrentJobId) == 0 || (int.Parse(_Variables.CurrentJobId) < 0 && _Variables.JobStat == "online"))
                    {
                        await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.InspSelectValidateMsg, AppResources.BtnOkay);
                        tabbedPage.SwitchToTab1();
                    }
                }
                // An id of -999 is consumed once: it is reset to "0" and this appearance loads
                // nothing.
                if (int.Parse(_Variables.CurrentJobId) == -999)
                {
                    _Variables.CurrentJobId = "0";
                    return;
                }
                // All loading is gated on HasNetwork(true), including offline jobs that only read
                // the local database.
                if (await _Variables.HasNetwork(true))
                {
                    IsBusy = true;
                    Company = AppResources.LblCompany + ": " + _Variables.CurrentCompany;
                    Inspection = AppResources.LblInspectionName + ": " + _Variables.CurrentJobName;
                    InspectionDate = AppResources.LblInspDate + ": " + _Variables.DueDate;
                    Location = AppResources.LblLocationDescr + ".: " + _Variables.CurrentLocation;
                    // Each flag is compared with the string "1"; any other value, including null,
                    // keeps the red icon.
                    if (_Variables.CurrentGeoSet == "1")
                    {
                        LocationPinImg = "GreenLocationPin.png";
                    }
                    else
                    {
                        LocationPinImg = "RedLocationPin.png";
                    }
                    if (_Variables.CurrentWxSet == "1")
                    {
                        WXImg = "wxGreen.png";
                    }
                    else
                    {
                        WXImg = "wxRed.png";
                    }
                    if (_Variables.CurrentSignatureSet == "1")
                    {
                        SigImg = "greensignature.png";
                    }
                    else
                    {
                        SigImg = "redsignature.png";
                    }
                    // Job type 6 shows the ad-hoc layout with observations instead of categories;
                    // the base appearance logic and the list load run concurrently.
                    if (_Variables.CurrentJobType == 6)
                    {
                        IsNormalInspection = false;
                        IsNormalInspectionAndOnline = false;
                        IsAdHocInspection = true;
                        await Task.WhenAll(base.OnPageAppearing(), LoadObservations());
                    }
                    else
                    {
                        IsNormalInspection = true;
                        // IsNormalInspectionAndOnline is only ever true for non-ad-hoc jobs in the
                        // online state.
                        if (_Variables.JobStat == "online")
                        {
                            IsNormalInspectionAndOnline = true;
                        }
                        else
                        {
                            IsNormalInspectionAndOnline = false;
                        }
                        IsAdHocInspection = false;
                        await Task.WhenAll(base.OnPageAppearing(), LoadCategories());
                    }
                    // The score is loaded after the list, and before the online flag, font size
                    // and stats are set.
                    await LoadJobSummary();
                    if (_Variables.JobStat == "online")
                    {
                        IsOnlineMode = true;
                    }
                    else
                    {
                        IsOnlineMode = false;
                    }
                    if (_Variables.IsTablet())
                    {
                        FontSizeToUse = 19;
                    }
                    else
                    {
                        FontSizeToUse = 12;
                    }
                    // App mode "B" fetches observation stats from the server; any other mode
                    // clears and hides them.
                    if (_Variables.AppMode == "B")
                    {
                        await CheckAppModeStats();
                    }
                    else
                    {
                        ObservationStats = "";
                        ShowObservationStats = false;
                    }
                    IsBusy = false;
                }
            }
            catch (Exception)
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Overrides every property-change notification; because it is async void, a setter returns
        /// before the navigation it triggers has finished.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedCategory) && SelectedCategory != null)
            {
                IsBusy = true;
                // The name and the m value are URL-encoded so spaces or ampersands cannot break
                // the query, while c and jc are inserted as they are; for example c 12, jc 40 and
                // name "Fire Exits" give
                // InspectSubCat?catId=12&jobCatId=40&name=Fire+Exits&comment=...
                await _Routing.NavigateTo(string.Format("{0}?catId={1}&jobCatId={2}&name={3}&comment={4}", "InspectSubCat", SelectedCategory.c, SelectedCategory.jc, HttpUtility.UrlEncode(SelectedCategory.n), HttpUtility.UrlEncode(SelectedCategory.m)));
                // Stored as "<jobId>~<c>" once navigation returns, matching the j~c key that
                // LoadCategories builds for each category so the list can scroll back to it.
                _Variables.SelectedCatId = _Variables.CurrentJobId + "~" + SelectedCategory.c.ToString();
                IsBusy = false;
            }
            else if (propertyName == nameof(SelectedObservation) && SelectedObservation != null)
            {
                IsBusy = true;
                // The observation reaches the next page through a static property rather than the
                // route, so it must be set before navigating.
                InspectObservationViewModel.PassedSelectedItem = SelectedObservation;
                await _Routing.NavigateTo("InspectObservation");
                IsBusy = false;
            }
        }

        private async Task EditInspection()
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new EditInspectionPage());
        }

        /// <summary>
        /// Only switches to tab 4; nothing is sent from here.
        /// </summary>
        private void SubmitInspection()
        {
            var parentShell = Xamarin.Forms.Application.Current.MainPage as AppShell;
            var tabbedPage = parentShell.CurrentPage as BottomTabsPage;
            tabbedPage.SwitchToTab4();
        }

        private async Task SearchCategories()
        {
            await _Routing.NavigateTo("SearchPage");
        }


        private async Task Geo()
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new GeoLocationPage());
        }

        private async Task Wx()
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new WeatherPage());
        }

        private async Task Sig()
        {
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushModalAsync(new SignaturePage());
        }

        private async Task NewObs()
        {
            // A blank observation with "0" ids, ii "-1" and pf "f" is handed over the same way a
            // selected one is, so the observation page opens empty.
            InspectObservationViewModel.PassedSelectedItem = new jobobs
            {
                jcid = "0",
                cid = "0",
                scid = "0",
                ii = "-1",
                obsd = "",
                obs = "",
                rec = "",
                pf = "f",
                ic = "",
                sr = "",
                cf = "",
                scl = ""
            };
            await _Routing.NavigateTo("InspectObservation");
        }

        /// <summary>
        /// Online jobs take the score from the server summary and offline jobs compute it from
        /// local sub-category rows; both paths store the bare number in _Variables.CurrentJobScore
        /// and a labelled percentage in SafetyScore.
        /// </summary>
        private async Task LoadJobSummary()
        {
            if (_Variables.JobStat == "online")
            {
                List<jobsummary> gotJobsummaryList = await TryToGetJobSummary();
                // An empty summary, or a failed call for which TryToGetJobSummary returns null
                // after alerting, defaults the score to 100.
                if (gotJobsummaryList == null || !gotJobsummaryList.Any())
                {
                    _Variables.CurrentJobScore = "100";
                    SafetyScore = AppResources.LblSafetyScore + ": " + "100%";
                    return;
                }
                else
                {
                    // Each entry's s is parsed with the current culture and rounded half-to-even
                    // to a whole number, so "87.5" becomes 88 and "86.5" becomes 86; with several
                    // entries the last one's value remains.
                    foreach (var jobsummary in gotJobsummaryList)
                    {
                        SafetyScore = Math.Round(decimal.Parse(jobsummary.s)).ToString();
                    }
                    _Variables.CurrentJobScore = SafetyScore;
                    SafetyScore = AppResources.LblSafetyScore + ": " + SafetyScore + "%";
                }
            }
            else
            {
                // Reads i, p, f and ip from every jobsubcat row of the current job.
                List<subCatDisplay> subCatDisplayList = await App.Database.QueryJobSubCatDisplayTable("SELECT i, p, f, ip FROM jobsubcat WHERE mj = ?", _Variables.CurrentJobId.ToString());
                double passCnt = 0;
                double failCnt = 0;
                double stopCnt = 0;
                double gp3050Cnt = 0;
                double sharesPct = 0;
                //loop through the list to count pass and failed for score
                foreach (var eachCategoryItem in subCatDisplayList)
                {
                    // Job mode "0" counts one pass or fail per row from i being "P" or "F"; mode
                    // "1" sums the p and f counts; any other mode leaves both counts at zero.
                    if (_Variables.CurrentJobMode == "0")
                    {
                        if (eachCategoryItem.i != "")
                        {
                            if (eachCategoryItem.i == "P")
                            {
                                passCnt = passCnt + 1;
                            }
                            else if (eachCategoryItem.i == "F")
                            {
                                failCnt = failCnt + 1;
                            }
                        }
                    }
                    else if (_Variables.CurrentJobMode == "1")
                    {
                        passCnt = passCnt + int.Parse(eachCategoryItem.p);
                        failCnt = failCnt + int.Parse(eachCategoryItem.f);
                    }
                    // Regardless of mode, rows with ip 4 later subtract 5 points each and rows
                    // with ip 5 add 10 each; an ip that is not an integer throws out to
                    // OnPageAppearing's catch.
                    if (int.Parse(eachCategoryItem.ip) == 4)
                    {
                        stopCnt = stopCnt + 1;
                    }
                    else if (int.Parse(eachCategoryItem.ip) == 5)
                    {
                        gp3050Cnt = gp3050Cnt + 1;
                    }
                }
                //calculate the score
                if (passCnt + failCnt > 0)
                {
                    // Example: 8 passes, 2 fails, one ip-4 row and one ip-5 row give 8/10*100 =
                    // 80, then 80 - 5 + 10 = 85. With no passes or fails the adjustments are
                    // skipped and the score stays 0; nothing caps the top, so 10 passes plus one
                    // ip-5 row yield 110.
                    sharesPct = passCnt / (passCnt + failCnt);
                    sharesPct = sharesPct * 100;
                    sharesPct = sharesPct - (stopCnt * 5) + (gp3050Cnt * 10);
                }
                // Many ip-4 rows can push the result below zero, which is clamped to 0.
                if (sharesPct < 0)
                {
                    sharesPct = 0;
                }
                // Rounded to two decimals, so 2 passes out of 3 show as 66.67.
                sharesPct = Math.Round(sharesPct, 2);
                _Variables.CurrentJobScore = sharesPct.ToString();
                SafetyScore = AppResources.LblSafetyScore + ": " + sharesPct.ToString() + "%";
            }
        }

        /// <summary>
        /// Scrolls without animation so the remembered category sits at the top; nothing happens
        /// when no category matched.
        /// </summary>
        private void ScrollToLastCat()
        {
            if (PreviousSelectedCategory != null)
            {
                View.LView.ScrollTo(PreviousSelectedCategory, ScrollToPosition.Start, false);
            }
        }

        /// <summary>
        /// A null result means the request failed and was already reported, so the current stats
        /// stay as they were; otherwise CRLF pairs are removed and an empty result hides the stats.
        /// </summary>
        private async Task CheckAppModeStats()
        {
            string gotStats = await TryToCheckAppModeStats();
            if (gotStats == null)
            {
                return;
            }
            else
            {
                gotStats = gotStats.Replace("\r\n", "");
                ObservationStats = gotStats;
                if (gotStats != "")
                {
                    ShowObservationStats = true;
                }
                else
                {
                    ShowObservationStats = false;
                }
            }
        }

        /// <summary>
        /// Both branches clear the list before loading, so an empty result leaves it empty, and the
        /// early returns also skip ScrollToLastCat. Exceptions are swallowed, leaving whatever was
        /// added before the failure.
        /// </summary>
        private async Task LoadCategories()
        {
            try
            {
                if (_Variables.JobStat == "online")
                {
                    Categories.Clear();
                    var gotCatAsyncList = await _Service.GetCategoriesAsync();
                    if (gotCatAsyncList == null || !gotCatAsyncList.Any())
                    {
                        return;
                    }
                    else
                    {
                        foreach (var cat in gotCatAsyncList)
                        {
                            Categories.Add(cat);
                            // PreviousSelectedCategory is only assigned on a match and never reset
                            // here, so a value from an earlier load survives when nothing matches.
                            if (_Variables.SelectedCatId == cat.j.ToString() + "~" + cat.c.ToString())
                            {
                                PreviousSelectedCategory = cat;
                            }
                        }
                    }
                }
                else
                {
                    Categories.Clear();
                    // Offline categories come from the local jobcat table for the current job,
                    // ordered by t.
                    var gotCatAsyncList = await App.Database.QueryJobCatTable("SELECT  mj, c, n, r, j, jc, m, i, t FROM jobcat WHERE mj = ? ORDER BY t", _Variables.CurrentJobId.ToString());
                    if (gotCatAsyncList == null || !gotCatAsyncList.Any())
                    {
                        return;
                    }
                    else
                    {
                        foreach (var cat in gotCatAsyncList)
                        {
                            Categories.Add(cat);
                            if (_Variables.SelectedCatId == cat.j.ToString() + "~" + cat.c.ToString())
                            {
                                PreviousSelectedCategory = cat;
                            }
                        }
                    }
                }
                ScrollToLastCat();
            }
            catch
            {
            }
        }

        private async Task LoadObservations()
        {
            try
            {
                // The count label is reset first and only updated at the end, so an empty result
                // or an exception leaves it at 0.
                ObservationsCount = AppResources.LblObservations + ": " + "0";
                if (_Variables.JobStat == "online")
                {
                    Observations.Clear();
                    List<jobobs> observationsAsyncList = await _Service.GetObservationsAsync();
                    if (observationsAsyncList == null || !observationsAsyncList.Any())
                    {                        
                        return;
                    }
                    else
                    {
                        observationsAsyncList.ForEach(j => Observations.Add(j));
                    }
                }
                else
                {
                    Observations.Clear();
                    // Offline observations are built from jobsubcat rows with ii descending; the
                    // query aliases ic to obs, i to pf, iv to ic, ip to sr and udfOne to cf to
                    // fill jobobs.
                    List<jobobs> subcatAsyncList = await App.Database.QueryJobObsTable("SELECT '0' AS jcid, jobsubcat.c AS cid, jobsubcat.s AS scid, jobsubcat.ii, jobsubcat.ic AS obs, jobsubcat.i AS pf, jobsubcat.iv AS ic, jobsubcat.ip AS sr, jobsubcat.udfOne AS cf, jobsubcat.scl FROM jobsubcat WHERE jobsubcat.mj = ? ORDER BY jobsubcat.ii DESC", _Variables.CurrentJobId.ToString());
                    if (subcatAsyncList == null || !subcatAsyncList.Any())
                    {                        
                        return;
                    }
                    else
                    {
                        foreach (var job in subcatAsyncList)
                        {
                            jobobs job2 = job;
                            // A stored obs of the form "text~rec" is split at the tilde: the first
                            // part fills obs and obsd, the second fills rec, so "Blocked
                            // exit~Clear it" gives obs "Blocked exit" and rec "Clear it". Text
                            // after a second tilde is dropped, and without a tilde rec is empty.
                            if (job.obs.Contains("~"))
                            {
                                string[] nums = job.obs.Split('~');
                                job2.obs = nums[0];
                                job2.obsd = nums[0];
                                job2.rec = nums[1];
                            }
                            else
                            {
                                job2.obs = job.obs;
                                job2.obsd = job.obs;
                                job2.rec = "";
                            }
                            Observations.Add(job2);
                        }
                    }
                }
                // The count reflects the items just added, since the list was cleared before
                // loading.
                ObservationsCount = AppResources.LblObservations + ": " + Observations.Count().ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Turns any service failure into an alert plus null, which LoadJobSummary treats like an
        /// empty summary.
        /// </summary>
        private async Task<List<jobsummary>> TryToGetJobSummary()
        {
            try
            {
                return await _Service.GetJobSummaryAsync();
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.NetworkErrorAlertTitle, AppResources.JobSummaryErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        /// <summary>
        /// Posts the form fields to CheckAppModeStats on the configured server domain and returns
        /// the raw response text; any failure shows an alert and returns null.
        /// </summary>
        private async Task<string> TryToCheckAppModeStats()
        {
            try
            {
                Dictionary<string, string> asyncValues = new Dictionary<string, string>();
                asyncValues["syskey"] = "YOUR_SYSTEM_KEY";
                asyncValues["uuid"] = _Variables.UUID;
                asyncValues["userid"] = _Variables.Userid;
                asyncValues["setting"] = "ObservationStats";
                asyncValues["jobid"] = _Variables.CurrentJobId;
                asyncValues["catid"] = "0";
                return await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/CheckAppModeStats", asyncValues);
            }
            catch
            {
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.AppModeStatsErrorMsg, AppResources.BtnOkay);
                return null;
            }
        }

        #endregion
    }
}
