/*
 * Defines a plain data class that Newtonsoft.Json maps to and from a JSON object with short keys;
 * it has no behaviour of its own.
 */
namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// All fourteen properties are strings, so every value is serialised as a JSON string.
    /// </summary>
    public class SubmitReport
    {
        [Newtonsoft.Json.JsonProperty("ts")]
        public string ts { get; set; }
        [Newtonsoft.Json.JsonProperty("ti")]
        public string ti { get; set; }
        [Newtonsoft.Json.JsonProperty("w")]
        public string w { get; set; }
        [Newtonsoft.Json.JsonProperty("l")]
        public string l { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public string p { get; set; }
        [Newtonsoft.Json.JsonProperty("r")]
        public string r { get; set; }
        /// <summary>
        /// The only property whose C# name differs from its key: includeScore is written and read
        /// as "is".
        /// </summary>
        [Newtonsoft.Json.JsonProperty("is")]
        public string includeScore { get; set; }
        [Newtonsoft.Json.JsonProperty("e")]
        public string e { get; set; }
        [Newtonsoft.Json.JsonProperty("co")]
        public string co { get; set; }
        [Newtonsoft.Json.JsonProperty("ic")]
        public string ic { get; set; }
        [Newtonsoft.Json.JsonProperty("icc")]
        public string icc { get; set; }
        [Newtonsoft.Json.JsonProperty("ec")]
        public string ec { get; set; }
        [Newtonsoft.Json.JsonProperty("sd")]
        public string sd { get; set; }
        [Newtonsoft.Json.JsonProperty("hp")]
        public string hp { get; set; }
    }
}
