/*
 * Builds a five-tab bottom navigation and keeps users whose Auth is 0 on the fifth tab. The
 * constructor resolves services from Splat's Locator, adds the pages in tab order and picks the
 * starting tab from Auth. OnCurrentPageChanged redirects users with Auth 0 to the fifth tab.
 * Otherwise it refreshes the Shell title view and clears SelectedCatId when the second tab is
 * entered.
 */
using System;
using System.Reactive.Concurrency;
using System.Threading.Tasks;
using SafetyInspection.Services;
using Sri.Xamarin.Logging;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BottomTabsPage : TabbedPage
    {
        private readonly IVariables _Variables;
        private readonly ISentryLogger _CrashReporting;
        private readonly IRestService _RestService;

        private readonly Page tab1Page;
        private readonly Page tab2Page;
        private readonly Page tab3Page;
        private readonly Page tab4Page;
        private readonly Page tab5Page;

        public BottomTabsPage()
        {
            // Services are resolved first because the Auth checks and UpdateHeader below read
            // them.
            _Variables = Locator.Current.GetService<IVariables>();
            _CrashReporting = Locator.Current.GetService<ISentryLogger>();
            _RestService = Locator.Current.GetService<IRestService>();
            InitializeComponent();

            tab1Page = new HomePage
            {
                Title = SafetyReports.Resources.AppResources.BottomMenuHome,
                IconImageSource = "home_inactive.png",
            };

            tab2Page = new InspectPage
            {
                Title = SafetyReports.Resources.AppResources.BottomMenuInspect,
                IconImageSource = "inspect_inactive.png",
            };

            tab3Page = new PhotoPage
            {
                Title = SafetyReports.Resources.AppResources.BottomMenuPhoto,
                IconImageSource = "photo_inactive.png",
            };

            tab4Page = new ReportPage
            {
                Title = SafetyReports.Resources.AppResources.BottomMenuSubmit,
                IconImageSource = "reports_inactive.png",
            };

            tab5Page = new LoginPage
            {
                Title = SafetyReports.Resources.AppResources.BottomMenuConfig,
                IconImageSource = "config_inactive.png",
            };

            // Adding the pages in this order sets their order in the tab bar.
            Children.Add(tab1Page);
            Children.Add(tab2Page);
            Children.Add(tab3Page);
            Children.Add(tab4Page);
            Children.Add(tab5Page);

            // When Auth is 0, the app opens on the fifth tab. When Auth is 1, the user's id, email
            // and name are attached to crash reports.
            if (_Variables.Auth == 0)
            {
                CurrentPage = tab5Page;
            }

            if (_Variables.Auth == 1)
            {
                _CrashReporting.AddUserInfo(_Variables.Userid, _Variables.UsersEmail, _Variables.UsersName);
            }

            UpdateHeader();

            // Because && short-circuits, the REST check runs only when SelectedApp and Auth are
            // both 0. The constructor blocks on its result before pushing LandingPage.
            if (_Variables.SelectedApp == 0 && _Variables.Auth == 0 && _RestService.IsNewInspectionsAccountCreationFlow().Result)
            {
                GoToLandingPage();
            }
        }

        protected async Task GoToLandingPage() { await Application.Current.MainPage.Navigation.PushAsync(new LandingPage()); }

        protected override void OnCurrentPageChanged()
        {
            // Setting CurrentPage inside SwitchToTab5 raises this override again. On that pass
            // CurrentPage equals tab5Page, so it takes the else branch.
            if (_Variables.Auth == 0 && CurrentPage != tab5Page)
            {
                SwitchToTab5();
            }
            else
            {
                base.OnCurrentPageChanged();
                UpdateHeader();

                if (CurrentPage == tab2Page)
                {
                    // Entering the second tab resets the selected category to an empty string.
                    _Variables.SelectedCatId = "";
                }
            }
        }

        public void SwitchToTab1()
        {
            CurrentPage = tab1Page;
        }

        public void SwitchToTab2()
        {
            CurrentPage = tab2Page;
        }

        public void SwitchToTab3()
        {
            CurrentPage = tab3Page;
        }

        public void SwitchToTab4()
        {
            CurrentPage = tab4Page;
        }

        public void SwitchToTab5()
        {
            CurrentPage = tab5Page;
        }

        /// <summary>
        /// Is async void, so callers continue before the title view is set. The title view changes
        /// only after GetHeaderAsync completes.
        /// </summary>
        public async void UpdateHeader()
        {
            Shell.SetTitleView(this, await _Variables.GetHeaderAsync());
        }
    }
}
