/*
 * Declares the settings contract the Scan module reads: the signed-in user's ids, login and token
 * strings, edit and replace rights, a header builder and a device check. Every property except
 * SelectedApp can be set, so any implementation must keep those values writable.
 */
using System.Threading.Tasks;
using SafetyScan.Models;
using Xamarin.Forms;

namespace SafetyScan
{
    /// <summary>
    /// The Scan module's settings, as the launcher's Services/Scan/Variables keeps them.
    /// </summary>
    public interface IVariables
    {
        bool IsTablet();
        string JobStat { get; set; }
        int Auth { get; set; }
        int ScanUserId { get; set; }
        int UserId { get; set; }
        int AccountID { get; set; }
        string UUID { get; set; }
        string UsersLogin { get; set; }
        string PassCode { get; set; }
        string UsersEmail { get; set; }
        string UsersFullName { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        string AllowEditAsset { get; set; }
        string AllowReplaceAsset { get; set; }
        string SessionToken { get; set; }
        bool IsValvoToEHS { get; set; }
        /// <summary>
        /// The user's ids arrive as strings in ScanUser, while the matching properties here are
        /// ints.
        /// </summary>
        void LoadVariablesAfterSuccessfulLogin(ScanUser user, string sessionToken);
        void Logout();
        Task<StackLayout> GetScanHeaderAsync();
        int SelectedApp { get; }
        bool IsEnglish();
    }
}
