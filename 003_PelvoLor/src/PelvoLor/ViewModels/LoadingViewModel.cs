/*
 * Decides where the app goes when this page appears. With a stored refresh token it verifies the
 * access token. Otherwise, with a stored login and Auth equal to 1, it verifies the login. In
 * every other case it routes to login. A passing check loads the menu through the current AppShell
 * and tags the Sentry logger with the user's id, email and login; a failing or throwing check
 * routes to login.
 */
using System;
using System.Threading.Tasks;
using PelvoLor.Services.Identity;
using PelvoLor.Services.Routing;
using Splat;
using Sri.Xamarin.Logging;
using Xamarin.Forms;

namespace PelvoLor.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        readonly IRoutingService _NavigationService;
        readonly IIdentityService _IdentityService;
        readonly IVariables _Variables;
        readonly ISentryLogger _SentryLogger;

        /// <summary>
        /// Each null argument is taken from the Splat locator, so the parameterless constructor
        /// relies on all four services being registered there.
        /// </summary>
        public LoadingViewModel(IRoutingService navigationService = null, IIdentityService identityService = null, IVariables variables = null, ISentryLogger sentryLogger = null)
        {
            _IdentityService = identityService ?? Locator.Current.GetService<IIdentityService>();
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();
        }

        public LoadingViewModel() : this(null, null, null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            // The refresh token path wins: when a token is present, a stored login is never looked
            // at.
            if (!string.IsNullOrWhiteSpace(_Variables.RefreshToken))
            {
                bool isAuthenticated = await TryToVerifyAccessToeknInTheService();

                if (!isAuthenticated)
                {
                    await _NavigationService.NavigateTo("///login");
                }

                if (isAuthenticated)
                {
                    // Shell.Current is cast with as, so it must be an AppShell. The menu is loaded
                    // before the user info is set on the logger.
                    await (Shell.Current as AppShell).GetMenuHttp();
                    _SentryLogger.AddUserInfo(_Variables.ObsUserIDVal.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                }
            }
            else if (!string.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == 1)
            {
                // Auth must be exactly 1. A stored login with any other Auth value falls through
                // to the login route.
                bool isAuthenticated = await TryToVerifyLoginInTheService();
                if (isAuthenticated)
                {
                    await (Shell.Current as AppShell).GetMenuHttp();
                    _SentryLogger.AddUserInfo(_Variables.ObsUserIDVal.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                }

                if (!isAuthenticated)
                {
                    await _NavigationService.NavigateTo("///login");
                }
            }
            else
            {
                await _NavigationService.NavigateTo("///login");
            }
        }

        private async Task<bool> TryToVerifyLoginInTheService()
        {
            // Any exception from the identity service becomes false, so a failed check routes to
            // login instead of surfacing an error.
            try
            {
                return await _IdentityService.VerifyLogin();
            }
            catch
            {
                return false;
            }
        }

        private async Task<bool> TryToVerifyAccessToeknInTheService()
        {
            // Same exception-to-false rule as the login check above, for the access token path.
            try
            {
                return await _IdentityService.VerifyAccessToken();
            }
            catch
            {
                return false;
            }
        }
    }
}
