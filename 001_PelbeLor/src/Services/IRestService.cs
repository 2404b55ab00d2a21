/*
 * Declares the asynchronous calls the app makes to a web service: login, menu and account
 * settings, forms with their sections, items, answers, photos and signatures, status changes, and
 * report preview or email.
 */
using PelbeLor.Models;

using PelvoLor.Models;

using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelbeLor.Services
{
    public interface IRestService
    {
        Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters);

        Task<List<MenuItem>> GetMenuAsync();
        Task<FormsUser> ProcessLoginTokenAsync(string token);
        /// <summary>
        /// Step one takes only a username and returns a string; step two adds password and access
        /// code and yields a FormsUser.
        /// </summary>
        Task<string> UserLoginStepOneAsync(string username);
        Task<FormsUser> UserLoginStepTwoAsync(string username, string password, string accessCode);
        Task ResetPassword(string username);
        Task<bool> VerifyUUIDAsync();

        Task<List<FormSummary>> GetSummariesAsync();
        Task<FormDetail> GetDetailsAsync(string id);
        Task<AccountSetting> GetAccountSettingsAsync();
        /// <summary>
        /// subAccountId may be left out, in which case it is null.
        /// </summary>
        Task<FormItem> GetNewFormAsync(string checklistId, string locationId, string customerId, string subAccountId = null);
        Task<List<Section>> GetSectionsAsync(string formId);
        Task<int> SaveItemsAsync(string formId, List<ItemValue> values);
        Task<AnswerInfo> GetAnswerInfoAsync(string formId, string sectionId);
        Task<List<Photo>> GetPhotosAsync(string formId, string itemId);
        Task<bool> UpdatePhotoAsync(string formId, string formItemId, string formItemPictureId, string description, byte[] photo);
        Task<bool> DeletePhotoAsync(string formItemPictureId);
        Task<bool> UpdateSignatureAsync(string formId, string formItemId, string checklistItemId, string desc, byte[] imageBytes);
        Task<bool> UpdateStatusAsync(string formId, string status);
        Task<string> PreviewReportAsync(string formId);
        Task<string> EmailReportAsync(string formId, string emails, string format, string safetyDocsUrls);

        /// <summary>
        /// The returned dictionary has the same type as the parameters argument of
        /// PostWebServiceAsync.
        /// </summary>
        Dictionary<string, string> CreateServiceParameters();

        Task<List<FormItem>> GetFormItemsAsync(string inspectionId, string sectionId);

        Task<byte[]> GetByteArrayAsync(string uri);

        /// <summary>
        /// This is the only synchronous member, a blocking counterpart to GetByteArrayAsync.
        /// </summary>
        byte[] GetByteArray(string uri);
    }
}
