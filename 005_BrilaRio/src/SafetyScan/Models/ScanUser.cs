/*
 * Holds the signed-in Scan user as plain string properties, ids and edit rights included, so any
 * reader that needs numbers or flags must convert them itself.
 */
namespace SafetyScan.Models
{
    /// <summary>
    /// The signed-in Scan user, as Variables.LoadVariablesAfterSuccessfulLogin reads it.
    /// </summary>
    public class ScanUser
    {
        public string AccountId { get; set; }
        public string ScanUserId { get; set; }
        public string UUID { get; set; }
        public string TabletUUID { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string AllowEdit { get; set; }
        public string AllowReplace { get; set; }
    }
}
