/*
 * Decides whether this device may keep using the app by asking the rest service to verify the
 * device UUID. VerifyLogin runs that check alone, while VerifyAccessToken first exchanges the
 * stored refresh token at the Microsoft token endpoint, saves the new access and refresh tokens
 * into the shared variables, and then runs the same check. A failed check sets Auth to 0 and may
 * alert the user.
 */
using System.Threading.Tasks;
using Newtonsoft.Json;
using Splat;
using System.Collections.Generic;
using SafetyIncidents.Models;
using Sri.Xamarin.Services;

namespace SafetyIncidents.Services
{
    public class IdentityService : IIdentityService
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Any dependency that is not passed in is resolved from the Splat locator.
        /// </summary>
        public IdentityService(
            IVariables variables = null,
            IRestService restService = null,
            IDialogService dialogService = null)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public async Task<bool> VerifyLogin()
        {
            if (await VerifyUUID())
                return true;
            return false;
        }

        public async Task<bool> VerifyAccessToken()
        {
            var parameters = new Dictionary<string, string>
            {
                ["grant_type"] = "refresh_token",
                ["client_id"] = "YOUR_AZURE_AD_CLIENT_ID",
                ["refresh_token"] = _Variables.RefreshToken
            };
            // A null result means the POST threw, so the stored tokens are left untouched and
            // false is returned.
            var jsonResult = await TryToVerifyOAuthTokenInTheService(parameters);
            if (jsonResult == null)
                return false;
            var microsoftAuthResponse = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(jsonResult);
            // The tokens are saved before the UUID check, so they persist even if that check then
            // fails.
            _Variables.AccessToken = microsoftAuthResponse.AccessToken;
            _Variables.RefreshToken = microsoftAuthResponse.RefreshToken;
            return await VerifyUUID();
        }

        async Task<string> TryToVerifyOAuthTokenInTheService(Dictionary<string, string> parameters)
        {
            try
            {
                return await _RestService.PostWebServiceAsync("https://login.microsoftonline.com/common/oauth2/token", parameters);
            }
            catch
            {
                return null;
            }
        }

        async Task<bool> VerifyUUID()
        {
            try
            {
                if (!await _RestService.VerifyUUIDAsync())
                {
                    // The another-device alert appears only when Auth was 1, and because Auth is
                    // then set to 0, a repeated failure shows no alert.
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
                // An exception leaves Auth unchanged, unlike a negative answer from the service.
                await _DialogService.DisplayAlert("Alert", "Unable to verify your account. Please ensure your device is online.", "OK");
                return false;
            }
        }
    }
}
