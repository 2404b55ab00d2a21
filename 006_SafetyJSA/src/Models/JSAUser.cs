/*
 * Holds one person's record, whether the signed-in account, an employee or a JSA attendee, in a
 * single shape that is both stored in SQLite and read from or written to JSON.
 */
using Newtonsoft.Json;
using SQLite;

namespace SafetyJSA.Models
{
    /// <summary>
    /// A user: the signed-in account, an employee, or an attendee of a JSA (TopicId set).
    /// </summary>
    public class JSAUser
    {
        /// <summary>
        /// Local key that SQLite assigns on insert; JsonIgnore keeps it out of JSON both ways.
        /// </summary>
        [PrimaryKey, AutoIncrement, JsonIgnore]
        public int RowId { get; set; }

        /// <summary>
        /// Non-zero ties this row to one JSA as an attendee.
        /// </summary>
        public int TopicId { get; set; }

        public string UserId { get; set; }

        public string AccountId { get; set; }

        public string JSAUserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string UUID { get; set; }

        public string TabletUUID { get; set; }

        /// <summary>
        /// Nullable, so a missing value stays null rather than becoming 0.
        /// </summary>
        public int? AllowAddHazards { get; set; }

        public int? AllowAddControls { get; set; }

        public string DocumentTitle { get; set; }

        public string RequireApprovals { get; set; }

        public string ApprovalLevel { get; set; }

        public string SessionToken { get; set; }

        public string SignatureFile { get; set; }

        public string UserGroups { get; set; }

        public string Selected { get; set; }
    }
}
