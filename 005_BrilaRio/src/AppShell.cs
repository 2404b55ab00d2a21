/*
 * Builds a Xamarin.Forms Shell whose menu is a fixed set of three sections (home, admin dashboard,
 * settings) and steers navigation through it. The constructor builds the menu first, then stores
 * the exit command and language-change flag, then may jump to the Settings section. OnNavigating
 * checks every navigation target: "//exit" runs the supplied exit command, and once "//loading"
 * has been reached, later navigation to "//login" is cancelled. The services come from the Splat
 * locator when the caller does not pass them.
 */
using Splat;
using BrilaRio.Services;
using BrilaRio.Services.EHS;
using BrilaRio.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BrilaRio
{
    public partial class AppShell : Shell
    {
        /// <summary>
        /// The leading "//" makes this an absolute route, so it selects the "ItemsPage" section
        /// that GetDefaultMenu registers.
        /// </summary>
        public async Task GetMenuHttp()
        {
            await GoToAsync($"//{"ItemsPage"}");
        }
        private readonly System.Windows.Input.ICommand _ExitCommand;
        /// <summary>
        /// Acts as a flag: it is 0 until a navigation to "//loading" is seen, then 1 for the rest
        /// of this shell's life.
        /// </summary>
        private int _StartUpAuthChecked;
        private IAppNavigation _appNavigation;
        private readonly IVariables _Variables = Locator.Current.GetService<IVariables>();
        private bool _isLanguageChange = false;
        private void GetDefaultMenu()
        {
            Page n1 = null;
            // Clearing first means a rebuild replaces the sections instead of appending
            // duplicates.
            MainShell.Items.Clear();
            string menuName = "";
            string pageName = "";
            string icon = "";
            string style = "BaseStyle";
            // The loop runs for i = 1, 2 and 3 only, so the sections are added in the order home,
            // admin dashboard, settings.
            for (int i = 1; i < 4; i++)
            {
                switch (i)
                {
                    case 1:
                        n1 = new ItemsPage(_appNavigation);
                        DataTemplate myDataTemplate = new DataTemplate(typeof(ItemsPage));
                        menuName = BrilaRio.Resources.AppResources.MenuUnifiedSafetyMain;
                        pageName = "ItemsPage";
                        icon = "home_inactive.png";
                        break;
                    case 2:
                        n1 = new AdminDashboard(_appNavigation);
                        menuName = BrilaRio.Resources.AppResources.MenuUnifiedAdminDashboard;
                        pageName = $"AdminDashboard";
                        icon = "browser_inactive.png";
                        break;
                    case 3:
                        n1 = new SettingsPage(_appNavigation);
                        menuName = BrilaRio.Resources.AppResources.MenuUnifiedSettings;
                        pageName = $"Settings";
                        icon = "settings_icon.png";
                        break;
                }
                bool isEnabled = true;
                // The Route is taken from pageName, which is how "//ItemsPage" and "//Settings"
                // elsewhere reach these sections.
                ShellSection n = new ShellSection()
                {
                    Title = menuName,
                    Icon = icon,
                    Route = pageName,
                    Style = GenFunctions.GetStyleFromLocalResource(Resources, style),
                    IsEnabled = isEnabled
                };
                // The page itself is the section's content, so its Appearing handlers run.
                n.Items.Add(new ShellContent { Content = n1 });
                MainShell.Items.Add(n);
            }
        }
        public AppShell(System.Windows.Input.ICommand exitCommand, IAppNavigation appNavigation, bool isLanguageChange = false)
        {
            InitializeComponent();
            Routing.RegisterRoute(nameof(AboutPage), typeof(AboutPage));
            // A null argument falls back to the instance registered in the locator.
            _appNavigation = appNavigation ?? Locator.Current.GetService<IAppNavigation>();
            // The menu must exist before OnLanguageChange runs, because that method navigates to
            // the "Settings" route created here.
            GetDefaultMenu();
            _ExitCommand = exitCommand;
            _isLanguageChange = isLanguageChange;
            OnLanguageChange();
        }
        public AppShell(bool isLanguageChange) : this(null, null, isLanguageChange)
        {

        }
        public AppShell() : this(null, null, false) { }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);

            // The target is trimmed and lowercased, so "//Login " still matches "//login" below.
            var target = args.Target.Location.OriginalString.Trim().ToLower();
            // This check compares the untrimmed string case-insensitively and applies only when an
            // exit command was supplied. Otherwise "//exit" falls through to the checks below.
            if (_ExitCommand != null && String.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                _ExitCommand.Execute(null);
                return;
            }

            if (_StartUpAuthChecked == 1 && target == "//login") //once StartUpAuthChecked = true, disallow navigation to the login page
            {
                args.Cancel();
                return;
            }

            if (target == "//loading") //if headed to the LoadingPage for the first time, set the StartUp flag to true
            {
                _StartUpAuthChecked = 1;
            }
        }
        /// <summary>
        /// The constructor calls this without awaiting it. It navigates only when a preferred
        /// language has been saved and the shell was created for a language change.
        /// </summary>
        private async void OnLanguageChange()
        {
            if (Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) != null && _isLanguageChange == true)
            {
                await GoToAsync("//Settings");
            }
        }
    }
}
