/*
 * Declares the Scan module's sign-in contract, which has no members.
 */
namespace SafetyScan.Services.Identity
{
    public interface IIdentityService
    {
    }
}
