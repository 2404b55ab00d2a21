/*
 * Weather snapshot held entirely as text: location, conditions, wind values, three station fields
 * and two time stamps. Because every value is a string, numbers, coordinates and times keep
 * whatever text form they arrive in and must be parsed before any comparison or arithmetic.
 */
namespace SafetyInspection.Models
{
    public class jobSaveWx
    {
        public string city { get; set; }
        public string desc { get; set; }
        public string heatindex { get; set; }
        public string humidity { get; set; }
        public string icon { get; set; }
        /// <summary>
        /// Coordinates are text, so "0" and "" are different values here.
        /// </summary>
        public string lat { get; set; }
        public string lon { get; set; }
        public string saveddatetime { get; set; }
        public string state { get; set; }
        public string stationone { get; set; }
        public string stationthree { get; set; }
        public string stationtwo { get; set; }
        public string temp { get; set; }
        public string timestamp { get; set; }
        public string wind { get; set; }
        public string windchill { get; set; }
        public string windgust { get; set; }
    }
}
