/*
 * Wraps each server endpoint as an async method that form-posts parameters to a URL built from
 * Variables.WebServiceUrl and turns the reply into a model, a string or a flag. Every call builds
 * a fresh HttpClient through GetClientWithAuthorization, which adds the bearer session token when
 * one is set. Many calls start from CreateServiceParameters, which supplies the account id, syskey
 * and user id from the shared IVariables state. Reply bodies that are read pass through
 * RemoveXmlElements before JSON parsing. Methods that check the status return null or false on
 * failure, and a 401 also reaches the optional unauthorized command.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;
using Newtonsoft.Json;
using Sri.Xamarin.Extensions;
using Sri.Xamarin.Models;
using PelvoLor.Models;

namespace PelvoLor.Services
{
    public class RestService : IRestService
    {
        private readonly IVariables _Variables;
        /// <summary>
        /// This is optional. It stays null when the constructor receives none, and then 401 replies
        /// trigger nothing.
        /// </summary>
        private readonly ICommand _unauthorizedCommand;

        #region Web service url constants
        /// <summary>
        /// Each URL is recomputed on every access, so a change to Variables.WebServiceUrl applies
        /// to later calls without rebuilding this class.
        /// </summary>
        internal static string ObsUpdateAndSendUrl => Variables.WebServiceUrl + "observations.asmx/ObsUpdateAndSend";
        internal static string GetAccountSettingsUrl => Variables.WebServiceUrl + "observations.asmx/GetAccountSettings";
        internal static string GetObsSummaryUrl => Variables.WebServiceUrl + "observations.asmx/GetObsSummary";
        internal static string FileUploadUrl => Variables.WebServiceUrl + "observations.asmx/FileUpload";
        internal static string ObsSaveGeoUrl => Variables.WebServiceUrl + "observations.asmx/ObsSaveGeo";
        internal static string GetFacilityGroupsUrl => Variables.WebServiceUrl + "observations.asmx/GetFacilityGroups";
        internal static string GetJobBankGroupsUrl => Variables.WebServiceUrl + "observations.asmx/getjobbankgroups";
        internal static string GetCustomerGroupsUrl => Variables.WebServiceUrl + "observations.asmx/GetCustomerGroups";
        internal static string GetFacilitiesByGroupUrl => Variables.WebServiceUrl + "observations.asmx/GetFacilitiesByGroup";
        internal static string GetJobBankJobsUrl => Variables.WebServiceUrl + "observations.asmx/getjobbankjobs";
        internal static string GetCustomersUrl => Variables.WebServiceUrl + "observations.asmx/GetCustomers";
        internal static string GetCategoriesUrl => Variables.WebServiceUrl + "observations.asmx/GetCategories";
        internal static string GetCausesUrl => Variables.WebServiceUrl + "observations.asmx/GetCauses";
        internal static string CreateAccountUrl => Variables.WebServiceUrl + "Observations.asmx/CreateObservationAccount";
        internal static string VerifyUUIDUrl => Variables.WebServiceUrl + "observations.asmx/VerifyUUID";
        internal static string GetMenuUrl => Variables.WebServiceUrl + "Observations.asmx/GetMenu";
        internal static string ProcessLoginTokenUrl => Variables.WebServiceUrl + "Observations.asmx/processloginToken";
        internal static string UserLoginStepOneUrl => Variables.WebServiceUrl + "Observations.asmx/UserLoginStepOne";
        internal static string DeleteAccountUrl => Variables.WebServiceUrl + "Observations.asmx/DeleteAccount";
        internal static string GetPhotoContolFlagUrl => Variables.WebServiceUrl + "Observations.asmx/GetPhotoControlFlag";
        internal static string UserLoginStepTwoUrl => Variables.WebServiceUrl + "Observations.asmx/UserLoginStepTwo";
        internal static string ResetPasswordUrl => Variables.WebServiceUrl + "Observations.asmx/ResetPassword";
        internal static string GetAdsUrl => Variables.WebServiceUrl + "Observations.asmx/GetAds";
        internal static string SafetyDocsUrl => Variables.WebServiceUrl + "SafetyDocs.asmx/GetActiveSafetyDocs";
        internal static string GeJobBankRespPartyUrl => Variables.WebServiceUrl + "Observations.asmx/GetJobBankResponsibleParties";
        internal static string GetInspectionCompanyRespPartyUrl => Variables.WebServiceUrl + "Observations.asmx/GetInspectionCompanyResponsibleParties";
        internal static string GetLocationRespPartyUrl => Variables.WebServiceUrl + "Observations.asmx/GetLocationResponsibleParties";

        #endregion

        #region Constructors
        /// <summary>
        /// Both dependencies are optional. Missing variables come from the Splat locator, but the
        /// unauthorized command has no such fallback.
        /// </summary>
        public RestService(IVariables variables = null, ICommand unauthorizedCommand = null)
        {
            _Variables = variables ?? Splat.Locator.Current.GetService<IVariables>();

            if(unauthorizedCommand != null)
            {
                _unauthorizedCommand = unauthorizedCommand;
            }
        }
        #endregion

        #region Web service method implementations

        /// <summary>
        /// Posts the standard parameters and returns the first summary in the reply's JSON array.
        /// It returns null when the status fails or the array is null or empty.
        /// </summary>
        public async Task<ObsSummary> GetObservationSummaryAsync()
        {
            ObsSummary loginData = null;
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(CreateServiceParameters());

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(GetObsSummaryUrl, content);

                //display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                var jsonString = await response.Content.ReadAsStringAsync();

                //IMPORTANT
                //Remove the xml tags we no longer wish for the parsed data
                jsonString = jsonString.RemoveXmlElements();

                List<ObsSummary> observations = JsonConvert.DeserializeObject<List<ObsSummary>>(jsonString);

                if (observations != null && observations.Count > 0)
                {
                    loginData = observations[0];
                }               
            }
            return loginData;
        }

        /// <summary>
        /// This call leaves out userId: the standard set is built and that key is then removed,
        /// which leaves only accountid and syskey.
        /// </summary>
        public async Task<AccountSettings> GetAccountSettingsAsync()
        {
            AccountSettings accountSettings = null;
            using (HttpClient http = GetClientWithAuthorization())
            {
                var parameters = CreateServiceParameters();
                if(parameters.ContainsKey("userId"))
                {
                    parameters.Remove("userId");
                }

                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(GetAccountSettingsUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                List<AccountSettings> data = JsonConvert.DeserializeObject<List<AccountSettings>>(await GetJsonString(response));

                if (data != null && data.Count > 0)
                {
                    accountSettings = data[0];
                }
            }
            return accountSettings;
        }

        /// <summary>
        /// Saves a draft by setting updateOrSend to "Update" with observationId "0", and sends the
        /// record as a one-element JSON array. The reply is the new id as text. For example, a body
        /// of "123" in quotes with a trailing CRLF becomes 123 after the replacements below.
        /// </summary>
        public async Task<string> SaveObservationAsync(Update updateRecord)
        {
            var parameters = CreateServiceParameters();
            parameters["updateOrSend"] = "Update";
            parameters["observationId"] = "0";
            parameters["jsonObj"] = JsonConvert.SerializeObject(new List<Update>{ updateRecord });
            
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(ObsUpdateAndSendUrl, content);

                //display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                var observationId = await GetJsonString(response);
                observationId = observationId.Replace("\r\n", "").Replace("\"", "");

                // Any non-digit left after trimming means the reply was not an id, so null is
                // returned. An empty string passes this check, because All is true when there are
                // no characters.
                if (!observationId.All(char.IsNumber))
                {
                    return null;
                }
                return observationId;
            }
        }

        /// <summary>
        /// Sends the standard parameters plus observationid as separate multipart string parts,
        /// with the image stream as the part "File". It reports only whether the status was a
        /// success.
        /// </summary>
        public async Task<bool> UploadFileAsync(string observationId, Stream imageStream)
        {
            var parameters = CreateServiceParameters();
            parameters["observationid"] = observationId;

            var content = new MultipartFormDataContent();
            foreach (var parameter in parameters)
            {
                content.Add(new StringContent(parameter.Value), parameter.Key);
            }

            content.Add(new StreamContent(imageStream), "File", $"filename.ext");
            using (HttpClient httpClient = GetClientWithAuthorization())
            {
                //process the message and get the response
                var response = await httpClient.PostAsync(FileUploadUrl, content);
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Attaches coordinates to an observation under the keys obsId, Lat and Lon, and returns
        /// whether the post succeeded.
        /// </summary>
        public async Task<bool> SaveGeoLocationAsync(string observationId, Sri.Xamarin.Models.Location geoLocation)
        {
            var parameters = CreateServiceParameters();
            parameters["obsId"] = observationId;
            // ToString uses the invariant culture, so the decimal separator is always a point.
            parameters["Lat"] = geoLocation.Latitude.ToString(CultureInfo.InvariantCulture);
            parameters["Lon"] = geoLocation.Longitude.ToString(CultureInfo.InvariantCulture);
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(ObsSaveGeoUrl, content);

                //display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Sends an observation under the given id with updateOrSend set to "Send". Unlike
        /// SaveObservationAsync, the record is serialized as a single object, not inside an array.
        /// The reply is trimmed and checked for digits in the same way.
        /// </summary>
        public async Task<string> SendObservationAsync(string observationId, Update recordToSend)
        {

            var parameters = CreateServiceParameters();
            parameters["updateOrSend"] = "Send";
            parameters["observationId"] = observationId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(recordToSend);

            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(ObsUpdateAndSendUrl, content);

                //display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                var observationId2 = await GetJsonString(response);
                observationId2 = observationId2.Replace("\r\n", "").Replace("\"", "");

                if (!observationId2.All(char.IsNumber))
                {
                    return null;
                }
                return observationId2;
            }
        }

        /// <summary>
        /// Account creation sends only the syskey and the registration wrapped in a JSON array,
        /// without account or user ids. It returns null on a failed status or a blank body;
        /// otherwise the body is parsed as an HttpResponse wrapper.
        /// </summary>
        public async Task<HttpResponse<Registration>> RegisterAsync(Registration registration)
        {
            var parameters = new Dictionary<string, string>
            {
                { "syskey", Variables.ObdaRixSyskey},
                { "jsonObj", JsonConvert.SerializeObject( new [] { registration })},
            };
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(CreateAccountUrl, content);

                //display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                var data = await GetJsonString(response);

                if (string.IsNullOrWhiteSpace(data))
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<HttpResponse<Registration>>(data);
                
            }
            
        }

        /// <summary>
        /// Asks the server about the stored login, the device UUID and the tablet flag, sent as "1"
        /// or "0". Any non-blank reply that does not contain the case-sensitive text Invalid counts
        /// as valid. A failed status, a blank reply or a reply containing Invalid gives false.
        /// </summary>
        public async Task<bool> VerifyUUIDAsync()
        {
            var parameters = new Dictionary<string, string>
            {
                {"username", _Variables.UsersLogin },
                {"uuid", _Variables.UUID},
                {"tablet", _Variables.IsTablet() ? "1" : "0"},
                {"syskey", Variables.ObdaRixSyskey}
            };
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(VerifyUUIDUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }

                var JsonString = await GetJsonString(response);

                return string.IsNullOrWhiteSpace(JsonString) || JsonString.Contains("Invalid") ? false : true;
            }
        }

        public async Task<List<menu>> GetMenuAsync()
        {
            // Sends the user id twice: once as userId from the standard set and again as
            // obsUserId.
            var parameters = CreateServiceParameters(_Variables.ObsUserIDVal.ToString());
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(GetMenuUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                return JsonConvert.DeserializeObject<List<menu>>(await GetJsonString(response));
            }

            
        }

        /// <summary>
        /// Exchanges a login token for a user. The reply is parsed as a JSON array and its first
        /// entry is returned, or null when the status fails, the array is empty or parsing gives
        /// null.
        /// </summary>
        public async Task<ObsUser> ProcessLoginTokenAsync(string token)
        {
            var parameters = new Dictionary<string, string>
            {
                {"syskey", Variables.ObdaRixSyskey },
                {"token", token}
            };
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(ProcessLoginTokenUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                return JsonConvert.DeserializeObject<List<ObsUser>>(await GetJsonString(response))?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Sends only obsuserid, with no syskey or account id. It returns the reply body as text
        /// after XML removal, or null on a failed status.
        /// </summary>
        public async Task<string> DeleteAccount(int obsuserid)
        {
            var parameters = new Dictionary<string, string>
            {
                {"obsuserid", obsuserid.ToString() }

            };

            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(DeleteAccountUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                return await GetJsonString(response);
            }
        }
        /// <summary>
        /// Uses the same rule as VerifyUUIDAsync, keyed only by the account id: true for any
        /// non-blank reply that does not contain Invalid.
        /// </summary>
        public async Task<bool> GetPhotoControlFlagAsync()
        {
            var parameters = new Dictionary<string, string>
            {
                {"accountid", _Variables.AccountID.ToString() }
            };
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(GetPhotoContolFlagUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }

                var JsonString = await GetJsonString(response);

                return string.IsNullOrWhiteSpace(JsonString) || JsonString.Contains("Invalid") ? false : true;
            }
        }

        /// <summary>
        /// The reply body is parsed as a JSON string literal, so a quoted string from the server
        /// comes back without its quotes. A failed status gives null.
        /// </summary>
        public async Task<string> UserLoginStepOneAsync(string username)
        {
            var parameters = new Dictionary<string, string>
            {
                {"username", username},
                {"uuid", _Variables.UUID},
                {"tablet", _Variables.IsTablet() ? "1" : "0"},
                {"syskey", Variables.ObdaRixSyskey}

            };
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(UserLoginStepOneUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                return JsonConvert.DeserializeObject<string>(await GetJsonString(response));
            }
        }
        /// <summary>
        /// Sends the credentials, access code, device UUID, tablet flag and syskey. The result is
        /// the first user in the returned JSON array, or null for a failed status, a blank body or
        /// an empty array.
        /// </summary>
        public async Task<ObsUser> UserLoginStepTwoAsync(string username, string password, string accessCode)
        {
            var parameters = new Dictionary<string, string>
            {
                {"username", username },
                {"password", password },
                {"uuid", _Variables.UUID },
                {"accessCode", accessCode },
                {"tablet", _Variables.IsTablet() ? "1" : "0"},
                {"syskey", Variables.ObdaRixSyskey}
            };
            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(UserLoginStepTwoUrl, content);

                // display any error messages
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }

                var jsonString = await GetJsonString(response);
                if (string.IsNullOrWhiteSpace(jsonString))
                {
                    return null;
                }

                return JsonConvert.DeserializeObject<List<ObsUser>>(jsonString)?.FirstOrDefault();

            }
        }
        /// <summary>
        /// The response is neither read nor checked, so callers get no outcome, and a 401 here does
        /// not reach the unauthorized command.
        /// </summary>
        public async Task ResetPassword(string username)
        {
            var parameters = new Dictionary<string, string>
            {
                {"username", username },
                {"syskey", Variables.ObdaRixSyskey}
            };

            using (HttpClient http = GetClientWithAuthorization())
            {
                //create the message to send
                var content = new FormUrlEncodedContent(parameters);

                //process the message and get the response
                HttpResponseMessage response = await http.PostAsync(ResetPasswordUrl, content);
            }
        }

        #endregion

        #region Helpers
        /// <summary>
        /// This is the shared reader used by most endpoints. It takes the body as text and strips
        /// XML elements with RemoveXmlElements, so the JSON parser sees only the remaining payload.
        /// </summary>
        private async Task<string> GetJsonString(HttpResponseMessage response)
        {
            return (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
        }

        /// <summary>
        /// General-purpose post, used by IdentityService for the token refresh. It returns the
        /// stripped body, or null on a failed status. Exceptions inside the try are swallowed, so a
        /// network error before the body is read also yields null.
        /// </summary>
        public async Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters)
        {
            string contentdata = null;
            using (HttpClient http = GetClientWithAuthorization())
            {
                //prepare to make a service call to the web service
                try
                {
                    //create the message to send
                    var content = new FormUrlEncodedContent(parameters);

                    // process the message and get the response
                    var response = await http.PostAsync(uri, content);

                    if (!response.IsSuccessStatusCode)
                    {
                        TryHandleUnauthorizedResponse(response);
                        return null;
                    }

                    contentdata = await response.Content.ReadAsStringAsync();

                    //IMPORTANT
                    //Remove the xml tags we no longer wish for the parsed data
                    contentdata = contentdata.RemoveXmlElements();
                }
                catch (Exception)
                {
                }
            }

            return contentdata;
        }

        /// <summary>
        /// Used for most service calls.
        /// </summary>
        /// <param name="obsUserId"></param>
        /// <returns></returns>
        public Dictionary<string, string> CreateServiceParameters(string obsUserId = null)
        {
            // The account and user ids are read from IVariables at call time, so values set after
            // login are picked up. Each call returns a new dictionary, which callers may add keys
            // to or overwrite.
            var parameters = new Dictionary<string, string> {
                    { "accountid", _Variables.AccountID.ToString() },
                    { "syskey", Variables.ObdaRixSyskey },
                    { "userId", _Variables.ObsUserIDVal.ToString() }
                };

            //use if different from usual
            if (obsUserId != null)
            {
                parameters.Add("obsUserId", obsUserId);
            }

            return parameters;
        }

        /// <summary>
        /// Creates a new client for each call, and each caller disposes it with a using block. The
        /// Authorization header is set only when SessionToken is non-empty, so calls made before a
        /// token exists go out without one.
        /// </summary>
        private HttpClient GetClientWithAuthorization()
        {
            var httpClient = new HttpClient();
            if (!string.IsNullOrEmpty(_Variables.SessionToken))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                    "Bearer", _Variables.SessionToken);
            }

            return httpClient;
        }

        /// <summary>
        /// Acts only on a 401 when a command is present, and passes the reason phrase as the
        /// command parameter. Other failure codes are left to the caller's null or false return.
        /// </summary>
        private void TryHandleUnauthorizedResponse(HttpResponseMessage httpResponse)
        {
            if(httpResponse.StatusCode == HttpStatusCode.Unauthorized
                && _unauthorizedCommand != null)
            {
                _unauthorizedCommand.Execute(httpResponse.ReasonPhrase);
            }
        }
        #endregion
    }
}
