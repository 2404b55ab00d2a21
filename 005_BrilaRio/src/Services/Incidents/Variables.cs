/*
 * Keeps the incidents user's session, settings and device facts, backed by Xamarin.Essentials
 * Preferences under Incidents_-prefixed keys, with the passcode held in SecureStorage. Login fills
 * the values from an IncidentsUser and a session token, and Logout resets them. IsTablet picks
 * which UUID is stored at login. The class also caches the screen width in device-independent
 * units and builds a per-platform folder path for app files.
 */
using SafetyIncidents;
using SafetyIncidents.Models;
using System;
using SafetyIncidents.Services;
using Xamarin.Essentials;
using System.IO;
using System.Threading.Tasks;

namespace BrilaRio.Services.Incidents
{
    public class Variables :IVariables
    {
        /// <summary>
        /// The Incidents_ prefix keeps these keys apart from the Forms_ keys of the forms Variables
        /// class; the force-logout flag uses the key "Incidents_N".
        /// </summary>
        private const string _UserId = "Incidents_Userid";
        private const string _IncidentsUserId = "Incidents_IncidentUserid";
        private const string _AccountId = "Incidents_AccountID";
        private const String _JobStat = "Incidents_online";
        private const String _UuId = "Incidents_uuid";
        private const String _UsersLogin = "Incidents_UsersLogin";
        private const String _PassCode = "Incidents_PassCode";
        private const String _UsersEmail = "Incidents_UsersEmail";
        private const String _UsersFullName = "Incidents_UsersFullName";
        private const String _Auth = "Incidents_Auth";
        private const string _AccessToken = "Incidents_AccessToken";
        private const string _RefreshToken = "Incidents_RefreshToken";
        private const string _ForceLogout = "Incidents_N";
        private const string _SessionToken = "Incidents_SessionToken";
        private const string _IsESHValvoTo = "Incidents_IsESHValvoTo";
        /// <summary>
        /// A static field rather than a constant because the version is read at run time; for
        /// example, CurrentVersion "1.4" gives "V 1.4".
        /// </summary>
        public static string AppVersion = "V " + Xamarin.Essentials.VersionTracking.CurrentVersion;
        /// <summary>
        /// 0 marks "not yet measured"; AdjustedScreenWidth fills it on the first read.
        /// </summary>
        private double _AdjustedScreenWidth;

        public bool IsTablet()
        {
            var deviceIdiom = DeviceInfo.Idiom;
            // Both strings are lower-cased before the switch, so "Android" from
            // DevicePlatform.Android matches the "android" label.
            var idiom = deviceIdiom.ToString().ToLowerInvariant();
            var devicePlattform = DeviceInfo.Platform;
            var platform = devicePlattform.ToString().ToLowerInvariant();
            var displayInfo = DeviceDisplay.MainDisplayInfo;

            switch (platform)
            {
                case "ipad":
                    return true;
                case "android":
                    var isTablet = false;

                    if (idiom =="tablet")
                    { isTablet = true; }

                    return isTablet;
                default:
                    // Smaller screen side in device-independent units; 1080×2340 at density 3
                    // gives 360, which is not a tablet, and 1536×2048 at density 2 gives 768,
                    // which is.
                    var minResolution = System.Math.Min(displayInfo.Height / displayInfo.Density, displayInfo.Width / displayInfo.Density);
                    return minResolution >= 460;
            }
        }

        /// <summary>
        /// Returns true when no language has been stored yet, or when the stored value equals
        /// AppsLanguages.en.ToString().
        /// </summary>
        public bool IsEnglish()
        {
            // The stored language is read up to three times; on an Unknown platform only the
            // missing-key case returns true.
            if (Preferences.Get(Constants.languageKeyName, null) == null
                || DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get(Constants.languageKeyName, null) != null
                && Preferences.Get(Constants.languageKeyName, null) == SafetyIncidents.Models.AppsLanguages.en.ToString())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public double AdjustedScreenWidth
        {
            get
            {
                // Measured once and then kept, so later reads return the width from the first
                // call; for example, 1080 px at density 2.625 gives about 411.4.
                if (_AdjustedScreenWidth == 0)
                {
                    DisplayInfo displayInfo = DeviceDisplay.MainDisplayInfo;
                    _AdjustedScreenWidth = displayInfo.Width / displayInfo.Density;
                }

                return _AdjustedScreenWidth;
            }
        }


        public String JobStat
        {
            get => Preferences.Get(_JobStat, "");
            set => Preferences.Set(_JobStat, value);
        }



        public int Auth
        {
            get => Preferences.Get(_Auth, 0);
            set => Preferences.Set(_Auth, value);
        }

        public int IncidentsUserId
        {
            get => Preferences.Get(_IncidentsUserId, 0);
            set => Preferences.Set(_IncidentsUserId, value);
        }

        public int UserId
        {
            get => Preferences.Get(_UserId, 0);
            set => Preferences.Set(_UserId, value);
        }
        public int AccountID
        {
            get => Preferences.Get(_AccountId, 0);
            set => Preferences.Set(_AccountId, value);
        }
        public String UUID
        {
            get => Preferences.Get(_UuId, "");
            set => Preferences.Set(_UuId, value);
        }

        public String UsersLogin
        {
            get => Preferences.Get(_UsersLogin, "");
            set => Preferences.Set(_UsersLogin, value);
        }

        public String PassCode
        {
            // Backed by SecureStorage through the helpers below, not by Preferences.
            get => GetSecureValue(_PassCode);
            set => SetSecureValue(_PassCode, value);
        }

        private static string GetSecureValue(string key)
        {
            // Blocks on a thread-pool read. A value found only in Preferences is copied into
            // secure storage and its plain copy is deleted, so an older stored passcode is moved
            // across on first read.
            var value = Task.Run(() => SecureStorage.GetAsync(key)).GetAwaiter().GetResult();
            if (value == null && Preferences.ContainsKey(key))
            {
                value = Preferences.Get(key, "");
                SetSecureValue(key, value);
            }
            return value ?? "";
        }

        private static void SetSecureValue(string key, string value)
        {
            // An empty value deletes the secure entry. Either way the Preferences copy is then
            // removed.
            if (string.IsNullOrEmpty(value))
            {
                SecureStorage.Remove(key);
            }
            else
            {
                Task.Run(() => SecureStorage.SetAsync(key, value)).GetAwaiter().GetResult();
            }
            Preferences.Remove(key);
        }

        public String UsersEmail
        {
            get => Preferences.Get(_UsersEmail, "");
            set => Preferences.Set(_UsersEmail, value);
        }

        public String UsersFullName
        {
            get => Preferences.Get(_UsersFullName, "");
            set => Preferences.Set(_UsersFullName, value);
        }

        public String AccessToken
        {
            get => Preferences.Get(_AccessToken, "");
            set => Preferences.Set(_AccessToken, value);
        }

        public string RefreshToken
        {
            get => Preferences.Get(_RefreshToken, "");
            set => Preferences.Set(_RefreshToken, value);
        }

        public string ForceLogout
        {
            // Reads "N" until a value has been written.
            get => Preferences.Get(_ForceLogout, "N");
            set => Preferences.Set(_ForceLogout, value);
        }

        public string SessionToken
        {
            // Defaults to null so an absent token differs from an empty one.
            get => Preferences.Get(_SessionToken, null);
            set => Preferences.Set(_SessionToken, value);
        }

        public bool IsValvoToEHS
        {
            get => Preferences.Get(_IsESHValvoTo, false);
            set => Preferences.Set(_IsESHValvoTo, value);
        }

        public int SelectedApp => 2;

        public void LoadVariablesAfterSuccessfulLogin(IncidentsUser user, string sessionToken)
        {
            Auth = 1;
            // int.Parse throws on a null or non-numeric id after Auth has already been set to 1.
            // UserId is not assigned during login.
            AccountID = int.Parse(user.AccountId);
            IncidentsUserId = int.Parse(user.IncidentsUserId);
            UUID = IsTablet() ? user.TabletUUID : user.UUID;
            UsersLogin = user.UserName;
            // A null or empty password clears the secure passcode instead of storing it.
            PassCode = user.Password;
            UsersEmail = user.Email;
            UsersFullName = user.FirstName + " " + user.LastName;
            SessionToken = sessionToken;
        }

        public void Logout()
        {
            Auth = 0;
            // UserId, JobStat, ForceLogout and IsValvoToEHS are left as stored. AccountID becomes
            // -1 and UUID the fixed "xxxxxx".
            AccountID = -1;
            IncidentsUserId = 0;
            UUID = "xxxxxx";
            UsersLogin = string.Empty;
            PassCode = string.Empty;
            UsersEmail = string.Empty;
            UsersFullName = string.Empty;
            AccessToken = "";
            RefreshToken = "";
            SessionToken = null;
        }

        

        public string GetFolderPath()
        {
            // Both branches return a path ending in "/", so a file name can be appended directly;
            // the folder is created when it is missing.
            var foldepath = "";

            if (DeviceInfo.Platform == DevicePlatform.iOS)
            {
                foldepath = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Documents");
                if (!Directory.Exists(foldepath))
                {
                    Directory.CreateDirectory(foldepath);
                }

                foldepath = foldepath+ "/";
            }
            else
            {
                // Non-iOS devices use a fixed path under the package's data folder; for a package
                // named "pkg" this is "/data/data/pkg/app_appdata/".
                foldepath = "/data/data/" + AppInfo.PackageName + "/app_appdata/";

                if (!Directory.Exists(foldepath))
                {
                    Directory.CreateDirectory(foldepath);
                }
            }

            return foldepath;
        }

    }
}
