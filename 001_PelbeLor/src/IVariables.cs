using PelvoLor.Models;

namespace PelbeLor
{
    /// <summary>
    /// Values for the signed-in user, shared through this interface.
    /// </summary>
    public interface IVariables
    {
        string AccessToken { get; set; }

        //This will keep track of the logged in user's AccountID
        int AccountID { get; set; }

        //This will keep track of the logged in users authority
        int Auth { get; set; }

        /// <summary>
        /// Three fixed CC address slots rather than a list.
        /// </summary>
        string EmailCC1 { get; set; }
        string EmailCC2 { get; set; }
        string EmailCC3 { get; set; }

        //This will keep track of the logged in user's FormsUserId
        int FormsUserId { get; set; }

        string JobStat { get; set; }

        //This will keep track of the logged in users passcode
        string PassCode { get; set; }
        string RefreshToken { get; set; }
        string UsersEmail { get; set; }

        //This will keep track of the logged in user's Fullname
        string UsersFullName { get; set; }

        //This will keep track of the logged in user's username
        string UsersLogin { get; set; }

        //This will keep track of the logged in user's uuid
        string UUID { get; set; }
        string SessionToken { get; set; }
        bool IsValvoToEHS { get; } 

        bool IsTablet();
        /// <summary>
        /// Fills these values from the user and session token returned by a successful login.
        /// </summary>
        void LoadVariablesAfterSuccessfulLogin(FormsUser user, string sessionToken);
        /// <summary>
        /// Ends the current user's session.
        /// </summary>
        void Logout();

        bool IsEnglish();
    }
}
