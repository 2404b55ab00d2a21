namespace PelbeLor.Models
{
    /// <summary>
    /// One answer as PelbeLorSaveInspectionItems receives it (a JSON list of these).
    /// </summary>
    public class ItemValue
    {
        public int QuestionTypeId { get; set; }
        public string InspectionItemId { get; set; }
        public string CheckListItemId { get; set; }
        public string CheckListItemDetailId { get; set; }
        public string ItemOptionValue { get; set; }
        public string Value { get; set; }
        public string Cat { get; set; }
        public string CatNotes { get; set; }
        public string Notes { get; set; }
    }
}
