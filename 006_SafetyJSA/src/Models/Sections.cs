namespace SafetyJSA.Models
{
    /// <summary>
    /// The parts of a JSA document; the value is the SectionId a TopicSection stores.
    /// </summary>
    public enum Sections
    {
        Header = 1,
        Tasks = 2,
        TrainingPPE = 3,
        Chemical = 4,
        Photos = 5,
        Attendees = 6,
        Footer = 7
    }

    public static class SectionsExtensions
    {
        public static int GetInt(this Sections section)
        {
            return (int)section;
        }

        public static string GetIntString(this Sections section)
        {
            return ((int)section).ToString();
        }
    }
}
