namespace PelbeLor.Models
{
    /// <summary>
    /// One row of the forms list (LoadInspections). Status "O" is an open form; a form with a Pdf
    /// link is finished.
    /// </summary>
    public class FormSummary
    {
        public string Id { get; set; }
        public string Status { get; set; }
        public string Pdf { get; set; }
        public string DateAndTime { get; set; }
        public string Name { get; set; }
    }
}
