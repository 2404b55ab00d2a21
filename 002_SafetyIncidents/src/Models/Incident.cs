/*
 * Holds one incident report as the app and the server exchange it in JSON, and splits it into
 * smaller update messages. Most properties are strings mapped to short JSON keys, so the C# name
 * and the wire name differ; renaming a property is harmless, but changing a key breaks reading and
 * writing alike. Each explicit conversion operator copies only the fields that one message needs.
 * A caller therefore casts the same Incident several times, for example to
 * UpdateIncidentStepOneMessage and then to UpdateIncidentStepTwoMessage, to send the report in
 * parts. How missing values are defaulted differs from operator to operator, as noted on each.
 */
using System;
using Newtonsoft.Json;
using SafetyIncidents.Services;

namespace SafetyIncidents.Models
{
    public class Incident
    {
        /// <summary>
        /// Key "i" here is the incident ID. The list item classes reuse one-letter keys with other
        /// meanings, so a key is only unique within its own class.
        /// </summary>
        [JsonProperty("i")]
        public string IncidentId { get; set; }

        [JsonProperty("n")]
        public string Name  { get; set; }

        /// <summary>
        /// Type is read and written under "t", and it is turned into its integer value when the
        /// step one message is built.
        /// </summary>
        [JsonProperty("t")]
        public IncidentType Type { get; set; }

        [JsonProperty("a")]
        public string AccountId { get; set; }

        [JsonProperty("u")] //The person entering the incident report.
        public string UserId { get; set; }

        [JsonProperty("w")]
        public string PersonAffiliation { get; set; }

        [JsonProperty("p")]
        public string PersonAffected { get; set; }

        /// <summary>
        /// Date and Time are kept as separate free-form strings. They are joined with a space for
        /// DateAndTime in the step one message and for DateTimeWithZone.
        /// </summary>
        [JsonProperty("da")]
        public string Date { get; set; }

        [JsonProperty("ti")]
        public string Time { get; set; }

        [JsonProperty("wd")]
        public string WorkDayPeriod { get; set; }

        [JsonProperty("lid")]
        public string LocationId { get; set; }

        [JsonProperty("cid")]
        public string CustomerId { get; set; }

        [JsonProperty("l")]
        public string Location { get; set; }

        [JsonProperty("lat")]
        public string Latitude { get; set; }

        [JsonProperty("lon")]
        public string Longitude { get; set; }

        [JsonProperty("ab")]
        public string ActivityBefore { get; set; }

        [JsonProperty("d")]
        public string Description { get; set; }

        [JsonProperty("wit")]
        public string Witnesses { get; set; }

        //Most personal injuries and illnesses
        [JsonProperty("wh")]
        public string WhatHarmed { get; set; }

        [JsonProperty("itd")]
        public string InjuryTypeDescription { get; set; }

        [JsonProperty("tde")]
        public string TreatmentDetail { get; set; }

        [JsonProperty("tf")]
        public string TreatmentFacility { get; set; }

        [JsonProperty("ta")]
        public string TreatmentAddress { get; set; }

        [JsonProperty("tc")]
        public string TreatmentCity { get; set; }

        [JsonProperty("ts")]
        public string TreatmentState { get; set; }

        [JsonProperty("tz")]
        public string TreatmentZipCode { get; set; }

        [JsonProperty("td")]
        public string TreatmentDoctor { get; set; }

        //Unsafe Conditions
        [JsonProperty("af")]
        public string AudioFile { get; set; }

        [JsonProperty("pre")]
        public string Prevention { get; set; }

        /// <summary>
        /// Unlike the selectable list classes, where "s" is the boolean Selected flag, "s" here is
        /// the Status string.
        /// </summary>
        [JsonProperty("s")]
        public string Status { get; set; }

        [JsonProperty("wuc")]
        public string WhyUnsafeConditions { get; set; }

        [JsonProperty("wub")]
        public string WhyUnsafeBehaviors { get; set; }

        //Accident
        [JsonProperty("wdd")]
        public string WorkDayDetails { get; set; }

        [JsonProperty("accidentLocation")]
        public string AccidentLocation { get; set; }

        [JsonProperty("accidentCity")]
        public string AccidentCity { get; set; }

        [JsonProperty("accidentState")]
        public string AccidentState { get; set; }

        [JsonProperty("vehicleSpeed")]
        public string VehicleSpeed { get; set; }

        [JsonProperty("propertyDamageDesc")]
        public string PropertyDamageDescription { get; set; }

        [JsonProperty("vehicleDamageDesc")]
        public string VehicleDamageDescription { get; set; }

        [JsonProperty("accidentDesc")]
        public string AccidentDescription { get; set; }

        //Custom Fields/User Defined Fields
        [JsonProperty("UDF1Value")]
        public string UDF1Value { get; set; }

        [JsonProperty("UDF2Value")]
        public string UDF2Value { get; set; }

        [JsonProperty("UDF3Value")]
        public string UDF3Value { get; set; }

        [JsonProperty("UDF4Value")]
        public string UDF4Value { get; set; }

        [JsonProperty("UDF5Value")]
        public string UDF5Value { get; set; }

        [JsonProperty("UDF6Value")]
        public string UDF6Value { get; set; }

        [JsonProperty("UDF7Value")]
        public string UDF7Value { get; set; }

        [JsonProperty("UDF8Value")]
        public string UDF8Value { get; set; }

        [JsonProperty("UDF9Value")]
        public string UDF9Value { get; set; }

        [JsonProperty("UDF10Value")]
        public string UDF10Value { get; set; }

        [JsonProperty("UDF11Value")]
        public string UDF11Value { get; set; }

        [JsonProperty("UDF12Value")]
        public string UDF12Value { get; set; }

        [JsonProperty("UDF13Value")]
        public string UDF13Value { get; set; }

        [JsonProperty("UDF14Value")]
        public string UDF14Value { get; set; }

        [JsonProperty("UDF15Value")]
        public string UDF15Value { get; set; }

        [JsonProperty("UDF16Value")]
        public string UDF16Value { get; set; }

        [JsonProperty("UDF17Value")]
        public string UDF17Value { get; set; }

        [JsonProperty("UDF18Value")]
        public string UDF18Value { get; set; }

        [JsonProperty("UDF19Value")]
        public string UDF19Value { get; set; }

        [JsonProperty("UDF20Value")]
        public string UDF20Value { get; set; }

        //General Liability Incident Types
        [JsonProperty("extentOfDamage")]
        public string ExtentOfDamage { get; set; }

        [JsonProperty("GLStatus")]
        public string GLStatus { get; set; }

        //Vehicle Accident
        [JsonIgnore]
        public string DriverHeadingId { get; set; }

        [JsonIgnore]
        public string DriverIntentionId { get; set; }

        [JsonIgnore]
        public string VehicleDamageEstimateId { get; set; }

        [JsonIgnore]
        public string VehicleDamageId { get; set; }

        [JsonIgnore]
        public string VehicleTypeId { get; set; }

        /// <summary>
        /// These three properties have no JsonProperty attribute, so they are serialized under
        /// their C# names, and renaming one changes its JSON key.
        /// </summary>
        public string IncidentDateTime { get; set; }

        public string IncidentDateTimeTimeZone { get; set; }

        public string IncidentDateTimeOffset { get; set; }

        [JsonIgnore]
        public string DateTimeWithZone => Date +" "+Time + " "+ IncidentDateTimeTimeZone;

        [JsonProperty("division")]
        public string Division { get; set; }

        [JsonProperty("community")]
        public string Community { get; set; }


        /// <summary>
        /// Builds the first step message. Missing ID fields become "0" and missing text fields
        /// become an empty string, so none of these carry null. Division and Community are copied
        /// as they are and may be null. The enum Type is sent as its number, so a Type whose
        /// underlying value is 3 becomes "3". DateAndTime joins Date and Time with a space; string
        /// concatenation treats null as empty, so when both are null the result is a single space,
        /// not null.
        /// </summary>
        public static explicit operator UpdateIncidentStepOneMessage(Incident incident)
        {
            return new UpdateIncidentStepOneMessage
            {
                IncidentId = incident.IncidentId ?? "0",
                IncidentTypeId = ((int)incident.Type).ToString(),
                CustomerId = incident.CustomerId ?? "0",   
                AccidentLocation = incident.AccidentLocation?? string.Empty,
                AccidentCity = incident.AccidentCity?? string.Empty,
                AccidentState = incident.AccidentState?? string.Empty,
                PersonAffected = incident.PersonAffected ?? string.Empty,
                PersonAffiliation = incident.PersonAffiliation??"0",
                WorkDayPeriod = incident.WorkDayPeriod??"0",
                WorkDayDetails = incident.WorkDayDetails ?? string.Empty,
                LocationId = incident.LocationId??"0",
                Location = incident.Location ?? string.Empty,  
                Name = incident.Name??string.Empty,                         
                DateAndTime = incident.Date + " " + incident.Time,
                Division = incident.Division,
                Community = incident.Community
            };
        }

        /// <summary>
        /// Carries the narrative fields and the twenty user defined values. Only Witnesses is
        /// replaced by an empty string when null; every other field, IncidentId included, is copied
        /// as it is.
        /// </summary>
        public static explicit operator UpdateIncidentStepTwoMessage(Incident incident)
        {
            return new UpdateIncidentStepTwoMessage
            {
                IncidentId = incident.IncidentId,
                ActivityBefore = incident.ActivityBefore,
                Description = incident.Description,
                UDF1 = incident.UDF1Value,
                UDF2 = incident.UDF2Value,
                UDF3 = incident.UDF3Value,
                UDF4 = incident.UDF4Value,
                UDF5 = incident.UDF5Value,
                UDF6 = incident.UDF6Value,
                UDF7 = incident.UDF7Value,
                UDF8 = incident.UDF8Value,
                UDF9 = incident.UDF9Value,
                UDF10 = incident.UDF10Value,
                UDF11 = incident.UDF11Value,
                UDF12 = incident.UDF12Value,
                UDF13 = incident.UDF13Value,
                UDF14 = incident.UDF14Value,
                UDF15 = incident.UDF15Value,
                UDF16 = incident.UDF16Value,
                UDF17 = incident.UDF17Value,
                UDF18 = incident.UDF18Value,
                UDF19 = incident.UDF19Value,
                UDF20 = incident.UDF20Value,
                Witnesses = incident.Witnesses??string.Empty
            };
        }

        /// <summary>
        /// Copies the general liability fields with no null defaults. ExtentOfDamage goes into the
        /// message member named Extentent.
        /// </summary>
        public static explicit operator UpdateIncidentGLMessage(Incident incident)
        {
            return new UpdateIncidentGLMessage
            {
                IncidentId = incident.IncidentId,
                Description = incident.Description,
                Extentent = incident.ExtentOfDamage,
                GLStatus = incident.GLStatus
            };
        }

        /// <summary>
        /// Injury details are copied with no null defaults.
        /// </summary>
        public static explicit operator UpdateIncidentInjuryMessage(Incident incident)
        {
            return new UpdateIncidentInjuryMessage
            {
                IncidentId = incident.IncidentId,
                InjuryTypeDescription = incident.InjuryTypeDescription,
                WhatWasHarmed = incident.WhatHarmed
            };
        }

        /// <summary>
        /// The illness message reuses the injury fields. IllnessDescription is filled from
        /// InjuryTypeDescription, so an illness description must be stored in that property before
        /// casting.
        /// </summary>
        public static explicit operator UpdateIncidentIllnessMessage(Incident incident)
        {
            return new UpdateIncidentIllnessMessage
            {
                IncidentId = incident.IncidentId,
                IllnessDescription = incident.InjuryTypeDescription,
                WhatWasHarmed = incident.WhatHarmed
            };
        }

        /// <summary>
        /// Each treatment field that is null becomes an empty string. IncidentId is copied without
        /// a default.
        /// </summary>
        public static explicit operator UpdateIncidentTreatmentMessage(Incident incident)
        {
            return new UpdateIncidentTreatmentMessage
            {
                IncidentId = incident.IncidentId,
                Facility = incident?.TreatmentFacility??string.Empty,
                Address = incident?.TreatmentAddress??string.Empty,
                City = incident?.TreatmentCity??string.Empty,
                State = incident?.TreatmentState??string.Empty,
                Zip = incident?.TreatmentZipCode??string.Empty,
                Doctor = incident?.TreatmentDoctor??string.Empty,
                Detail = incident?.TreatmentDetail??string.Empty
            };
        }

        /// <summary>
        /// Speed and the two damage descriptions default to empty strings. The five vehicle IDs
        /// never come from JSON, so they are passed on exactly as they were set in memory, null
        /// included.
        /// </summary>
        public static explicit operator UpdateIncidentVehicleMessage(Incident incident)
        {
            return new UpdateIncidentVehicleMessage
            {
                IncidentId = incident.IncidentId,
                VehicleSpeed = incident.VehicleSpeed??string.Empty,
                VehicleDamageDescription = incident.VehicleDamageDescription??string.Empty,
                PropertyDamageDescription = incident.PropertyDamageDescription??string.Empty,
                DriverHeadingId = incident.DriverHeadingId,
                DriverIntentionId = incident.DriverIntentionId,
                VehicleDamageEstimateId = incident.VehicleDamageEstimateId,
                VehicleDamageId = incident.VehicleDamageId,
                VehicleTypeId = incident.VehicleTypeId
            };
        }

        /// <summary>
        /// The third vehicle step sends only the accident description, which may be null.
        /// </summary>
        public static explicit operator UpdateIncidentVehicleThreeMessage(Incident incident)
        {
            return new UpdateIncidentVehicleThreeMessage
            {
                IncidentId = incident.IncidentId,
                AccidentDescription = incident.AccidentDescription
            };
        }

        /// <summary>
        /// Sends WhyUnsafeConditions as Detail, while the behaviors message below names its member
        /// Details. Neither gets a null default.
        /// </summary>
        public static explicit operator UpdateIncidentConditionsMessage(Incident incident)
        {
            return new UpdateIncidentConditionsMessage
            {
                IncidentId = incident.IncidentId,
                Detail = incident.WhyUnsafeConditions
            };
        }

        public static explicit operator UpdateIncidentBehaviorsMessage(Incident incident)
        {
            return new UpdateIncidentBehaviorsMessage
            {
                IncidentId = incident.IncidentId,
                Details = incident.WhyUnsafeBehaviors
            };
        }
    }
}
