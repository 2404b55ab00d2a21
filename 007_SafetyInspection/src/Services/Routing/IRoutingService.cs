using System.Threading.Tasks;

namespace SafetyInspection.Services.Routing
{
    /// <summary>
    /// Shell-style navigation by route string.
    /// </summary>
    public interface IRoutingService
    {
        Task GoBack();
        Task NavigateTo(string route);
    }
}
