using System.Threading.Tasks;
using PelbeLor.Services.Identity;
using PelbeLor.Services.Routing;
using Splat;

namespace PelbeLor.ViewModels
{
    class LoadingViewModel : BaseViewModel
    {
        readonly IIdentityService _IdentityService;
        readonly IVariables _Variables;
        readonly Sri.Xamarin.Logging.ISentryLogger _SentryLogger;

        public LoadingViewModel(IRoutingService navigationService = null, IIdentityService identityService = null, IVariables variables = null,
                                Sri.Xamarin.Logging.ISentryLogger sentryLogger = null) : base(navigationService)
        {
            _IdentityService = identityService ?? Locator.Current.GetService<IIdentityService>();
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _SentryLogger = sentryLogger ?? Locator.Current.GetService<Sri.Xamarin.Logging.ISentryLogger>();
        }

        public LoadingViewModel() : this(null, null, null, null)
        {
        }

        protected override async Task OnPageAppearing()
        {
            // if refresh token exists, use that, otherwise go no to the login screen
            bool isAuthenticated;
            // A stored refresh token takes priority over saved credentials.
            if (!string.IsNullOrWhiteSpace(_Variables.RefreshToken))
            {
                // verify refresh token and navigate to home screen or login screen
                isAuthenticated = await _IdentityService.VerifyAccessToken();
                // Navigating to "///login" uses an absolute Shell route, which replaces the
                // navigation stack.
                if (isAuthenticated == false)
                {
                    // clear out the task stack, so we can't go back to this page
                    await Routing.NavigateTo("///login");
                }

                if (isAuthenticated)
                {
                    // Logs are tagged with the user only after authentication succeeds, and before
                    // the menu is loaded.
                    _SentryLogger.AddUserInfo(_Variables.FormsUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                    // This assumes Shell.Current is an AppShell; otherwise the cast yields null
                    // and the call throws.
                    await (Xamarin.Forms.Shell.Current as AppShell).GetMenuHttp();
                }
            }
            else if (!string.IsNullOrWhiteSpace(_Variables.UsersLogin) && _Variables.Auth == 1)
            {
                // verify login using saved username and password when Auth = 1
                isAuthenticated = await _IdentityService.VerifyLogin();
                if (isAuthenticated)
                {
                    _SentryLogger.AddUserInfo(_Variables.FormsUserId.ToString(), _Variables.UsersEmail, _Variables.UsersLogin);
                    await (Xamarin.Forms.Shell.Current as AppShell).GetMenuHttp();
                }

                if (isAuthenticated == false)
                {
                    // clear out the task stack, so we can't go back to this page
                    await Routing.NavigateTo("///login");
                }
            }
            else
            {
                // clear out the task stack, so we can't go back to this page
                await Routing.NavigateTo("///login");
            }
        }
    }
}
