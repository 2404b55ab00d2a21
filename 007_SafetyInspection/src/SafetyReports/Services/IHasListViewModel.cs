namespace SafetyReports.Services
{
    /// <summary>
    /// A view model that is handed its page's list.
    /// </summary>
    public interface IHasListViewModel
    {
        IHasListView View { get; set; }
    }
}
