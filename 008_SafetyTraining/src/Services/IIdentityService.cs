/*
 * Declares two asynchronous yes-or-no checks: one of the login and one of the access token.
 */
using System.Threading.Tasks;

namespace SafetyTraining.Services
{
    public interface IIdentityService
    {
        Task<bool> VerifyLogin();
        Task<bool> VerifyAccessToken();
    }
}
