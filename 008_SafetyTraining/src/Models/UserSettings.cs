namespace SafetyTraining.Models
{
    /// <summary>
    /// The user's settings as the server sends them after the start-up check.
    /// </summary>
    public class UserSettings
    {
        public string CanStartNewTrainings { get; set; }
    }
}
