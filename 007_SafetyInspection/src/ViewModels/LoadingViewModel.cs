/*
 * Decides where the app goes when the loading page appears. With a network and JobStat "online", a
 * stored refresh token is verified first, or else a saved login is verified when Auth is 1;
 * success loads the shell menu over HTTP, and failure or absence of both goes to the home route on
 * tab 5. Without a network, or with any other job status, it goes home and switches to tab 5 only
 * when Auth is 1. Any exception is logged and falls back to home.
 */
using SafetyInspection.Services;
using SafetyInspection.Services.Identity;
using SafetyInspection.Services.Routing;
using SafetyInspection.Views;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        private readonly IRoutingService _NavigationService;
        private readonly IIdentityService _IdentityService;
        private readonly IVariables _Variables;

        /// <summary>
        /// The base class receives navigationService as given, possibly null, while the local field
        /// falls back to the Splat locator.
        /// </summary>
        public LoadingViewModel(IRoutingService navigationService = null, IIdentityService identityService = null, IVariables variables = null, IRoutingService routing = null) : base(navigationService)
        {
            _IdentityService = identityService ?? Splat.Locator.Current.GetService<IIdentityService>();
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
            _NavigationService = navigationService ?? Splat.Locator.Current.GetService<IRoutingService>();

        }
        public LoadingViewModel() : this(null, null, null, null)
        {

        }

        /// <summary>
        /// Any exception is logged and the app falls back to the home route.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            try
            {
                IsBusy = true;

                if (await _Variables.HasNetwork(false) && _Variables.JobStat == "online")
                {
                    // A stored refresh token takes precedence over a saved login; the login path
                    // is only tried when no token exists.
                    if (!String.IsNullOrWhiteSpace(_Variables.RefreshToken))
                    {
                        // Returning user. Auto sign in. Let's check their token and refresh if required
                        bool isAuthenticated = await _IdentityService.VerifyAccessToken();

                        // A failed token check goes home and shows tab 5; a successful one loads
                        // the menu. Both checks use the same result, so exactly one branch runs.
                        if (!isAuthenticated)
                        {
                            await _NavigationService.NavigateTo("///home");
                            var parentShell = global::Xamarin.Forms.Application.Current.MainPage as AppShell;
                            var tabbedPage = parentShell.CurrentPage as BottomTabsPage;
                            tabbedPage.SwitchToTab5();
                        }

                        if (isAuthenticated)
                        {
                            await (Shell.Current as AppShell).GetMenuHttp();
                        }
                    }
                    else if (!String.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == 1)
                    {
                        bool isAuthenticated = await _IdentityService.VerifyLogin();
                        if (isAuthenticated)
                        {
                            await (Shell.Current as AppShell).GetMenuHttp();
                        }
                        if (!isAuthenticated)
                        {
                            await _NavigationService.NavigateTo("///home");
                            var parentShell = global::Xamarin.Forms.Application.Current.MainPage as AppShell;
                            var tabbedPage = parentShell.CurrentPage as BottomTabsPage;
                            tabbedPage.SwitchToTab5();
                        }
                    }
                    else
                    {
                        // With neither a token nor a login while Auth is 1, the user is sent home
                        // on tab 5.
                        await _NavigationService.NavigateTo("///home");
                        var parentShell = Xamarin.Forms.Application.Current.MainPage as AppShell;
                        var tabbedPage = parentShell.CurrentPage as BottomTabsPage;
                        tabbedPage.SwitchToTab5();
                    }
                }
                else
                {
                    await _NavigationService.NavigateTo("///home");
                    // The tab switch needs the AppShell casts to succeed; for other Auth values
                    // only the home route is shown.
                    if (_Variables.Auth == 1)
                    {
                        var parentShell = global::Xamarin.Forms.Application.Current.MainPage as AppShell;
                        var tabbedPage = parentShell.CurrentPage as BottomTabsPage;
                        tabbedPage.SwitchToTab5();
                    }
                }

                IsBusy = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                System.Diagnostics.Debug.WriteLine(ex);
                // The fallback navigation has its own try, so a second failure is only logged and
                // does not escape the page hook.
                try
                {
                    await _NavigationService.NavigateTo("///home");
                }
                catch (Exception navEx)
                {
                    System.Diagnostics.Debug.WriteLine(navEx);
                }
            }
        }
    }
}
