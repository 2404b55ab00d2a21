using System;
using System.Threading.Tasks;

namespace SafetyTraining.Services.Migrations
{
    /// <summary>
    /// One database upgrade, run for databases at or below AppliesToVersion.
    /// </summary>
    public interface IMigrator
    {
        Version AppliesToVersion { get; }
        Task<bool> Migrate();
    }
}
