/*
 * Lets a bool be carried in JSON as the strings "1" and "0"; the models here attach it to their
 * Selected properties with JsonConverter.
 */
using System;
using Newtonsoft.Json;

namespace SafetyIncidents.Models
{
    public class OneAndZeroJsonBooleanConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string) || objectType == typeof(bool);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            string val = reader.Value as string;
            // Null, empty or whitespace-only text and the exact string "0" read as false; any
            // other string, such as "1" or "true", reads as true.
            if (string.IsNullOrWhiteSpace(val) || val.Equals("0"))
            {
                return false;
            }

            return true;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            bool valueAsBool = (bool)value;
            // Writes a JSON string rather than a number or boolean, so true becomes "1" and false
            // becomes "0".
            writer.WriteValue(valueAsBool ? "1" : "0");
        }
    }
}
