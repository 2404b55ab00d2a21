namespace SafetyReports.Services
{
    /// <summary>
    /// A view model that is handed its page's scroll view.
    /// </summary>
    public interface IHasScrollViewModel
    {
        IHasScrollView View { get; set; }
    }
}
