/*
 * Declares the online service's account, user-management and email calls on top of the
 * IDataProvider meeting calls, so one object serves both roles. In RestService, most of these
 * calls post the stored account, user and device ids, and PostWebServiceAsync reaches any
 * operation by its full URI.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyTraining.Models;

namespace SafetyTraining.Services
{
    /// <summary>
    /// The Training web service: account calls besides the online IDataProvider.
    /// </summary>
    public interface IRestService : IDataProvider
    {
        /// <summary>
        /// Returns a new dictionary on each call, so a caller can add its own fields before
        /// posting.
        /// </summary>
        Dictionary<string, string> CreateServiceParameters();
        Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters);
        Task<byte[]> GetByteArrayAsync(string url);
        Task<TrainingUser> UserLogin(string username, string password, string accessCode);
        Task<TrainingUser> ProcessLoginTokenAsync(string token);
        Task ResetPassword(string username);
        Task<string> DeleteAccount(int trainingUserId);
        Task<HttpResponse<RegistrationView>> RegisterAsync(RegistrationView registration);
        /// <summary>
        /// True only when the service accepts the stored login and device id.
        /// </summary>
        Task<bool> VerifyUUIDAsync();
        Task<UserSettings> GetUserSettings();
        Task<List<MenuItem>> GetMenuAsync();
        Task<List<TrainingUser>> GetUsers(string searchTerm);
        Task<List<TrainingUser>> GetAllUsers();
        Task<bool> Save(TrainingUser user);
        Task<bool> Delete(TrainingUser user);
        Task<List<TrainingEvent>> GetTrainingEvents(string searchTerms, int employeeId, int groupId);
        Task<string> EmailTrainingMaterial(int trainingEventId, string email);
        Task<string> ValidateEvent(int trainingEventId);
        Task<bool> EmailReport(int trainingEventId, string toEmail, string ccEmails);
    }
}
