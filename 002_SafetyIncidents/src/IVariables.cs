/*
 * Declares the shared session and user state the app reads and writes, such as tokens, ids, names
 * and email, plus helpers for screen layout, folder path and language, and calls for login and
 * logout.
 */
namespace SafetyIncidents
{
    public interface IVariables
    {
        string AccessToken { get; set; }
        int AccountID { get; set; }
        int Auth { get; set; }
        int UserId { get; set; }
        string JobStat { get; set; }
        string PassCode { get; set; }
        string RefreshToken { get; set; }
        string UsersEmail { get; set; }
        string UsersFullName { get; set; }
        string UsersLogin { get; set; }
        string UUID { get; set; }
        int IncidentsUserId { get; set; }
        string ForceLogout { get; set; }
        string SessionToken { get; set; }
        /// <summary>
        /// IsValvoToEHS and SelectedApp have only getters, so callers cannot assign them through
        /// this interface.
        /// </summary>
        bool IsValvoToEHS { get; }
        int SelectedApp { get; }

        bool IsTablet();
        double AdjustedScreenWidth { get; }
        void LoadVariablesAfterSuccessfulLogin(Models.IncidentsUser user, string sessionToken);
        void Logout();
        string GetFolderPath();
        bool IsEnglish();
    }
}
