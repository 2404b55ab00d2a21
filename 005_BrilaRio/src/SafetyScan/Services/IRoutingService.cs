/*
 * Declares the Scan module's routing contract, which has no members.
 */
namespace SafetyScan.Services
{
    public interface IRoutingService
    {
    }
}
