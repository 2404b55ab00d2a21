/*
 * Wraps each Training operation as one HTTP POST of a form dictionary. Most calls start from
 * CreateServiceParameters, which carries the stored account, user and device ids, and then add
 * their own fields; the login, token, password-reset, registration and device checks build their
 * own dictionaries instead. Each reply passes through PostAndReturnString. PostAndReturnItem then
 * turns the JSON into the requested type, while PostAndReturnSuccess keeps only the status. Every
 * request opens a new HttpClient that reads SessionToken at that moment, so a token stored at
 * login applies from the next call on. A 401 on these paths runs the optional unauthorized
 * command.
 */
using Newtonsoft.Json;
using SafetyTraining.Models;
using Splat;
using Sri.Xamarin.Extensions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SafetyTraining.Services
{
    /// <summary>
    /// The Training web service. Every call is a form-encoded POST to
    /// Constants.ServerDomain + "Training.asmx/" + the operation; replies come as JSON inside an
    /// XML envelope that RemoveXmlElements strips. A session token, when set, goes as Bearer.
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// Read afresh on every request, so changes made by login or logout show up in the next
        /// call without rebuilding this service.
        /// </summary>
        private readonly IVariables _Variables;
        /// <summary>
        /// May be null, in which case a 401 simply yields null or false like any other failing
        /// status.
        /// </summary>
        private readonly ICommand _unauthorizedCommand;

        /// <summary>
        /// Plain concatenation with no separator: ServiceUrl("GetMenu") gives ServerDomain followed
        /// directly by "Training.asmx/GetMenu", so ServerDomain must supply any trailing slash.
        /// </summary>
        private static string ServiceUrl(string operation) => Constants.ServerDomain + "Training.asmx/" + operation;

        /// <summary>
        /// These URLs are only built here, not requested; SafetyDocsUrl points at a different
        /// service file than the Training operations.
        /// </summary>
        public static string GetAdsUrl => ServiceUrl("GetAds");
        public static string SafetyDocsUrl => Constants.ServerDomain + "SafetyDocs.asmx/GetActiveSafetyDocs";
        public static string LoginHelpUrl => ServiceUrl("LoginHelp");

        /// <summary>
        /// Tells IDataProvider users that every call here needs the network.
        /// </summary>
        public bool SupportsOfflineUse => false;

        /// <summary>
        /// When no variables object is passed in, it is taken from Splat's Locator once, at
        /// construction.
        /// </summary>
        public RestService(IVariables variables = null, ICommand unauthorized = null)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _unauthorizedCommand = unauthorized;
        }

        /// <summary>
        /// The ids are sent as text, e.g. AccountID 12 becomes "12". Every call gets a new
        /// dictionary, so keys that one operation adds never leak into another.
        /// </summary>
        public Dictionary<string, string> CreateServiceParameters()
        {
            return new Dictionary<string, string>
            {
                { "accountId", _Variables.AccountID.ToString() },
                { "syskey", Constants.SystemKeyPassword },
                { "userId", _Variables.TrainingUserId.ToString() },
                { "uuid", _Variables.UUID }
            };
        }

        /// <summary>
        /// Takes a full URI from the caller, so it can reach operations this class does not wrap.
        /// It is the only post here that also turns transport exceptions into null.
        /// </summary>
        public async Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters)
        {
            // Any failure, a failing status included, comes back as null.
            try
            {
                return await PostAndReturnString(uri, parameters);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Not wrapped in a try: HttpClient.GetByteArrayAsync throws on a non-success status, and
        /// this path never runs the unauthorized command.
        /// </summary>
        public async Task<byte[]> GetByteArrayAsync(string url)
        {
            using (var http = GetClientWithAuthorization())
            {
                return await http.GetByteArrayAsync(url);
            }
        }

        #region Account

        /// <summary>
        /// Builds its own fields rather than using CreateServiceParameters, because the account and
        /// user ids are only known after login. A null access code is sent as an empty string. The
        /// result is null on a failing status or an empty reply.
        /// </summary>
        public Task<TrainingUser> UserLogin(string username, string password, string accessCode)
        {
            var parameters = new Dictionary<string, string>
            {
                { "username", username },
                { "password", password },
                { "accessCode", accessCode ?? string.Empty },
                { "uuid", _Variables.UUID },
                { "tablet", _Variables.IsTablet() ? "1" : "0" },
                { "syskey", Constants.SystemKeyPassword }
            };
            return PostAndReturnItem<TrainingUser>(ServiceUrl("UserLogin"), parameters);
        }

        /// <summary>
        /// Same form as UserLogin, with a token in place of the username, password and access code.
        /// </summary>
        public Task<TrainingUser> ProcessLoginTokenAsync(string token)
        {
            var parameters = new Dictionary<string, string>
            {
                { "token", token },
                { "uuid", _Variables.UUID },
                { "tablet", _Variables.IsTablet() ? "1" : "0" },
                { "syskey", Constants.SystemKeyPassword }
            };
            return PostAndReturnItem<TrainingUser>(ServiceUrl("ProcessLoginToken"), parameters);
        }

        /// <summary>
        /// The reply text is dropped. A failing status completes the task normally, while a
        /// transport error faults it.
        /// </summary>
        public Task ResetPassword(string username)
        {
            var parameters = new Dictionary<string, string>
            {
                { "username", username },
                { "syskey", Constants.SystemKeyPassword }
            };
            return PostAndReturnString(ServiceUrl("ResetPassword"), parameters);
        }

        /// <summary>
        /// Returns the server's text after the XML is stripped, or null on a failing status.
        /// </summary>
        public Task<string> DeleteAccount(int trainingUserId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingUserId"] = trainingUserId.ToString();
            return PostAndReturnString(ServiceUrl("DeleteAccount"), parameters);
        }

        /// <summary>
        /// Each registration field goes out as its own form field. The reply is read as an
        /// HttpResponse wrapper around a RegistrationView, or null when the reply is empty or
        /// failed.
        /// </summary>
        public Task<HttpResponse<RegistrationView>> RegisterAsync(RegistrationView registration)
        {
            var parameters = new Dictionary<string, string>
            {
                { "firstName", registration.FirstName },
                { "lastName", registration.LastName },
                { "email", registration.Email },
                { "confirmEmail", registration.ConfirmEmail },
                { "address1", registration.Address1 },
                { "address2", registration.Address2 },
                { "city", registration.City },
                { "state", registration.State },
                { "zip", registration.Zip },
                { "cellPhone", registration.CellPhone },
                { "company", registration.Company },
                { "syskey", Constants.SystemKeyPassword }
            };
            return PostAndReturnItem<HttpResponse<RegistrationView>>(ServiceUrl("Register"), parameters);
        }

        /// <summary>
        /// Sends the stored UsersLogin and UUID, so the check reflects whatever the last login
        /// saved.
        /// </summary>
        public async Task<bool> VerifyUUIDAsync()
        {
            var parameters = new Dictionary<string, string>
            {
                { "username", _Variables.UsersLogin },
                { "uuid", _Variables.UUID },
                { "tablet", _Variables.IsTablet() ? "1" : "0" },
                { "syskey", Constants.SystemKeyPassword }
            };
            // Transport exceptions propagate from here rather than becoming false. For example, a
            // reply of "Invalid device" gives false, while "OK" gives true.
            var responseString = await PostAndReturnString(ServiceUrl("VerifyUUID"), parameters);
            // An empty or failed reply, or one naming "Invalid", fails the check.
            return !(String.IsNullOrWhiteSpace(responseString) || responseString.Contains("Invalid"));
        }

        /// <summary>
        /// Null when the request fails or the reply is empty.
        /// </summary>
        public Task<UserSettings> GetUserSettings()
        {
            return PostAndReturnItem<UserSettings>(ServiceUrl("GetUserSettings"), CreateServiceParameters());
        }

        /// <summary>
        /// Null rather than an empty list when the request fails, so callers need to check before
        /// using it.
        /// </summary>
        public Task<List<MenuItem>> GetMenuAsync()
        {
            return PostAndReturnItem<List<MenuItem>>(ServiceUrl("GetMenu"), CreateServiceParameters());
        }

        #endregion

        #region Employees and training tracking

        /// <summary>
        /// maxResults caps the server's list at Constants.MaximumShownUsers. A null searchTerm is
        /// passed on unchanged.
        /// </summary>
        public Task<List<TrainingUser>> GetUsers(string searchTerm)
        {
            var parameters = CreateServiceParameters();
            parameters["searchTerm"] = searchTerm;
            parameters["maxResults"] = Constants.MaximumShownUsers.ToString();
            return PostAndReturnItem<List<TrainingUser>>(ServiceUrl("GetUsers"), parameters);
        }

        public Task<List<TrainingUser>> GetAllUsers()
        {
            return PostAndReturnItem<List<TrainingUser>>(ServiceUrl("GetAllUsers"), CreateServiceParameters());
        }

        /// <summary>
        /// The whole user is sent as one JSON-encoded form field. True means only that the status
        /// was 2xx, because the reply body is never read.
        /// </summary>
        public Task<bool> Save(TrainingUser user)
        {
            var parameters = CreateServiceParameters();
            parameters["user"] = JsonConvert.SerializeObject(user);
            return PostAndReturnSuccess(ServiceUrl("SaveUser"), parameters);
        }

        public Task<bool> Delete(TrainingUser user)
        {
            var parameters = CreateServiceParameters();
            // Assigned without ToString, since the model already holds this id as text.
            parameters["trainingUserId"] = user.TrainingUserId;
            return PostAndReturnSuccess(ServiceUrl("DeleteUser"), parameters);
        }

        /// <summary>
        /// A null search becomes an empty string, and both numeric filters are always sent, 0
        /// included.
        /// </summary>
        public Task<List<TrainingEvent>> GetTrainingEvents(string searchTerms, int employeeId, int groupId)
        {
            var parameters = CreateServiceParameters();
            parameters["searchTerms"] = searchTerms ?? string.Empty;
            parameters["employeeId"] = employeeId.ToString();
            parameters["groupId"] = groupId.ToString();
            return PostAndReturnItem<List<TrainingEvent>>(ServiceUrl("SearchTrainingEvents"), parameters);
        }

        #endregion

        #region Meetings (IDataProvider)

        /// <summary>
        /// The argument is fetched as a URL, through the same unguarded download as
        /// GetByteArrayAsync.
        /// </summary>
        public async Task<byte[]> GetPhotoBytes(String filePath)
        {
            return await GetByteArrayAsync(filePath);
        }

        /// <summary>
        /// The argument true is sent as onlyScheduledAndInProgress "1", and false as "0".
        /// </summary>
        public Task<List<TrainingEvent>> GetTrainingEvents(bool includeUnsent)
        {
            var parameters = CreateServiceParameters();
            parameters["onlyScheduledAndInProgress"] = includeUnsent ? "1" : "0";
            return PostAndReturnItem<List<TrainingEvent>>(ServiceUrl("GetTrainingEvents"), parameters);
        }

        public Task<List<Industry>> GetIndustries()
        {
            return PostAndReturnItem<List<Industry>>(ServiceUrl("GetIndustries"), CreateServiceParameters());
        }

        /// <summary>
        /// Returns the categories for one industry id, or null on failure.
        /// </summary>
        public Task<List<Category>> GetCategories(int industryId)
        {
            var parameters = CreateServiceParameters();
            parameters["industryId"] = industryId.ToString();
            return PostAndReturnItem<List<Category>>(ServiceUrl("GetCategories"), parameters);
        }

        /// <summary>
        /// Both ids are always sent. A null search becomes an empty string, as in the employee
        /// search.
        /// </summary>
        public Task<List<ToolBoxTalk>> GetToolBoxTalks(int industryId, int categoryId, string searchTerms)
        {
            var parameters = CreateServiceParameters();
            parameters["industryId"] = industryId.ToString();
            parameters["categoryId"] = categoryId.ToString();
            parameters["searchTerms"] = searchTerms ?? string.Empty;
            return PostAndReturnItem<List<ToolBoxTalk>>(ServiceUrl("GetToolBoxTalks"), parameters);
        }

        /// <summary>
        /// Returns the groups for one event, or null on a failing status or empty reply.
        /// </summary>
        public Task<List<UserGroup>> GetUserGroups(int trainingEventId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            return PostAndReturnItem<List<UserGroup>>(ServiceUrl("GetUserGroups"), parameters);
        }

        /// <summary>
        /// The date is written month-day-year with zero padding under the invariant culture, so the
        /// device locale cannot change it and the time of day is dropped. Groups are joined by
        /// commas, e.g. ["A","B"] gives "A,B". A null group list makes string.Join throw before
        /// anything is posted.
        /// </summary>
        public Task<bool> CreateMeeting(string title, string description, int toolBoxTalkId, DateTime meetingDate, string location,
                                        string project, string notes, List<string> selectedEmployeeGroups, string divison, string community)
        {
            var parameters = CreateServiceParameters();
            parameters["title"] = title;
            parameters["description"] = description;
            parameters["toolBoxTalkId"] = toolBoxTalkId.ToString();
            parameters["meetingDate"] = meetingDate.ToString("MM-dd-yyyy", CultureInfo.InvariantCulture);
            parameters["location"] = location;
            parameters["project"] = project;
            parameters["notes"] = notes;
            parameters["employeeGroups"] = string.Join(",", selectedEmployeeGroups);
            parameters["division"] = divison;
            parameters["community"] = community;
            return PostAndReturnSuccess(ServiceUrl("CreateMeeting"), parameters);
        }

        /// <summary>
        /// Returns the attendee list as EventUser records, or null when the reply is empty or
        /// failed.
        /// </summary>
        public Task<List<EventUser>> GetAttendance(int trainingEventId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            return PostAndReturnItem<List<EventUser>>(ServiceUrl("GetAttendance"), parameters);
        }

        /// <summary>
        /// Sends the whole attendance list as JSON to SaveAttendance. Update sends the same payload
        /// to UpdateAttendance.
        /// </summary>
        public Task<bool> Save(int trainingEventId, List<EventUser> attendance)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["attendance"] = JsonConvert.SerializeObject(attendance);
            return PostAndReturnSuccess(ServiceUrl("SaveAttendance"), parameters);
        }

        /// <summary>
        /// Identical to Save apart from the operation name, so which one is called decides how the
        /// server treats the list.
        /// </summary>
        public Task<bool> Update(int trainingEventId, List<EventUser> attendance)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["attendance"] = JsonConvert.SerializeObject(attendance);
            return PostAndReturnSuccess(ServiceUrl("UpdateAttendance"), parameters);
        }

        /// <summary>
        /// Shares its result type with GetAttendance but calls GetSignatures.
        /// </summary>
        public Task<List<EventUser>> GetSignatures(int trainingEventId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            return PostAndReturnItem<List<EventUser>>(ServiceUrl("GetSignatures"), parameters);
        }

        /// <summary>
        /// The signature bytes travel as Base64 text, so 3 bytes become 4 characters.
        /// Convert.ToBase64String throws on a null array before any request is made.
        /// </summary>
        public Task<bool> SaveSignature(int trainingEventId, int userId, byte[] signature)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["trainingUserId"] = userId.ToString();
            parameters["signature"] = Convert.ToBase64String(signature);
            return PostAndReturnSuccess(ServiceUrl("SaveSignature"), parameters);
        }

        /// <summary>
        /// Identifies the signature by event and user; nothing in the reply beyond the status is
        /// used.
        /// </summary>
        public Task<bool> DeleteSignature(int trainingEventId, int userId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["trainingUserId"] = userId.ToString();
            return PostAndReturnSuccess(ServiceUrl("DeleteSignature"), parameters);
        }

        /// <summary>
        /// Sent as Base64 like SaveSignature, which makes the form body about a third larger than
        /// the raw photo.
        /// </summary>
        public Task<bool> SavePhoto(int trainingEventId, byte[] photo)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["photo"] = Convert.ToBase64String(photo);
            return PostAndReturnSuccess(ServiceUrl("SavePhoto"), parameters);
        }

        /// <summary>
        /// Identified by event id alone.
        /// </summary>
        public Task<bool> DeletePhoto(int trainingEventId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            return PostAndReturnSuccess(ServiceUrl("DeletePhoto"), parameters);
        }

        /// <summary>
        /// Success reflects the HTTP status only.
        /// </summary>
        public Task<bool> DeleteEvent(int trainingEventId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            return PostAndReturnSuccess(ServiceUrl("DeleteEvent"), parameters);
        }

        /// <summary>
        /// Sends the event as JSON and its groups as one comma-joined field; a null group list
        /// throws, as in CreateMeeting.
        /// </summary>
        public Task<bool> SaveEvent(TrainingEvent trainingEvent, List<string> employeeGroups)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEvent"] = JsonConvert.SerializeObject(trainingEvent);
            parameters["employeeGroups"] = string.Join(",", employeeGroups);
            return PostAndReturnSuccess(ServiceUrl("SaveEvent"), parameters);
        }

        /// <summary>
        /// Local copies only exist in the offline database; the service keeps none to clear.
        /// </summary>
        public Task<bool> DeleteAllEvents() => Task.FromResult(false);

        /// <summary>
        /// Returns false for the same reason as DeleteAllEvents: there are no stored copies to
        /// clear here.
        /// </summary>
        public Task<bool> DeleteAllEventUsers() => Task.FromResult(false);

        #endregion

        #region Email

        /// <summary>
        /// Returns the server's reply text, or null when the status fails.
        /// </summary>
        public Task<string> EmailTrainingMaterial(int trainingEventId, string email)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["email"] = email;
            return PostAndReturnString(ServiceUrl("EmailTrainingMaterial"), parameters);
        }

        /// <summary>
        /// The result is the server's text with the XML removed, so callers work with the message
        /// itself.
        /// </summary>
        public Task<string> ValidateEvent(int trainingEventId)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            return PostAndReturnString(ServiceUrl("ValidateEvent"), parameters);
        }

        /// <summary>
        /// True only for a 2xx status. The CC addresses go as a single field exactly as the caller
        /// joined them.
        /// </summary>
        public Task<bool> EmailReport(int trainingEventId, string toEmail, string ccEmails)
        {
            var parameters = CreateServiceParameters();
            parameters["trainingEventId"] = trainingEventId.ToString();
            parameters["toEmail"] = toEmail;
            parameters["ccEmails"] = ccEmails;
            return PostAndReturnSuccess(ServiceUrl("EmailReport"), parameters);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Shared by every typed call. For example, a reply of "[]" as List&lt;TrainingEvent&gt;
        /// gives an empty list, while an empty reply gives null. Malformed JSON makes JsonConvert
        /// throw, and transport errors also propagate.
        /// </summary>
        private async Task<T> PostAndReturnItem<T>(string url, Dictionary<string, string> parameters)
        {
            var json = await PostAndReturnString(url, parameters);
            // A failed request or an empty reply yields default (null for lists and objects).
            if (string.IsNullOrWhiteSpace(json))
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// The status is checked before the body is read, so a failing reply is never parsed. A
        /// successful body passes through RemoveXmlElements, from Sri.Xamarin.Extensions, to leave
        /// only the JSON or text inside the envelope. The client is disposed after each call.
        /// </summary>
        private async Task<string> PostAndReturnString(string url, Dictionary<string, string> parameters)
        {
            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                return (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
            }
        }

        /// <summary>
        /// Like PostAndReturnString but never reads the body, so the server's answer counts only
        /// through its status code.
        /// </summary>
        private async Task<bool> PostAndReturnSuccess(string url, Dictionary<string, string> parameters)
        {
            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A new client per call, so the header always matches the current SessionToken. A null or
        /// empty token sends the request with no Authorization header.
        /// </summary>
        private HttpClient GetClientWithAuthorization()
        {
            var client = new HttpClient();
            if (!string.IsNullOrEmpty(_Variables.SessionToken))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _Variables.SessionToken);
            }
            return client;
        }

        private void TryHandleUnauthorizedResponse(HttpResponseMessage httpResponse)
        {
            // Only 401 reaches the command, which receives the reason phrase as its parameter.
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized && _unauthorizedCommand != null)
            {
                _unauthorizedCommand.Execute(httpResponse.ReasonPhrase);
            }
        }

        #endregion
    }
}
