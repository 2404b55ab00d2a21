/*
 * Wraps a set of form-posting web service endpoints behind IRestService. Each public method builds
 * a string dictionary of parameters, posts it with a new HttpClient that carries the session token
 * as a Bearer header when one is set, and turns the reply into a model, a cleaned string or a
 * flag. Most calls start from CreateServiceParameters, add their own keys, and route through
 * PostAndReturnList, PostAndReturnItem, PostAndReturnString or PostAndReturnSuccess, with reply
 * text passing through GetJsonString before Newtonsoft.Json reads it. A non-success status yields
 * null, false or default, and a 401 also runs the optional unauthorized command. Identifiers and
 * the token are read from the shared IVariables at call time, so each request sends whatever
 * values it holds at that moment.
 */
using Newtonsoft.Json;
using SafetyIncidents.Models;
using Splat;
using Sri.Xamarin.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows.Input;

namespace SafetyIncidents.Services
{
    public class RestService : IRestService
    {
        /// <summary>
        /// Source of the account id, user id, login name, device UUID, tablet flag and session
        /// token; it is read on each call rather than copied, so changes made to it elsewhere apply
        /// to the next request.
        /// </summary>
        private readonly IVariables _Variables;
        /// <summary>
        /// Optional callback for 401 replies; it stays null when the constructor receives none, and
        /// then unauthorized replies only produce the calling method's failure value.
        /// </summary>
        private readonly ICommand _unauthorizedCommand;

        /// <summary>
        /// Each endpoint address is an expression-bodied static property returning a fixed literal;
        /// they are internal, so other code in the same assembly can read them.
        /// </summary>
        internal static string SafetyDocsUrl => "https://login.hazardlog.example/SafetyDocs.asmx/GetActiveSafetyDocs";
        internal static string GetMenuUrl => "https://login.hazardlog.example/Incidents.asmx/GetMenu";
        internal static string ProcessLoginTokenUrl => "https://login.hazardlog.example/Incidents.asmx/processloginToken";
        internal static string UserLoginStepOneUrl => "https://login.hazardlog.example/Incidents.asmx/UserLoginStepOne";
        internal static string UserLoginStepTwoUrl => "https://login.hazardlog.example/Incidents.asmx/UserLoginStepTwo";
        internal static string ResetPasswordUrl => "https://login.hazardlog.example/Incidents.asmx/ResetPassword";
        internal static string CreateAccountUrl => "https://login.hazardlog.example/Incidents.asmx/CreateIncidentsAccount";
        internal static string VerifyUUIDUrl => "https://login.hazardlog.example/Incidents.asmx/VerifyUUID";
        internal static string LoginHelpUrl => "https://login.hazardlog.example/Incidents.asmx/LoginHelp";
        internal static string GetAccountSettingsNewUrl => "https://login.hazardlog.example/Incidents.asmx/GetAccountSettingsNew";
        internal static string GetIncidentsUrl => "https://login.hazardlog.example/Incidents.asmx/GetIncidents";
        internal static string GetSummaryUrl => "https://login.hazardlog.example/Incidents.asmx/GetSummary";
        internal static string GetPhotosByTypeUrl => "https://login.hazardlog.example/Incidents.asmx/GetPhotosByType";
        internal static string SubmitIncidentUrl => "https://login.hazardlog.example/Incidents.asmx/SubmitIncident";
        internal static string GetIncidentTypesByAccountIdUrl => "https://login.hazardlog.example/Incidents.asmx/GetIncidentTypesByAccountId";
        internal static string GetWorkdayUrl => "https://login.hazardlog.example/Incidents.asmx/GetWorkday";
        internal static string GetLocationGroupsUrl => "https://login.hazardlog.example/Incidents.asmx/GetLocationGroups";
        internal static string GetLocationsByGroupUrl => "https://login.hazardlog.example/Incidents.asmx/GetLocationsByGroup";
        internal static string DeleteIncidentUrl => "https://login.hazardlog.example/Incidents.asmx/DeleteIncident";
        internal static string GetCustomerGroupsUrl => "https://login.hazardlog.example/Incidents.asmx/GetCustomerGroups";
        internal static string GetCustomersUrl => "https://login.hazardlog.example/Incidents.asmx/GetCustomers";
        internal static string UpdateIncidentStepOneUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentStepOne";
        internal static string UpdateIncidentStepTwoUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentStepTwo";
        internal static string GetAccountSettingUDFsUrl => "https://login.hazardlog.example/Incidents.asmx/GetAccountSettingUDFs";
        internal static string GetGLTypesUrl => "https://login.hazardlog.example/Incidents.asmx/GetGLTypes";
        internal static string UpdateIncidentsGLUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentsGL";
        internal static string GetInjuryTypesUrl => "https://login.hazardlog.example/Incidents.asmx/GetInjuryTypes";
        internal static string GetIllnessTypesUrl => "https://login.hazardlog.example/Incidents.asmx/GetIllnessTypes";
        internal static string GetIllnessCausesUrl => "https://login.hazardlog.example/Incidents.asmx/GetIllnessCauses";
        internal static string UpdateIncidentInjuryUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentInjury";
        internal static string UpdateIncidentIllnessUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentIllness";
        internal static string GetInjuryLocationsUrl => "https://login.hazardlog.example/Incidents.asmx/GetInjuryLocations";
        internal static string GetInjuryLocationUrl => "https://login.hazardlog.example/Incidents.asmx/GetInjuryLocation";
        internal static string GetInjuryLocationFeaturesUrl => "https://login.hazardlog.example/Incidents.asmx/GetInjuryLocationFeatures";
        internal static string UpdateIncidentInjuryLocationFeaturesUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentInjuryLocationFeatures";
        internal static string GetTreatmentTypesUrl => "https://login.hazardlog.example/Incidents.asmx/GetTreatmentTypes";
        internal static string UpdateIncidentTreatmentUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentTreatment";
        internal static string GetVehicleTypesUrl => "https://login.hazardlog.example/Incidents.asmx/GetVehicleTypes";
        internal static string GetVehicleHeadingsUrl => "https://login.hazardlog.example/Incidents.asmx/GetVehicleHeadings";
        internal static string GetVehicleIntensionsUrl => "https://login.hazardlog.example/Incidents.asmx/GetVehicleIntensions";
        internal static string GetVehicleDamagesUrl => "https://login.hazardlog.example/Incidents.asmx/GetVehicleDamages";
        internal static string GetDamageEstimatesUrl => "https://login.hazardlog.example/Incidents.asmx/GetDamageEstimates";
        internal static string UpdateIncidentVehicleOneAndTwoUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentVehicleOneAndTwo";
        internal static string DeletePhotoUrl => "https://login.hazardlog.example/Incidents.asmx/DeletePhoto";
        internal static string UpdatePhotoUrl => "https://login.hazardlog.example/Incidents.asmx/UpdatePhoto";
        internal static string FileUploadUrl => "https://login.hazardlog.example/Incidents.asmx/FileUpload";
        internal static string GetAccidentConditionsUrl => "https://login.hazardlog.example/Incidents.asmx/GetAccidentConditions";
        internal static string UpdateIncidentVehicleThreeUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentVehicleThree";
        internal static string GetConditionsUrl => "https://login.hazardlog.example/Incidents.asmx/GetConditions";
        internal static string UpdateIncidentConditionsUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentConditions";
        internal static string GetBehaviorsByIncidentTypeUrl => "https://login.hazardlog.example/Incidents.asmx/GetBehaviorsByIncidentType";
        internal static string UpdateIncidentBehaviorsUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateIncidentBehaviors";
        internal static string GetWitnessesUrl => "https://login.hazardlog.example/Incidents.asmx/GetWitnesses";
        internal static string UpdateWitnessesUrl => "https://login.hazardlog.example/Incidents.asmx/UpdateWitnesses";
        internal static string DeleteWitnessUrl => "https://login.hazardlog.example/Incidents.asmx/DeleteWitness";
        internal static string SignatureFileUploadUrl => "https://login.hazardlog.example/incidents.asmx/SignatureFileUpload";
        internal static string AudioFileUploadUrl => "https://login.hazardlog.example/incidents.asmx/AudioFileUpload";
        internal static string DeleteAccountUrl => "https://login.hazardlog.example/incidents.asmx/DeleteAccount";

        /// <summary>
        /// An explicit IVariables takes precedence; otherwise it is resolved from the Splat locator
        /// here, once, so a registration must exist before construction, and if neither supplies
        /// one, later calls fail when they dereference _Variables.
        /// </summary>
        public RestService(IVariables variables = null, ICommand unauthorizedCommand = null)
        {
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            if (unauthorizedCommand != null)
            {
                _unauthorizedCommand = unauthorizedCommand;
            }
        }

        /// <summary>
        /// General-purpose post of a caller-built dictionary to any address, returning the reply
        /// text from GetJsonString. Unlike the private helpers, it catches exceptions thrown while
        /// posting or reading and returns null, so null here means either a failing status or a
        /// thrown error. The client is created before the try block, so an exception from
        /// GetClientWithAuthorization still reaches the caller.
        /// </summary>
        public async Task<String> PostWebServiceAsync(String uri, Dictionary<String, String> parameters)
        {
            String contentdata = null;
            using (var http = GetClientWithAuthorization())
            {
                try
                {
                    var response = await http.PostAsync(uri, new FormUrlEncodedContent(parameters));
                    if (!response.IsSuccessStatusCode)
                    {
                        // A 401 runs the unauthorized command before null is returned; any other
                        // failing status returns null with no further signal.
                        TryHandleUnauthorizedResponse(response);
                        return null;
                    }
                    contentdata = await GetJsonString(response);
                }
                catch (Exception)
                {
                }
            }
            // Still null when an exception was caught above.
            return contentdata;
        }

        /// <summary>
        /// Returns null when the request fails, through PostAndReturnList.
        /// </summary>
        public async Task<List<MenuItem>> GetMenuAsync()
        {
            var parameters = CreateServiceParameters();
            // A separate key from the incidentUserId and userId entries CreateServiceParameters
            // already sets, though all three carry the same user id.
            parameters["IncidentsUserId"] = _Variables.IncidentsUserId.ToString();
            return await PostAndReturnList<MenuItem>(GetMenuUrl, parameters);
        }

        /// <summary>
        /// Exchanges a token for a user record. It sends only syskey and token, not the shared
        /// identifiers, and has no try block, so transport errors and malformed JSON propagate to
        /// the caller.
        /// </summary>
        public async Task<IncidentsUser> ProcessLoginTokenAsync(string token)
        {
            var parameters =
                new Dictionary<string, string>
                {
                    { "syskey", "YOUR_SYSKEY_HERE" },
                    { "token", token }
                };

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(ProcessLoginTokenUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                // The reply is a JSON array and only its first user is kept; an empty array or a
                // JSON null gives null through the null-conditional operators.
                return JsonConvert.DeserializeObject<List<IncidentsUser>>(await GetJsonString(response))?.FirstOrDefault();
            }
        }

        /// <summary>
        /// First login step: sends the username with the device UUID and a tablet flag of "1" or
        /// "0". The reply is deserialized as a single JSON string and returned unchanged for the
        /// caller to interpret. UserLoginStepTwoAsync resends the same username, UUID and flag
        /// together with the password and access code.
        /// </summary>
        public async Task<string> UserLoginStepOneAsync(string username)
        {
            var parameters =
                new Dictionary<string, string>
                {
                    { "username", username },
                    { "uuid", _Variables.UUID },
                    { "tablet", _Variables.IsTablet() ? "1" : "0" },
                    { "syskey", "YOUR_SYSKEY_HERE" }
                };
            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(UserLoginStepOneUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                return JsonConvert.DeserializeObject<String>(await GetJsonString(response));
            }
        }

        /// <summary>
        /// Second login step. Unlike ProcessLoginTokenAsync, it checks the reply for blank text
        /// before deserializing and otherwise keeps the first user of the returned array.
        /// </summary>
        public async Task<IncidentsUser> UserLoginStepTwoAsync(string username, string password, string accessCode)
        {
            var parameters =
                new Dictionary<string, string>
                {
                    { "username", username },
                    { "password", password },
                    { "uuid", _Variables.UUID },
                    { "accessCode", accessCode },
                    { "tablet", _Variables.IsTablet() ? "1" : "0" },
                    { "syskey", "YOUR_SYSKEY_HERE" },
                };
            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(UserLoginStepTwoUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                var responseString = await GetJsonString(response);
                // Blank text after GetJsonString means no user, so deserialization is skipped.
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<List<IncidentsUser>>(responseString)?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Wraps the single registration in a one-element array before serializing, so jsonObj
        /// holds a JSON array with one object. The reply is read as an
        /// HttpResponse&lt;Registration&gt; envelope; a failing status or a blank reply gives null.
        /// </summary>
        public async Task<HttpResponse<Registration>> RegisterAsync(Registration registration)
        {
            var jsonObj = JsonConvert.SerializeObject(new[] { registration });

            var parameters =
                new Dictionary<string, string>
                {
                    { "syskey", "YOUR_SYSKEY_HERE" },
                    { "jsonObj", jsonObj }
                };

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(CreateAccountUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                var responseString = await GetJsonString(response);
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<HttpResponse<Registration>>(responseString);
            }
        }

        /// <summary>
        /// Neither the status nor the body is read, so the caller gets no failure signal beyond a
        /// transport exception, and a 401 here does not run the unauthorized command.
        /// </summary>
        public async Task ResetPassword(string username)
        {
            var parameters =
                new Dictionary<string, string>
                {
                    { "username", username },
                    { "syskey", "YOUR_SYSKEY_HERE" }
                };

            using (var http = GetClientWithAuthorization())
            {
                await http.PostAsync(ResetPasswordUrl, new FormUrlEncodedContent(parameters));
            }
        }

        /// <summary>
        /// Checks that the stored login and device UUID are still accepted, using UsersLogin rather
        /// than a caller-supplied name.
        /// </summary>
        public async Task<bool> VerifyUUIDAsync()
        {
            var parameters =
                new Dictionary<string, string>
                {
                    { "username", _Variables.UsersLogin },
                    { "uuid", _Variables.UUID },
                    { "tablet", _Variables.IsTablet() ? "1" : "0" },
                    { "syskey", "YOUR_SYSKEY_HERE" },
                };

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(VerifyUUIDUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                var responseString = await GetJsonString(response);
                // True only for a successful request with non-blank text that lacks the
                // case-sensitive substring Invalid; for example, a reply of Invalid UUID gives
                // false, while a reply of 1 gives true.
                return !(String.IsNullOrWhiteSpace(responseString) || responseString.Contains("Invalid"));
            }
        }

        /// <summary>
        /// Builds a new dictionary per call, so callers can add or overwrite keys without affecting
        /// other requests. The same IncidentsUserId value is sent under both incidentUserId and
        /// userId, and all values are read from IVariables at this moment.
        /// </summary>
        public Dictionary<string, string> CreateServiceParameters()
        {
            var parameters = new Dictionary<String, String>
            {
                { "accountId", _Variables.AccountID.ToString() },
                { "syskey", "YOUR_SYSKEY_HERE" },
                { "incidentUserId", _Variables.IncidentsUserId.ToString() },
                { "userId", _Variables.IncidentsUserId.ToString() },
                { "uuid", _Variables.UUID }
            };

            return parameters;
        }

        /// <summary>
        /// Downloads raw bytes with a GET that carries the same Bearer header. The status is not
        /// inspected here, so GetByteArrayAsync throws on a non-success status and the unauthorized
        /// command is not run.
        /// </summary>
        public async Task<byte[]> GetBytes(string url)
        {
            using (var http = GetClientWithAuthorization())
            {
                return await http.GetByteArrayAsync(url);
            }
        }

        /// <summary>
        /// Only builds an address string, with no request. The arguments are inserted without URL
        /// encoding, so they must already be valid query text; for example, lat 40.1, lon -75.2 and
        /// incident 12 give the query lat=40.1&amp;lon=-75.2&amp;IncId=12&amp;userId= followed by
        /// the current user id.
        /// </summary>
        public string CreateGeoLocationMapUrl(string lat, string lon, string incidentId)
        {
            return $"https://login.hazardlog.example/" +
                   $"geoLocation.aspx?lat={lat}&lon={lon}&IncId={incidentId}&userId={_Variables.IncidentsUserId}";
        }

        /// <summary>
        /// The endpoint replies with an array and only its first element is used; a failed request
        /// gives null through the null-conditional index.
        /// </summary>
        public async Task<AccountSettings> GetAccountSettings()
        {
            var parameters = CreateServiceParameters();
            return (await PostAndReturnList<AccountSettings>(GetAccountSettingsNewUrl, parameters))?[0];
        }

        /// <summary>
        /// With no argument, the incidentId field is sent as "0". The helper's task is returned
        /// directly, so a failed request resolves to null.
        /// </summary>
        public Task<List<Incident>> GetIncidents(string incidentId = "0")
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<Incident>(GetIncidentsUrl, parameters);
        }

        /// <summary>
        /// Same first-element pattern as GetAccountSettings, keyed by incident.
        /// </summary>
        public async Task<IncidentSummary> GetSummary(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return (await PostAndReturnList<IncidentSummary>(GetSummaryUrl, parameters))?[0];
        }

        /// <summary>
        /// The PhotoType is sent as its underlying integer, so a member with value 2 becomes
        /// type=2.
        /// </summary>
        public Task<List<Photo>> GetPhotos(string incidentId, PhotoType type )
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["type"] = ((int)type).ToString();
            return PostAndReturnList<Photo>(GetPhotosByTypeUrl, parameters);
        }

        /// <summary>
        /// Submits or previews an incident. Alongside the caller's report time fields, it stamps
        /// the device's current local time, UTC offset and time zone abbreviation into a
        /// one-element jsonObj array. If the cleaned reply contains OK~, the text between the first
        /// and second tilde is returned; otherwise the cleaned reply, or null after a failed
        /// request, is returned as it is.
        /// </summary>
        public async Task<string> SubmitIncident(string incidentId, bool forPreview, string reportDateTime, string reportTimeZone, string reportDateTimeOffset)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            // Sent as "1" for preview and "0" for a real submission.
            parameters["preview"] = forPreview ? "1" : "0"; // indicates if preview is requested

            var incidentDateTime = DateTime.Now.ToString("MM/dd/yyyy HH:mm tt");
            // TimeSpan text such as -05:00:00 for five hours behind UTC, or 00:00:00 at UTC.
            var currentTimeZone = DateTimeOffset.Now.Offset.ToString();
            var currentTimeZoneAbbreviation = System.TimeZoneInfo.Local.GetAbbreviation(DateTime.Now);

            var jsonObject = new
            {
                ReportDateTime = reportDateTime,
                ReportTimeZoneName = reportTimeZone,
                ReportDateTimeOffset = reportDateTimeOffset,
                IncidentDateTime = incidentDateTime,
                DeviceTimeZoneCurrentDateTimeOffset = currentTimeZone,
                DeviceTimeZoneCurrentAbbreviation = currentTimeZoneAbbreviation,
            };
            // Wrapped in an array, matching how every jsonObj field in this class is sent.
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { jsonObject });

            var response = await PostAndReturnString(SubmitIncidentUrl, parameters);
            // Trimming and removing quote characters turns a JSON string reply such as "OK~42"
            // into OK~42 before the check below.
            response = response?.Trim().Replace("\"", "");
            // Example: OK~42 returns 42; OK~ alone returns an empty string, because Split yields
            // OK followed by an empty item. Contains is used rather than a prefix test, so text
            // before OK~ is ignored.
            if (response != null && response.Contains("OK~"))
            {
                return response.Split('~')[1];
            }
            return response;
        }

        /// <summary>
        /// Returns a flag together with the cleaned reply, so callers can show the server's text.
        /// Only the exact text OK counts as success, so ok or OK. gives false, and a failed request
        /// gives (false, null).
        /// </summary>
        public async Task<(bool, string)> DeleteIncident(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            var response = await PostAndReturnString(DeleteIncidentUrl, parameters);
            response = response?.Trim().Replace("\"", "");
            return (response == "OK", response);
        }

        /// <summary>
        /// Each UpdateIncident overload has the same shape: the message's IncidentId goes in its
        /// own field, the whole message goes into jsonObj as a one-element array, and the reply
        /// comes back trimmed and without quotes, or null on failure. The message type chooses the
        /// overload and therefore the endpoint, so a new form section needs its own overload and
        /// address.
        /// </summary>
        public async Task<string> UpdateIncident(UpdateIncidentStepOneMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentStepOneUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// The step-two counterpart of the overload above; its message type selects the step-two
        /// endpoint.
        /// </summary>
        public async Task<string> UpdateIncident(UpdateIncidentStepTwoMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentStepTwoUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// General liability section; its endpoint property is named UpdateIncidentsGLUrl.
        /// </summary>
        public async Task<string> UpdateIncident(UpdateIncidentGLMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentsGLUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// The injury and illness overloads post to separate endpoints, even though both build the
        /// same parameters.
        /// </summary>
        public async Task<string> UpdateIncident(UpdateIncidentInjuryMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentInjuryUrl, parameters))?.Trim().Replace("\"", "");
        }

        public async Task<string> UpdateIncident(UpdateIncidentIllnessMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentIllnessUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// The only overload that also lifts message fields into top-level parameters: FrontOrBack
        /// as location and InjuryLocationId, in addition to the full JSON in jsonObj.
        /// </summary>
        public async Task<string> UpdateIncident(UpdateIncidentInjuryFeaturesListMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["location"] = message.FrontOrBack;
            parameters["injuryLocationId"] = message.InjuryLocationId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentInjuryLocationFeaturesUrl, parameters))?.Trim().Replace("\"", "");
        }

        public async Task<string> UpdateIncident(UpdateIncidentTreatmentMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentTreatmentUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// Vehicle sections one and two share this message type and endpoint; section three has its
        /// own overload below.
        /// </summary>
        public async Task<string> UpdateIncident(UpdateIncidentVehicleMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentVehicleOneAndTwoUrl, parameters))?.Trim().Replace("\"", "");
        }

        public async Task<string> UpdateIncident(UpdateIncidentVehicleThreeMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentVehicleThreeUrl, parameters))?.Trim().Replace("\"", "");
        }

        public async Task<string> UpdateIncident(UpdateIncidentConditionsMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentConditionsUrl, parameters))?.Trim().Replace("\"", "");
        }

        public async Task<string> UpdateIncident(UpdateIncidentBehaviorsMessage message)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = message.IncidentId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { message });
            return (await PostAndReturnString(UpdateIncidentBehaviorsUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// Keyed by incident type rather than by incident; the first element of the returned array
        /// is used, or null after a failed request.
        /// </summary>
        public async Task<UserDefinedFieldNames> GetUserDefinedFieldNames(string incidentTypeId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentTypeId"] = incidentTypeId;
            return (await PostAndReturnList<UserDefinedFieldNames>(GetAccountSettingUDFsUrl, parameters))?[0];
        }

        /// <summary>
        /// The lookups from here down to GetDamageEstimates differ only in endpoint and element
        /// type. Each sends the shared parameters plus incidentId, deserializes a JSON array, and
        /// resolves to null when the request fails.
        /// </summary>
        public Task<List<GLType>> GetGLTypes(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<GLType>(GetGLTypesUrl, parameters);
        }

        public Task<List<InjuryType>> GetInjuryTypes(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<InjuryType>(GetInjuryTypesUrl, parameters);
        }

        public Task<List<IllnessType>> GetIllnessTypes(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<IllnessType>(GetIllnessTypesUrl, parameters);
        }

        public Task<List<IllnessCause>> GetIllnessCauses(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<IllnessCause>(GetIllnessCausesUrl, parameters);
        }

        /// <summary>
        /// The location argument is sent under the key location; GetInjuryLocation and
        /// GetInjuryLocationFeatures send their frontOrBack argument under that same key.
        /// </summary>
        public Task<List<InjuryLocation>> GetInjuryLocations(string incidentId, string location)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["location"] = location;
            return PostAndReturnList<InjuryLocation>(GetInjuryLocationsUrl, parameters);
        }

        /// <summary>
        /// Adds imageId to pick one injury location, and returns that location's list of features.
        /// </summary>
        public Task<List<InjuryLocationFeature>> GetInjuryLocation(string incidentId, string frontOrBack, string imageId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["location"] = frontOrBack;
            parameters["imageId"] = imageId;
            return PostAndReturnList<InjuryLocationFeature>(GetInjuryLocationUrl, parameters);
        }

        /// <summary>
        /// Returns the cleaned reply text rather than a deserialized list, so the caller parses it.
        /// </summary>
        public async Task<string> GetInjuryLocationFeatures(string incidentId, string frontOrBack)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["location"] = frontOrBack;
            return (await PostAndReturnString(GetInjuryLocationFeaturesUrl, parameters))?.Trim().Replace("\"", "");
        }

        public Task<List<TreatmentType>> GetTreatmentTypes(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<TreatmentType>(GetTreatmentTypesUrl, parameters);
        }

        public Task<List<VehicleType>> GetVehicleTypes(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<VehicleType>(GetVehicleTypesUrl, parameters);
        }

        public Task<List<VehicleHeading>> GetVehicleHeadings(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<VehicleHeading>(GetVehicleHeadingsUrl, parameters);
        }

        /// <summary>
        /// Posts to the address held in GetVehicleIntensionsUrl.
        /// </summary>
        public Task<List<VehicleIntention>> GetVehicleIntentions(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<VehicleIntention>(GetVehicleIntensionsUrl, parameters);
        }

        public Task<List<VehicleDamage>> GetVehicleDamages(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<VehicleDamage>(GetVehicleDamagesUrl, parameters);
        }

        public Task<List<DamageEstimate>> GetDamageEstimates(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<DamageEstimate>(GetDamageEstimatesUrl, parameters);
        }

        /// <summary>
        /// Success here is a blank reply: true only when the request succeeded and the body is
        /// empty or whitespace after trimming and removing quotes, as with a reply of "". Any text
        /// returned counts as failure, and a failed request gives false because response is null.
        /// </summary>
        public async Task<bool> DeletePhoto(string pictureId)
        {
            var parameters = CreateServiceParameters();
            parameters["pictureId"] = pictureId;
            var response = await PostAndReturnString(DeletePhotoUrl, parameters);
            return response != null && string.IsNullOrWhiteSpace(response.Trim().Replace("\"", ""));
        }

        /// <summary>
        /// Makes two requests in order. First it posts the description and type to the update
        /// endpoint; only if that reply is non-blank does it upload the bytes as multipart. This is
        /// the opposite test from DeletePhoto, where blank text means success.
        /// </summary>
        public async Task<bool> UpdatePhoto(string incidentId, string pictureId, string description, byte[] photoBytes, PhotoType type)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["pictureId"] = pictureId;
            parameters["desc"] = description;
            parameters["type"] = ((int)type).ToString();
            var response = await PostAndReturnString(UpdatePhotoUrl, parameters);
            if (string.IsNullOrWhiteSpace(response?.Trim().Replace("\"", "")))
            {
                return false;
            }
            // Reuses the same dictionary, so the upload carries incidentId, pictureId, desc and
            // type as form parts along with the image part named img.
            return await UploadFile(photoBytes, parameters, fileInputName: "img");
        }

        /// <summary>
        /// The AccidentConditionType is sent as its integer value under typeId.
        /// </summary>
        public Task<List<AccidentCondition>> GetAccidentConditions(string incidentId, AccidentConditionType type)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["typeId"] = ((int)type).ToString();
            return PostAndReturnList<AccidentCondition>(GetAccidentConditionsUrl, parameters);
        }

        public Task<List<Condition>> GetConditions(string incidentId)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            return PostAndReturnList<Condition>(GetConditionsUrl, parameters);
        }

        /// <summary>
        /// Only builds an address. The enum's integer value becomes type, incidentId is inserted
        /// without encoding, and gu is always 1.
        /// </summary>
        public string GetAccidentDiagramUrl(string incidentId, VehicleDiagramType diagramType)
        {
            return $"https://login.hazardlog.example/" +
                   $"IncidentsMobile.aspx?type={(int)diagramType}&incidentId={incidentId}&gu=1";
        }

        /// <summary>
        /// The IncidentType is sent as its integer value under incidentTypeId.
        /// </summary>
        public Task<List<Behavior>> GetBehaviors(string incidentId, IncidentType incidentType)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["incidentTypeId"] = ((int)incidentType).ToString();
            return PostAndReturnList<Behavior>(GetBehaviorsByIncidentTypeUrl, parameters);
        }

        /// <summary>
        /// Fixes incidentWSId at "0" and filters by the integer value of witnessType; the reply is
        /// a JSON array of Person.
        /// </summary>
        public Task<List<Person>> GetPeople(string incidentId, WitnessType witnessType)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["incidentWSId"] = "0";
            parameters["witnessType"] = ((int)witnessType).ToString();
            return PostAndReturnList<Person>(GetWitnessesUrl, parameters);
        }

        /// <summary>
        /// The person's IncidentWitnessStatementId is sent as incidentWSId and also inside the
        /// serialized JSON; returns the cleaned reply, or null on failure.
        /// </summary>
        public async Task<string> SavePerson(Person person)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = person.IncidentId;
            parameters["incidentWSId"] = person.IncidentWitnessStatementId;
            parameters["jsonObj"] = JsonConvert.SerializeObject(new[] { person });
            return (await PostAndReturnString(UpdateWitnessesUrl, parameters))?.Trim().Replace("\"", "");
        }

        /// <summary>
        /// The result reflects only the HTTP status, because the body is not read, so any text in a
        /// successful reply still gives true.
        /// </summary>
        public Task<bool> DeletePerson(Person person)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = person.IncidentId;
            parameters["incidentWSId"] = person.IncidentWitnessStatementId;
            return PostAndReturnSuccess(DeleteWitnessUrl, parameters);
        }

        /// <summary>
        /// Builds its own multipart body instead of calling UploadFile, adds signature=1, and posts
        /// the bytes as part img with file name filename.png. Null parameter values are not
        /// replaced with empty strings here, and StringContent throws on null, so a null value such
        /// as an unset UUID raises before any request is made. Any success status returns true
        /// without reading the body.
        /// </summary>
        public async Task<bool> UpdateSignature(string incidentId, string incidentWitnessStatementId, byte[] signatureBytes)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["incidentWSId"] = incidentWitnessStatementId;
            parameters["signature"] = "1";
            var dataToPost = new MultipartFormDataContent();
            foreach (var parameter in parameters)
            {
                dataToPost.Add(new StringContent(parameter.Value), parameter.Key);
            }
            dataToPost.Add(new StreamContent(new System.IO.MemoryStream(signatureBytes)), "img", "filename.png");

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(SignatureFileUploadUrl, dataToPost);
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Same shape as UpdateSignature, without the signature flag. The audio goes under part
        /// name img with file name audio.wav to the audio endpoint, and a null parameter value
        /// throws in the same way.
        /// </summary>
        public async Task<bool> UpdateAudio(string incidentId, string incidentWitnessStatementId, byte[] audioBytes)
        {
            var parameters = CreateServiceParameters();
            parameters["incidentId"] = incidentId;
            parameters["incidentWSId"] = incidentWitnessStatementId;
            var dataToPost = new MultipartFormDataContent();
            foreach (var parameter in parameters)
            {
                dataToPost.Add(new StringContent(parameter.Value), parameter.Key);
            }
            dataToPost.Add(new StreamContent(new System.IO.MemoryStream(audioBytes)), "img", "audio.wav");

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(AudioFileUploadUrl, dataToPost);
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Multipart uploader used by UpdatePhoto. Each parameter becomes a string part, with null
        /// values sent as empty strings, and the byte array follows as a file part. Any success
        /// status returns true without reading the body.
        /// </summary>
        private async Task<bool> UploadFile(byte[] bytes, Dictionary<string, string> parameters, string fileInputName = "img", string fileName = "filename.jpg")
        {
            var dataToPost = new MultipartFormDataContent();
            foreach (var parameter in parameters)
            {
                dataToPost.Add(new StringContent(parameter.Value ?? string.Empty), parameter.Key);
            }
            dataToPost.Add(new StreamContent(new System.IO.MemoryStream(bytes)), fileInputName, fileName);

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(FileUploadUrl, dataToPost);
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Every method here that reads a text reply gets it through this method, which applies the
        /// RemoveXmlElements string extension before any parsing.
        /// </summary>
        async Task<string> GetJsonString(HttpResponseMessage response)
        {
            return (await response.Content.ReadAsStringAsync()).RemoveXmlElements();
        }

        /// <summary>
        /// Fixes the result type to List&lt;T&gt;; a failed request gives null, because
        /// default(List&lt;T&gt;) is null.
        /// </summary>
        async Task<List<T>> PostAndReturnList<T>(string url, Dictionary<string, string> parameters)
        {
            return await PostAndReturnItem<List<T>>(url, parameters);
        }

        /// <summary>
        /// Deserializes the whole body as T. Malformed JSON makes JsonConvert throw, and nothing
        /// here catches it, so the exception reaches the caller.
        /// </summary>
        async Task<T> PostAndReturnItem<T>(string url, Dictionary<string, string> parameters)
        {
            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return default(T);
                }
                return JsonConvert.DeserializeObject<T>(await GetJsonString(response));
            }
        }

        /// <summary>
        /// Returns the text without parsing, for replies that callers clean and compare themselves,
        /// such as the OK and OK~ checks above.
        /// </summary>
        async Task<string> PostAndReturnString(string url, Dictionary<string, string> parameters)
        {
            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(url, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                // A failed request yields null. Callers that trim the result check for null
                // first.
                return await GetJsonString(response);
            }
        }

        /// <summary>
        /// Status-only result, used by DeletePerson; the body is neither read nor parsed.
        /// </summary>
        async Task<bool> PostAndReturnSuccess(string url, Dictionary<string, string> parameters)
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
        /// Sends only incidentUserId, without the syskey, UUID or account fields from
        /// CreateServiceParameters, though the Bearer header still applies. The reply is read as an
        /// HttpResponse&lt;string&gt; envelope; a blank body or a failing status gives null.
        /// </summary>
        public async Task<HttpResponse<string>> DeleteAccount(int incidentUserId)
        {
            var parameters = new Dictionary<string, string>
            {
                { "incidentUserId", incidentUserId.ToString() },
            };

            using (var http = GetClientWithAuthorization())
            {
                var response = await http.PostAsync(DeleteAccountUrl, new FormUrlEncodedContent(parameters));
                if (!response.IsSuccessStatusCode)
                {
                    TryHandleUnauthorizedResponse(response);
                    return null;
                }
                var responseString = await GetJsonString(response);
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<HttpResponse<string>>(responseString);
            }
        }
        /// <summary>
        /// Creates a new HttpClient for each request, and each caller disposes it in its using
        /// block. The Authorization header is set only when SessionToken is non-empty, so with a
        /// null or empty token requests carry no Authorization header.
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

        /// <summary>
        /// Called on every failing status, but acts only on a 401 and only when a command was
        /// supplied. Execute is called without checking CanExecute and receives the reason phrase,
        /// which can be null. Any other status is left to the caller's null, false or default
        /// return.
        /// </summary>
        private void TryHandleUnauthorizedResponse(HttpResponseMessage httpResponse)
        {
            if (httpResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized && _unauthorizedCommand != null)
            {
                _unauthorizedCommand.Execute(httpResponse.ReasonPhrase);
            }
        }
    }
}
