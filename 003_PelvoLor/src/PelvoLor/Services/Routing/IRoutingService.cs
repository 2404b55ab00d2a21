/*
 * Async navigation: go back, leave a modal, or open a route string.
 */
using System.Threading.Tasks;

namespace PelvoLor.Services.Routing
{
    public interface IRoutingService
    {
        Task GoBack();
        Task GoBackModal();
        Task NavigateTo(string route);
    }
}
