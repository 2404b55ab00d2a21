using Xamarin.Forms;

namespace SafetyReports.Services
{
    /// <summary>
    /// A page that lets its view model reach its scroll view.
    /// </summary>
    public interface IHasScrollView
    {
        ScrollView SView { get; }
    }
}
