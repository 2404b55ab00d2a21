/*
 * Checks whether the current login is still valid for this device, and can renew the access token
 * first. VerifyAccessToken posts a refresh-token grant through IRestService and stores the new
 * access and refresh tokens in the shared IVariables. It then runs the same UUID check that
 * VerifyLogin runs on its own. When the server rejects the device, the user is alerted if Auth was
 * 1, and Auth is then reset to 0.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using PelvoLor.Models;

namespace PelvoLor.Services.Identity
{
    public class IdentityService : IIdentityService
    {
        #region Injected Services
        private readonly IVariables _Variables;
        private readonly IRestService _RestService;
        private readonly Dialogs.IDialogService _DialogService;
        #endregion
        #region Constructors  
        public IdentityService( IVariables variables = null,
                                IRestService restService = null,
                                Dialogs.IDialogService dialogService = null)
        {

            //Get instance if Dependency Service
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();
            _RestService = restService ?? Splat.Locator.Current.GetService<IRestService>();
            _DialogService = dialogService ?? Splat.Locator.Current.GetService<Dialogs.IDialogService>();
        }
        #endregion

        #region IDentityService Implementation

        public async Task<bool> VerifyLogin()
        {
            return await VerifyUUID();
        }

        public async Task<bool> VerifyAccessToken()
        {
            var parameters = new Dictionary<string, string>
            {
                { "grant_type", "refresh_token" },
                { "client_id", Variables.ADB2CAppClientId },
                { "refresh_token", _Variables.RefreshToken }
            };
            var json = await _RestService.PostWebServiceAsync(Variables.ADTokenUrl, parameters);

            // PostWebServiceAsync returns null on a failed status or a swallowed exception. Either
            // case ends here with false and leaves the stored tokens untouched.
            if (string.IsNullOrWhiteSpace(json))
            {
                return false;
            }

            var response = JsonConvert.DeserializeObject<MicrosoftAuthResponse>(json);
            _Variables.AccessToken = response.AccessToken;
            _Variables.RefreshToken = response.RefreshToken;

            return await VerifyUUID();
        }

        #endregion

        #region Helpers
        private async Task<bool> VerifyUUID()
        {
            if (!await _RestService.VerifyUUIDAsync())
            {
                // This is checked before Auth is cleared, so the alert shows only while the user
                // is marked as logged in. A second failing check stays silent.
                if (_Variables.Auth == 1)
                {
                    await _DialogService.DisplayAlert("Alert", "Your account has been used on another device, please log back in to continue using this device.", "Ok");
                }

                _Variables.Auth = 0;
                return false;
            }

            return true;
        }
        #endregion
    }
}
