/*
 * Pairs a display name with a CI string, both set by the constructor.
 */
namespace PelvoLor.Models
{
    public class Language
    {
        public Language(string name, string ci)
        {
            Name = name;
            CI = ci;
        }

        public string Name { get; set; }
        public string CI { get; set; }
    }
}
