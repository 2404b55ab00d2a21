using SafetyTraining.Models;

namespace SafetyTraining
{
    /// <summary>
    /// Session and device state the module reads and writes. The standalone start registers
    /// Variables; the launcher registers its own class built on it.
    /// </summary>
    public interface IVariables
    {
        string AppVersion { get; }
        int SelectedApp { get; }
        bool IsValvoToEHS { get; }
        int Auth { get; set; }
        int AccountID { get; set; }
        int TrainingUserId { get; set; }
        string UUID { get; set; }
        string UsersLogin { get; set; }
        string UsersEmail { get; set; }
        string UsersFullName { get; set; }
        string CanStartNewTrainings { get; set; }
        string EmailCC1 { get; set; }
        string EmailCC2 { get; set; }
        string EmailCC3 { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        string OnlineStatus { get; set; }
        string SessionToken { get; set; }

        bool IsTablet();
        bool IsSpanish();
        void LoadVariablesAfterSuccessfulLogin(TrainingUser user, string sessionToken);
        void Logout();
    }
}
