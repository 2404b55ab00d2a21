/*
 * Builds and maintains the app's flyout menu and gates navigation. The constructor adds a built-in
 * settings and JSA menu plus login and exit entries, registers the page routes, subscribes to the
 * data provider observable and applies any stored language. GetMenuHttp fetches the menu from the
 * REST service, replaces the rows in the local menu database, rebuilds the shell from those rows
 * through ReLoadMenuFromDB and then navigates to the JSA list. OnNavigating runs the exit command
 * for the exit route and uses the shared auth value and the startup flag to decide which
 * navigations to cancel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Sri.Xamarin.Models;
using Sri.Xamarin.Pages;
using SafetyJSA.Helpers;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;
using SafetyJSA.Views;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = SafetyJSA.Models.MenuItem;

namespace SafetyJSA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell, IObserver<IDataProvider>
    {
        private readonly IVariables _Variables;

        private readonly IRestService _RestService;

        private readonly IMenuItemDatabase _MenuItemDatabase;

        private readonly ICommand _ExitCommand;
        /// <summary>
        /// Stays 0 until a navigation to "//loading" that cannot be cancelled is seen. After that,
        /// cancellable navigations back to "//loading" are refused.
        /// </summary>
        private int _StartUpAuthChecked;

        /// <summary>
        /// Starts true and is recomputed on each ReLoadMenuFromDB. It decides whether menu rows
        /// marked online-only are shown.
        /// </summary>
        private bool _IsOnline = true;

        /// <summary>
        /// With a null exitCommand, no exit entry is created and "//exit" is handled like any other
        /// route.
        /// </summary>
        public AppShell(ICommand exitCommand)
        {
            InitializeComponent();
            _ExitCommand = exitCommand;
            // The services must be resolved before GetDefaultMenu, because building the exit item
            // reads _Variables.
            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();
            _MenuItemDatabase = Locator.Current.GetService<IMenuItemDatabase>();
            GetDefaultMenu();

            Routing.RegisterRoute("edit", typeof(EditPage));
            Routing.RegisterRoute("addeditppe", typeof(AddEditPPEPage));
            Routing.RegisterRoute("addedittraining", typeof(AddEditTrainingPage));
            Routing.RegisterRoute("addeditchemical", typeof(AddEditChemicalPage));
            Routing.RegisterRoute("addeditphoto", typeof(AddEditPhotoPage));
            Routing.RegisterRoute("addedittasks", typeof(AddEditTasksPage));
            Routing.RegisterRoute("addedithazards", typeof(AddEditHazardsPage));
            Routing.RegisterRoute("addeditcontrols", typeof(AddEditControlsPage));
            Routing.RegisterRoute("createnew", typeof(CreateNewPage));
            Routing.RegisterRoute("///registration", typeof(RegistrationPage));
            Routing.RegisterRoute("///loginassistance", typeof(LoginAssistance));
            Routing.RegisterRoute("///login", typeof(LoginPage));

            // The observer callbacks below have empty bodies, so notifications from this
            // subscription leave the shell unchanged.
            Locator.Current.GetService<IDataProviderObservable>()
                .Subscribe(this);

            LoadMultilingual();
        }

        /// <summary>
        /// Passes null, so this shell gets no exit entry.
        /// </summary>
        public AppShell() : this(null)
        {
        }

        public async Task GetMenuHttp()
        {
            List<MenuItem> menuObj = await _RestService.GetMenuAsync();

            // The cache is fully replaced, not merged: old items are deleted before the fresh list
            // is saved, so the stored menu mirrors the last server response. A failed request
            // (null) keeps the stored menu.
            if (menuObj != null && (await _MenuItemDatabase.GetAllMenuItems()).Count > 0)
            {
                await _MenuItemDatabase.DeleteAllMenuItems();
            }

            // When the request returns null, this loop runs on an empty list. The reload and the
            // jump to "///jsa" still happen, using the rows already stored.
            foreach (var note in menuObj ?? new List<MenuItem>())
            {
                await _MenuItemDatabase.Save(note);
            }

            await ReLoadMenuFromDB();

            await GoToAsync("///jsa");
        }

        /// <summary>
        /// Provides a working menu before any server menu has been loaded. ReLoadMenuFromDB
        /// replaces it only when the database holds rows.
        /// </summary>
        private void GetDefaultMenu()
        {
            Page pageInstance = null;
            string title = "", route = "", imageSrc = "";

            // Runs for i = 1 and i = 2. Each pass inserts at index 0, so the items end as [jsa,
            // settings]: settings goes in first and jsa is then pushed in front of it.
            for (int i = 1; i < 3; i++)
            {

                switch (i)
                {
                    case 1:
                        pageInstance = new SettingsPage();
                        title = AppResources.MenuSettings;
                        route = "settings";
                        imageSrc = "icon_about.png";
                        break;
                    case 2:
                        pageInstance = GetMainPageInstance();

                        title = AppResources.MenuJSAs;
                        route = "jsa";
                        imageSrc = "icon_feed.png";
                        break;
                }

                var flyoutItem = new FlyoutItem
                {
                    Title = title,
                    Icon = imageSrc
                };

                flyoutItem.Items.Add(new ShellContent
                {
                    Route = route,
                    Content = pageInstance
                });


                Items.Insert(0, flyoutItem);
            }

            SetupLoginShellItem();
            SetupExitShellItem();
        }

        private void SetupExitShellItem()
        {
            if (_ExitCommand == null)
            {
                return;
            }

            // The title depends on IsValvoToEHS, and the same title is used below to detect an
            // exit entry that already exists.
            var eItem = new ShellSection
            {
                Title = _Variables.IsValvoToEHS ? AppResources.MenuBackEHSMain : AppResources.MenuBackSafetyMain,
                Icon = "btnSubg.png",
                Route = "exit",
                IsEnabled = true,
                Style = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle")
            };

            // The content is only a placeholder page, since OnNavigating intercepts "//exit" and
            // runs the exit command instead of showing it.
            eItem.Items.Add(
                new ShellContent
                {
                    Content = GetMainPageInstance()
                }
            );

            var isExists = false;
            foreach (var item in MainShell.Items)
            {
                if (item.Title == eItem.Title)
                {
                    isExists = true;
                }
            }

            if (!isExists)
            {
                var itemIdx = 0;

                // Index 0 puts the exit entry at the head of the shell items.
                MainShell.Items.Insert(itemIdx, eItem);
            }
        }

        private void SetupLoginShellItem()
        {
            var loginItem = new FlyoutItem { Title = AppResources.BtnLogin, Route = "login" };
            loginItem.Items.Add(
                new ShellContent(){
                    Route = "login",
                    Content = new LoginPage()
                }
            );

            // This compares the routes of shell items. The login item is appended after all other
            // items when no match is found.
            var isExists = false;
            // The current count is the append position, so the login entry goes after every item
            // already present.
            var itemIdx = MainShell.Items.Count();
            foreach (var item in MainShell.Items)
            {
                // Matching on the route keeps repeated calls, such as one from each menu reload,
                // from adding a second login entry.
                if(item.Route == loginItem.Route)
                {
                    isExists = true;
                }
            }

            if (!isExists)
            {
                MainShell.Items.Insert(itemIdx, loginItem);
            }
        }

        private Page GetMainPageInstance()
        {
            // A new ListPage is made on each call, so the jsa entry and the exit entry each get
            // their own instance.
            return new ListPage();
        }

        public async Task ReLoadMenuFromDB()
        {
            List<MenuItem> menuitems = await _MenuItemDatabase.GetAllMenuItems();
            _IsOnline = _Variables.OnlineStatus == "online";

            // An empty table leaves the current shell untouched, so the default menu from the
            // constructor stays in place.
            if (menuitems.Count > 0)
            {

                menuitems = CustomMenuReorder(menuitems);

                // Existing entries are removed before the rebuild. The login and exit entries are
                // added again at the end of this block.
                MainShell.Items.Clear();

                Page pageInstance = null;
                string title = "";
                string route = "";
                string imageSrc = "";

                foreach (MenuItem note in menuitems)
                {
                    // A row with OnlineOnly of 0 or less is always shown. For example, OnlineOnly
                    // = 1 while OnlineStatus is "offline" skips the row.
                    if (note.OnlineOnly <= 0 || _IsOnline)
                    {
                        // pageInstance is not reset between rows. A row with an unknown Action
                        // leaves title empty, so the page left over from an earlier row is never
                        // added.
                        title = "";
                        route = "";
                        imageSrc = "";

                        switch (note.Action)
                        {
                            case "settings":
                                pageInstance = new SettingsPage();
                                // Only the exact English default title is swapped for the
                                // localized one; any other server title is shown as sent.
                                title = note.Title == "Settings" ? AppResources.MenuSettings : note.Title;
                                route = "settings";
                                imageSrc = "icon_about.png";
                                break;
                            case "jsa":
                                pageInstance = GetMainPageInstance();

                                title = note.Title == "JSAs" ? AppResources.MenuJSAs : note.Title;
                                route = "jsa";
                                imageSrc = "icon_feed.png";
                                break;
                            case "manageusers":
                                pageInstance = new ManageUsersPage();
                                title = note.Title == "Manage Users" ? AppResources.MenuManageUsers : note.Title;
                                route = "manageusers";
                                imageSrc = "icon_feed.png";
                                break;

                            case "docs":
                                // Unlike the other cases, both the title and the placeholder come
                                // from resources chosen by IsValvoToEHS, and note.Title is
                                // ignored.
                                var placeholderText = _Variables.IsValvoToEHS ? AppResources.PholderSearchDocumentCentral : AppResources.PholderSearchSafetyDocs;
                                title = _Variables.IsValvoToEHS ? AppResources.MenuDocumentCentral : AppResources.MenuSafetyDocs;
                                // These values are passed to the document provider together with
                                // the docs service URL, and the current account ID is converted to
                                // a string.
                                var parameters = new Dictionary<string, string>
                                {
                                    { "accountId", _Variables.AccountID.ToString() },
                                    { "productId", "4" },
                                    { "syskey", "YOUR_SYSKEY" }
                                };
                                var safetyDocProvider = new WebServiceSafetyDocItemProvider(RestService.SafetyDocsUrl, parameters);
                                pageInstance = new SafetyDocsPage()
                                {                                   
                                    SafetyDocProvider = safetyDocProvider,
                                    ShellTitleView = Application.Current.Resources["HeaderTitleGrid"] as Grid,
                                    PlaceholderText = placeholderText
                                };
                                route = "docs";
                                imageSrc = "icon_feed.png";
                                break;
                        }

                        if (!string.IsNullOrEmpty(title))
                        {
                            var flyoutItem = new FlyoutItem
                            {
                                Title = title,
                                Icon = imageSrc
                            };

                            flyoutItem.Items.Add(new ShellContent
                            {
                                Route = route,
                                Content = pageInstance
                            });

                            Items.Add(flyoutItem);

                        }
                    }
                }

                SetupLoginShellItem();

                SetupExitShellItem();
            }
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            // This check comes before base.OnNavigating and returns without cancelling, so the
            // exit command runs in place of the navigation.
            if (_ExitCommand != null && String.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ExitCommand.Execute(null);
                return;
            }

            base.OnNavigating(args);

            // The destination is trimmed and lower-cased, so the route checks below ignore
            // surrounding spaces and letter case.
            var locDst = args.Target.Location.OriginalString.Trim().ToLower();

            if (args.CanCancel)
            {
                // When Auth is 0, only the login, registration and login-assistance routes are
                // allowed. For example, "///jsa" is cancelled. "//loading" is also refused once
                // the startup check has set the flag.
                if ((_Variables.Auth == 0 && locDst != "///login" && locDst != "///registration" && locDst != "///loginassistance") || (_StartUpAuthChecked == 1 && locDst == "//loading"))
                {
                    args.Cancel();
                    return;
                }
            }
            else
            {
                // Non-cancellable navigations cannot be blocked. The first one to "//loading" only
                // records that startup has reached that point.
                if (locDst == "//loading")
                {
                    _StartUpAuthChecked = 1;
                }
            }
        }

        /// <summary>
        /// Changes the passed list in place and returns it. Only the first row whose Action is
        /// "settings" in any case is moved, so [settings, jsa, docs] becomes [jsa, docs, settings].
        /// </summary>
        private List<MenuItem> CustomMenuReorder(List<MenuItem> menus)
        {
            var st = menus.Where(x => x.Action.ToLower() == "settings")?.FirstOrDefault();

            if(st != null)
            {
                menus.Remove(st);
                menus.Add(st);
            }

            return menus;
        }
        /// <summary>
        /// These three callbacks complete the IObserver implementation; completion, errors and new
        /// values are all ignored.
        /// </summary>
        public void OnCompleted()
        {

        }

        public void OnError(Exception error)
        {

        }

        public void OnNext(IDataProvider value)
        {
        }

        private void LoadMultilingual()
        {
            // When no language is stored, the current culture is kept. A stored name must be a
            // culture name that GetCultureInfo recognizes, otherwise it throws
            // CultureNotFoundException.
            if (Preferences.Get("UserPreferedLanguage", null) != null)
            {
                var userPrefLanguage = Preferences.Get("UserPreferedLanguage", null);
                LocalizationResourceManager.Instance.SetCulture(System.Globalization.CultureInfo.GetCultureInfo(userPrefLanguage));
            }
        }
    }
}
