/*
 * Implements the empty Scan routing contract with an empty class.
 */
namespace SafetyScan.Services.Routing
{
    public class ShellRoutingService : IRoutingService
    {
    }
}
