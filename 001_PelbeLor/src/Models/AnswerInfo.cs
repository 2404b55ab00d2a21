namespace PelbeLor.Models
{
    /// <summary>
    /// How many questions are answered (LoadInspectionAnswerInfo), as the texts the page shows.
    /// </summary>
    public class AnswerInfo
    {
        public string AnsweredInCurrentSection { get; set; }
        public string AnsweredInAllSections { get; set; }
    }
}
