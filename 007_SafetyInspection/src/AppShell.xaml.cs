/*
 * Sets up the app's Shell: it registers page routes, takes shared services from the Splat locator,
 * applies a saved UI language and builds the flyout menu. Menu data goes from the REST service
 * into the local SQLite store in GetMenuHttp. ReLoadMenuFromDB then turns stored entries whose o
 * is 7 or 8 into flyout MenuItems, skipping any title already present. When an exit command is
 * supplied, an "exit" section is placed first, and navigation to "//exit" runs that command.
 * OnNavigating lets "//loading" through once per shell instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyInspection.Helpers;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Views;
using SafetyReports.Resources;
using Sri.Xamarin.Models;
using Sri.Xamarin.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = Xamarin.Forms.MenuItem;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        /// <summary>
        /// Shared session state (user id, account, flags, server domain), read and written across
        /// the shell. It is resolved in the constructor before anything uses it.
        /// </summary>
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;
        /// <summary>
        /// Stays 0 until the first navigation to //loading, then becomes 1. From then on
        /// OnNavigating cancels every navigation to that route.
        /// </summary>
        private int _StartUpAuthChecked = 0;
        /// <summary>
        /// Null when the shell is built by the parameterless constructor. IsCombinedApp, the exit
        /// section and the //exit interception all depend on it being set.
        /// </summary>
        private readonly System.Windows.Input.ICommand _ExitCommand;

        public bool IsCombinedApp => _ExitCommand != null;

        public static AppShell CurrentInstance
        {
            // Yields null when the current Shell is not an AppShell.
            get => Shell.Current as AppShell;
        }

        public AppShell(System.Windows.Input.ICommand exitCommand)
        {
            // Must run first, because MainShell and the XAML resources used later come from the
            // compiled XAML.
            InitializeComponent();
            _ExitCommand = exitCommand;
            
            // Route names here must match the strings that callers pass to GoToAsync. An
            // unregistered name fails to resolve.
            Routing.RegisterRoute($"InspectSubCat", typeof(InspectSubCatPage));
            Routing.RegisterRoute($"InspectSubCatDetail", typeof(InspectSubCatDetailPage));
            Routing.RegisterRoute($"ViewOshaStandard", typeof(ViewOSHAStandard));
            Routing.RegisterRoute($"ViewRecommendation", typeof(ViewRecommendation));
            Routing.RegisterRoute($"InspectObservation", typeof(InspectObservationPage));
            Routing.RegisterRoute($"PhotoDetail", typeof(PhotoDetailPage));
            Routing.RegisterRoute($"InspectSubCatPhotoDetail", typeof(InspectSubCatPhotoDetailPage));
            Routing.RegisterRoute($"SearchPage", typeof(SearchPage));
            Routing.RegisterRoute($"LoginAssistance", typeof(LoginAssistance));
            Routing.RegisterRoute($"RegistrationPage", typeof(RegistrationPage));
            Routing.RegisterRoute($"login", typeof(LoginPage));
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            _RestService = Splat.Locator.Current.GetService<IRestService>();
            _DialogService = Splat.Locator.Current.GetService<IDialogService>();
            // Resets the download counter each time a shell is built.
            _Variables.Downloading = 0;

            LoadMultilingual();

            #region get the menu also at the startup page.
            // GetDefaultMenu is async void, so the constructor returns without waiting for the
            // menu to load.
            GetDefaultMenu();
            #endregion
        }
        /// <summary>
        /// Standalone mode: no exit command, so no exit section is added and //exit is not
        /// intercepted.
        /// </summary>
        public AppShell() : this(null)
        {
        }

        private async void MenuItem_Clicked(System.Object sender, System.EventArgs e)
        {
            // Opens a fixed privacy-policy document through the platform launcher, outside the
            // app.
            await Launcher.OpenAsync(new Uri("http://www.vendor.example/wp-content/uploads/2018/05/PrivacyPolicy2018.pdf"));
        }

        /// <summary>
        /// Fetches the menu, replaces the stored copy, rebuilds the flyout, then either starts the
        /// iOS purchase check or goes home. TryToGetMenu returns an empty list on any failure, so
        /// after a failed fetch the stored menu is still dropped and nothing new is saved.
        /// </summary>
        public async Task GetMenuHttp()
        {
            List<menu> menuObj = await TryToGetMenu();

            #region remove the existing menu and related operation on local sqlite db
            // Drops the table only when rows exist, then pauses 250 ms synchronously before
            // saving.
            if ((await App.Database.GetMenuAsync()).Count > 0) { await App.Database.DropMenuAsync(); Task.Delay(250).Wait(); }
            #endregion

            #region save the menu into local sqlite db
            foreach (menu s in menuObj)
            {
                await App.Database.SaveMenuAsync(s);
            }
            #endregion

            await ReLoadMenuFromDB();

            #region perform the Apple pay related process.
            // The purchase path is taken only when all of these hold: iOS, Userid is not "0", no
            // account (AccountID 0) or a free account, and ApplePay is "1". Returning here skips
            // the navigation home.
            if (Device.RuntimePlatform == Device.iOS && _Variables.Userid != "0")
            {
                if (_Variables.AccountID == 0 || _Variables.IsFree)
                {
                    if (_Variables.ApplePay == "1")
                    {
                        await CheckForInAppPurchase();
                        return;
                    }
                }
            }

            // The casts rely on MainPage being an AppShell and its current page being a
            // BottomTabsPage once //home is reached.
            await GoToAsync($"///home");
            var shell = (Application.Current.MainPage as AppShell);
            var bottomTabs = (shell.CurrentPage as BottomTabsPage);
            bottomTabs.SwitchToTab1();

            // The account-flow check is awaited; HomePage is pushed only for
            // SelectedApp 0.
            if (_Variables.SelectedApp == 0 && await _RestService.IsNewInspectionsAccountCreationFlow())
            {
                // Pushes HomePage onto the stack, then re-targets //home.
                await Application.Current.MainPage.Navigation.PushAsync(new HomePage());
                await GoToAsync($"///home");
            }
            #endregion
        }

        /// <summary>
        /// Picks the menu source. IsValvoToEHS fetches from the server. Otherwise Auth == 1
        /// rebuilds from the stored copy. The exit section is set up first in every case.
        /// </summary>
        async void GetDefaultMenu()
        {
            SetupExitShellItem();

            if (_Variables.IsValvoToEHS)
            {
                await GetMenuHttp();
            }
            //If we are not in a logged in mode (_Variables.Auth == 0) then the default menu is shown
            else if (_Variables.Auth == 1)
            {
                await ReLoadMenuFromDB();
            }
        }

        /// <summary>
        /// Does nothing without an exit command. Matching by title makes repeated calls, from
        /// GetDefaultMenu and from the end of ReLoadMenuFromDB, add the section only once. It is
        /// inserted at index 0, so it appears first in the flyout.
        /// </summary>
        void SetupExitShellItem()
        {
            if (_ExitCommand == null)
                return;

            var exitSection = new ShellSection
            {
                Title = _Variables.IsValvoToEHS ? "Back to EHS Main Menu" : AppResources.MenuBackSafetyMain,
                Icon = "btnSubg.png",
                Route = "exit",
                Style = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle"),
                IsEnabled = true
            };

            // The section gets a HomePage content item; OnNavigating intercepts a navigation
            // target of //exit and runs the exit command instead.
            exitSection.Items.Add(new ShellContent()
            {
                Title = _Variables.IsValvoToEHS ? "Back to EHS Main Menu" : AppResources.MenuBackSafetyMain,
                Content = new HomePage()
            });

            var isAlreadyShowing = false;

            foreach (var item in MainShell.Items)
            {
                // Check if the shell item already exists
                if (item.Title == exitSection.Title)
                    isAlreadyShowing = true;
            }

            if (!isAlreadyShowing)
            {
                var index = 0;
                MainShell.Items.Insert(index, exitSection);
            }
        }

        #region method necessary to handle the various types of menus.
        /// <summary>
        /// Only entries with o of 7 (safety documents) or 8 (inspection history) become flyout
        /// items; other values are skipped. Any exception ends the rebuild silently. An empty store
        /// leaves the flyout unchanged and skips SetupExitShellItem.
        /// </summary>
        public async Task ReLoadMenuFromDB()
        {
            try
            {
                List<menu> menuObj = await App.Database.GetMenuAsync();

                if (menuObj.Count > 0)
                {
                    #region extra item are inserted into the menu
                    // These are declared outside the loop, so they carry over between entries.
                    // durl keeps the a of the most recent o == 8 entry, and an o == 7 item gets
                    // that value as CommandParameter ("" if no 8 entry came before it).
                    var s = "";
                    var im = "";
                    var durl = "";
                    #endregion

                    foreach (menu outerMenuObj in menuObj)
                    {
                        switch (outerMenuObj.o)
                        {
                            case 7:
                                s = _Variables.IsValvoToEHS ? "Document Central" : AppResources.MenuSafetyDoc;
                                im = "inspect_inactive.png";
                                break;
                            case 8:
                                s = AppResources.MenuInspectionHistory;
                                im = "inspect_inactive.png";
                                durl = outerMenuObj.a;
                                break;
                        }

                        if (outerMenuObj.o == 7)
                        {
                            var menuItem = new MenuItem { Text = s, IsDestructive = true, CommandParameter = durl, IconImageSource = im };

                            menuItem.Clicked += async (sender, e) =>
                            {
                                // Request parameters for the document list: the current account
                                // id, a fixed product id "1" and a syskey.
                                var queryValues = 
                                new Dictionary<string, string>()
                                {
                                    { "accountId", _Variables.AccountID.ToString() },
                                    { "productId", "1" },
                                    { "syskey", "SYSKEY_PLACEHOLDER" }
                                };

                                var message = string.Empty;
                                var showMessage = false;
                                // A missing or free account still opens the page, but with a
                                // validation message shown on it.
                                if (_Variables.AccountID == 0 || _Variables.IsFree) {
                                    message = AppResources.SafetyDocsValidateMsg;
                                    showMessage = true;
                                }
                                
                                // A new provider is built on every click, pointing at the
                                // SafetyDocs web method on the current server domain.
                                var itemProvider = new WebServiceSafetyDocItemProvider(_Variables.GetServerDomain() + "/SafetyDocs.asmx/GetActiveSafetyDocs", queryValues);
                               
                                var placeholder = _Variables.IsValvoToEHS ? "Search Document Central" : AppResources.PlaceMenuSearchSafetyDocs;
                                
                                var page = new SafetyDocsPage()
                                {
                                    ShowMessage = showMessage,
                                    Message = message,
                                    SafetyDocProvider = itemProvider,
                                    ShellTitleView = Application.Current.Resources["HeaderTitleGridForSubPages"] as Grid,
                                    PlaceholderText = placeholder
                                };

                                await Application.Current.MainPage.Navigation.PushAsync(page);
                                // Closes the flyout after the page is pushed.
                                Shell.Current.FlyoutIsPresented = false;
                            };

                            var isAlreadyShowing = false;

                            foreach (var item in MainShell.Items)
                            {
                                // Check if the shell item already exists
                                if (item.Title == menuItem.Text)
                                    isAlreadyShowing = true;
                            }

                            if (!isAlreadyShowing)
                            {
                                // Inserts after the titled items. Example: for items [Home,
                                // Inspect, untitled], the count is 2, so the new item lands at
                                // index 2, ahead of the untitled one.
                                var index = MainShell.Items.Where(x => !string.IsNullOrEmpty(x.Title)).Count();
                                MainShell.Items.Insert(index, menuItem);
                            }
                        }

                        if (outerMenuObj.o == 8)
                        {
                            if (outerMenuObj.a.Contains("http://") || outerMenuObj.a.Contains("https://"))
                            {
                                _Variables.UsersHistoryUrl = durl;
                            }

                            var menuItem = new MenuItem { Text = s, IsDestructive = true, IconImageSource = im };

                            menuItem.Clicked += async (sender, e) =>
                            {
                                // Missing or free accounts get an alert instead of the browser.
                                if (_Variables.AccountID == 0 || _Variables.IsFree)
                                {
                                    await _DialogService.DisplayAlert(AppResources.InspectionAlertTitle, AppResources.AccountFreeValidateMsg, AppResources.BtnOkay);
                                }
                                else
                                {
                                    // Opens whatever UsersHistoryUrl holds, which may be a value
                                    // set earlier when the current a was not a web address.
                                    await Launcher.OpenAsync(new Uri(_Variables.UsersHistoryUrl));
                                }
                                Shell.Current.FlyoutIsPresented = false;
                            };
                            var isAlreadyShowing = false;

                            foreach (var item in MainShell.Items)
                            {
                                // Check if the shell item already exists
                                if (item.Title == menuItem.Text)
                                {
                                    // Stops at the first match; the o == 7 branch scans the whole
                                    // list but reaches the same result.
                                    isAlreadyShowing = true;
                                    break;
                                }
                            }

                            if (!isAlreadyShowing)
                            {
                                var index = MainShell.Items.Where(x => !string.IsNullOrEmpty(x.Title)).Count();
                                MainShell.Items.Insert(index, menuItem);
                            }
                        }
                    }
                    // Runs again after the rebuild so the exit section is present; the title check
                    // stops a second copy.
                    SetupExitShellItem();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region methods necessary to check IN APP Purchases for iOS
        public async Task CheckForInAppPurchase()
        {
        }

        /// <summary>
        /// A null result (request failed, alert already shown) returns before the tab switch. A
        /// one-character result is stored as AppMode; "F" and "B" also show an alert, and other
        /// single characters are stored silently. Longer responses are not stored, but the tab
        /// still switches.
        /// </summary>
        async Task processUsersApplePayEventHttp(string mode, string applePay, string eventResponse, string receipts)
        {
            var result = await TryToProcessUsersApplePayEvent(mode, applePay, eventResponse, receipts);

            if (result == null)
                return;

            if (result.Length == 1)
            {
                _Variables.AppMode = result;
                switch (result)
                {
                    case "F":
                        await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.UsersApplePayFullMsg, AppResources.BtnOkay);
                        break;
                    case "B":
                        await _DialogService.DisplayAlert(AppResources.NotificationAlertTitle, AppResources.UsersApplePayFreeMsg, AppResources.BtnOkay);
                        break;
                }
            }
            var shell = (Xamarin.Forms.Application.Current.MainPage as AppShell);
            var bottomTabs = (shell.CurrentPage as BottomTabsPage);
            bottomTabs.SwitchToTab1();
        }
        #endregion

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);

            // Trimmed and lowercased, so the //loading checks ignore case and surrounding spaces.
            var route = args.Target.Location.OriginalString.Trim().ToLower();

            // Returns early, so exit navigations never touch the //loading flag.
            if (_ExitCommand != null && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ExitCommand.Execute(null);
                return;
            }

            if (_StartUpAuthChecked == 1 && route == "//loading")
            {
                args.Cancel();
            }

            if (route == "//loading")
            {
                _StartUpAuthChecked = 1;
            }
        }

        async Task<string> TryToProcessUsersApplePayEvent(string mode, string applePay, string eventResponse, string receipts)
        {
            try
            {
                var values = new Dictionary<string, string>
                {
                    ["syskey"] = "SYSKEY_PLACEHOLDER",
                    ["uuid"] = _Variables.UUID,
                    ["userid"] = _Variables.Userid,
                    ["mode"] = mode,
                    ["applePay"] = applePay,
                    ["eventResponse"] = eventResponse,
                    ["receipts"] = receipts
                };

                // Posts the values as a form to ProcessUsersApplePayEvent. CRLFs are stripped so a
                // single-letter code compares equal to "F" or "B".
                var response = await _RestService.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/ProcessUsersApplePayEvent", values);

                return response.Replace("\r\n", "");
            }
            catch
            {
                // Any exception during the post shows an error alert and yields null.
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.UsersApplePayErrorMsg, AppResources.BtnOkay);

                return null;
            }
        }

        async Task<List<menu>> TryToGetMenu()
        {
            try
            {
                return await _RestService.GetMenuAsync();
            }
            catch
            {
                // Any failure yields an empty list, so GetMenuHttp continues with no entries.
                return new List<menu>();
            }
        }

        void LoadMultilingual()
        {
            // With no saved preference, the current culture is left as is. Otherwise the stored
            // culture name is applied through LocalizationResourceManager.
            if (Preferences.Get("UserPreferedLanguage", null) != null)
            {
                var cultureName = Preferences.Get("UserPreferedLanguage", null);
                LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(cultureName));
            }
        }
    }
}
