/*
 * Chooses the startup route from stored credentials. A stored refresh token is verified first;
 * otherwise a stored login is verified when Auth is 1; with neither, the user goes to the login
 * route. A verified session tags the error logger with the user and asks the shell to fetch user
 * settings and then the menu, in that order, while a failed check also goes to login.
 */
using SafetyTraining.Services;
using Splat;
using Xamarin.Forms;
using System.Threading.Tasks;
using Sri.Xamarin.Logging;

namespace SafetyTraining.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        private readonly IIdentityService _IdentityService;
        private readonly ISentryLogger _SentryLogger;

        public LoadingViewModel(IRoutingService navigationService = null, IVariables variables = null, IIdentityService identityService = null, ISentryLogger sentryLogger = null) : base(navigationService, variables)
        {
            _IdentityService = identityService ?? Locator.Current.GetService<IIdentityService>();
            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();
        }
        public LoadingViewModel() : this(null, null, null, null) { }

        protected override async Task OnPageAppearing()
        {
            // The refresh-token path wins even when a login is also stored; a whitespace-only
            // token counts as missing.
            if (!string.IsNullOrWhiteSpace(Variables.RefreshToken))
            {
                bool v = await _IdentityService.VerifyAccessToken();
                await CheckIfAuthenticated(Routing, v);
            }
            else if (!string.IsNullOrWhiteSpace(Variables.UsersLogin) && Variables.Auth == 1)
            {
                bool v = await _IdentityService.VerifyLogin();
                await CheckIfAuthenticated(Routing, v);
            }
            else
            {
                await Routing.NavigateTo("///login");
            }
        }

        private async Task CheckIfAuthenticated(IRoutingService routing,  bool authenticated)
        {
             // Both fetches cast Shell.Current to AppShell, so this needs that shell to be
             // running, and settings are awaited before the menu is requested.
             if (!authenticated)
             {
                 await routing.NavigateTo("///login");
             }
            else
            {
                _SentryLogger.AddUserInfo(Variables.TrainingUserId.ToString(), Variables.UsersEmail, Variables.UsersLogin);
                await (Shell.Current as AppShell).GetUserSettingsHttp();
                await (Shell.Current as AppShell).GetMenuHttp();
            }
        }
    }
}
