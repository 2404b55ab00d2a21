/*
 * Implements route-string navigation on the Xamarin.Forms Shell: NavigateTo hands the route to
 * Shell.Current.GoToAsync, and GoBack pops the top page off Shell's navigation stack.
 */
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SafetyInspection.Services.Routing
{
    public class ShellRoutingService : IRoutingService
    {
        public ShellRoutingService()
        {
        }

        public Task NavigateTo(string route)
        {
            return Shell.Current.GoToAsync(route);
        }

        public Task GoBack()
        {
            return Shell.Current.Navigation.PopAsync();
        }
    }
}
