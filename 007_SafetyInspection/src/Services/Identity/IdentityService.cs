/*
 * Decides whether the stored sign-in still holds for this device. VerifyLogin runs the device
 * check directly. VerifyAccessToken first trades the stored refresh token for new tokens, saves
 * them into the shared variables, and then runs the same check. Each dependency comes from the
 * constructor when one is given, otherwise from the Splat locator at the moment it is used.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyInspection.Models;
using SafetyInspection.Services.Dialogs;
using Splat;

namespace SafetyInspection.Services.Identity
{
    /// <summary>
    /// Verifies that the login is still valid for this device and refreshes the sign-in tokens.
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private readonly IVariables _variables;
        private readonly IRestService _restService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Any argument may be null; the matching property below then falls back to the locator at
        /// call time.
        /// </summary>
        public IdentityService(IVariables variables = null, IRestService restService = null, IDialogService dialogService = null)
        {
            _variables = variables;
            _restService = restService;
            _dialogService = dialogService;
        }

        // Resolved on use, since the launcher registers this service before the others.
        private IVariables _Variables => _variables ?? Locator.Current.GetService<IVariables>();
        private IRestService _RestService => _restService ?? Locator.Current.GetService<IRestService>();
        private IDialogService _DialogService => _dialogService ?? Locator.Current.GetService<IDialogService>();

        public async Task<bool> VerifyLogin()
        {
            return await VerifyUUID();
        }

        public async Task<bool> VerifyAccessToken()
        {
            var parameters = new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["client_id"] = "YOUR_CLIENT_ID",
                ["refresh_token"] = _Variables.RefreshToken
            };

            string response;
            try
            {
                // A non-success status gives null, and any thrown exception is also turned into
                // null. Both lead to the false below without an alert, and the stored tokens stay
                // as they were.
                response = await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", parameters);
            }
            catch
            {
                response = null;
            }

            if (string.IsNullOrWhiteSpace(response))
            {
                return false;
            }

            // The new tokens are stored before the device check runs, so they stay in place even
            // when VerifyUUID then returns false.
            var tokenInfo = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(response);
            _Variables.AccessToken = tokenInfo.AccessToken;
            _Variables.RefreshToken = tokenInfo.RefreshToken;

            return await VerifyUUID();
        }

        private async Task<bool> VerifyUUID()
        {
            bool verified;
            try
            {
                // Any exception from this call, such as having no network, shows the offline alert
                // and returns false without changing Auth.
                verified = await _RestService.VerifyUUIDAsync();
            }
            catch
            {
                await _DialogService.DisplayAlert("Alert", "Unable to verify your account. Please ensure your device is online.", "OK");
                return false;
            }

            if (!verified)
            {
                // The "another device" alert appears only when Auth was 1. Auth is then set to 0
                // in every rejected case, so a repeated failed check stays silent.
                if (_Variables.Auth == 1)
                {
                    await _DialogService.DisplayAlert("Alert", "Your account has been used on another device, please log back in to continue using this device.", "Ok");
                }
                _Variables.Auth = 0;
                return false;
            }

            return true;
        }
    }
}
