/*
 * VerifyLogin and VerifyAccessToken each report whether the saved login still holds. VerifyLogin
 * goes straight to the device check, while VerifyAccessToken first trades the saved refresh token
 * for new tokens and then runs the same check. Both end in VerifyUUID, which on failure alerts a
 * signed-in user and sets Auth to 0.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelbeLor.LocalizationResources;
using PelbeLor.Models;
using Sri.Xamarin.Services;

namespace PelbeLor.Services.Identity
{
    /// <summary>
    /// Verifies that the saved login is still valid for this device and refreshes the tokens.
    /// </summary>
    public class IdentityService : IIdentityService
    {
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// Each service left null is taken from the Splat locator, so it must be registered there
        /// before this constructor runs.
        /// </summary>
        public IdentityService(IVariables variables = null,
                               IRestService restService = null,
                               IDialogService dialogService = null)
        {
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Splat.Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Splat.Locator.Current.GetService<IDialogService>();
        }

        /// <summary>
        /// Makes no token request; only the device check decides the result.
        /// </summary>
        public async Task<bool> VerifyLogin()
        {
            return await VerifyUUID();
        }

        public async Task<bool> VerifyAccessToken()
        {
            // These are the form fields of an OAuth refresh-token grant, posted to the token
            // address.
            var parameters = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", Constants.OAuthClientId },
                { "refresh_token", _Variables.RefreshToken }
            };
            var json = await _RestService.PostWebServiceAsync(Constants.OAuthTokenURL, parameters);

            // An empty or whitespace reply returns false before any saved value changes, and the
            // device check is not run.
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            var response = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(json);
            // Both tokens are saved before the device check, so they stay replaced even when that
            // check then fails.
            _Variables.AccessToken = response.AccessToken;
            _Variables.RefreshToken = response.RefreshToken;

            return await VerifyUUID();
        }

        private async Task<bool> VerifyUUID()
        {
            if (!await _RestService.VerifyUUIDAsync())
            {
                // Only a signed-in user is told; Auth is cleared on every failure, signing the user out.
                if (_Variables.Auth == 1)
                {
                    await _DialogService.DisplayAlert(AppResources.AlertTiteAlert, AppResources.AlertMessAcountAnotherDevice, AppResources.AlertBtnOK);
                }

                _Variables.Auth = 0;
                return false;
            }

            return true;
        }
    }
}
