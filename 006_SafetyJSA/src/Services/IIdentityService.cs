/*
 * Asynchronously verifies the login and the access token, each giving a bool.
 */
using System.Threading.Tasks;

namespace SafetyJSA.Services
{
    public interface IIdentityService
    {
        Task<bool> VerifyLogin();
        Task<bool> VerifyAccessToken();
    }
}
