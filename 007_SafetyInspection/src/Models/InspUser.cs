/*
 * Holds a user's account and session values as settable properties. Every member is a string
 * except the bool IsFree, and none has a default, so strings start null.
 */
namespace SafetyInspection.Models
{
    public class InspUser
    {
        public string AccountId { get; set; }
        public string ApplePay { get; set; }
        public bool IsFree { get; set; }
        public string Mode { get; set; }
        public string Name { get; set; }
        public string SSL { get; set; }
        public string SSLS { get; set; }
        public string SessionToken { get; set; }
        public string Type { get; set; }
        public string UUID { get; set; }
        public string UserId { get; set; }
    }
}
