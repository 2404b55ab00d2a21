namespace SafetyInspection.Models
{
    public static class Enums
    {
        /// <summary>
        /// App numbers as SelectedApp gives them.
        /// </summary>
        public static class App
        {
            public const int SafetyReports = (int)Apps.SafetyMeetings;
        }
    }
}
