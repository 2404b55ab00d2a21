/*
 * Decides whether the signed-in user may keep using the app by asking the rest service to verify
 * the device UUID, optionally refreshing the OAuth tokens first. Tokens and the Auth flag live in
 * the shared IVariables and are updated in place. Failures become false results rather than
 * exceptions, with an alert shown for a lost session or an unreachable service.
 */
using SafetyJSA.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Splat;
using Sri.Xamarin.Services;
using Newtonsoft.Json;

namespace SafetyJSA.Services
{
    public class IdentityService : IIdentityService
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Any dependency not passed in is resolved from the Splat locator.
        /// </summary>
        public IdentityService(IVariables variables = null, IRestService restService = null, IDialogService dialogService = null)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public async Task<bool> VerifyLogin()
        {
            return await VerifyUUID();
        }

        /// <summary>
        /// Exchanges the stored refresh token for new tokens. If the post fails, it returns false
        /// with no alert and leaves the tokens unchanged. On success both tokens are replaced
        /// before the UUID check runs.
        /// </summary>
        public async Task<bool> VerifyAccessToken()
        {
            var parameters = new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["client_id"] = "YOUR_CLIENT_ID",
                ["refresh_token"] = _Variables.RefreshToken
            };

            string response = await TryToVerifyOAuthTokenInTheService(parameters);

            if (response == null)
            {
                return false;
            }

            var priorTokenInfo = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(response);
            _Variables.AccessToken = priorTokenInfo.AccessToken;
            _Variables.RefreshToken = priorTokenInfo.RefreshToken;

            return await VerifyUUID();
        }

        private async Task<string> TryToVerifyOAuthTokenInTheService(Dictionary<string, string> parameters)
        {
            try
            {
                // Any exception, including network errors, becomes null, which VerifyAccessToken
                // reads as failure.
                return await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", parameters);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> VerifyUUID()
        {
            try
            {
                if (!await TryToVerifyUUIDInTheService())
                {
                    // The alert appears only when Auth was 1, so a user already marked as signed
                    // out is not told again. Auth is set to 0 in either case.
                    if (_Variables.Auth == 1)
                    {
                        await _DialogService.DisplayAlert("Alert", "Your account has been used on another device, please log back in to continue using this device.", "Ok");
                    }
                    _Variables.Auth = 0;

                    return false;
                }

                return true;
            }
            catch
            {
                // Reached when the service call fails (for example, when the device is offline)
                // or when showing the first alert throws.
                await _DialogService.DisplayAlert("Alert", "Unable to verify your account. Please ensure your device is online.", "OK");

                return false;
            }
        }

        private async Task<bool> TryToVerifyUUIDInTheService()
        {
            return await _RestService.VerifyUUIDAsync();
        }
    }
}
