/*
 * Declares the two checks that report whether the stored sign-in still holds.
 */
using System.Threading.Tasks;

namespace SafetyInspection.Services.Identity
{
    public interface IIdentityService
    {
        Task<bool> VerifyLogin();
        Task<bool> VerifyAccessToken();
    }
}
