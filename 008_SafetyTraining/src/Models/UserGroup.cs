namespace SafetyTraining.Models
{
    /// <summary>
    /// An employee group; Selected is "1" when the group belongs to the meeting asked about.
    /// </summary>
    public class UserGroup
    {
        public int GroupId { get; set; }
        public string Name { get; set; }
        public string Selected { get; set; }
    }
}
