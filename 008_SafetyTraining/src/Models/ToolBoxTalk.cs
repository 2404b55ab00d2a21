namespace SafetyTraining.Models
{
    /// <summary>
    /// A training document; FileNameSpanish is shown when SecondLanguage is chosen.
    /// </summary>
    public class ToolBoxTalk
    {
        public int ToolBoxTalkId { get; set; }
        public string Title { get; set; }
        public string FileName { get; set; }
        public string FileNameSpanish { get; set; }
        public string SecondLanguage { get; set; }
    }
}
