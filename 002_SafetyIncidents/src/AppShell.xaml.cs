/*
 * Builds the app's Shell navigation menu and decides which navigations may proceed. On
 * construction it applies any saved language, adds a fixed login and main menu, and registers
 * detail routes. GetMenuHttp replaces the stored menu with one from the REST service, and
 * ReLoadMenuFromDB rebuilds the Shell from that store. Both menu builders end with
 * SetupExitShellItem, which adds an exit entry when an exit command was supplied. OnNavigating
 * runs that command for the exit route and cancels navigation while the user is unauthenticated.
 */
using Splat;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Helpers;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.Views;
using Sri.Xamarin.Models;
using Sri.Xamarin.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MenuItem = SafetyIncidents.Models.MenuItem;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly ICommand _ExitCommand;
        /// <summary>
        /// Startup flag: 0 until a non-cancelable navigation to //loading has happened, then 1.
        /// After that, cancelable navigations back to //loading are refused.
        /// </summary>
        private int _StartUpAuthChecked;

        /// <summary>
        /// A null exitCommand means no exit menu entry is added and the //exit route is not
        /// intercepted.
        /// </summary>
        public AppShell(ICommand exitCommand)
        {
            InitializeComponent();
            _ExitCommand = exitCommand;

            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();

            // The saved language is applied before any menu is built, so any culture it sets is in
            // place when menu titles are read from AppResources.
            LoadMultilingual();
            GetDefaultMenu();

            Routing.RegisterRoute("incidentsummary", typeof(IncidentSummaryPage));

            Routing.RegisterRoute("editincident", typeof(EditIncidentPage));
            Routing.RegisterRoute("bodyfeatures", typeof(BodyFeaturesPage));
            Routing.RegisterRoute("editperson", typeof(EditPersonPage));

            Routing.RegisterRoute("///registration", typeof(RegistrationPage));
            Routing.RegisterRoute("///loginassistance", typeof(LoginAssistance));
            Routing.RegisterRoute("///login", typeof(LoginPage));
        }

        /// <summary>
        /// Parameterless form passes a null exit command, so the Shell has no exit entry.
        /// </summary>
        public AppShell() : this(null)
        {
        }

        /// <summary>
        /// Remove all menu links and retrieve updated menu from API
        /// </summary>
        public async Task GetMenuHttp()
        {
            // Sequence: fetch the menu from the API, clear the stored menu if it has rows, save
            // each fetched item, rebuild the Shell from the store, then go to the main page.
            var menuObj = await _RestService.GetMenuAsync();

            var dbMenuItems = await App.Database.GetMenuAsync();

            if (dbMenuItems.Count > 0)
            {
                await App.Database.DropMenuAsync();
            }

            foreach (MenuItem item in menuObj)
            {
                await App.Database.SaveMenuAsync(item);
            }

            // If the API returned no items, the store is now empty and ReLoadMenuFromDB leaves the
            // current Shell items in place.
            await ReLoadMenuFromDB();

            await GoToAsync("///main");
        }

        private void GetDefaultMenu()
        {
            DataTemplate page = null;
            var title = "";
            var route = "";
            var icon = "";
            var style = "BaseStyle";

            // Runs for i = 1 and 2 only. Each section is inserted at index 0, so the main section
            // ends up ahead of login; the exit entry, if any, is then inserted ahead of both.
            for (int i = 1; i < 3; i++)
            {
                switch (i)
                {
                    case 1:
                        page = new DataTemplate(typeof(LoginPage));
                        title = AppResources.LblMenuTitleSettings;
                        route = "login";
                        icon = "icon_about.png";
                        break;

                    case 2:
                        page = new DataTemplate(typeof(MainPage));
                        title = AppResources.LblMenuTitleSafetyIncidents;
                        route = "main";
                        icon = "icon_feed.png";
                        break;
                }

                bool isEnabled = true;

                var shellSection = new ShellSection()
                {
                    Title = title,
                    Icon = icon,
                    Route = route,
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, style),
                    IsEnabled = isEnabled
                };

                // The page is built from its template when the section is first shown, so its
                // lifecycle events fire.
                shellSection.Items.Add(new ShellContent { ContentTemplate = page });

                MainShell.Items.Insert(0, shellSection);
            }

            SetupExitShellItem();
        }

        /// <summary>
        /// Both menu builders call this, so it is guarded against adding a second exit entry.
        /// </summary>
        private void SetupExitShellItem()
        {
            if (_ExitCommand != null)
            {
                string exitMenuTitle = _Variables.IsValvoToEHS
                    ? "Back to EHS Main Menu"
                    : AppResources.LblTitleBackSafetyMenu;

                var exitShellSection = new ShellSection
                {
                    Title = exitMenuTitle,
                    Icon = "btnSubg.png",
                    Route = "exit",
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle"),
                    IsEnabled = true,
                    Items =
                    {
                        new ShellContent()
                        {
                            // This content page is never reached through the menu, because
                            // OnNavigating runs the exit command for //exit and returns first.
                            Title = exitMenuTitle,
                            Content = new MainPage()
                        }
                    }
                };

                bool addedToShell = false;
                // An existing item whose title matches the exit title counts as already added;
                // only then is the insert skipped.
                foreach (ShellItem shellItem in MainShell.Items)
                {
                    if (shellItem.Title == exitShellSection.Title)
                    {
                        addedToShell = true;
                    }
                }

                if (!addedToShell)
                {
                    // Index 0 puts the exit entry first in the menu.
                    var insertPosition = 0;
                    MainShell.Items.Insert(insertPosition, exitShellSection);
                }
            }
        }

        public async Task ReLoadMenuFromDB()
        {
            var menus = await App.Database.GetMenuAsync();

            // With no stored rows the Shell is not cleared, so whatever menu it already shows
            // stays and only the exit check runs.
            if (menus.Count > 0)
            {
                menus = CustomMenuReorder(menus);
                // Clearing first means the default login and main sections are replaced entirely
                // by the stored menu.
                MainShell.Items.Clear();

                var page = new DataTemplate(typeof(ContentPage));
                var title = "";
                var route = "";
                var icon = "";
                var style = "BaseStyle";

                // Action is matched case-sensitively against "settings", "inc" and "docs".
                foreach (var menu in menus)
                {
                    // An unknown Action keeps the previous iteration's page, title and route, so
                    // that section is added again. Before any match, an empty page with empty
                    // strings is used.
                    switch (menu.Action)
                    {
                        case "settings":
                            page = new DataTemplate(typeof(LoginPage));
                            title = AppResources.LblMenuTitleSettings;
                            route = "login";
                            icon = "icon_about.png";
                            break;

                        case "inc":
                            page = new DataTemplate(typeof(MainPage));
                            title = AppResources.LblMenuTextIncident;
                            route = "main";
                            icon = "icon_feed.png";
                            break;

                        case "docs":
                            string placeholderText = !_Variables.IsValvoToEHS
                                ? AppResources.LblTextSearchSafetyDocs
                                : "Search Document Central";
                            string docsTitle = _Variables.IsValvoToEHS
                                ? "Document Central"
                                : AppResources.LblSafetyDocs;
                            // Query parameters sent with each request of the safety document
                            // provider; the account comes from the current variables.
                            var urlParms = new Dictionary<string, string>
                            {
                                { "accountId", _Variables.AccountID.ToString() },
                                { "productId", "6" },
                                { "syskey", "<document-central-api-key>" }
                            };

                            // One provider is created per "docs" row and captured by the
                            // template's factory, so every page built from that template uses the
                            // same provider.
                            ISafetyDocItemProvider safetyDocsProvider = new WebServiceSafetyDocItemProvider(SafetyIncidents.Services.RestService.SafetyDocsUrl, urlParms);
                            page = new DataTemplate(() => new SafetyDocsPage
                            {
                                SafetyDocProvider = safetyDocsProvider,
                                ShellTitleView = (Application.Current.Resources["HeaderTitleGrid"] as Grid),
                                PlaceholderText = placeholderText
                            });
                            title = docsTitle;
                            route = "docs";
                            icon = "icon_feed.png";
                            break;
                    }

                    var shellSection = new ShellSection()
                    {
                        Title = title,
                        Icon = icon,
                        Route = route,
                        Style = GenFunctions.GetStyleFromLocalResource(Resources, style)
                    };

                    shellSection.Items.Add(new ShellContent { ContentTemplate = page });

                    MainShell.Items.Add(shellSection);
                }
            }

            SetupExitShellItem();
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            // intercept exit before any shell navigation occurs and call new command here
            if (_ExitCommand != null && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // Returns before base.OnNavigating and without cancelling the arguments.
                _ExitCommand.Execute(null);
                return;
            }

            base.OnNavigating(args);

            // Location is trimmed and lower-cased so the route checks below ignore case and
            // surrounding spaces.
            string loc = args.Target.Location.OriginalString.Trim().ToLower();
            if (args.CanCancel == true)
            {
                // With Auth equal to 0, every cancelable navigation is refused except to login,
                // registration or login assistance. For example, going to ///main before signing
                // in is cancelled.
                if ((_Variables.Auth == 0 && loc != "///login" && loc != "///registration" && loc != "///loginassistance")
                    ||
                    (_StartUpAuthChecked == 1 && loc == "//loading"))
                {
                    args.Cancel();
                    return;
                }
            }
            else if (loc == "//loading")
            {
                _StartUpAuthChecked = 1;
            }
        }

        /// <summary>
        /// Move the settings menu to the end of the menu list
        /// </summary>
        private List<MenuItem> CustomMenuReorder(List<MenuItem> menus)
        {
            // Compares the lower-cased Action with "settings", so "Settings" matches too; only the
            // first match is moved.
            var swapMenu = menus.Where(x => x.Action.ToLower() == "settings").FirstOrDefault();

            if (swapMenu != null)
            {
                // Changes the caller's list in place: [settings, inc, docs] becomes [inc, docs,
                // settings], and the same list is returned.
                menus.Remove(swapMenu);
                menus.Add(swapMenu);
            }

            return menus;
        }

        private void LoadMultilingual()
        {
            // No saved preference leaves the current culture unchanged. CultureInfo.GetCultureInfo
            // throws CultureNotFoundException for a code it does not recognise.
            if (Preferences.Get("UserPreferedLanguage", null) != null)
            {
                string languageCode = Preferences.Get("UserPreferedLanguage", null);

                LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(languageCode));
            }
        }
    }
}
