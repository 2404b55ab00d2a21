using Xamarin.Forms;

namespace SafetyReports.Services
{
    /// <summary>
    /// A page that lets its view model reach its list.
    /// </summary>
    public interface IHasListView
    {
        ListView LView { get; }
    }
}
