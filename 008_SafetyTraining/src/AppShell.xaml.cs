/*
 * Builds and maintains the app's navigation shell: the constructor resolves services, installs a
 * built-in flyout menu, registers routes, subscribes as an observer and applies the saved
 * language. GetMenuHttp fetches the menu from the server, stores it in the menu database and calls
 * ReLoadMenuFromDB, which clears the shell and rebuilds its flyout items from the stored rows.
 * SetupLoginShellItem and SetupExitShellItem run after every build, so the login page and the
 * optional exit item are present whichever menu is shown. OnNavigating runs on every route change:
 * it turns the exit route into the injected command and cancels navigation while authentication is
 * blocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Sri.Xamarin.Models;
using SafetyTraining.Models;
using SafetyTraining.Views;
using SafetyTraining.Services;
using SafetyTraining.ViewModels;
using static SafetyTraining.DI;
using SafetyTraining.LocalizationResources;
using Sri.Xamarin.Services;
using SafetyTraining.Helpers;
using static SafetyTraining.Constants.VersionConstant;
using System.Globalization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyTraining
{
    public partial class AppShell : Shell, IObserver<IDataProvider>
    {
        readonly IVariables _Variables;
        readonly IRestService _RestService;
        readonly IMenuItemDatabase _MenuItemDatabase;
        readonly IDialogService _DialogService;
        readonly ICommand _ExitCommand;
        /// <summary>
        /// Startup flag: 0 until a navigation to "//loading" that cannot be cancelled has happened,
        /// then 1; after that OnNavigating cancels any cancelable return to the loading page.
        /// </summary>
        int _StartUpAuthChecked;
        /// <summary>
        /// Starts true and is read when rebuilding the menu; while it is true, every stored item is
        /// shown, including those marked OnlineOnly.
        /// </summary>
        bool _IsOnline = true;

        public AppShell (ICommand exitCommand)
        {
            // InitializeComponent must run first because the menu setup below works on
            // MainShell.Items, and the services must be resolved before GetDefaultMenu because
            // SetupExitShellItem reads _Variables.
            InitializeComponent();
            _ExitCommand = exitCommand;
            _Variables = GetService<IVariables>();
            _RestService = GetService<IRestService>();
            _MenuItemDatabase = GetService<IMenuItemDatabase>();
            _DialogService = GetService<IDialogService>();
            GetDefaultMenu();
            Routing.RegisterRoute("createnew", typeof(CreateNewMeetingPage));
            Routing.RegisterRoute("edit", typeof(EditPage));
            Routing.RegisterRoute("///registration", typeof(RegistrationPage));
            Routing.RegisterRoute("///loginassistance", typeof(LoginAssistance));
            Routing.RegisterRoute("///login", typeof(LoginPage));

            GetService<IDataProviderObservable>().Subscribe(this);

            LoadMultilingual();
        }

        /// <summary>
        /// With a null exit command no exit item is added and OnNavigating never treats "//exit"
        /// specially.
        /// </summary>
        public AppShell () : this(null) { }

        public async Task GetUserSettingsHttp ()
        {
            try {
                var result = await _RestService.GetUserSettings();
                // On failure the alert is shown and CanStartNewTrainings keeps its previous value.
                _Variables.CanStartNewTrainings = result.CanStartNewTrainings;
            } catch (Exception) {
                await _DialogService.DisplayAlert(string.Empty, AppResources.ServerErrorMsg, AppResources.BtnOK);
            }
        }

        public async Task GetMenuHttp ()
        {
            // Starts as an empty list so that after a failed request the save loop below stores
            // nothing.
            List<SafetyTraining.Models.MenuItem> menuObj = new List<SafetyTraining.Models.MenuItem>();
            bool menuFetched = false;
            try {
                menuObj = await _RestService.GetMenuAsync();
                menuFetched = true;
            } catch (Exception) {
                await _DialogService.DisplayAlert(string.Empty, AppResources.ServerErrorMsg, AppResources.BtnOK);
            }

            // The stored menu is replaced only when the request succeeded; when it failed the
            // stored menu is kept and ReLoadMenuFromDB rebuilds the shell from it.
            if (menuFetched && (await _MenuItemDatabase.GetAllMenuItems()).Count > 0) {
                await _MenuItemDatabase.DeleteAllMenuItems();
            }
            foreach (var item in menuObj) {
                await _MenuItemDatabase.Save(item);
            }

            // Runs whether or not the request succeeded; if the database holds no items, the shell
            // keeps the menu it already has. The app then always navigates to the Toolbox Talks
            // page.
            await ReLoadMenuFromDB();
            await GoToAsync("///toolboxtalks");
        }

        void GetDefaultMenu ()
        {
            Page page = null;
            string title = "";
            string route = "";
            string icon = "";

            // Each pass inserts at index 0, so the second item ends up in front of the first. The
            // result is Toolbox Talks, then Settings, with login appended after them and the exit
            // item, if any, placed before them.
            for (int i = 1; i <= 2; i++) {
                switch (i) {
                case 1:
                    page = new SettingsPage();
                    title = AppResources.MenuSettings;
                    route = "Settings";
                    icon = "icon_about.png";
                    break;
                case 2:
                    page = GetMainPageInstance();
                    title = AppResources.MenuToolboxTalks;
                    route = "toolboxtalks";
                    icon = "icon_feed.png";
                    break;
                }

                var fitem = new FlyoutItem { Title = title, Icon = icon };
                var section = fitem.Items;
                section.Add(new ShellContent {
                    Route = route,
                    Content = page,
                });

                this.Items.Insert(0, fitem);
            }

            SetupLoginShellItem();
            SetupExitShellItem();
        }

        void SetupExitShellItem ()
        {
            // The exit item depends entirely on the injected command; without one the menu has no
            // way to leave the app.
            if (_ExitCommand is null)
                return;

            var exitItem = new ShellSection {
                Title = _Variables.IsValvoToEHS ? AppResources.MenuBackEHSMain : AppResources.MenuBackSafetyMain,
                Icon = "btnSubg.png",
                Route = "exit",
                IsEnabled = true
            };

            exitItem.Items.Add(new ShellContent {
                Content = GetMainPageInstance()
            });

            // Duplicates are detected by title, so repeated rebuilds do not add a second exit item
            // when one with the same title is already in the shell.
            bool alreadyAdded = false;
            foreach (ShellItem shellItem in MainShell.Items) {
                if (shellItem.Title == exitItem.Title) {
                    alreadyAdded = true;
                }
            }
            if (!alreadyAdded) {
                // Always inserted at the top of the flyout, ahead of every menu item.
                int index = 0;
                MainShell.Items.Insert(index, exitItem);
            }
        }

        void SetupLoginShellItem ()
        {
            var fitem = new FlyoutItem();
            var section = fitem.Items;
            section.Add(new ShellContent {
                Route = "login",
                Content = new LoginPage(),
            });

            bool isItemAdded = false;
            // Taken before the insert, so the login item goes at the end of the current list.
            int lastShellItemIndex = MainShell.Items.Count();

            foreach (ShellItem shellItem in MainShell.Items) {
                if (shellItem.Route == fitem.Route) {
                    isItemAdded = true;
                }
            }

            if (!isItemAdded) {
                MainShell.Items.Insert(lastShellItemIndex, fitem);
            }
        }

        Page GetMainPageInstance () => new MeetingsListPage();

        public async Task ReLoadMenuFromDB ()
        {
            // An empty store leaves the shell unchanged, so the default menu or the last built
            // menu stays in place.
            var Menu = await _MenuItemDatabase.GetAllMenuItems();
            if (Menu.Count > 0) {
                Menu = CustomMenuReorder(Menu);

                // The shell is cleared and rebuilt in database order, except that
                // CustomMenuReorder has moved Settings to the end.
                MainShell.Items.Clear();
                Page page = null;
                string title = "";
                string route = "";
                string icon = "";
                foreach (var item in Menu) {
                    // An item with OnlineOnly of 0 or below is always shown; a positive value
                    // hides it whenever _IsOnline is false.
                    if (item.OnlineOnly <= 0 || _IsOnline) {
                        // Reset on every item so that an unrecognised Action leaves the title
                        // empty, and the check below then skips that item.
                        title = "";
                        route = "";
                        icon = "";
                        switch (item.Action) {
                        case "settings":
                            page = new SettingsPage();
                            // A title equal to the English default is swapped for the localized
                            // resource string; any custom title from the server is shown as given.
                            title = item.Title == "Settings" ? AppResources.MenuSettings : item.Title;

                            route = "settings";
                            icon = "icon_about.png";
                            break;
                        case "toolboxtalks":
                            page = GetMainPageInstance();
                            title = item.Title == "Toolbox Talks" ? AppResources.MenuToolboxTalks : item.Title;
                            route = "toolboxtalks";
                            icon = "icon_feed.png";
                            break;
                        case "employeetraining":
                            page = new TrainingTrackingPage();
                            title = item.Title == "Training Tracking" ? AppResources.MenuTrainingTracking : item.Title;
                            route = "employeetraining";
                            icon = "icon_feed.png";
                            break;
                        case "manageusers":
                            page = new ManageUsersPage();
                            title = item.Title == "Manage Employees" ? AppResources.MenuManageEmployees : item.Title;
                            route = "manageusers";
                            icon = "icon_feed.png";
                            break;
                        case "docs":
                            // The Docs item ignores the stored title; both its title and its
                            // search placeholder come from resources, chosen by IsValvoToEHS.
                            var placehldr = _Variables.IsValvoToEHS ? AppResources.PholderSearchDocumentCentral : AppResources.PholderSearchSafetyDocs;
                            title = _Variables.IsValvoToEHS ? AppResources.MenuDocumentCentral : AppResources.MenuSafetyDocs;

                            var docParams = new Dictionary<string, string> {
                                    {"accountId", (_Variables.AccountID).ToString()},
                                    {"productId","3"},
                                    {"syskey", "YOUR_SYSKEY"}
                                };

                            // The docs page loads its items through this provider from the
                            // safety-docs URL, using the parameters above as the query values.
                            var Provider = new WebServiceSafetyDocItemProvider(SafetyTraining.Services.RestService.SafetyDocsUrl, docParams);
                            page = new Sri.Xamarin.Pages.SafetyDocsPage() {
                                SafetyDocProvider = Provider,
                                ShellTitleView = Application.Current.Resources["HeaderTitleGridSafetyDocs"] as Grid,
                                PlaceholderText = placehldr
                            };
                            route = "docs";
                            icon = "icon_feed.png";
                            break;
                        }
                        if (!string.IsNullOrEmpty(title)) {
                            var fitem = new FlyoutItem { Title = title, Icon = icon };
                            var section = fitem.Items;
                            section.Add(new ShellContent {
                                Route = route,
                                Content = page,
                            });

                            this.Items.Add(fitem);
                        }
                    }
                }
                // Clear removed the login item and the exit item, so both are added back after
                // every rebuild.
                SetupLoginShellItem();
                SetupExitShellItem();
            }
        }

        protected override void OnNavigating (ShellNavigatingEventArgs args)
        {
            // The injected command handles the exit route in place of normal navigation, so
            // base.OnNavigating is not called for it.
            if (_ExitCommand != null && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0) {
                _ExitCommand.Execute(null);
            } else {
                base.OnNavigating(args);
                // Trimmed and lowercased so that the lowercase literals below match whatever
                // casing the route was requested with.
                var targetRoute = args.Target.Location.OriginalString.Trim().ToLower();

                if (args.CanCancel) {
                    // Because && binds tighter than ||, navigation is cancelled in two cases: auth
                    // is Blocked and the target is not login, registration or login assistance, or
                    // startup has already been checked and the target is the loading page.
                    if ( _Variables.Auth == AuthResult.Blocked && targetRoute != "///login" && targetRoute != "///registration" && targetRoute != "///loginassistance" ||
                         _StartUpAuthChecked == 1 && targetRoute == "//loading") {
                        args.Cancel();
                    }
                } else if (targetRoute == "//loading")
                    _StartUpAuthChecked = 1;
            }
        }

        private List<SafetyTraining.Models.MenuItem> CustomMenuReorder (List<SafetyTraining.Models.MenuItem> menus)
        {
            // Only the first item whose action is "settings", in any casing, is moved to the end.
            // The list passed in is changed in place and then returned.
            var Settings = menus.Where(x => x.Action.ToLower() == "settings").FirstOrDefault();
            if (Settings != null) {
                menus.Remove(Settings);
                menus.Add(Settings);
            }

            return menus;
        }


        #region IObserver

        public void OnCompleted ()
        {
        }

        public void OnError (Exception error)
        {
        }

        public void OnNext (IDataProvider value) { }

        #endregion

        #region "Resource"

        private void LoadMultilingual ()
        {
            // A stored culture code is applied through the localization manager;
            // CultureInfo.GetCultureInfo throws CultureNotFoundException for a name it does not
            // recognise.
            if (Preferences.Get("UserPreferedLanguage", null) != null) {
                var culturecode = Preferences.Get("UserPreferedLanguage", null);
                LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(culturecode));
            }
        }

        #endregion
    }
}
