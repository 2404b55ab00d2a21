/*
 * Declares the session and device state the app shares: tokens, account and user IDs, login
 * details, language and selected-app flags. LoadVariablesAfterSuccessfulLogin takes the logged-in
 * ObsUser and session token, and Logout is its counterpart.
 */
using PelvoLor.Helpers;
using PelvoLor.Models;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoLor
{
    public interface IVariables
    {
        string AccessToken { get; set; }
        int AccountID { get; set; }
        int Auth { get; set; }
        string JobStat { get; set; }
        int ObsUserIDVal { get; set; }
        string PassCode { get; set; }
        string RefreshToken { get; set; }
        int Userid { get; set; }
        string UsersEmail { get; set; }
        string UsersFullName { get; set; }
        string UsersLogin { get; set; }
        string UUID { get; set; }
        string SessionToken { get; set; }
        bool IsValvoToEHS { get; }
        int SelectedApp { get; }
        bool IsTablet();
        void LoadVariablesAfterSuccessfulLogin(ObsUser user, string sessionToken);
        void Logout();
        Task<StackLayout> GetHeaderAsync();
        bool IsEnglish();
    }
}
