/*
 * Declares the Scan module's server-call contract, which has no members.
 */
namespace SafetyScan.Services
{
    public interface IRestService
    {
    }
}
