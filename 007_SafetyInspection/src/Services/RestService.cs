/*
 * Wraps the inspections web service. Most calls form-post to an operation path under the server
 * domain taken from the shared variables, and each reply body goes through RemoveXmlElements
 * before Json.NET parses it. Data calls start from CreateServiceParameters, which carries the
 * device, user and current job ids, and then add their own fields. A non-success status yields
 * null for list and response calls, or "" for uploads. A 401 also runs the command passed to the
 * constructor. Every request uses a new HttpClient, which sends the session token as a bearer
 * header when one is stored.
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
using SafetyInspection.Models;
using SafetyReports.Models;
using Sri.Xamarin.Extensions;

namespace SafetyInspection.Services
{
    /// <summary>
    /// Form-encoded POSTs to IVariables.GetServerDomain() + "/loginserv.asmx/&lt;Op&gt;"; replies are
    /// read through RemoveXmlElements. A 401 runs the unauthorized command.
    /// </summary>
    public class RestService : IRestService
    {
        private readonly IVariables _variables;
        private readonly ICommand _unauthorizedCommand;

        /// <summary>
        /// Both arguments are optional. Without a command, a 401 just comes back as a failed
        /// response.
        /// </summary>
        public RestService(IVariables variables = null, ICommand unauthorized = null)
        {
            _variables = variables;
            _unauthorizedCommand = unauthorized;
        }

        /// <summary>
        /// Resolved on use, since the launcher registers this service before its variables.
        /// </summary>
        private IVariables _Variables => _variables ?? Splat.Locator.Current.GetService<IVariables>();

        /// <summary>
        /// For example, domain D and op "getjob" give D + "/loginserv.asmx/getjob". No slash is
        /// added or trimmed, so a domain ending in "/" produces a double slash.
        /// </summary>
        private string Url(string op) => _Variables.GetServerDomain() + "/loginserv.asmx/" + op;

        /// <summary>
        /// A fresh dictionary is built on every call, so callers can add or overwrite keys without
        /// affecting other requests. UpdatePhotoAsync, for instance, replaces "jobid". The values
        /// are read from the variables at call time.
        /// </summary>
        private Dictionary<string, string> CreateServiceParameters()
        {
            return new Dictionary<string, string>
            {
                ["uuid"] = _Variables.UUID,
                ["userid"] = _Variables.Userid,
                ["jobid"] = _Variables.CurrentJobId,
                ["syskey"] = "YOUR_SYSKEY"
            };
        }

        #region Helpers
        public async Task<string> GetJsonString(HttpResponseMessage response)
        {
            // Every parsed reply in this class passes through here, so the JSON that callers see
            // is whatever RemoveXmlElements leaves of the body.
            return (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
        }

        public async Task<HttpResponseMessage> PostAsync(string uri, HttpContent content)
        {
            // HttpClient.PostAsync buffers the body by default, so the returned response can still
            // be read after this client is disposed.
            using (HttpClient http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(uri, content);
                // Failure statuses are returned, not thrown. Only a 401 triggers anything more,
                // and only when a command was supplied.
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                }
                return response;
            }
        }

        public async Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters)
        {
            var response = await PostAsync(uri, new FormUrlEncodedContent(parameters));
            if (!response.IsSuccessStatusCode)
            {
                // Callers read null as "no answer". Network errors are not caught here and reach
                // the caller as exceptions.
                return null;
            }
            return await GetJsonString(response);
        }

        private async Task<List<T>> PostAndReturnList<T>(string op, Dictionary<string, string> parameters)
        {
            var json = await PostWebServiceAsync(Url(op), parameters);
            // A failed status and a blank body both give null, so list calls cannot tell the two
            // apart.
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            // Malformed JSON makes Json.NET throw, and that exception goes to the caller.
            return JsonConvert.DeserializeObject<List<T>>(json);
        }

        private async Task<WebServiceResponse> PostAndReturnResponse(string op, Dictionary<string, string> parameters)
        {
            var json = await PostWebServiceAsync(Url(op), parameters);
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<WebServiceResponse>(json);
        }

        private HttpClient GetClientWithAuthorization()
        {
            var httpClient = new HttpClient();
            // No Authorization header is sent while the session token is null or empty.
            if (!string.IsNullOrEmpty(_Variables.SessionToken))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _Variables.SessionToken);
            }
            return httpClient;
        }

        private void TryHandleUnauthorizedResponse(HttpResponseMessage httpResponse)
        {
            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized && _unauthorizedCommand != null)
            {
                // The response's reason phrase is passed to the command as its parameter.
                _unauthorizedCommand.Execute(httpResponse.ReasonPhrase);
            }
        }
        #endregion

        #region Account
        public async Task<List<menu>> GetMenuAsync()
        {
            // Unlike the other list calls, a failed menu request yields an empty list rather than
            // null.
            return await PostAndReturnList<menu>("getmenu", CreateServiceParameters()) ?? new List<menu>();
        }

        /// <summary>
        /// Whether the server has the newer account creation flow (LandingPage) switched on; the
        /// older sign-in flow (LoginPage) otherwise, also when the server can't be asked. Callers
        /// wait on .Result on the UI thread, so the request runs off that thread's context.
        /// </summary>
        public Task<bool> IsNewInspectionsAccountCreationFlow()
        {
            return Task.Run(async () =>
            {
                try
                {
                    var json = await PostWebServiceAsync(Url("IsNewInspectionsAccountCreationFlow"), new Dictionary<string, string> { ["syskey"] = "YOUR_SYSKEY" });
                    // Any reply that contains the text "true" anywhere counts, for example "true"
                    // or {"on":true}. A null or any other reply gives false.
                    return json != null && json.Contains("true");
                }
                catch (HttpRequestException)
                {
                    // Only HttpRequestException is mapped to false. Other exceptions, such as the
                    // TaskCanceledException that HttpClient throws on a timeout, fault the
                    // returned task.
                    return false;
                }
            });
        }

        public Task<WebServiceResponse> CreateUserAccount(Dictionary<string, string> parameters)
        {
            // The three account calls share this helper. A failed status or a blank body gives
            // null instead of a WebServiceResponse.
            return PostAndReturnResponse("CreateUserAccount", parameters);
        }

        public Task<WebServiceResponse> RegisterInspectionUserProfile(Dictionary<string, string> parameters)
        {
            return PostAndReturnResponse("RegisterInspectionUserProfile", parameters);
        }

        public Task<WebServiceResponse> UpdateSafetyCheckList(Dictionary<string, string> parameters)
        {
            return PostAndReturnResponse("UpdateSafetyCheckList", parameters);
        }

        public async Task<HttpResponse<string>> RegisterStepOneAsync(Dictionary<string, string> parameters)
        {
            var json = await PostWebServiceAsync(Url("RegisterStepOne"), parameters);
            // The reply is parsed into the generic HttpResponse wrapper with a string payload, and
            // step two does the same with a Registration payload. Both give null on a failed or
            // blank reply.
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<HttpResponse<string>>(json);
        }

        public async Task<HttpResponse<Registration>> RegisterStepTwoAsync(Dictionary<string, string> parameters)
        {
            var json = await PostWebServiceAsync(Url("RegisterStepTwo"), parameters);
            return string.IsNullOrWhiteSpace(json) ? null : JsonConvert.DeserializeObject<HttpResponse<Registration>>(json);
        }

        public async Task<bool> VerifyUUIDAsync()
        {
            var parameters = new Dictionary<string, string>
            {
                ["username"] = _Variables.UsersLogin,
                ["uuid"] = _Variables.UUID,
                ["syskey"] = "YOUR_SYSKEY"
            };
            var json = await PostWebServiceAsync(Url("VerifyUUID"), parameters);
            // True only for a non-blank reply that does not contain "Invalid". A 500 status gives
            // null and therefore false, and so does a body reading "Invalid UUID".
            return !(string.IsNullOrWhiteSpace(json) || json.Contains("Invalid"));
        }

        public async Task ResetPassword(string username)
        {
            var parameters = new Dictionary<string, string>
            {
                ["username"] = username,
                ["syskey"] = "YOUR_SYSKEY"
            };
            // The reply is not read, so only a thrown network error reaches the caller.
            await PostWebServiceAsync(Url("ResetPassword"), parameters);
        }

        public async Task<InspUser> ProcessLoginTokenAsync(string token)
        {
            var parameters = new Dictionary<string, string>
            {
                ["token"] = token,
                ["syskey"] = "YOUR_SYSKEY"
            };
            // The service answers with a list, and the first user in it is taken. An empty list, a
            // failed status or a blank reply all give null.
            return (await PostAndReturnList<InspUser>("processloginToken", parameters))?.FirstOrDefault();
        }

        public async Task<bool> GetPhotoControlFlagAsync()
        {
            var json = await PostWebServiceAsync(Url("GetPhotoControlFlag"), CreateServiceParameters());
            // Follows the same rule as VerifyUUIDAsync: any non-blank reply without "Invalid"
            // means the flag is on.
            return !(string.IsNullOrWhiteSpace(json) || json.Contains("Invalid"));
        }
        #endregion

        #region Inspection data
        public Task<List<wsJobs>> GetJobAsync()
        {
            // These list calls return null, not an empty list, on a failed status or blank body,
            // so callers must check for null.
            return PostAndReturnList<wsJobs>("getjob", CreateServiceParameters());
        }

        public Task<List<jobcat>> GetCategoriesAsync()
        {
            return PostAndReturnList<jobcat>("jobcat", CreateServiceParameters());
        }

        public Task<List<subCatDisplay>> GetSubCategoriesAsync(string catId)
        {
            var parameters = CreateServiceParameters();
            parameters["catid"] = catId;
            return PostAndReturnList<subCatDisplay>("jobsubcat", parameters);
        }

        public Task<List<subCatSearchDisplay>> GetSubCategoriesSearchAsync(string searchText)
        {
            var parameters = CreateServiceParameters();
            parameters["search"] = searchText;
            return PostAndReturnList<subCatSearchDisplay>("jobsubcatsearch", parameters);
        }

        public Task<List<jobobs>> GetObservationsAsync()
        {
            return PostAndReturnList<jobobs>("getobs", CreateServiceParameters());
        }

        public Task<List<jobsummary>> GetJobSummaryAsync()
        {
            return PostAndReturnList<jobsummary>("getjobsummary", CreateServiceParameters());
        }

        public Task<List<Photo>> GetSubCatPhotosAsync(string subCatId, string itemInstance)
        {
            var parameters = CreateServiceParameters();
            parameters["subcatid"] = subCatId;
            parameters["ii"] = itemInstance;
            return PostAndReturnList<Photo>("getsubcatpictures", parameters);
        }

        /// <summary>
        /// Sends the picture as multipart form data; returns the service's reply ("OK" on success),
        /// or "" when the call fails.
        /// </summary>
        public async Task<string> UpdatePhotoAsync(string jobId, string subCatId, string picRecId, string description, byte[] photoBytes, string itemInstance)
        {
            var parameters = CreateServiceParameters();
            // Overwrites the current job id from CreateServiceParameters with the one passed in,
            // so a photo can be sent for a job other than the current one.
            parameters["jobid"] = jobId;
            parameters["subcatid"] = subCatId;
            parameters["picrecid"] = picRecId;
            // A null description is sent as empty text.
            parameters["desc"] = description ?? "";
            parameters["ii"] = itemInstance;
            return await PostFile("updatePhoto", parameters, photoBytes);
        }

        public async Task<string> UpdateSigAsync(string jobId, string sigNumber, byte[] sigBytes)
        {
            var parameters = CreateServiceParameters();
            parameters["jobid"] = jobId;
            parameters["signum"] = sigNumber;
            return await PostFile("updateSig", parameters, sigBytes);
        }

        private async Task<string> PostFile(string op, Dictionary<string, string> parameters, byte[] bytes)
        {
            var content = new MultipartFormDataContent();
            foreach (var parameter in parameters)
            {
                // Null values are sent as empty strings, because StringContent requires text.
                content.Add(new StringContent(parameter.Value ?? ""), parameter.Key);
            }
            // Every upload goes as a file part named "File" with the fixed file name
            // "filename.jpg", whatever its content. Null bytes send an empty part.
            content.Add(new ByteArrayContent(bytes ?? new byte[0]), "File", "filename.jpg");

            var response = await PostAsync(Url(op), content);
            if (!response.IsSuccessStatusCode)
            {
                // A failed status gives "" rather than null, so callers compare against the reply
                // text.
                return "";
            }
            // Line breaks and double quotes are stripped, so a reply of "OK" in quotes followed by
            // CRLF becomes plain OK.
            return (await GetJsonString(response)).Replace("\r\n", "").Replace("\"", "");
        }

        public Task<List<jobsig>> GetJobSigAsync()
        {
            return PostAndReturnList<jobsig>("getjobsig", CreateServiceParameters());
        }

        public Task<List<jobwx>> GetJobWxAsync(string lat, string lon)
        {
            var parameters = CreateServiceParameters();
            parameters["lat"] = lat;
            parameters["lon"] = lon;
            // lat and lon are sent exactly as the caller formatted them.
            return PostAndReturnList<jobwx>("getjobwx", parameters);
        }

        public async Task<byte[]> GetByteArrayAsync(string url)
        {
            using (HttpClient http = GetClientWithAuthorization())
            {
                // HttpClient.GetByteArrayAsync throws on a non-success status instead of returning
                // null, and no 401 command runs for it.
                return await http.GetByteArrayAsync(url);
            }
        }

        /// <summary>
        /// Weather icon hosts refuse requests that carry no User-Agent.
        /// </summary>
        public async Task<byte[]> GetByteArrayAsyncWithExtraHeaders(Uri uri)
        {
            // Unlike GetClientWithAuthorization, this client attaches no session token.
            using (HttpClient http = new HttpClient())
            {
                http.DefaultRequestHeaders.UserAgent.ParseAdd("SafetyInspection/1.0");
                return await http.GetByteArrayAsync(uri);
            }
        }
        #endregion
    }
}
