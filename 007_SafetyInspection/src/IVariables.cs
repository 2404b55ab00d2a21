/*
 * Declares the shared state the module reads and writes: the signed-in user and tokens, the
 * current job's context, sync and database locations, and device and language checks. How values
 * are stored is left to each implementation; callers see only these properties and methods.
 */
using System.Threading.Tasks;
using SafetyInspection.Models;

namespace SafetyInspection
{
    /// <summary>
    /// Settings and device facts the module reads through Splat: Variables when the module runs on
    /// its own, the launcher's class when it runs inside the launcher.
    /// </summary>
    public interface IVariables
    {
        string GetServerDomain();
        string GetSyncDomain();
        bool IsTablet();
        bool IsEnglish();
        bool IsAndroid();
        Task<bool> HasNetwork(bool displayMsg);
        /// <summary>
        /// Almost every property has a setter, so any code holding the interface can change shared
        /// session state; SelectedApp is the only get-only one.
        /// </summary>
        string JobStat { get; set; }
        string UUID { get; set; }
        string Userid { get; set; }
        string UserType { get; set; }
        string UsersEmail { get; set; }
        string UsersLogin { get; set; }
        string UsersName { get; set; }
        string UsersHistoryUrl { get; set; }
        string PassCode { get; set; }
        int Auth { get; set; }
        int AccountID { get; set; }
        bool IsFree { get; set; }
        int Downloading { get; set; }
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        string CurrentJobId { get; set; }
        string CurrentJobName { get; set; }
        string CurrentCompany { get; set; }
        string CurrentCustomerId { get; set; }
        string CurrentLocation { get; set; }
        string CurrentJobMode { get; set; }
        int CurrentJobType { get; set; }
        /// <summary>
        /// Values such as PerpetualJob, AutoCropPhotos and ApplePay are typed as strings, while
        /// IsFree and PhotoGalleryEnabled are bools, so readers and writers must agree on the text
        /// stored in the string ones.
        /// </summary>
        string PerpetualJob { get; set; }
        string DueDate { get; set; }
        string CurrentJobScore { get; set; }
        string CurrentGeoSet { get; set; }
        string CurrentWxSet { get; set; }
        string CurrentSignatureSet { get; set; }
        string CurrentSubContractors { get; set; }
        string DBDownload { get; set; }
        string DBSyncDate { get; set; }
        string AppMode { get; set; }
        string ApplePay { get; set; }
        string CurrentPlanName { get; set; }
        string SelectedCatId { get; set; }
        string AutoCropPhotos { get; set; }
        bool PhotoGalleryEnabled { get; set; }
        string SessionToken { get; set; }
        bool IsValvoToEHS { get; set; }
        int SelectedApp { get; }
        /// <summary>
        /// Returns a Xamarin.Forms StackLayout, so every implementation builds view objects rather
        /// than plain data.
        /// </summary>
        Task<Xamarin.Forms.StackLayout> GetHeaderAsync();
        string GetFolderPath();
        string GetDatabasePath();
        string GetDatabaseFileName();
        string CheckFile(string url);
        void LoadVariablesAfterSuccessfulLogin(InspUser user, string email, string password, bool isPhotoGalleryEnabled, string sessionToken);
        void Logout();
    }
}
