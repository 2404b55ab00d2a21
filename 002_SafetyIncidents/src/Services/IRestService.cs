/*
 * Declares the asynchronous calls the app makes to its back end. These cover login and
 * registration, loading, submitting and deleting incidents, the lookup lists used by each incident
 * section, and photos, witnesses and account data. Nearly every incident call is keyed by the
 * incident id as a string. The per-section UpdateIncident overloads and several delete or update
 * members are marked obsolete, and their attributes name the replacements.
 */
using SafetyIncidents.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SafetyIncidents.Services
{
    /// <summary>
    /// The <c>IRestService</c> interface provides access to the methods needed to communicate to the back end web service,
    /// must be implemented for all the client OS platforms.
    /// </summary>
    public interface IRestService
    {
        /// <summary>
        /// Takes name/value pairs and returns the raw string response. CreateServiceParameters
        /// returns the same dictionary type, so its result can be extended and passed here.
        /// </summary>
        Task<string> PostWebServiceAsync(string uri, Dictionary<string, string> parameters);
        Task<List<MenuItem>> GetMenuAsync();
        /// <summary>
        /// Token login yields the same IncidentsUser type as the two-step login below.
        /// </summary>
        Task<IncidentsUser> ProcessLoginTokenAsync(string token);
        /// <summary>
        /// Step one of login takes only the username and returns a string. Step two then needs the
        /// username, password and an access code.
        /// </summary>
        Task<string> UserLoginStepOneAsync(string username);
        Task<IncidentsUser> UserLoginStepTwoAsync(string username, string password, string accessCode);
        Task ResetPassword(string username);
        /// <summary>
        /// Wraps the result in HttpResponse, unlike most members here, which return bare values.
        /// </summary>
        Task<HttpResponse<Registration>> RegisterAsync(Registration registration);
        Task<bool> VerifyUUIDAsync();

        Dictionary<string, string> CreateServiceParameters();

        Task<AccountSettings> GetAccountSettings();
        Task<byte[]> GetBytes(string url);
        string CreateGeoLocationMapUrl(string lat, string lon, string incidentId);

        /// <summary>
        /// If the caller omits the argument, the string "0" is sent rather than null.
        /// </summary>
        Task<List<Incident>> GetIncidents(string incidentId = "0");
        Task<IncidentSummary> GetSummary(string incidentId);
        Task<List<Photo>> GetPhotos(string incidentId, PhotoType type);
        /// <summary>
        /// The report time travels as three separate strings for time, zone and offset. The
        /// interface fixes no format for them.
        /// </summary>
        Task<string> SubmitIncident(string incidentId, bool forPreview, string reportDateTime, string reportTimeZone, string reportDateTimeOffset);
        /// <summary>
        /// The named tuple gives callers both a success flag and a message.
        /// </summary>
        Task<(bool successful, string message)> DeleteIncident(string incidentId);
        /// <summary>
        /// Each obsolete overload still compiles, but every call site gets a warning pointing to
        /// the single-message form.
        /// </summary>
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentStepOneMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentStepTwoMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentGLMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentInjuryMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentIllnessMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentInjuryFeaturesListMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentTreatmentMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentVehicleMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentVehicleThreeMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentConditionsMessage message);
        [System.Obsolete("Use UpdateIncident(message)")]
        Task<string> UpdateIncident(UpdateIncidentBehaviorsMessage message);

        /// <summary>
        /// Keyed by incident type id rather than incident id.
        /// </summary>
        Task<UserDefinedFieldNames> GetUserDefinedFieldNames(string incidentTypeId);

        Task<List<GLType>> GetGLTypes(string incidentId);

        Task<List<InjuryType>> GetInjuryTypes(string incidentId);
        Task<List<IllnessType>> GetIllnessTypes(string incidentId);
        Task<List<IllnessCause>> GetIllnessCauses(string incidentId);
        /// <summary>
        /// The plural form filters by location, and the singular form below selects by front or
        /// back side and image id. GetInjuryLocationFeatures returns a plain string, not a list.
        /// </summary>
        Task<List<InjuryLocation>> GetInjuryLocations(string incidentId, string location);
        Task<List<InjuryLocationFeature>> GetInjuryLocation(string incidentId, string frontOrBack, string imageId);
        Task<string> GetInjuryLocationFeatures(string incidentId, string frontOrBack);
        Task<List<TreatmentType>> GetTreatmentTypes(string incidentId);

        Task<List<VehicleType>> GetVehicleTypes(string incidentId);
        Task<List<VehicleHeading>> GetVehicleHeadings(string incidentId);
        Task<List<VehicleIntention>> GetVehicleIntentions(string incidentId);
        Task<List<VehicleDamage>> GetVehicleDamages(string incidentId);
        Task<List<DamageEstimate>> GetDamageEstimates(string incidentId);

        /// <summary>
        /// Both photo members point callers to AccidentCondition.UpdatePhoto instead.
        /// </summary>
        [System.Obsolete("Use AccidentCondition.UpdatePhoto instead.")]
        Task<bool> DeletePhoto(string pictureId);
        [System.Obsolete("Use AccidentCondition.UpdatePhoto instead.")]
        Task<bool> UpdatePhoto(string incidentId, string pictureId, string description, byte[] photoBytes, PhotoType type);

        Task<List<AccidentCondition>> GetAccidentConditions(string incidentId, AccidentConditionType type);
        Task<List<Condition>> GetConditions(string incidentId);

        /// <summary>
        /// Like CreateGeoLocationMapUrl, this builds a URL synchronously. GetBytes can then fetch
        /// the content.
        /// </summary>
        string GetAccidentDiagramUrl(string incidentId, VehicleDiagramType diagramType);
        Task<List<Behavior>> GetBehaviors(string incidentId, IncidentType incidentType);

        /// <summary>
        /// People are filtered by WitnessType. SavePerson returns a string, while deletion moves to
        /// Person.Delete.
        /// </summary>
        Task<List<Person>> GetPeople(string incidentId, WitnessType witnessType);
        Task<string> SavePerson(Person person);
        [System.Obsolete("Use Person.Delete(bool) instead.")]
        Task<bool> DeletePerson(Person person);
        /// <summary>
        /// Signature and audio are sent as raw bytes tied to both the incident and the witness
        /// statement id.
        /// </summary>
        Task<bool> UpdateSignature(string incidentId, string incidentWitnessStatementId, byte[] signatureBytes);
        Task<bool> UpdateAudio(string incidentId, string incidentWitnessStatementId, byte[] audioBytes);
        /// <summary>
        /// Unlike the string ids elsewhere, the account is identified by an int.
        /// </summary>
        Task<HttpResponse<string>> DeleteAccount(int incidentUserId);
    }
}
