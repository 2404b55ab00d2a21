/*
 * Decides, when the start-up page appears, whether the stored credentials still work. A saved
 * refresh token is checked with VerifyAccessToken; otherwise a saved login under username
 * authentication is checked with VerifyLogin; with neither, the user goes straight to the login
 * route. After a successful check the user's id, email and login are attached to the Sentry logger
 * and the shell's menu is requested, while a failed check routes to login.
 */
using SafetyIncidents.Services;
using Sri.Xamarin.Logging;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyIncidents.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        private readonly IIdentityService _IdentityService;
        private readonly IVariables _Variables;
        private readonly ISentryLogger _SentryLogger;

        public LoadingViewModel(IRoutingService navigationService = null,
                               IIdentityService identityService = null,
                               IVariables variables = null,
                               ISentryLogger sentryLogger = null) : base(navigationService)
        {
            _IdentityService = identityService ?? Splat.Locator.Current.GetService<IIdentityService>();
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
            _SentryLogger = sentryLogger ?? Splat.Locator.Current.GetService<ISentryLogger>();
        }

        /// <summary>
        /// Parameterless constructor; all four dependencies are then resolved through the Splat
        /// locator.
        /// </summary>
        public LoadingViewModel() : this(null, null, null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            // The refresh-token branch takes precedence even when a username login is also stored.
            if (!string.IsNullOrWhiteSpace(_Variables.RefreshToken))
            {
                var isAuthenticated = await _IdentityService.VerifyAccessToken();

                if (!isAuthenticated)
                {
                    await Routing.NavigateTo("///login");
                }

                if (isAuthenticated)
                {
                    _SentryLogger.AddUserInfo(_Variables.IncidentsUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);

                    await (Shell.Current as AppShell).GetMenuHttp();
                }
            }
            else if (!string.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == AuthValues.Username)
            {
                // Reached only without a refresh token, and only when a login is saved and the
                // stored auth mode is Username.
                bool isAuthenticated = await _IdentityService.VerifyLogin();

                if (isAuthenticated)
                {
                    _SentryLogger.AddUserInfo(_Variables.IncidentsUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                    await (Shell.Current as AppShell).GetMenuHttp();
                }

                if (!isAuthenticated)
                {
                    await Routing.NavigateTo("///login");
                }
            }
            else
            {
                await Routing.NavigateTo("///login");
            }
        }
    }
}
