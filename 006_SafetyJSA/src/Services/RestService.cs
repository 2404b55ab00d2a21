/*
 * Builds each request from the account parameters plus call-specific name/value pairs, posts it,
 * and deserializes whatever text remains once the reply's XML is stripped. Typed calls go through
 * Call, which turns the method name into a URL and hands it to Post. Post opens a fresh HttpClient
 * carrying the session token as a bearer header. A non-success status gives null, and a 401 also
 * runs the unauthorized command. Call maps that null to the default of the result type, so a
 * failed call shows up as null, zero or false. Network exceptions still propagate from every call
 * except PostWebServiceAsync, which catches them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using SafetyJSA.Models;
using Splat;
using Sri.Xamarin.Extensions;

namespace SafetyJSA.Services
{
    /// <summary>
    /// The JSA web service. Every call is a form-encoded POST to JSA.asmx/&lt;method name&gt;; the
    /// reply is JSON inside the service's XML envelope.
    /// </summary>
    public class RestService : IRestService
    {
        /// <summary>
        /// Root for the service endpoint, the Uploads folder used for photos, and the static URLs
        /// below; _ServiceUrl appends the JSA endpoint path to it.
        /// </summary>
        private const string _Host = "https://login.jsaportal.example/";
        private const string _ServiceUrl = _Host + "JSA.asmx/";

        /// <summary>
        /// Source of the account id, user id, UUID and session token, read afresh on every request,
        /// so values that change after construction are picked up.
        /// </summary>
        private readonly IVariables _Variables;
        /// <summary>
        /// Run with a null parameter whenever a POST comes back 401; when it is null, a 401 just
        /// returns null like any other failure.
        /// </summary>
        private readonly ICommand _UnauthorizedCommand;

        public static string GetAdsUrl => _ServiceUrl + "GetAds";
        public static string SafetyDocsUrl => _Host + "SafetyDocs.asmx/GetActiveSafetyDocs";
        public static string LoginHelpUrl => _ServiceUrl + "LoginHelp";

        /// <summary>
        /// A null variables argument falls back to the instance registered with Splat's Locator.
        /// </summary>
        public RestService(IVariables variables, ICommand unauthorized)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            _UnauthorizedCommand = unauthorized;
        }

        public bool SupportsOfflineUse => false;

        /// <summary>
        /// Returns a new dictionary on each call, so Parameters and other callers can add entries
        /// without affecting later requests; each value is the text form of the variable.
        /// </summary>
        public Dictionary<string, string> CreateServiceParameters()
        {
            return new Dictionary<string, string>
            {
                ["accountId"] = _Variables.AccountID.ToString(),
                ["syskey"] = "YOUR_SYSKEY",
                ["userId"] = _Variables.JSAUserId.ToString()
            };
        }

        #region IRestService

        /// <summary>
        /// Unlike the typed calls, this catches any exception from the request, such as a lost
        /// connection, and returns null, the same result as a non-success status; url must be the
        /// full address.
        /// </summary>
        public async Task<string> PostWebServiceAsync(string url, Dictionary<string, string> parameters)
        {
            try
            {
                return await Post(url, parameters);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A plain GET that sends the session token. HttpClient.GetByteArrayAsync throws on a
        /// non-success status instead of returning null, and a 401 here does not run the
        /// unauthorized command.
        /// </summary>
        public async Task<byte[]> GetByteArrayAsync(string url)
        {
            using (var http = CreateClient())
            {
                return await http.GetByteArrayAsync(url);
            }
        }

        public Task<byte[]> GetBytes(string url) => GetByteArrayAsync(url);

        /// <summary>
        /// Resolves a stored file name under the host's Uploads folder; for example, "a.jpg"
        /// becomes the host followed by Uploads/a.jpg.
        /// </summary>
        public string GetPhotoUrl(string file) => _Host + "Uploads/" + file;

        public Task<List<MenuItem>> GetMenuAsync() => Call<List<MenuItem>>("GetMenu", Parameters());

        /// <summary>
        /// Sends the device UUID along with the account parameters; a failed call gives false.
        /// </summary>
        public Task<bool> VerifyUUIDAsync() => Call<bool>("VerifyUUID", Parameters("uuid", _Variables.UUID));

        /// <summary>
        /// Sends only the system key, credentials and UUID, without the account parameters, and
        /// null inputs go out as empty strings. Returns null when the call fails or the list is
        /// empty.
        /// </summary>
        public async Task<JSAUser> UserLogin(string username, string password, string accessCode)
        {
            var users = await Call<List<JSAUser>>("UserLogin", new Dictionary<string, string>
            {
                ["syskey"] = "YOUR_SYSKEY",
                ["username"] = username ?? string.Empty,
                ["password"] = password ?? string.Empty,
                ["accessCode"] = accessCode ?? string.Empty,
                ["uuid"] = _Variables.UUID ?? string.Empty
            });
            return users?.FirstOrDefault();
        }

        /// <summary>
        /// Same shape as UserLogin: the service replies with a list, and only its first user is
        /// returned.
        /// </summary>
        public async Task<JSAUser> ProcessLoginTokenAsync(string idTokenPayload)
        {
            var users = await Call<List<JSAUser>>("processloginToken", new Dictionary<string, string>
            {
                ["syskey"] = "YOUR_SYSKEY",
                ["token"] = idTokenPayload
            });
            return users?.FirstOrDefault();
        }

        /// <summary>
        /// Returns the reply text with its XML stripped rather than deserialized JSON, or null on a
        /// non-success status.
        /// </summary>
        public Task<string> ResetPassword(string username) =>
            Post(_ServiceUrl + "ResetPassword", new Dictionary<string, string> { ["syskey"] = "YOUR_SYSKEY", ["username"] = username });

        /// <summary>
        /// Returns raw reply text like ResetPassword, but this request includes the account
        /// parameters.
        /// </summary>
        public Task<string> DeleteAccount(int jsaUserId) => Post(_ServiceUrl + "DeleteAccount", Parameters("jsaUserId", jsaUserId));

        public Task<string> RegisterAsync(Dictionary<string, string> registration)
        {
            // Copying the caller's dictionary means adding the system key leaves the original
            // untouched; any syskey entry the caller supplied is overwritten.
            var parameters = new Dictionary<string, string>(registration) { ["syskey"] = "YOUR_SYSKEY" };
            return Post(_ServiceUrl + "Register", parameters);
        }

        /// <summary>
        /// The image travels as Base64 text in a form field; null bytes become an empty array and
        /// so an empty string.
        /// </summary>
        public Task<bool> UploadPhoto(int topicId, byte[] photo) =>
            Call<bool>("UploadPhoto", Parameters("topicId", topicId, "photo", Convert.ToBase64String(photo ?? new byte[0])));

        public Task<bool> DeletePhoto(int topicId) => Call<bool>("DeletePhoto", Parameters("topicId", topicId));

        public Task<string> GetPreviewUrl(int topicId, string name) => Call<string>("GetPreviewUrl", Parameters("topicId", topicId, "name", name));

        public Task<bool> Email(int topicId, string name, string to, string ccCsv, string format) =>
            Call<bool>("Email", Parameters("topicId", topicId, "name", name, "to", to, "cc", ccCsv, "format", format));

        public Task<bool> RequestApproval(int topicId) => Call<bool>("RequestApproval", Parameters("topicId", topicId));

        /// <summary>
        /// Group ids are sent comma-joined, so {3, 7} becomes "3,7"; null sends an empty string.
        /// </summary>
        public Task<List<JSAUser>> GetUsersBySearch(int topicId, int[] userGroupIds, string search) =>
            Call<List<JSAUser>>("GetUsersBySearch", Parameters("topicId", topicId, "userGroupIds", string.Join(",", userGroupIds ?? new int[0]), "search", search));

        /// <summary>
        /// Calls the same service method with topic 0 and no groups, so only the search text
        /// narrows the result.
        /// </summary>
        public Task<List<JSAUser>> GetUsers(string search) => Call<List<JSAUser>>("GetUsersBySearch", Parameters("topicId", 0, "userGroupIds", string.Empty, "search", search));

        /// <summary>
        /// The whole user object is serialized to JSON and sent in a single form field.
        /// </summary>
        public Task<bool> Save(JSAUser user) => Call<bool>("SaveUser", Parameters("user", Json(user)));

        public Task<bool> Delete(JSAUser user) => Call<bool>("DeleteUser", Parameters("user", Json(user)));

        #endregion

        #region IDataProvider

        /// <summary>
        /// Int arguments go through ToString, so status 2 is sent as "2", and a null search is sent
        /// as an empty string by Parameters.
        /// </summary>
        public Task<List<Topic>> GetTopics(string search, int status) => Call<List<Topic>>("GetTopics", Parameters("search", search, "status", status));
        public Task<Topic> GetTopic(int topicId) => Call<Topic>("GetTopic", Parameters("topicId", topicId));
        /// <summary>
        /// The topic is sent as JSON and the reply is read as an int; a failed call gives 0.
        /// </summary>
        public Task<int> Save(Topic topic, int bankTopicId) => Call<int>("SaveTopic", Parameters("topic", Json(topic), "bankTopicId", bankTopicId));
        public Task<bool> Delete(int topicId) => Call<bool>("DeleteTopic", Parameters("topicId", topicId));
        public Task<bool> Clone(int topicId) => Call<bool>("CloneTopic", Parameters("topicId", topicId));
        public Task<List<BankGroup>> GetBankGroups() => Call<List<BankGroup>>("GetBankGroups", Parameters());
        public Task<List<Topic>> GetBanks(string search, string groupId) => Call<List<Topic>>("GetBanks", Parameters("search", search, "groupId", groupId));

        public Task<List<TopicTask>> GetTasks(int topicId) => Call<List<TopicTask>>("GetTasks", Parameters("topicId", topicId));
        public Task<int> Save(int topicId, TopicTask task) => Call<int>("SaveTask", Parameters("topicId", topicId, "task", Json(task)));
        public Task<bool> Delete(int topicId, TopicTask task) => Call<bool>("DeleteTask", Parameters("topicId", topicId, "task", Json(task)));
        public Task<bool> UpdateTaskNumber(int topicId, int taskId, int number) => Call<bool>("UpdateTaskNumber", Parameters("topicId", topicId, "taskId", taskId, "number", number));

        public Task<List<TaskHazard>> GetTaskHazards(int topicId, int taskId) => Call<List<TaskHazard>>("GetTaskHazards", Parameters("topicId", topicId, "taskId", taskId));
        public Task<int> Save(int topicId, TaskHazard hazard) => Call<int>("SaveTaskHazard", Parameters("topicId", topicId, "hazard", Json(hazard)));
        public Task<bool> Delete(int topicId, TaskHazard hazard) => Call<bool>("DeleteTaskHazard", Parameters("topicId", topicId, "hazard", Json(hazard)));
        public Task<int> SaveNewHazard(string hazard) => Call<int>("SaveNewHazard", Parameters("name", hazard));

        public Task<List<TaskHazardControl>> GetTaskHazardControls(int topicId, int taskId, int hazardId, int taskHazardId) =>
            Call<List<TaskHazardControl>>("GetTaskHazardControls", Parameters("topicId", topicId, "taskId", taskId, "hazardId", hazardId, "taskHazardId", taskHazardId));
        public Task<bool> Save(int topicId, TaskHazardControl control) => Call<bool>("SaveTaskHazardControl", Parameters("topicId", topicId, "control", Json(control)));
        public Task<bool> Delete(int topicId, TaskHazardControl control) => Call<bool>("DeleteTaskHazardControl", Parameters("topicId", topicId, "control", Json(control)));
        public Task<int> SaveNewControl(string control) => Call<int>("SaveNewControl", Parameters("name", control));

        public Task<List<TopicPPE>> GetPPE(int topicId) => Call<List<TopicPPE>>("GetTopicPPE", Parameters("topicId", topicId));
        public Task<bool> Save(int topicId, TopicPPE ppe) => Call<bool>("SaveTopicPPE", Parameters("topicId", topicId, "ppe", Json(ppe)));
        public Task<bool> Delete(int topicId, TopicPPE ppe) => Call<bool>("DeleteTopicPPE", Parameters("topicId", topicId, "ppe", Json(ppe)));

        public Task<List<TopicTraining>> GetTrainings(int topicId) => Call<List<TopicTraining>>("GetTopicTrainings", Parameters("topicId", topicId));
        public Task<bool> Save(int topicId, TopicTraining training) => Call<bool>("SaveTopicTraining", Parameters("topicId", topicId, "training", Json(training)));
        public Task<bool> Delete(int topicId, TopicTraining training) => Call<bool>("DeleteTopicTraining", Parameters("topicId", topicId, "training", Json(training)));

        public Task<List<Chemical>> GetChemicals(int topicId, string search) => Call<List<Chemical>>("GetChemicals", Parameters("topicId", topicId, "search", search));
        public Task<List<TopicChemical>> GetChemicals(int topicId) => Call<List<TopicChemical>>("GetTopicChemicals", Parameters("topicId", topicId));
        public Task<bool> Save(int topicId, TopicChemical chemical) => Call<bool>("SaveTopicChemical", Parameters("topicId", topicId, "chemical", Json(chemical)));
        public Task<bool> Delete(int topicId, TopicChemical chemical) => Call<bool>("DeleteTopicChemical", Parameters("topicId", topicId, "chemical", Json(chemical)));

        public Task<List<Photo>> GetPhotos(int topicId) => Call<List<Photo>>("GetPhotos", Parameters("topicId", topicId));
        /// <summary>
        /// A value already starting with "http" is fetched as is, and anything else is treated as a
        /// file name under Uploads.
        /// </summary>
        public Task<byte[]> GetPhotoBytes(string file) => GetByteArrayAsync(file != null && file.StartsWith("http") ? file : GetPhotoUrl(file));
        public Task<int> Save(int topicId, int taskId, string description, byte[] photo) =>
            Call<int>("SavePhoto", Parameters("topicId", topicId, "taskId", taskId, "description", description, "photo", Convert.ToBase64String(photo ?? new byte[0])));
        /// <summary>
        /// Sends the photo's fields as JSON together with the new image as Base64; null bytes send
        /// an empty string.
        /// </summary>
        public Task<bool> Save(int topicId, Photo photo, byte[] bytes) =>
            Call<bool>("UpdatePhoto", Parameters("topicId", topicId, "photo", Json(photo), "bytes", Convert.ToBase64String(bytes ?? new byte[0])));
        public Task<bool> Delete(int topicId, Photo photo) => Call<bool>("DeleteTopicPhoto", Parameters("topicId", topicId, "photo", Json(photo)));

        public Task<List<JSAUser>> GetTopicUsers(int topicId) => Call<List<JSAUser>>("GetTopicUsers", Parameters("topicId", topicId));
        public Task<bool> Save(List<JSAUser> users, int topicId) => Call<bool>("SaveTopicUsers", Parameters("topicId", topicId, "users", Json(users)));
        public Task<List<UserGroup>> GetUserGroups() => Call<List<UserGroup>>("GetUserGroups", Parameters());
        /// <summary>
        /// The field is named signatureUserId because a "userId" pair would overwrite the signed-in
        /// user's id that Parameters already adds.
        /// </summary>
        public Task<bool> SaveSignature(int topicId, string userId, byte[] signature) =>
            Call<bool>("SaveSignature", Parameters("topicId", topicId, "signatureUserId", userId, "signature", Convert.ToBase64String(signature ?? new byte[0])));
        public Task<bool> DeleteSignature(int topicId, string userId) => Call<bool>("DeleteSignature", Parameters("topicId", topicId, "signatureUserId", userId));

        public Task<List<Hazard>> GetHazards() => Call<List<Hazard>>("GetHazards", Parameters());
        public Task<List<Control>> GetControls() => Call<List<Control>>("GetControls", Parameters());
        public Task<List<PPE>> GetPPE() => Call<List<PPE>>("GetPPE", Parameters());
        public Task<List<Training>> GetTrainings() => Call<List<Training>>("GetTrainings", Parameters());
        public Task<List<JSAUser>> GetUsers(int topicId, int[] userGroupIds) =>
            Call<List<JSAUser>>("GetUsersBySearch", Parameters("topicId", topicId, "userGroupIds", string.Join(",", userGroupIds ?? new int[0]), "search", string.Empty));

        // The reference lists and the offline copy live only in the local database.
        public Task<bool> Save(List<Hazard> hazards) => Task.FromResult(false);
        public Task<bool> Save(List<Control> controls) => Task.FromResult(false);
        public Task<bool> Save(List<PPE> ppe) => Task.FromResult(false);
        public Task<bool> Save(List<Training> trainings) => Task.FromResult(false);
        public Task<bool> Save(List<Chemical> chemicals) => Task.FromResult(false);
        public Task<bool> Save(List<UserGroup> userGroups) => Task.FromResult(false);
        public Task<bool> Save(List<JSAUser> users) => Task.FromResult(false);
        public Task<bool> Save(List<UserGroupCrossReference> crossReferences) => Task.FromResult(false);
        /// <summary>
        /// Nothing is cleared on the service side; the call just reports false.
        /// </summary>
        public Task<bool> DeleteAllJSAs() => Task.FromResult(false);
        /// <summary>
        /// Returns an empty list, so a loop over the result does nothing.
        /// </summary>
        public Task<List<Topic>> GetTopicsForSync() => Task.FromResult(new List<Topic>());

        #endregion

        #region Helpers

        /// <summary>
        /// The account parameters plus name/value pairs, e.g. Parameters("topicId", 5).
        /// </summary>
        Dictionary<string, string> Parameters(params object[] pairs)
        {
            // Starts from the account parameters, so a pair named accountId, syskey or userId
            // would replace the account value.
            var parameters = CreateServiceParameters();
            // Walks the array two entries at a time; an odd trailing name with no value is
            // skipped, so ("a", 1, "b") adds only a.
            for (int i = 0; i + 1 < pairs.Length; i += 2)
            {
                // Names must be strings or the cast throws; null values become empty strings, and
                // all other values use ToString.
                parameters[(string)pairs[i]] = pairs[i + 1]?.ToString() ?? string.Empty;
            }
            return parameters;
        }

        /// <summary>
        /// Uses Newtonsoft's default settings, so null properties are written out as null.
        /// </summary>
        static string Json(object value) => JsonConvert.SerializeObject(value);

        /// <summary>
        /// Posts to _ServiceUrl followed by the method name, for example "GetTopics", and
        /// deserializes the stripped reply as T.
        /// </summary>
        async Task<T> Call<T>(string method, Dictionary<string, string> parameters)
        {
            var json = await Post(_ServiceUrl + method, parameters);
            // A failed call gives null for lists and objects, and zero or false otherwise.
            return json == null ? default(T) : JsonConvert.DeserializeObject<T>(json);
        }

        /// <summary>
        /// Each request gets a new client that carries the current session token, and the using
        /// block disposes it once the reply has been read.
        /// </summary>
        async Task<string> Post(string url, Dictionary<string, string> parameters)
        {
            using (var http = CreateClient())
            {
                HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                // The body of a non-success reply is never read; only 401 triggers the
                // unauthorized command, and every other failure simply returns null.
                if (!response.IsSuccessStatusCode)
                {
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                        _UnauthorizedCommand?.Execute(null);
                    return null;
                }

                var xml = await response.Content.ReadAsStringAsync();
                // RemoveXmlElements comes from Sri.Xamarin.Extensions, and its result is the text
                // that Call deserializes as JSON.
                return xml.RemoveXmlElements();
            }
        }

        /// <summary>
        /// An empty or whitespace-only token adds no Authorization header, so requests made before
        /// login go out without one.
        /// </summary>
        HttpClient CreateClient()
        {
            var http = new HttpClient();
            if (!string.IsNullOrWhiteSpace(_Variables.SessionToken))
            {
                http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _Variables.SessionToken);
            }
            return http;
        }

        #endregion
    }
}
