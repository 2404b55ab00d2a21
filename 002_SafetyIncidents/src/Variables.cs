/*
 * Holds the app's user and session settings as properties that read and write device storage on
 * every access, so they survive restarts without being kept in fields. Plain values go through
 * Preferences, while the passcode and tokens go through SecureStorage via GetSecureValue and
 * SetSecureValue, which also move an older plain-preference copy into secure storage.
 * LoadVariablesAfterSuccessfulLogin fills these stores from a logged-in user, and Logout
 * overwrites them with empty or reset values. Device helpers decide tablet layout, give screen
 * width in device-independent units, pick a writable data folder and report whether English is the
 * chosen language.
 */
using SafetyIncidents.Models;
using System;
using Xamarin.Essentials;
using System.IO;
using SafetyIncidents.LocalizationResources;
using Xamarin.Forms;
using System.Linq;

namespace SafetyIncidents
{
    public class Variables : IVariables
    {

        /// <summary>
        /// Evaluated once when the type is first used, so it reflects the installed build for the
        /// life of the process.
        /// </summary>
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;
        #region Constants        
        /// <summary>
        /// Storage keys for the properties below; changing a key string leaves values saved under
        /// the old key unreachable.
        /// </summary>
        const string _UserId = "Userid";        
        const string _IncidentsUserId = "IncidentUserid";
        const string _AccountId = "AccountID";
        const string _JobStat = "online";
        const string _UuId = "uuid";
        const string _UsersLogin = "UsersLogin";
        const string _PassCode = "PassCode";
        const string _UsersEmail = "UsersEmail";
        const string _UsersFullName = "UsersFullName";
        const string _Auth = "Auth";
        const string _AccessToken = "AccessToken";
        const string _RefreshToken = "RefreshToken";
        const string _ForceLogout = "N";
        const string _SessionToken = "SessionToken";        
        double _AdjustedScreenWidth;
        #endregion

        /// <summary>
        /// Returns early for the two named platform strings; any other platform falls to a size
        /// test in device-independent units.
        /// </summary>
        public bool IsTablet()
        {
            var deviceIdiomStr = DeviceInfo.Idiom.ToString();
            var deviceStr = DeviceInfo.Platform.ToString();
            var d = DeviceDisplay.MainDisplayInfo;

            switch (deviceStr)
            {
                case "ipad":
                    return true;
                case "android":
                    var isTablet = false;
                    if (deviceIdiomStr == "tablet")
                    {
                        isTablet = true;
                    }
                    return isTablet;
                default:
                    // Uses the shorter screen side so rotation does not matter; for example
                    // 1080x2340 pixels at density 3 gives 360, below 460, so not a tablet.
                    var size = Math.Min(d.Height / d.Density, d.Width / d.Density);                    
                    return size >= 460;
            }
        }        
        /// <summary>
        /// Width in device-independent units, e.g. 1080 pixels at density 2.625 gives about 411.4.
        /// </summary>
        public double AdjustedScreenWidth
        {
            get
            {
                // Zero marks "not yet computed", so the value is measured once and then cached; a
                // display reporting zero width is measured again on each read.
                if (_AdjustedScreenWidth == 0)
                {
                    var d = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
                    _AdjustedScreenWidth = d.Width / d.Density;
                }
                return _AdjustedScreenWidth;
            }
        }
        /// <summary>
        /// Preferences-backed properties write straight through on set and fall back to 0 or an
        /// empty string when nothing has been stored.
        /// </summary>
        public string JobStat
        {
            get
            {
                return Preferences.Get(_JobStat, string.Empty);
            }

            set
            {
                Preferences.Set(_JobStat, value);
            }
        }
        public int Auth
        {
            get
            {
                return Preferences.Get(_Auth, 0);
            }

            set
            {
                Preferences.Set(_Auth, value);
            }
        }
        public int IncidentsUserId
        {
            get
            {
                return Preferences.Get(_IncidentsUserId, 0);
            }

            set
            {
                Preferences.Set(_IncidentsUserId, value);
            }
        }
        public int UserId
        {
            get
            {
                return Preferences.Get(_UserId, 0);
            }

            set
            {
                Preferences.Set(_UserId, value);
            }
        }
        public int AccountID
        {
            get
            {
                return Preferences.Get(_AccountId, 0);
            }

            set
            {
                Preferences.Set(_AccountId, value);
            }
        }
        public string UUID
        {
            get
            {
                return Preferences.Get(_UuId, string.Empty);
            }

            set
            {
                Preferences.Set(_UuId, value);
            }
        }
        public string UsersLogin
        {
            get
            {
                return Preferences.Get(_UsersLogin, string.Empty);
            }

            set
            {
                Preferences.Set(_UsersLogin, value);
            }
        }
        /// <summary>
        /// Kept in SecureStorage rather than Preferences, like the token properties below.
        /// </summary>
        public string PassCode
        {
            get
            {
                return GetSecureValue(_PassCode, string.Empty);
            }

            set
            {
                SetSecureValue(_PassCode, value);
            }
        }
        public string UsersEmail
        {
            get
            {
                return Preferences.Get(_UsersEmail, string.Empty);
            }

            set
            {
                Preferences.Set(_UsersEmail, value);
            }
        }
        public string UsersFullName
        {
            get
            {
                return Preferences.Get(_UsersFullName, string.Empty);
            }

            set
            {
                Preferences.Set(_UsersFullName, value);
            }
        }
        public string AccessToken
        {
            get { return GetSecureValue(_AccessToken, string.Empty); }
            set { SetSecureValue(_AccessToken, value); }
        }
        public string RefreshToken
        {
            get { return GetSecureValue(_RefreshToken, string.Empty); }
            set { SetSecureValue(_RefreshToken, value); }
        }
        public string ForceLogout
        {
            get { return Preferences.Get(_ForceLogout, "N"); }
            set { Preferences.Set(_ForceLogout, value); }
        }
        /// <summary>
        /// Unlike the other secure values, its default is null, so an absent session reads as null
        /// rather than an empty string.
        /// </summary>
        public string SessionToken
        { 
            get { return GetSecureValue(_SessionToken, null); }
            set { SetSecureValue(_SessionToken, value); }
        }
        /// <summary>
        /// Blocks on the async SecureStorage call; when nothing is stored securely but Preferences
        /// holds the key, that value is removed from Preferences and copied into SecureStorage, so
        /// later reads find it there.
        /// </summary>
        private static string GetSecureValue(string key, string defaultValue)
        {
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value == null && Preferences.ContainsKey(key))
            {
                value = Preferences.Get(key, (string)null);
                Preferences.Remove(key);
                if (value != null)
                {
                    SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
                }
            }
            return value ?? defaultValue;
        }
        private static void SetSecureValue(string key, string value)
        {
            // Removing the plain copy first keeps GetSecureValue from copying a stale preference
            // back after the secure entry is removed or replaced.
            Preferences.Remove(key);
            // Null deletes the secure entry, while an empty string is stored as a real value.
            if (value == null)
            {
                SecureStorage.Remove(key);
            }
            else
            {
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
        }
        /// <summary>
        /// int.Parse needs numeric account and user ids and throws on anything else; the device
        /// type picks which of the user's two UUIDs is stored.
        /// </summary>
        public void LoadVariablesAfterSuccessfulLogin(IncidentsUser user, string sessionToken)
        {
            Auth = 1;
            AccountID = int.Parse(user.AccountId);
            IncidentsUserId = int.Parse(user.IncidentsUserId);
            UUID = IsTablet() ?  user.TabletUUID : user.UUID;
            UsersLogin = user.UserName;
            PassCode = user.Password;
            UsersEmail = user.Email;
            // Joined with one space, so a missing last name still leaves a trailing space.
            UsersFullName = user.FirstName + " " + user.LastName;
            SessionToken = sessionToken;
        }
        /// <summary>
        /// AccountID is reset to -1 rather than the unset default of 0, and UUID to a fixed
        /// placeholder string.
        /// </summary>
        public void Logout()
        {            
            Auth = 0;            
            AccountID = -1;
            IncidentsUserId = 0;
            UUID = "xxxxxx";
            UsersLogin = string.Empty;
            PassCode = string.Empty;
            UsersEmail = string.Empty;
            UsersFullName = string.Empty;
            // The access and refresh tokens are stored as empty strings, while SessionToken is
            // null so its secure entry is deleted and later reads return null.
            AccessToken = "";
            RefreshToken = "";
            SessionToken = null;
        }
        /// <summary>
        /// Both properties return fixed values regardless of stored state.
        /// </summary>
        public bool IsValvoToEHS
        { 
            get { return false; }
        }
        public int SelectedApp {
            get { return 0; }
        }
        /// <summary>
        /// Both branches return a path ending in a slash, so callers can append a file name
        /// directly; the folder is created if it does not exist.
        /// </summary>
        public string GetFolderPath()
        {
            string folderPath = "";            
            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                folderPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Documents");
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                folderPath += "/";
            }
            else
            {
                folderPath = "/data/data/" + AppInfo.PackageName + "/app_appdata/";
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }              
            }
            return folderPath;
        }
        /// <summary>
        /// No stored language preference counts as English; otherwise the stored value must equal
        /// the enum name for English on a known platform.
        /// </summary>
        public bool IsEnglish()
        {
            if (Preferences.Get("UserPreferedLanguage", null) == null)
            {
                return true;
            }

            else if ((DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get("UserPreferedLanguage", null) != null && Preferences.Get("UserPreferedLanguage", null) == AppsLanguages.en.ToString()))
            {
                return true;
            }
            return false;
        }
    }
}
