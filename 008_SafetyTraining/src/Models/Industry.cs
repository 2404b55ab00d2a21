namespace SafetyTraining.Models
{
    /// <summary>
    /// A source of toolbox talks (shown as "sources" when creating a meeting).
    /// </summary>
    public class Industry
    {
        public int IndustryId { get; set; }
        public string Name { get; set; }
    }
}
