/*
 * Keeps the Scan settings, the server-call service and the shared dialog service passed to its
 * constructor in read-only fields. The class declares no other member.
 */
using Sri.Xamarin.Services;

namespace SafetyScan.Services.Identity
{
    /// <summary>
    /// The Scan module's sign-in; the launcher only registers it.
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;

        public IdentityService(IVariables variables, IRestService restService, IDialogService dialogService)
        {
            _Variables = variables;
            _RestService = restService;
            _DialogService = dialogService;
        }
    }
}
