/*
 * Wraps the server's form web services behind async methods: each call builds a dictionary of
 * parameters, posts it (form-url-encoded, or multipart for images) with a new HttpClient, and
 * turns the reply into a model, a list, a string or a bool. Most calls start from
 * CreateServiceParameters, which reads the account id and user id from the shared IVariables at
 * call time, so those values must be set before such calls are made. Reply bodies pass through
 * GetJsonString and then Newtonsoft.Json. On a non-success status, each path that checks the
 * status calls TryHandleUnauthorizedResponse and then returns null, false or default. Login runs
 * as UserLoginStepOneAsync and then UserLoginStepTwoAsync, and each step sends the device UUID and
 * a tablet flag.
 */
using Newtonsoft.Json;
using PelbeLor.Models;
using PelvoLor.Models;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Sri.Xamarin.Extensions;
using Splat;
using Xamarin.Forms;
using MenuItem = PelbeLor.Models.MenuItem;
using System.Windows.Input;
using System.IO;
using System;

namespace PelbeLor.Services
{
    /// <summary>
    /// Rest service
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// Read on every request rather than copied into fields, so later changes are picked up by
        /// the next call. This covers account id, user id, login name, UUID, tablet flag and
        /// session token.
        /// </summary>
        private readonly IVariables _Variables;
        /// <summary>
        /// Stays null when the constructor gets no command; 401 replies are then only turned into
        /// null, false or default results.
        /// </summary>
        private readonly ICommand _unauthorizedCommand;

        /// <summary>
        /// Expression-bodied properties, so each read yields the same literal. They are internal
        /// (GetAdsUrl is public), so other code in the assembly can read them.
        /// </summary>
        internal static string SafetyDocsUrl => "https://login.formsportal.example/SafetyDocs.asmx/GetActiveSafetyDocs";
        internal static string GetMenuUrl => "https://login.formsportal.example/PelbeLor.asmx/GetMenu";
        internal static string ProcessLoginTokenUrl => "https://login.formsportal.example/PelbeLor.asmx/processloginToken";
        internal static string UserLoginStepOneUrl => "https://login.formsportal.example/PelbeLor.asmx/UserLoginStepOne";
        internal static string UserLoginStepTwoUrl => "https://login.formsportal.example/PelbeLor.asmx/UserLoginStepTwo";
        internal static string ResetPasswordUrl => "https://login.formsportal.example/PelbeLor.asmx/ResetPassword";
        internal static string VerifyUUIDUrl => "https://login.formsportal.example/PelbeLor.asmx/VerifyUUID";
        internal static string LoginHelpUrl => "https://login.formsportal.example/PelbeLor.asmx/LoginHelp";

        internal static string LoadInspectionsUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadInspections";
        internal static string LoadInspectionUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadInspection";
        /// <summary>
        /// Plain and PelbeLor-prefixed names are separate endpoints. Where both exist, the methods
        /// here post to the PelbeLor-prefixed one: loading a section, loading a new form, saving
        /// items, uploading files and updating status.
        /// </summary>
        internal static string PelbeLorLoadInspectionUrl => "https://login.formsportal.example/PelbeLor.asmx/PelbeLorLoadInspection";
        internal static string LoadInspectionDetailsUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadInspectionDetails";

        internal static string GetAccountSettingsUrl => "https://login.formsportal.example/PelbeLor.asmx/GetAccountSettings";
        internal static string GetSubAccountsUrl => "https://login.formsportal.example/PelbeLor.asmx/GetSubAccounts";

        internal static string LoadLocationsUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadLocations";
        internal static string LoadInspectionNewUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadInspectionNew";
        internal static string PelbeLorLoadInspectionNewUrl => "https://login.formsportal.example/PelbeLor.asmx/PelbeLorLoadInspectionNew";

        internal static string LoadSectionsUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadSections";
        internal static string SaveInspectionItemsUrl => "https://login.formsportal.example/PelbeLor.asmx/SaveInspectionItems";
        internal static string PelbeLorSaveInspectionItemsUrl => "https://login.formsportal.example/PelbeLor.asmx/PelbeLorSaveInspectionItems";
        internal static string LoadInspectionAnswerInfoUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadInspectionAnswerInfo";
        internal static string LoadPhotosUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadPhotos";
        internal static string DeletePhotoUrl => "https://login.formsportal.example/PelbeLor.asmx/DeletePhoto";
        internal static string FileUploadUrl => "https://login.formsportal.example/PelbeLor.asmx/FileUpload";
        internal static string PelbeLorFileUploadUrl => "https://login.formsportal.example/PelbeLor.asmx/PelbeLorFileUpload";

        internal static string UpdateStatusUrl => "https://login.formsportal.example/PelbeLor.asmx/UpdateStatus";
        internal static string PelbeLorUpdateStatusUrl => "https://login.formsportal.example/PelbeLor.asmx/PelbeLorUpdateStatus";

        internal static string PreviewReportUrl => "https://login.formsportal.example/PelbeLor.asmx/PreviewReport";
        internal static string EmailReportUrl => "https://login.formsportal.example/PelbeLor.asmx/EmailReport";
        /// <summary>
        /// EmailReportAsync posts here rather than to EmailReportUrl, so the safety document field
        /// goes with every emailed report.
        /// </summary>
        internal static string EmailReportWithSafetyDocsUrl => "https://login.formsportal.example/PelbeLor.asmx/EmailReportWithSafetyDocs";
        public static string GetAdsUrl => "https://login.formsportal.example/PelbeLor.asmx/GetAds";

        internal static string LoadChecklistsUrl => "https://login.formsportal.example/PelbeLor.asmx/LoadChecklists";
        /// <summary>
        /// These two sit under a different service path from the other endpoints.
        /// </summary>
        internal static string GetCustomerGroupsUrl => "https://login.formsportal.example/Incidents.asmx/GetCustomerGroups";
        internal static string GetCustomersUrl => "https://login.formsportal.example/Incidents.asmx/GetCustomers";



        /// <summary>
        /// C'tor
        /// </summary>
        public RestService(IVariables variables = null, ICommand unauthorizedCommand = null)
        {
            // When no IVariables is passed, it is fetched from the Splat locator, so one must be
            // registered there before construction.
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();

            if (unauthorizedCommand != null)
                _unauthorizedCommand = unauthorizedCommand;
        }


        #region IRestService members

        /// <summary>
        /// Get the menu items
        /// </summary>
        public async Task<List<MenuItem>> GetMenuAsync()
        {
            // setup
            Dictionary<string, string> parameters = CreateServiceParameters();
            // Sends the same FormsUserId that CreateServiceParameters already put under userId,
            // this time keyed as scanUserId.
            parameters["scanUserId"] = _Variables.FormsUserId.ToString();

            // A failed status yields null here, not an empty list.
            return await PostAndReturnList<MenuItem>(GetMenuUrl, parameters);
        }

        /// <summary>
        /// Process a login token
        /// </summary>
        public async Task<FormsUser> ProcessLoginTokenAsync(string token)
        {
            // setup
            var parameters = new Dictionary<string, string>
            {
                ["syskey"] = "YOUR_SYSKEY",
                ["token"] = token
            };

            // post the data
            using (var http = GetClientWithAuthorization())
            {
                // Only the system key and the token are sent. No account or user id goes with this
                // call, unlike the calls built on CreateServiceParameters.
                HttpResponseMessage response = await http.PostAsync(ProcessLoginTokenUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    // Any non-success status returns null, and a 401 also runs the unauthorized
                    // command first.
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                // read the reply
                var json = await GetJsonString(response);
                // The body is read as a JSON array of users. Only the first user is returned; null
                // comes back if the array is empty or the body deserializes to null.
                var users = JsonConvert.DeserializeObject<List<FormsUser>>(json);

                return users?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Step one of the login process
        /// </summary>
        public async Task<string> UserLoginStepOneAsync(string username)
        {
            // setup
            var parameters = new Dictionary<string, string>
            {
                ["username"] = username,
                ["uuid"] = _Variables.UUID,
                ["tablet"] = _Variables.IsTablet() ? "1" : "0",
                ["syskey"] = "YOUR_SYSKEY"
            };

            // post the data
            using (var http = GetClientWithAuthorization())
            {
                // Sends the username, the device UUID and a tablet flag of "1" or "0" taken from
                // IVariables.IsTablet.
                HttpResponseMessage response = await http.PostAsync(UserLoginStepOneUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                // read the reply
                var json = await GetJsonString(response);
                // The body must parse as a JSON string value. A body that is not valid JSON makes
                // DeserializeObject throw, and nothing here catches it.
                var code = JsonConvert.DeserializeObject<string>(json);

                return code;
            }
        }

        /// <summary>
        /// Step two of the login process
        /// </summary>
        public async Task<FormsUser> UserLoginStepTwoAsync(string username, string password, string accessCode)
        {
            // setup
            var parameters = new Dictionary<string, string>
            {
                ["username"] = username,
                ["password"] = password,
                ["uuid"] = _Variables.UUID,
                ["accessCode"] = accessCode,
                ["tablet"] = _Variables.IsTablet() ? "1" : "0",
                ["syskey"] = "YOUR_SYSKEY"
            };

            // post the data
            using (var http = GetClientWithAuthorization())
            {
                // Same UUID and tablet flag as step one, plus the password and the access code.
                HttpResponseMessage response = await http.PostAsync(UserLoginStepTwoUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                // read the reply
                var json = await GetJsonString(response);

                // A blank body is checked before deserializing, so an empty reply yields null, the
                // same as a failed status.
                if (string.IsNullOrWhiteSpace(json))
                    return null;

                var users = JsonConvert.DeserializeObject<List<FormsUser>>(json);

                // As in ProcessLoginTokenAsync, only the first user in the returned array is used.
                return users?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Initiates a password reset
        /// </summary>
        public async Task ResetPassword(string username)
        {
            // setup
            var parameters = new Dictionary<string, string>
            {
                ["username"] = username,
                ["syskey"] = "YOUR_SYSKEY"
            };

            // post the data
            using (var http = GetClientWithAuthorization())
                await http.PostAsync(ResetPasswordUrl, new FormUrlEncodedContent(parameters));
        }

        /// <summary>
        /// Verify the device's UUID
        /// </summary>
        public async Task<bool> VerifyUUIDAsync()
        {
            // Built by hand from the stored login name instead of CreateServiceParameters, so no
            // account or user id is sent.
            var parameters = new Dictionary<string, string>
            {
                ["username"] = _Variables.UsersLogin,
                ["uuid"] = _Variables.UUID,
                ["tablet"] = _Variables.IsTablet() ? "1" : "0",
                ["syskey"] = "YOUR_SYSKEY"
            };

            using (var http = GetClientWithAuthorization())
            {
                HttpResponseMessage response = await http.PostAsync(VerifyUUIDUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }

                var result = await GetJsonString(response);
                // Any non-blank body that does not contain "Invalid" counts as verified. The
                // case-sensitive check runs on the text left by GetJsonString, not on parsed JSON.
                // Example: "OK" gives true; an empty body, or one containing "Invalid device",
                // gives false.
                return !string.IsNullOrWhiteSpace(result) && !result.Contains("Invalid");
            }
        }

        /// <summary>
        /// Gets the summaries
        /// </summary>
        public async Task<List<FormSummary>> GetSummariesAsync()
        {
            // Only the account id, system key and user id are sent.
            Dictionary<string, string> parameters = CreateServiceParameters();
            // Null on a failed status; otherwise the whole returned list.
            return await PostAndReturnList<FormSummary>(LoadInspectionsUrl, parameters);
        }

        /// <summary>
        /// Gets the form items
        /// </summary>
        public async Task<List<FormItem>> GetFormItemsAsync(string inspectionId, string sectionId)
        {
            // setup
            Dictionary<string, string> parameters = CreateServiceParameters();
            // formId, checklistId and locationId are fixed at "0", so only inspectionId and
            // sectionId vary between calls.
            parameters["inspectionId"] = inspectionId;
            parameters["formId"] = "0";
            parameters["checklistId"] = "0";
            parameters["locationId"] = "0";
            parameters["sectionId"] = sectionId;
            // Sends the client's local time, its UTC offset and its zone name together.
            // DateTime.Now.ToString() uses the current culture's format. The offset prints as a
            // TimeSpan, e.g. "-05:00:00" for five hours behind UTC.
            parameters["formsInspectionDateTime"] = DateTime.Now.ToString();
            parameters["formCreatedDateTimeOffset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            // StandardName is the standard-time name even while daylight saving is in effect,
            // although the offset on the line above does include daylight saving.
            parameters["formCreatedDateTimeTimeZone"] = TimeZoneInfo.Local.StandardName;

            // The endpoint returns the section's items as a list; null on a failed status.
            return await PostAndReturnList<FormItem>(PelbeLorLoadInspectionUrl, parameters);
        }

        /// <summary>
        /// Gets the details
        /// </summary>
        public async Task<FormDetail> GetDetailsAsync(string id)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = id;

            // The endpoint replies with a list, and only its first entry is used. The result is
            // null if the list is empty or the call fails.
            List<FormDetail> details = await PostAndReturnList<FormDetail>(LoadInspectionDetailsUrl, parameters);
            return details?.FirstOrDefault();
        }

        /// <summary>
        /// Gets the account settings
        /// </summary>
        public async Task<AccountSetting> GetAccountSettingsAsync()
        {
            Dictionary<string, string> parameters = CreateServiceParameters();

            List<AccountSetting> details = await PostAndReturnList<AccountSetting>(GetAccountSettingsUrl, parameters);
            // Takes the last entry, unlike the other single-item calls here, which take the first.
            return details?.LastOrDefault();
        }

        /// <summary>
        /// Gets a new form
        /// </summary>
        public async Task<FormItem> GetNewFormAsync(
            string checklistId, 
            string locationId,
            string customerId,
            string subAccountId = null)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            // inspectionId, formId and sectionId are always "0" here. Null checklist, location or
            // customer ids are also sent as "0".
            parameters["inspectionId"] = "0";
            parameters["formId"] = "0";
            parameters["sectionId"] = "0";
            parameters["checklistId"] = checklistId ?? "0";
            parameters["locationId"] = locationId ?? "0";
            parameters["customerId"] = customerId ?? "0";
            // A non-blank subAccountId overwrites the accountId that CreateServiceParameters took
            // from _Variables.AccountID. A null or blank value leaves that one in place.
            if (!string.IsNullOrWhiteSpace(subAccountId))
                parameters["accountId"] = subAccountId;
            parameters["formsInspectionDateTime"] = DateTime.Now.ToString();
            parameters["formCreatedDateTimeOffset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            parameters["formCreatedDateTimeTimeZone"] = TimeZoneInfo.Local.StandardName;

            // First entry of the returned list, or null if the list is empty or the call fails.
            List<FormItem> form = await PostAndReturnList<FormItem>(PelbeLorLoadInspectionNewUrl, parameters);
            return form?.FirstOrDefault();
        }

        /// <summary>
        /// Gets the sections for a form
        /// </summary>
        public async Task<List<Section>> GetSectionsAsync(string formId)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            // The form id goes under the key inspectionId, as in the other form calls.
            parameters["inspectionId"] = formId;

            return await PostAndReturnList<Section>(LoadSectionsUrl, parameters);
        }

        /// <summary>
        /// Saves the answers
        /// </summary>
        public async Task<int> SaveItemsAsync(string formId, List<ItemValue> values)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            // The answers are serialized into one JSON string and sent as a single form field.
            // This method always sends complete as "N".
            parameters["json"] = JsonConvert.SerializeObject(values);
            parameters["complete"] = "N";
            parameters["LastChangeDateTime"] = DateTime.Now.ToString();
            parameters["LastChangeDateTimeOffset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            parameters["LastChangeDateTimeTimeZone"] = TimeZoneInfo.Local.StandardName;

            // The reply must deserialize to an int. A failed status gives 0 through default(int),
            // which the caller cannot tell apart from a real reply of 0.
            return await PostAndReturnItem<int>(PelbeLorSaveInspectionItemsUrl, parameters);
        }

        /// <summary>
        /// Gets the answer info
        /// </summary>
        public async Task<AnswerInfo> GetAnswerInfoAsync(string formId, string sectionId)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            parameters["sectionId"] = sectionId;

            // Only the first entry is returned, or null.
            List<AnswerInfo> infos = await PostAndReturnList<AnswerInfo>(LoadInspectionAnswerInfoUrl, parameters);
            return infos?.FirstOrDefault();
        }

        /// <summary>
        /// Gets the photos
        /// </summary>
        public async Task<List<Photo>> GetPhotosAsync(string formId, string itemId)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            parameters["inspectionItemId"] = itemId;

            // Null on a failed status rather than an empty list.
            return await PostAndReturnList<Photo>(LoadPhotosUrl, parameters);
        }

        /// <summary>
        /// Updates the bytes of a photo
        /// </summary>
        public async Task<bool> UpdatePhotoAsync(
            string formId,
            string formItemId,
            string formItemPictureId,
            string description,
            byte[] photo)
        {
            // Sent as multipart form data: the text fields are added first, then the image bytes.
            var parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            parameters["inspectionItemId"] = formItemId;
            parameters["inspectionItemPicId"] = formItemPictureId;
            parameters["desc"] = description;
            // The update time, UTC offset and zone name use upload-specific key names, unlike the
            // other calls' timestamp keys.
            parameters["fileSignUpdateDateTime"] = DateTime.Now.ToString();
            parameters["fileSignUpdateDateTimeOffset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            parameters["fileSignUpdateDateTimeTimeZone"] = TimeZoneInfo.Local.StandardName;

            using (var content = new MultipartFormDataContent())
            {
                // Each parameter becomes its own string part named by its key, so the server
                // receives them as ordinary fields next to the file.
                foreach (var kvp in parameters)
                    content.Add(new StringContent(kvp.Value), kvp.Key);

                // The bytes are wrapped in a MemoryStream owned by the StreamContent, and
                // disposing the multipart content also disposes its parts. The part is named img
                // with a fixed .jpg file name. A null photo makes the MemoryStream constructor
                // throw before any request is sent.
                content.Add(new StreamContent(new MemoryStream(photo)), "img", "filename.jpg");

                using (var client = GetClientWithAuthorization())
                {
                    // Success depends only on the status code; the reply body is never read.
                    HttpResponseMessage result = await client.PostAsync(PelbeLorFileUploadUrl, content);
                    if (!result.IsSuccessStatusCode)
                    {
                        TryHandleUnauthorizedResponse(result);
                        return false;
                    }

                    return true;
                }
            }

        }

        /// <summary>
        /// Deletes a photo
        /// </summary>
        public async Task<bool> DeletePhotoAsync(string formItemPictureId)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionItemPicId"] = formItemPictureId;

            // True means only that the status was a success; the body is ignored.
            return await PostAndReturnSuccess(DeletePhotoUrl, parameters);
        }

        /// <summary>
        /// Updates the bytes of a signature
        /// </summary>
        public async Task<bool> UpdateSignatureAsync(
            string formId,
            string formItemId,
            string checklistItemId,
            string desc,
            byte[] imageBytes)
        {
            var parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            parameters["inspectionItemId"] = formItemId;
            parameters["checklistItemId"] = checklistItemId;
            // sig is fixed at "2". Unlike UpdatePhotoAsync, this sends checklistItemId and no
            // picture id, and it uses its own timestamp key names.
            parameters["sig"] = "2";
            parameters["desc"] = desc;
            parameters["fileSignatureUpdateDateTime"] = DateTime.Now.ToString();
            parameters["fileSignatureUpdateDateTimeOffset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            parameters["fileSignatureUpdateDateTimeTimeZone"] = TimeZoneInfo.Local.StandardName;

            using (var content = new MultipartFormDataContent())
            {
                foreach (var kvp in parameters)
                    content.Add(new StringContent(kvp.Value), kvp.Key);

                // Uses a .png file name where photos use .jpg; both post to the same upload
                // endpoint.
                content.Add(new StreamContent(new MemoryStream(imageBytes)), "img", "filename.png");

                using (var client = GetClientWithAuthorization())
                {
                    // As with photos, only the status code decides the bool result.
                    HttpResponseMessage result = await client.PostAsync(PelbeLorFileUploadUrl, content);
                    if (!result.IsSuccessStatusCode)
                    {
                        TryHandleUnauthorizedResponse(result);
                        return false;
                    }

                    return true;
                }
            }
        }

        /// <summary>
        /// Updates the status
        /// </summary>
        public async Task<bool> UpdateStatusAsync(string formId, string status)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            parameters["status"] = status;
            // The submission time is sent with its offset and zone name, like the other
            // timestamped calls.
            parameters["SubmittedDate"] = DateTime.Now.ToString();
            parameters["FormSubmittedDateTimeOffset"] = new DateTimeOffset(DateTime.Now).Offset.ToString();
            parameters["FormSubmittedDateTimeTimeZone"] = TimeZoneInfo.Local.StandardName;

            // True for any success status; the reply body is not read.
            return await PostAndReturnSuccess(PelbeLorUpdateStatusUrl, parameters);
        }

        /// <summary>
        /// Previews a report
        /// </summary>
        public async Task<string> PreviewReportAsync(string formId)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;

            // The reply must parse as a JSON string value; null on a failed status.
            return await PostAndReturnItem<string>(PreviewReportUrl, parameters);
        }

        /// <summary>
        /// Emails the report
        /// </summary>
        public async Task<string> EmailReportAsync(string formId, string emails, string format, string safetyDocsUrls)
        {
            Dictionary<string, string> parameters = CreateServiceParameters();
            parameters["inspectionId"] = formId;
            parameters["emails"] = emails;
            parameters["format"] = format;
            // safetyDocsUrls and format go through unchanged as single fields.
            parameters["safetyDocs"] = safetyDocsUrls;
            

            // Returns the reply's string value, or null on a failed status.
            return await PostAndReturnItem<string>(EmailReportWithSafetyDocsUrl, parameters);
        }

        /// <summary>
        /// Posts to a web service
        /// </summary>
        public async Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters)
        {
            // Stays null if the post throws, because the empty catch discards the exception. The
            // caller sees null both for a failed status and for an exception.
            string contentdata = null;

            using (var http = GetClientWithAuthorization())
            {
                // Unlike the other helpers, this one catches exceptions from the post, from the
                // body read and from the unauthorized command.
                try
                {
                    HttpResponseMessage response = await http.PostAsync(uri, new FormUrlEncodedContent(parameters));
                    if (!response.IsSuccessStatusCode)
                    {
                        TryHandleUnauthorizedResponse(response);
                        return null;
                    }

                    // read the reply
                    contentdata = await GetJsonString(response);
                }
                catch (System.Exception)
                { } // just forget it fails
            }

            // This is the raw text after GetJsonString; it is not deserialized.
            return contentdata;
        }

        /// <summary>
        /// Gets a byte array
        /// </summary>
        public async Task<byte[]> GetByteArrayAsync(string uri)
        {
                // HttpClient.GetByteArrayAsync throws HttpRequestException on a non-success
                // status. Nothing here catches it, and the unauthorized command is not run.
                using (var http = GetClientWithAuthorization())
                { 
                    return await http.GetByteArrayAsync(uri);
                }
        }

        /// <summary>
        /// Gets a byte array
        /// </summary>
        public byte[] GetByteArray(string uri)
        {
            using (var http = GetClientWithAuthorization())
            {
                // Waits on the async download through .Result, so a failure surfaces as an
                // AggregateException wrapping the inner error.
                return http.GetByteArrayAsync(uri).Result;
            }
        }


        /// <summary>
        /// Creates the parameters for a service
        /// </summary>
        public Dictionary<string, string> CreateServiceParameters()
        {
            // A new dictionary is built on each call, so callers can add or overwrite keys without
            // affecting other requests. Example: AccountID 12 and FormsUserId 7 give accountId
            // "12" and userId "7".
            return new Dictionary<string, string>
            {
                ["accountId"] = _Variables.AccountID.ToString(),
                ["syskey"] = "YOUR_SYSKEY",
                ["userId"] = _Variables.FormsUserId.ToString()
            };
        }

        #endregion



        #region Utility methods

        /// <summary>
        /// Extracts the json string from the response
        /// </summary>
        async Task<string> GetJsonString(HttpResponseMessage response)
        {
            // The body is read as text and passed to the RemoveXmlElements extension; callers
            // treat what comes back as JSON.
            var xml = await response.Content.ReadAsStringAsync();
            return xml.RemoveXmlElements();
        }

        /// <summary>
        /// Posts and returns the list
        /// </summary>
        async Task<List<T>> PostAndReturnList<T>(string url, Dictionary<string, string> parameters)
        {
            // Lists go through the same path as single items, so a failed status gives null, not
            // an empty list.
            return await PostAndReturnItem<List<T>>(url, parameters);
        }

        /// <summary>
        /// Posts and returns the item
        /// </summary>
        async Task<T> PostAndReturnItem<T>(string url, Dictionary<string, string> parameters)
        {
            using (var http = GetClientWithAuthorization())
            {
                // The dictionary is sent as a form-url-encoded body.
                HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    // default(T) is null for reference types and lists, 0 for int and false for
                    // bool.
                    return default(T);
                }

                // read the reply
                var json = await GetJsonString(response);
                // Malformed JSON makes DeserializeObject throw, and the exception reaches the
                // caller.
                return JsonConvert.DeserializeObject<T>(json);
            }
        }

        /// <summary>
        /// Posts and returns true if successful
        /// </summary>
        async Task<bool> PostAndReturnSuccess(string url, Dictionary<string, string> parameters)
        {
            using (var http = GetClientWithAuthorization())
            {
                HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                // Any success status counts; the body is not read.
                return true;
            }
        }

        /// <summary>
        /// Creates an httpclient with authorization
        /// </summary>
        HttpClient GetClientWithAuthorization()
        {
            // A new client for each request, disposed by the caller's using block.
            var ret = new HttpClient();
            // The token is read when the client is created, so a token stored after login applies
            // to all later calls. With no token, no Authorization header is sent.
            if (!string.IsNullOrEmpty(_Variables.SessionToken))
                ret.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _Variables.SessionToken);
            return ret;
        }

        /// <summary>
        /// Indicates a 401 unauthorized response.
        /// Alert the user and go back to the login page
        /// </summary>
        void TryHandleUnauthorizedResponse(HttpResponseMessage httpResponse)
        {
            // Only a 401 runs the command, with the response's reason phrase as its parameter.
            // Other failures do nothing here, and the caller just returns its failure value.
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized
                && _unauthorizedCommand != null)
            {
                _unauthorizedCommand.Execute(httpResponse.ReasonPhrase);
            }
            return;
        }

        #endregion

    }
}
