/*
 * Declares asynchronous checks of the login and access token, each returning a bool.
 */
using System.Threading.Tasks;

namespace PelbeLor.Services.Identity
{
    public interface IIdentityService
    {
        Task<bool> VerifyLogin();
        Task<bool> VerifyAccessToken();
    }
}
