namespace SafetyInspection.Models
{
    public class Photo
    {
        public byte[] PhotoBytes { get; set; }
        public bool ShouldDelete { get; set; }
        public string c { get; set; }
        public string desc { get; set; }
        public string displyName { get; set; }
        public string file { get; set; }
        public string ii { get; set; }
        public string jobRecId { get; set; }
        public string modified { get; set; }
        public string s { get; set; }
    }
}
