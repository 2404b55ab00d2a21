using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyInspection.Models;
using SafetyReports.Models;

namespace SafetyInspection.Services
{
    /// <summary>
    /// The calls to the inspections web service that the pages and view models make through Splat.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Returns the response body with its XML wrapper removed, or null on a non-success status.
        /// </summary>
        Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters);
        Task<HttpResponseMessage> PostAsync(string uri, HttpContent content);
        Task<string> GetJsonString(HttpResponseMessage response);
        Task<List<menu>> GetMenuAsync();
        Task<bool> IsNewInspectionsAccountCreationFlow();
        Task<WebServiceResponse> CreateUserAccount(Dictionary<string, string> parameters);
        Task<WebServiceResponse> RegisterInspectionUserProfile(Dictionary<string, string> parameters);
        Task<WebServiceResponse> UpdateSafetyCheckList(Dictionary<string, string> parameters);
        Task<HttpResponse<string>> RegisterStepOneAsync(Dictionary<string, string> parameters);
        Task<HttpResponse<Registration>> RegisterStepTwoAsync(Dictionary<string, string> parameters);
        Task<bool> VerifyUUIDAsync();
        Task<List<wsJobs>> GetJobAsync();
        Task<List<jobcat>> GetCategoriesAsync();
        Task<List<subCatDisplay>> GetSubCategoriesAsync(string catId);
        Task<List<subCatSearchDisplay>> GetSubCategoriesSearchAsync(string searchText);
        Task<List<jobobs>> GetObservationsAsync();
        Task<List<jobsummary>> GetJobSummaryAsync();
        Task<List<Photo>> GetSubCatPhotosAsync(string subCatId, string itemInstance);
        Task<string> UpdatePhotoAsync(string jobId, string subCatId, string picRecId, string description, byte[] photoBytes, string itemInstance);
        Task<byte[]> GetByteArrayAsync(string url);
        Task<byte[]> GetByteArrayAsyncWithExtraHeaders(Uri uri);
        Task<bool> GetPhotoControlFlagAsync();
        Task<List<jobsig>> GetJobSigAsync();
        Task<string> UpdateSigAsync(string jobId, string sigNumber, byte[] sigBytes);
        Task<List<jobwx>> GetJobWxAsync(string lat, string lon);
        Task ResetPassword(string username);
        /// <summary>
        /// Signs a user in from the claims part of a sign-in token instead of a username and password.
        /// </summary>
        Task<InspUser> ProcessLoginTokenAsync(string token);
    }
}
