namespace SafetyReports.ViewModels
{
    /// <summary>
    /// The new user's details handed from page to page during account creation.
    /// </summary>
    public class CalendlyViewModel
    {
        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string FullName { get; set; }
        public string Phone { get; set; }
    }
}
