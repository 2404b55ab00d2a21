/*
 * Decides at startup whether the stored session can be resumed. It first flags free accounts by
 * account id, then verifies a refresh token or a stored login. On success it loads the shell menu
 * and attaches the user's identity to the Sentry logger; every other path goes to the login route.
 */
using System.Threading.Tasks;

using Sri.Xamarin.Logging;

using SafetyJSA.LocalizationResources;
using SafetyJSA.Services;

using Splat;

namespace SafetyJSA.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        #region Private Members

        private readonly ISentryLogger _SentryLogger;
        private readonly IIdentityService _IdentityService;

        #endregion

        #region Constructor

        public LoadingViewModel(IRoutingService navigationService = null, IVariables variables = null, IIdentityService identityService = null,
            ISentryLogger sentryLogger = null)
            : base(navigationService, variables)
        {
            _IdentityService = identityService ?? Locator.Current.GetService<IIdentityService>();
            _SentryLogger = sentryLogger ?? Locator.Current.GetService<ISentryLogger>();
        }

        #endregion

        #region Methods

        protected override async Task OnPageAppearing()
        {
            // Accounts with an id of 100000 or more are free: 100000 is free and 99999 is not.
            // ListViewModel reads this flag when creating a topic.
            if (Variables.AccountID >= 100000)
            {
                Variables.IsFreeAccount = true;
            }
            else
            {
                Variables.IsFreeAccount = false;
            }

            bool isAuthenticated;

            // A refresh token takes priority. A stored login is checked only when there is no
            // token and Auth is 1.
            if (!string.IsNullOrWhiteSpace(Variables.RefreshToken))
            {
                isAuthenticated = await _IdentityService.VerifyAccessToken();
                if (!isAuthenticated)
                {
                    // "///login" is an absolute Shell route, so the login page replaces the
                    // current navigation stack.
                    await Routing.NavigateTo("///login");
                }
                else if (isAuthenticated)
                {
                    // Success loads the menu and then tags Sentry reports with the user's id,
                    // email and login. No navigation happens here on this path.
                    await ((AppShell)Xamarin.Forms.Shell.Current).GetMenuHttp();
                    _SentryLogger.AddUserInfo(Variables.JSAUserId.ToString(), Variables.UsersEmail, Variables.UsersLogin);
                }
            }
            else if (!string.IsNullOrWhiteSpace(Variables.UsersLogin) && Variables.Auth == 1)
            {
                isAuthenticated = await _IdentityService.VerifyLogin();
                if (isAuthenticated)
                {
                    await ((AppShell)Xamarin.Forms.Shell.Current).GetMenuHttp();
                    _SentryLogger.AddUserInfo(Variables.JSAUserId.ToString(), Variables.UsersEmail, Variables.UsersLogin);
                }
                else
                {
                    await Routing.NavigateTo("///login");
                }
            }
            else
            {
                await Routing.NavigateTo("///login");
            }
        }

        #endregion
        #region External Methods

        public LoadingViewModel()
            : this(null, null, null, null)
        {

        }

        #endregion

    }
}
