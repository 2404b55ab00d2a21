/*
 * Builds and maintains the Shell's menu sections and guards navigation. The constructor applies a
 * saved language preference, adds two default sections plus an optional exit section, and
 * registers the login-related routes. GetMenuHttp downloads the menu list, replaces the stored
 * copy in App.Database, rebuilds the sections from the database through ReLoadMenuFromDB and then
 * navigates to the observations route. OnNavigating runs the exit command for the exit route,
 * cancels navigation while Auth is 0, and uses _StartUpAuthChecked to block a return to the
 * loading route once startup has passed through it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PelvoLor.Models;
using PelvoLor.Resources;
using PelvoLor.Services;
using Splat;
using PelvoLor.Views;
using PelvoLor.Helpers;

namespace PelvoLor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        /// <summary>
        /// Passes a null exit command, so no exit section is added and OnNavigating never
        /// intercepts the exit route.
        /// </summary>
        public AppShell() : this(exitCommand: null)
        {

        }

        readonly IVariables _Variables;
        readonly IRestService _RestService;
        /// <summary>
        /// Becomes 1 on the first non-cancelable navigation to //loading and is never reset; after
        /// that, cancelable navigations to //loading are cancelled.
        /// </summary>
        int _StartUpAuthChecked;
        readonly System.Windows.Input.ICommand _ExitCommand;
        public AppShell(System.Windows.Input.ICommand exitCommand)
        {
            InitializeComponent();

            // Assigned before GetDefaultMenu runs, because SetupExitShellItem reads this field and
            // _Variables to decide whether to add the exit section.
            _ExitCommand = exitCommand;

            _Variables = Locator.Current.GetService<IVariables>();
            _RestService = Locator.Current.GetService<IRestService>();

            LoadMultilingual();
            GetDefaultMenu();
            // OnNavigating compares targets against these same route strings as the only
            // destinations allowed while Auth is 0.
            Routing.RegisterRoute("///login", typeof(LoginPage));
            Routing.RegisterRoute("///registration", typeof(RegistrationPage));
            Routing.RegisterRoute("///loginassistance", typeof(LoginAssistance));

        }

        public async Task GetMenuHttp()
        {
            // The download happens before anything is dropped, so an exception here leaves the
            // stored menu untouched.
            List<menu> menuObj = await _RestService.GetMenuAsync();
            if ((await App.Database.GetMenuAsync()).Count > 0)
            {
                await App.Database.DropMenuAsync();
                Task.Delay(250).Wait();
            }
            // An empty download leaves the table empty, and ReLoadMenuFromDB then keeps the
            // sections that are already shown.
            foreach (menu m in menuObj)
            {
                await App.Database.SaveMenuAsync(m);
            }
            await ReLoadMenuFromDB();
            await GoToAsync("///obs");
        }

        /// <summary>
        /// Each iteration inserts at index 0, so the later item ends up on top: login is inserted
        /// first and obs second, giving obs, login. SetupExitShellItem then puts the exit section
        /// above both.
        /// </summary>
        void GetDefaultMenu()
        {
            ShellContent c = new ShellContent();

            string strTitle = "";
            string strRoute = "";
            string strIcon = "";
            string strStyleKey = "BaseStyle";
            int intEnabled = 1;
            for (var i = 1; i <= 2; ++i)
            {
                switch (i)
                {
                    case 1:
                        c = new LoginPage();

                        strTitle = AppResources.MenuSettings;
                        strRoute = "login";
                        strIcon = "icon_about.png";
                        break;
                    case 2:
                        c = new ObsPage();

                        strTitle = AppResources.MenuObservations;
                        strRoute = "obs";
                        strIcon = "icon_feed.png";
                        break;
                }

                ShellSection section = new ShellSection
                {
                    Title = strTitle,
                    Icon = strIcon,
                    Route = strRoute,
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, strStyleKey),
                    IsEnabled = (intEnabled == 1 ? true : false),
                    Items =
                    {
                        new ShellContent
                        {
                            // Only the Content of the page created in the switch is moved into a
                            // fresh ShellContent for the section.
                            Content = c.Content
                        }
                    }
                };

                this.MainShell.Items.Insert(0, section);
            }
            SetupExitShellItem();
        }

        void SetupExitShellItem()
        {
            if (_ExitCommand == null)
                return;

            // The title depends on IsValvoToEHS. Because of that, the duplicate check below is
            // sensitive to which title is in use.
            ShellSection exitSection = new ShellSection
            {
                Title = _Variables.IsValvoToEHS ? AppResources.MenuBackEhsMain : AppResources.MenuBackSafetyMain,
                Icon = "btnSubg.png",
                Route = "exit",
                Style = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle"),
                IsEnabled = true,
                Items =
                {
                    new ShellContent
                    {
                        Content = new ObsPage()
                    }
                }
            };

            bool exists = false;
            // Duplicates are detected by title only, so any existing item with the same title
            // stops the insert.
            foreach (ShellItem si in this.MainShell.Items)
            {
                if (si.Title == exitSection.Title)
                    exists = true;
            }

            if (!exists)
            {
                int pos = 0; // can be 0 to MainShell.Items.Count - 1
                this.MainShell.Items.Insert(pos, exitSection);
            }
        }

        public async Task ReLoadMenuFromDB()
        {
            // When the table is empty, nothing is cleared and the current sections stay in place.
            var menus = await App.Database.GetMenuAsync();
            if (menus.Count>0)
            {
                // The settings entry is moved to the end before the sections are rebuilt in list
                // order.
                menus = CustomMenuReorder(menus);
                this.MainShell.Items.Clear();

                ShellContent c = new ShellContent();

                string strTitle = "";
                string strRoute = "";
                string strIcon = "";
                string strStyleKey = "BaseStyle";

                for (int i = 0; i < menus.Count; i++) {
                    // The match is case-sensitive, unlike CustomMenuReorder. Any other value falls
                    // to default and reuses the page and strings left over from the previous
                    // iteration, or the initial empty ones on the first pass.
                    switch (menus[i].a)
                    {
                        case "settings":
                            c = new LoginPage();

                            strTitle = AppResources.MenuSettings;
                            strRoute = "login";
                            strIcon = "icon_about.png";
                            break;
                        case "obs":
                            c = new ObsPage();

                            strTitle = AppResources.MenuObservations;
                            strRoute = "obs";
                            strIcon = "icon_feed.png";
                            break;
                        // This case builds and adds its own section, then uses continue to skip
                        // the shared section code below, so its IsEnabled is never set.
                        case "docs":

                            string strPlaceholder = _Variables.IsValvoToEHS ? AppResources.PlaceholderSearchDocCentral : AppResources.PlaceholderSearchSafetyDocs;
                            string strShellTitle = _Variables.IsValvoToEHS ? AppResources.MenuDocumentCentral : AppResources.MenuSafetyDocs; ;

                            var ssParams = new Dictionary<string, string>
                                {
                                    { "accountId", _Variables.AccountID.ToString() },
                                    { "productId", "5" },
                                    { "syskey", "YOUR_SYSKEY" }
                                };
                            var prov = new Sri.Xamarin.Models.WebServiceSafetyDocItemProvider(RestService.SafetyDocsUrl, ssParams);
                            // The title view comes from application resources as a Grid in one
                            // branch and from DevicesStyleGeneral as a ContentView in the other.
                            // The as cast yields null if the resource has another type.
                            if (_Variables.IsValvoToEHS)
                            {
                                c = new Sri.Xamarin.Pages.SafetyDocsPage()
                                {
                                    SafetyDocProvider = prov,
                                    ShellTitleView = Xamarin.Forms.Application.Current.Resources["HeaderTitleViewGrid"] as Grid,
                                    PlaceholderText = strPlaceholder
                                };
                            }
                            else
                            {
                                c = new Sri.Xamarin.Pages.SafetyDocsPage()
                                {
                                    SafetyDocProvider = prov,
                                    ShellTitleView = DevicesStyleGeneral.SharedInstance["HeaderTitleViewGrid"] as ContentView,
                                    PlaceholderText = strPlaceholder
                                };
                            }


                            // These values carry over into any later default iteration.
                            strTitle = strShellTitle;
                            strRoute = "docs";
                            strIcon = "icon_feed.png";

                            ShellSection dc = new ShellSection
                            {
                                Title = strShellTitle,
                                Icon = "icon_feed.png",
                                Route = "docs",
                                Style = GenFunctions.GetStyleFromLocalResource(Resources, strStyleKey),
                                Items =
                                {
                                    new ShellContent
                                    {
                                        Content = c.Content
                                    }
                                }
                            };
                            this.MainShell.Items.Add(dc);

                            continue;

                        default:
                            break;
                    }

                    ShellSection section = new ShellSection
                    {
                        Title = strTitle,
                        Icon = strIcon,
                        Route = strRoute,
                        Style = GenFunctions.GetStyleFromLocalResource(Resources, strStyleKey),
                        Items =
                        {
                            new ShellContent
                            {
                                Content = c.Content
                            }
                        }
                    };

                    this.MainShell.Items.Add(section);
                }
                // This re-adds the exit section after the Clear above, at index 0, so it precedes
                // the database-ordered sections.
                SetupExitShellItem();
            }
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            // The exit check runs before base.OnNavigating and returns without cancelling, so the
            // command runs instead of the normal navigation handling.
            if (_ExitCommand != null
                && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ExitCommand.Execute(null);
                return;
            }
            
            base.OnNavigating(args);

            string strNavLocation = args.Target.Location.OriginalString.Trim().ToLower();

            // Cancel any other navigation while user isn't logged in
            if (args.CanCancel)
            {
                
                // For example, with Auth 0 a target of "///obs" is cancelled and "///login" is
                // allowed. Once Auth is nonzero and _StartUpAuthChecked is 1, "//loading" is
                // cancelled.
                if (((_Variables.Auth == 0)
                    && !((strNavLocation == "///login")
                        || (strNavLocation == "///registration")
                        || (strNavLocation == "///loginassistance")))
                    || ((_StartUpAuthChecked == 1) && (strNavLocation == "//loading"))
                   )
                {
                    args.Cancel();
                    return;
                }
                
            }
            else
            {
                // A navigation that cannot be cancelled to //loading marks startup as done for the
                // check above.
                if (strNavLocation == "//loading")
                {
                    _StartUpAuthChecked = 1;
                }
            }
        }

        /// <summary>
        /// Mutates and returns the same list, moving only the first entry whose lowercased value is
        /// "settings". For example, [settings, obs, docs] becomes [obs, docs, settings].
        /// </summary>
        List<menu> CustomMenuReorder(List<menu> menus) {
            //Set Admin menue to end
            menu mAdmin = menus.Where(x => x.a.ToLower() == "settings").FirstOrDefault();
            if (mAdmin != null) { 
                menus.Remove(mAdmin);
                menus.Add(mAdmin); 
            }
            return menus;
        }

        /// <summary>
        /// When no preference is stored, the culture is left unchanged.
        /// </summary>
        void LoadMultilingual()
        {
            if (Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) != null)
            {
                string userPreferedLanguage = Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null);
                LocalizationResourceManager.Instance.SetCulture(System.Globalization.CultureInfo.GetCultureInfo(userPreferedLanguage));
            }
        }
    }
}
