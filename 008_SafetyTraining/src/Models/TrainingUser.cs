namespace SafetyTraining.Models
{
    /// <summary>
    /// A user or employee as the server sends it. After a login UserId carries the outcome
    /// ("Invalid", "Invalid UUID", "New Device", "Invalid Access Code", "Account On Hold",
    /// "Expired", "Expired Account", or the id itself). UserGroups is a comma-separated id list.
    /// </summary>
    public class TrainingUser
    {
        public string UserId { get; set; }
        public string TrainingUserId { get; set; }
        public string AccountId { get; set; }
        public string UUID { get; set; }
        public string TabletUUID { get; set; }
        public string SessionToken { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CanStartNewTrainings { get; set; }
        public string UserGroups { get; set; }
    }
}
