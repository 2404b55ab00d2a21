using System.Threading.Tasks;

namespace BrilaRio.Services
{
    /// <summary>
    /// Starts each safety module in place of the launcher, and moves within the current shell.
    /// </summary>
    public interface IAppNavigation
    {
        Task StartSRForms();
        Task StartSRObs();
        Task StartSRScan();
        Task StartSRIncidents();
        Task StartSRInspections();
        Task StartSRTraining();
        Task StartSRJSA();
        Task NavigateTo(string route);
        Task GoBack();
    }
}
