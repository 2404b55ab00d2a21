/*
 * Describes one incident as a flat set of string properties that Newtonsoft.Json fills from, or
 * writes to, a JSON object, with each attribute giving the JSON key. Every stored value is a
 * string, including dates, lists, diagrams and images, so any parsing or formatting happens
 * outside this class. The fields fall into groups: basic details, injury and illness, treatment,
 * conditions and behaviors, accident location, damage, twenty user-defined name/value pairs,
 * vehicle data, witness and person lists, and time zone data. The only computed member,
 * DateTimeWithZone, joins the incident date text with its time zone and is left out of the JSON.
 */
using Newtonsoft.Json;


namespace SafetyIncidents.Models
{
    public class IncidentSummary
    {
        /// <summary>
        /// Keys in this group are camelCase, and each attribute sets the exact key written on
        /// output, so renaming a C# property does not change the JSON.
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("typeName")]
        public string TypeName { get; set; }
        [JsonProperty("personType")]
        public string PersonType { get; set; }
        [JsonProperty("person")]
        public string Person { get; set; }
        /// <summary>
        /// The key is lowercase datetime; the text is kept as received and is also the first half
        /// of DateTimeWithZone.
        /// </summary>
        [JsonProperty("datetime")]
        public string DateAndTime { get; set; }

        [JsonProperty("workday")]
        public string WorkDay { get; set; }

        [JsonProperty("locationName")]
        public string LocationName { get; set; }
        [JsonProperty("locationDetail")]
        public string LocationDetail { get; set; }
        [JsonProperty("activityBefore")]
        public string ActivityBefore { get; set; }
        [JsonProperty("desc")]
        public string Description { get; set; }

        /// <summary>
        /// Witnesses and WitnessesList use separate keys, witnesses and witnessesList, so each is
        /// read and written on its own.
        /// </summary>
        [JsonProperty("witnesses")]
        public string Witnesses { get; set; }

        /// <summary>
        /// Each injury and illness field, including the front and back injury data, is a single
        /// string rather than a collection.
        /// </summary>
        [JsonProperty("injuries")]
        public string Injuries { get; set; }
        [JsonProperty("injuryTypeDesc")]
        public string InjuryTypeDescription { get; set; }
        [JsonProperty("injuriesFront")]
        public string InjuriesFront { get; set; }
        [JsonProperty("injuriesBack")]
        public string InjuriesBack { get; set; }
        [JsonProperty("illnessTypes")]
        public string IllnessTypes { get; set; }
        [JsonProperty("illnessCauses")]
        public string IllnessCauses { get; set; }
        [JsonProperty("illnessCauseDesc")]
        public string IllnessCauseDescription { get; set; }
        /// <summary>
        /// The treatment details and the parts of the treatment facility's address are stored as
        /// separate strings, one per key.
        /// </summary>
        [JsonProperty("treatments")]
        public string Treatments { get; set; }
        [JsonProperty("treatmentDetail")]
        public string TreatmentDetail { get; set; }
        [JsonProperty("treatmentFacility")]
        public string TreatmentFacility { get; set; }
        [JsonProperty("treatmentAddress")]
        public string TreatmentAddress { get; set; }
        [JsonProperty("treatmentCity")]
        public string TreatmentCity { get; set; }
        [JsonProperty("treatmentState")]
        public string TreatmentState { get; set; }
        [JsonProperty("treatmentZip")]
        public string TreatmentZip { get; set; }
        [JsonProperty("treatmentDoctor")]
        public string TreatmentDoctor { get; set; }

        [JsonProperty("conditions")]
        public string Conditions { get; set; }
        [JsonProperty("behaviors")]
        public string Behaviors { get; set; }

        /// <summary>
        /// From here the keys switch to PascalCase; on output they are written exactly as given,
        /// and on input Newtonsoft.Json matches an exact key first and otherwise falls back to a
        /// case-insensitive match.
        /// </summary>
        [JsonProperty("WorkDayDetails")]
        public string WorkDayDetails { get; set; }

        /// <summary>
        /// GeoImage and the accident location fields that follow are each passed through unchanged
        /// as strings.
        /// </summary>
        [JsonProperty("GeoImage")]
        public string GeoImage { get; set; }
        [JsonProperty("AccidentCity")]
        public string AccidentCity { get; set; }
        [JsonProperty("AccidentState")]
        public string AccidentState { get; set; }
        [JsonProperty("AccidentLocation")]
        public string AccidentLocation { get; set; }

        /// <summary>
        /// The damage extent and the GL status and types are plain strings under PascalCase keys.
        /// </summary>
        [JsonProperty("ExtentOfDamage")]
        public string ExtentOfDamage { get; set; }
        [JsonProperty("GlStatus")]
        public string GlStatus { get; set; }
        [JsonProperty("GlTypes")]
        public string GlTypes { get; set; }

        /// <summary>
        /// Twenty user-defined fields follow, each as a Name and a Value property with keys
        /// UDFnName and UDFnValue for n from 1 to 20; adding another means declaring both
        /// properties with matching keys.
        /// </summary>
        [JsonProperty("UDF1Name")]
        public string UDF1Name { get; set; }
        [JsonProperty("UDF1Value")]
        public string UDF1Value { get; set; }

        [JsonProperty("UDF2Name")]
        public string UDF2Name { get; set; }

        [JsonProperty("UDF2Value")]
        public string UDF2Value { get; set; }

        [JsonProperty("UDF3Name")]
        public string UDF3Name { get; set; }


        [JsonProperty("UDF3Value")]
        public string UDF3Value { get; set; }

        [JsonProperty("UDF4Name")]
        public string UDF4Name { get; set; }

        [JsonProperty("UDF4Value")]
        public string UDF4Value { get; set; }

        [JsonProperty("UDF5Name")]
        public string UDF5Name { get; set; }

        [JsonProperty("UDF5Value")]
        public string UDF5Value { get; set; }
        [JsonProperty("UDF6Name")]
        public string UDF6Name { get; set; }


        [JsonProperty("UDF6Value")]
        public string UDF6Value { get; set; }

        [JsonProperty("UDF7Name")]
        public string UDF7Name { get; set; }

        [JsonProperty("UDF7Value")]
        public string UDF7Value { get; set; }

        [JsonProperty("UDF8Name")]
        public string UDF8Name { get; set; }

        [JsonProperty("UDF8Value")]
        public string UDF8Value { get; set; }

        [JsonProperty("UDF9Name")]
        public string UDF9Name { get; set; }

        [JsonProperty("UDF9Value")]
        public string UDF9Value { get; set; }

        [JsonProperty("UDF10Name")]
        public string UDF10Name { get; set; }

        [JsonProperty("UDF10Value")]
        public string UDF10Value { get; set; }

        [JsonProperty("UDF11Name")]
        public string UDF11Name { get; set; }

        [JsonProperty("UDF11Value")]
        public string UDF11Value { get; set; }

        [JsonProperty("UDF12Name")]
        public string UDF12Name { get; set; }

        [JsonProperty("UDF12Value")]
        public string UDF12Value { get; set; }

        [JsonProperty("UDF13Name")]
        public string UDF13Name { get; set; }

        [JsonProperty("UDF13Value")]
        public string UDF13Value { get; set; }
        [JsonProperty("UDF14Name")]
        public string UDF14Name { get; set; }

        [JsonProperty("UDF14Value")]
        public string UDF14Value { get; set; }

        [JsonProperty("UDF15Name")]
        public string UDF15Name { get; set; }

        [JsonProperty("UDF15Value")]
        public string UDF15Value { get; set; }

        [JsonProperty("UDF16Name")]
        public string UDF16Name { get; set; }

        [JsonProperty("UDF16Value")]
        public string UDF16Value { get; set; }

        [JsonProperty("UDF17Name")]
        public string UDF17Name { get; set; }

        [JsonProperty("UDF17Value")]
        public string UDF17Value { get; set; }

        [JsonProperty("UDF18Name")]
        public string UDF18Name { get; set; }

        [JsonProperty("UDF18Value")]
        public string UDF18Value { get; set; }

        [JsonProperty("UDF19Name")]
        public string UDF19Name { get; set; }

        [JsonProperty("UDF19Value")]
        public string UDF19Value { get; set; }

        [JsonProperty("UDF20Name")]
        public string UDF20Name { get; set; }

        [JsonProperty("UDF20Value")]
        public string UDF20Value { get; set; }

        /// <summary>
        /// The vehicle fields describe the vehicle incident as text; VehicleSpeed and
        /// VehicleEstimate are strings too, so no numeric conversion happens on read.
        /// </summary>
        [JsonProperty("VehicleType")]
        public string VehicleType { get; set; }

        [JsonProperty("VehicleHeaded")]
        public string VehicleHeaded { get; set; }

        [JsonProperty("VehicleIntended")]
        public string VehicleIntended { get; set; }

        [JsonProperty("VehicleSpeed")]
        public string VehicleSpeed { get; set; }

        [JsonProperty("VehicleDamage")]
        public string VehicleDamage { get; set; }

        [JsonProperty("VehicleOtherPropertyDamage")]
        public string VehicleOtherPropertyDamage { get; set; }
        [JsonProperty("VehicleOtherPropertyDamageDesc")]
        public string VehicleOtherPropertyDamageDescription { get; set; }

        /// <summary>
        /// VehicleDiagram, like AccidentDiagram further down, is held as a string and copied
        /// through as it is.
        /// </summary>
        [JsonProperty("VehicleDiagram")]
        public string VehicleDiagram { get; set; }

        [JsonProperty("VehicleDamageDesc")]
        public string VehicleDamageDesc { get; set; }

        [JsonProperty("VehicleEstimate")]
        public string VehicleEstimate { get; set; }

        [JsonProperty("VehicleOccurredIn")]
        public string VehicleOccurredIn { get; set; }

        [JsonProperty("VehicleWeatherConditions")]
        public string VehicleWeatherConditions { get; set; }

        [JsonProperty("VehicleRoadwayType")]
        public string VehicleRoadwayType { get; set; }

        [JsonProperty("VehicleRoadSurface")]
        public string VehicleRoadSurface { get; set; }

        [JsonProperty("VehicleRoadConditions")]
        public string VehicleRoadConditions { get; set; }

        [JsonProperty("VehicleRoadCharacter")]
        public string VehicleRoadCharacter { get; set; }

        [JsonProperty("VehicleLightConditions")]
        public string VehicleLightConditions { get; set; }

        [JsonProperty("VehicleTrafficControl")]
        public string VehicleTrafficControl { get; set; }

        [JsonProperty("VehicleDescribeAccident")]
        public string VehicleDescribeAccident { get; set; }

        [JsonProperty("AccidentDiagram")]
        public string AccidentDiagram { get; set; }

        /// <summary>
        /// The witness and person lists are single strings under camelCase keys, separate from the
        /// Witnesses and Person fields above.
        /// </summary>
        [JsonProperty("witnessesList")]
        public string WitnessesList { get; set; }

        [JsonProperty("personsList")]
        public string PersonsList { get; set; }

        /// <summary>
        /// These three time zone properties carry no JsonProperty attribute, so Newtonsoft.Json
        /// uses their C# names as keys, for example ReportDateTimeTimeZone.
        /// </summary>
        public string ReportDateTimeTimeZone { get; set; }

        public string ReportDateTimeOffset { get; set; }

        public string IncidentDateTimeTimeZone { get; set; }

        /// <summary>
        /// Computed on every read and marked JsonIgnore, so it is neither written to nor read from
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public string DateTimeWithZone
        {
            get
            {
                // Example: a DateAndTime of "D" and an IncidentDateTimeTimeZone of "Z" give "D Z";
                // a null part becomes empty text, so a missing zone leaves a trailing space.
                return $"{DateAndTime} {IncidentDateTimeTimeZone}";
            }
        }
        /// <summary>
        /// Division and Community go back to camelCase keys.
        /// </summary>
        [JsonProperty("division")]
        public string Division { get; set; }

        [JsonProperty("community")]
        public string Community { get; set; }
    }
}
