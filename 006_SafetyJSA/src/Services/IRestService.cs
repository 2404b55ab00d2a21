/*
 * Extends the data provider with calls that only the web service offers: device and login checks,
 * registration, password reset, account deletion, photo upload, previews, email, approval requests
 * and user administration. RestService implements the whole interface, reaching the service
 * through PostWebServiceAsync or its own typed helpers.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyJSA.Models;

namespace SafetyJSA.Services
{
    /// <summary>
    /// The JSA web service: the online data provider plus the calls that only exist online.
    /// </summary>
    public interface IRestService : IDataProvider
    {
        /// <summary>
        /// Gives the account id, system key and user id fields that RestService adds to most calls.
        /// </summary>
        Dictionary<string, string> CreateServiceParameters();
        Task<string> PostWebServiceAsync(string url, Dictionary<string, string> parameters);
        Task<byte[]> GetByteArrayAsync(string url);
        /// <summary>
        /// In RestService this is the same GET as GetByteArrayAsync.
        /// </summary>
        Task<byte[]> GetBytes(string url);
        string GetPhotoUrl(string file);
        Task<List<MenuItem>> GetMenuAsync();
        Task<bool> VerifyUUIDAsync();
        /// <summary>
        /// Returns the first user the service sends back, or null.
        /// </summary>
        Task<JSAUser> UserLogin(string username, string password, string accessCode);
        Task<JSAUser> ProcessLoginTokenAsync(string idTokenPayload);
        Task<string> ResetPassword(string username);
        Task<string> DeleteAccount(int jsaUserId);
        Task<bool> UploadPhoto(int topicId, byte[] photo);
        Task<bool> DeletePhoto(int topicId);
        Task<string> GetPreviewUrl(int topicId, string name);
        Task<bool> Email(int topicId, string name, string to, string ccCsv, string format);
        Task<bool> RequestApproval(int topicId);
        Task<List<JSAUser>> GetUsersBySearch(int topicId, int[] userGroupIds, string search);
        Task<string> RegisterAsync(Dictionary<string, string> registration);
        Task<List<JSAUser>> GetUsers(string search);
        Task<bool> Save(JSAUser user);
        Task<bool> Delete(JSAUser user);
    }
}
