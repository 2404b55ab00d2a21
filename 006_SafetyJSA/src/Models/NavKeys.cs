namespace SafetyJSA.Models
{
    /// <summary>
    /// Query keys of the routes the pages are opened with.
    /// </summary>
    public static class NavKeys
    {
        public const string Id = "id";
        public const string TaskId = "taskid";
        public const string HazardId = "hazardid";
        public const string TaskHazardId = "taskhazardid";
    }
}
