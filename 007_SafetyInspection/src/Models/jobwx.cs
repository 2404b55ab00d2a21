/*
 * Weather record with two parallel sets of text fields, wx-prefixed readings and savedwx-prefixed
 * ones, plus station fields sone, stwo, sthree and saveddatetime. All values are strings and start
 * null.
 */
namespace SafetyInspection.Models
{
    public class jobwx
    {
        public string c { get; set; }
        public string s { get; set; }
        public string saveddatetime { get; set; }
        /// <summary>
        /// The saved set has city and state but no wind direction or speed. The wx set has the
        /// reverse, so copying between them cannot be field for field.
        /// </summary>
        public string savedwxcity { get; set; }
        public string savedwxdesc { get; set; }
        public string savedwxheatindex { get; set; }
        public string savedwxhumidity { get; set; }
        public string savedwxicon { get; set; }
        public string savedwxstate { get; set; }
        public string savedwxtemp { get; set; }
        public string savedwxtime { get; set; }
        public string savedwxwindchill { get; set; }
        public string savedwxwindgust { get; set; }
        public string sone { get; set; }
        public string sthree { get; set; }
        public string stwo { get; set; }
        public string wxdesc { get; set; }
        public string wxheatindex { get; set; }
        public string wxhumidity { get; set; }
        public string wxicon { get; set; }
        public string wxtemp { get; set; }
        public string wxtime { get; set; }
        public string wxwindchill { get; set; }
        public string wxwinddir { get; set; }
        public string wxwindgust { get; set; }
        public string wxwindspeed { get; set; }
    }
}
