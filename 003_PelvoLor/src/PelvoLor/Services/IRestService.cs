/*
 * Declares the app's calls to its web service: two-step and token login, password reset,
 * registration, account deletion, observation save and send, photo and geolocation upload, and
 * lookups for settings, menu, summary and the photo flag. CreateServiceParameters returns a string
 * dictionary, the same type PostWebServiceAsync takes as its parameters.
 */
using Newtonsoft.Json;
using PelvoLor.Helpers;
using PelvoLor.Models;
using Sri.Xamarin.Models;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace PelvoLor.Services
{
    public interface IRestService
    {
        /// <summary>
        /// obsUserId defaults to null, so callers may leave it out.
        /// </summary>
        Dictionary<string, string> CreateServiceParameters(string obsUserId = null);
        Task<AccountSettings> GetAccountSettingsAsync();
        Task<ObsSummary> GetObservationSummaryAsync();
        Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters);
        /// <summary>
        /// The full name pins PelvoLor.Models.HttpResponse whatever Sri.Xamarin.Models also brings
        /// into scope.
        /// </summary>
        Task<PelvoLor.Models.HttpResponse<Registration>> RegisterAsync(Registration registration);
        Task<bool> SaveGeoLocationAsync(string observationId, Sri.Xamarin.Models.Location geoLocation);
        Task<string> SaveObservationAsync(Update updateRecord);
        Task<string> SendObservationAsync(string observationId, Update recordToSend);
        Task<bool> UploadFileAsync(string observationId, Stream imageStream);
        Task<bool> VerifyUUIDAsync();
        Task<List<menu>> GetMenuAsync();
        Task<ObsUser> ProcessLoginTokenAsync(string token);
        Task<string> UserLoginStepOneAsync(string username);
        /// <summary>
        /// The second step takes the username again, along with a password and an access code, and
        /// yields the ObsUser that IVariables loads.
        /// </summary>
        Task<ObsUser> UserLoginStepTwoAsync(string username, string password, string accessCode);
        Task ResetPassword(string username);
        /// <summary>
        /// Takes the user ID as an int, although ObsUser holds its IDs as strings.
        /// </summary>
        Task<string> DeleteAccount(int obsuserid);
        Task<bool> GetPhotoControlFlagAsync();
    }
}
