/*
 * Keeps the signed-in user's session and account settings in Xamarin.Essentials Preferences under
 * "Jsa_" keys. The pass code and access and refresh tokens go to SecureStorage instead. The
 * assembly attribute registers the class with Xamarin.Forms DependencyService.
 * LoadVariablesAfterSuccessfulLogin fills the stored values from a JSAUser, and Logout resets
 * them. Every property reads or writes storage directly on each access rather than caching in
 * fields, so values survive app restarts. Secret values that were once kept in Preferences are
 * moved to SecureStorage on first read.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using SafetyJSA;
using SafetyJSA.Models;

[assembly:Dependency(typeof(BrilaRio.Services.Jsa.Variables))]
namespace BrilaRio.Services.Jsa
{
    public class Variables : IVariables
    {
        /// <summary>
        /// Storage keys. The job-status key "Jsa_online" and the online-status key
        /// "Jsa_OnlineStatus" are separate entries.
        /// </summary>
        const string _AccountId = "Jsa_AccountID";
        const string _JSAUserId = "Jsa_JSAUserid";
        const string _JobStat = "Jsa_online";
        const string _UuId = "Jsa_uuid";
        const string _UsersLogin = "Jsa_UsersLogin";
        const string _PassCode = "Jsa_PassCode";
        const string _UsersEmail = "Jsa_UsersEmail";
        const string _UsersFullName = "Jsa_UsersFullName";
        const string _Auth = "Jsa_Auth";
        const string _AddHazards = "Jsa_AddHazards";
        const string _AddControls = "Jsa_AddControls";
        const string _DocTitle = "Jsa_DocTitle";
        const string _RequireApprovals = "Jsa_RequireApprovals";
        const string _ApprovalLevel = "Jsa_ApprovalLevel";
        const string _AccessToken = "Jsa_AccessToken";
        const string _RefreshToken = "Jsa_RefreshToken";
        const string _OnlineStatus = "Jsa_OnlineStatus";
        const string _EmailCCOne = "Jsa_emailCCOne";
        const string _EmailCCTwo = "Jsa_emailCCTwo";
        const string _EmailCCThree = "Jsa_emailCCThree";
        const string _AutoCropPhotos = "Jsa_AutoCropPhotos";
        const string _EditDescriptionAfterAutoCrop = "Jsa_EditDescriptionAfterAutoCrop";
        const string _IsFreeAccount = "Jsa_IsFreeAccount";
        const string _IsESHValvoTo = "Jsa_IsESHValvoTo";
        const string _SessionToken = "Jsa_SessionToken";

        /// <summary>
        /// Evaluated once when the type is first used, prefixed with "V ".
        /// </summary>
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;

        public bool IsTablet()
        {
            var deviceType = DeviceInfo.Idiom.ToString();
            var devicePlatform = DeviceInfo.Platform.ToString();
            var displayInfo = DeviceDisplay.MainDisplayInfo;

            // The platform's string form is matched exactly against the case labels. Anything else
            // falls through to the display-size test.
            switch (devicePlatform)
            {
                case "ipad":
                    return true;
                case "android":
                    //Doing this as a fallback as certain versions of Xamarin like to return the deviceType as Unknown or Phone for a tablet.
                    bool productionTabletDevice = false;
                    // This branch trusts only the device idiom and does not look at the screen
                    // size.
                    if (deviceType.ToLower() == "tablet")
                        productionTabletDevice = true;
                    return productionTabletDevice;
                default:
                    // Uses the shorter side in device-independent units. For example, 1200x1920 px
                    // at density 2 gives min(600, 960) = 600, which is 460 or more, so the device
                    // counts as a tablet.
                    var minimumSize = Math.Min(displayInfo.Height / displayInfo.Density, displayInfo.Width / displayInfo.Density);
                    return minimumSize >= 460;
            }
        }

        public bool IsSpanish()
        {
            // True only on a known platform whose stored "UserPreferedLanguage" is exactly "es". A
            // missing preference gives false.
            if (DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get("UserPreferedLanguage", null) != null && Preferences.Get("UserPreferedLanguage", null) == "es")
                return true;

            return false;
        }

        public bool IsValvoToEHS 
        {
            get => Preferences.Get(_IsESHValvoTo, false);
            set => Preferences.Set(_IsESHValvoTo, value);
        }
        public int SelectedApp { get => 2; }
        public string JobStat
        {
            get => Preferences.Get(_JobStat, "");
            set => Preferences.Set(_JobStat, value);
        }

        public int Auth
        {
            get => Preferences.Get(_Auth, 0);
            set => Preferences.Set(_Auth, value);
        }

        public int JSAUserId
        {
            get => Preferences.Get(_JSAUserId, 0);
            set => Preferences.Set(_JSAUserId, value);
        }

        public int AccountID
        {
            get => Preferences.Get(_AccountId, 0);
            set => Preferences.Set(_AccountId, value);
        }

        public string UUID
        {
            get => Preferences.Get(_UuId, "");
            set => Preferences.Set(_UuId, value);
        }

        public string UsersLogin
        {
            get => Preferences.Get(_UsersLogin, "");
            set => Preferences.Set(_UsersLogin, value);
        }

        public string PassCode
        {
            get => GetSecureValue(_PassCode);
            set => SetSecureValue(_PassCode, value);
        }

        private static string GetSecureValue(string key)
        {
            // Blocks on the async SecureStorage call so it can serve a synchronous property
            // getter.
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value != null)
                return value;
            // Fallback for a value still held in plain Preferences. A non-empty value is copied
            // into SecureStorage, which also deletes the Preferences entry, so the move happens
            // only once.
            value = Preferences.Get(key, "");
            if (!string.IsNullOrEmpty(value))
                SetSecureValue(key, value);
            return value;
        }

        private static void SetSecureValue(string key, string value)
        {
            // Any Preferences copy is always removed first. A null or empty value deletes the
            // secure entry instead of storing an empty string.
            Preferences.Remove(key);
            if (string.IsNullOrEmpty(value))
                SecureStorage.Remove(key);
            else
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
        }

        public string UsersEmail
        {
            get => Preferences.Get(_UsersEmail, "");
            set => Preferences.Set(_UsersEmail, value);
        }

        public int AddHazards
        {
            get => Preferences.Get(_AddHazards, 0);
            set => Preferences.Set(_AddHazards, value);
        }

        public int AddControls
        {
            get => Preferences.Get(_AddControls, 0);
            set => Preferences.Set(_AddControls, value);
        }

        public string DocTitle
        {
            // These defaults are returned only when nothing has been stored under the key.
            get => Preferences.Get(_DocTitle, "Job Safety Analysis");
            set => Preferences.Set(_DocTitle, value);
        }

        public string RequireApprovals
        {
            get => Preferences.Get(_RequireApprovals, "N");
            set => Preferences.Set(_RequireApprovals, value);
        }

        public string ApprovalLevel
        {
            get => Preferences.Get(_ApprovalLevel, "F");
            set => Preferences.Set(_ApprovalLevel, value);
        }

        public string EmailCC1
        {
            get => Preferences.Get(_EmailCCOne, "");
            set => Preferences.Set(_EmailCCOne, value);
        }

        public string EmailCC2
        {
            get => Preferences.Get(_EmailCCTwo, "");
            set => Preferences.Set(_EmailCCTwo, value);
        }

        public string EmailCC3
        {
            get => Preferences.Get(_EmailCCThree, "");
            set => Preferences.Set(_EmailCCThree, value);
        }

        public string UsersFullName
        {
            get => Preferences.Get(_UsersFullName, "");
            set => Preferences.Set(_UsersFullName, value);
        }

        public string AccessToken
        {
            get => GetSecureValue(_AccessToken);
            set => SetSecureValue(_AccessToken, value);
        }

        public string RefreshToken
        {
            get => GetSecureValue(_RefreshToken);
            set => SetSecureValue(_RefreshToken, value);
        }

        public string OnlineStatus
        {
            get => Preferences.Get(_OnlineStatus, "online");
            set => Preferences.Set(_OnlineStatus, value);
        }

        public bool AutoCropPhotos
        {
            get => Preferences.Get(_AutoCropPhotos, true);
            set => Preferences.Set(_AutoCropPhotos, value);
        }

        public bool EditDescriptionAfterAutoCrop
        {
            get => Preferences.Get(_EditDescriptionAfterAutoCrop, true);
            set => Preferences.Set(_EditDescriptionAfterAutoCrop, value);
        }

        public bool IsFreeAccount 
        {
            // Defaults to true, so before any login the account is treated as free.
            get => Preferences.Get(_IsFreeAccount, true);
            set => Preferences.Set(_IsFreeAccount, value);    
        }

        public bool IsPaidAccountAndIsOnline
        {
            get
            {
                // Reads the two keys directly. It is true only when the account is not free and
                // the online status is exactly "online", which is also the default.
                if (!Preferences.Get(_IsFreeAccount, true) && Preferences.Get(_OnlineStatus, "online") == "online")
                {
                    return true;
                }

                return false;
            }

            // Assigning this property has no effect. The value is always derived from
            // IsFreeAccount and OnlineStatus.
            set
            {
            }
        }

        public string SessionToken
        {
            // Defaults to null rather than an empty string, so callers can tell "never set" apart.
            get => Preferences.Get(_SessionToken, null);
            set => Preferences.Set(_SessionToken, value);    
        }

        public void LoadVariablesAfterSuccessfulLogin(JSAUser user, string sessionToken)
        {
            // Each assignment writes to storage straight away. If a later int.Parse throws on a
            // non-numeric id, Auth = 1 and any earlier values are already saved.
            Auth = 1;
            AccountID = int.Parse(user.AccountId);
            JSAUserId = int.Parse(user.JSAUserId);
            // Tablets store the user's tablet UUID and phones store the regular one, chosen
            // through IsTablet.
            UUID = IsTablet() ? user.TabletUUID : user.UUID;
            UsersLogin = user.Username;
            PassCode = user.Password;
            UsersEmail = user.Email;
            UsersFullName = user.FirstName + " " + user.LastName;
            AddHazards = (int)user.AllowAddHazards;
            AddControls = (int)user.AllowAddControls;
            DocTitle = user.DocumentTitle;
            RequireApprovals = user.RequireApprovals;
            ApprovalLevel = user.ApprovalLevel;
            // Account ids of 100000 and above are marked free. For example, 100000 is free and
            // 99999 is paid.
            if (AccountID >= 100000)
            {
                IsFreeAccount = true;
            }
            else
            {
                IsFreeAccount = false;
            }
            SessionToken = sessionToken;
        }

        public void Logout()
        {
            // AccountID is reset to -1 rather than 0, the getter's default, and UUID to a fixed
            // placeholder.
            Auth = 0;
            AccountID = -1;
            JSAUserId = 0;
            UUID ="xxxxxx";
            UsersLogin = string.Empty;
            // Empty strings make SetSecureValue delete the pass code and tokens from SecureStorage
            // rather than store blanks.
            PassCode = string.Empty;
            UsersEmail = string.Empty;
            UsersFullName = string.Empty;
            IsFreeAccount = true;
            AccessToken = "";
            RefreshToken = "";
            SessionToken = null;
        }
    }
}
