using PelvoLor;
using PelvoLor.Models;

namespace BrilaRio.Services.Obs
{
    /// <summary>
    /// The Obs module's settings (PelvoLor.Variables) kept under "Obs_" keys, so values survive app
    /// restarts apart from the other modules'; the launcher runs it as the unified app.
    /// </summary>
    public class Variables : PelvoLor.Variables
    {
        public Variables() : base("Obs_")
        {
        }

        public override int SelectedApp => (Apps.Unified).GetInt();
    }
}
