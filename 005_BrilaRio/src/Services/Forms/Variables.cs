/*
 * Keeps the signed-in forms user's session and settings on the device, reading or writing
 * Xamarin.Essentials Preferences on every property access, so the instance itself caches nothing.
 * Only the passcode goes to SecureStorage, through two helpers that also move any older
 * Preferences copy across. LoadVariablesAfterSuccessfulLogin fills the values from a user record
 * and session token, and Logout overwrites them with reset values. IsTablet decides which of the
 * user's two UUIDs is kept, and IsEnglish reads the language key.
 */
using System;
using System.Threading.Tasks;
using PelbeLor.Models;
using Xamarin.Essentials;
using PelbeLor;
using PelvoLor.Models;
namespace BrilaRio.Services.Forms
{
    public class Variables : IVariables
    {
        /*Global Vars*/


		public const string AppVersion = "V 2.1";
		/// <summary>
		/// The Forms_ prefix keeps these keys apart from the Incidents_ keys used by the incidents
		/// Variables class.
		/// </summary>
		private const string _FormsUserId = "Forms_FormsUserId";
        private const string _AccountId = "Forms_AccountID";
        private const string _JobStat = "Forms_online";
        private const string _UuId = "Forms_uuid";
        private const string _UsersLogin = "Forms_UsersLogin";
        private const string _PassCode = "Forms_PassCode";
        private const string _UsersEmail = "Forms_UsersEmail";
        private const string _UsersFullName = "Forms_UsersFullName";
        private const string _Auth = "Forms_Auth";
        private const string _AccessToken = "Forms_AccessToken";
        private const string _RefreshToken = "Forms_RefreshToken";
        private const string _EmailCCOne = "Forms_emailCCOne";
        private const string _EmailCCTwo = "Forms_emailCCTwo";
        private const string _EmailCCThree = "Forms_emailCCThree";
        private const string _SessionToken = "Forms_SessionToken";
        private const string _IsESHValvoTo = "Forms_IsESHValvoTo";

        public bool IsTablet()
        {
            var deviceIdiom = DeviceInfo.Idiom;
            var idiom = deviceIdiom.ToString();
            var devicePlattform = DeviceInfo.Platform;
            var platform = devicePlattform.ToString();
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
                    // Smaller screen side in device-independent units; for example, 1080×2340 at
                    // density 3 gives min(780, 360) = 360, so the result is false, while 1536×2048
                    // at density 2 gives 768, so the result is true.
                    var minResolution = System.Math.Min(displayInfo.Height / displayInfo.Density, displayInfo.Width / displayInfo.Density);
                    return minResolution >= 460;
            }
        }

        public String JobStat
        {
            // A missing key yields the default given here, "" for the string properties and 0 for
            // the int ones below.
            get { return Preferences.Get(_JobStat, ""); }
            set { Preferences.Set(_JobStat, value); }
        }

        public int Auth
        {
            get { return Preferences.Get(_Auth, 0); }
            set { Preferences.Set(_Auth, value); }
        }

        public int FormsUserId
        {
            get { return Preferences.Get(_FormsUserId, 0); }
            set { Preferences.Set(_FormsUserId, value); }
        }

        public int AccountID
        {
            get { return Preferences.Get(_AccountId, 0); }
            set { Preferences.Set(_AccountId, value); }
        }

        public String UUID
        {
            get { return Preferences.Get(_UuId, ""); }
            set { Preferences.Set(_UuId, value); }
        }

        public String UsersLogin
        {
            get { return Preferences.Get(_UsersLogin, ""); }
            set { Preferences.Set(_UsersLogin, value); }
        }

        public String PassCode
        {
            // Stored through SecureStorage rather than Preferences, so reads and writes block on
            // the async secure store.
            get { return GetSecureValue(_PassCode); }
            set { SetSecureValue(_PassCode, value); }
        }

        private static string GetSecureValue(string key)
        {
            // Runs GetAsync on the thread pool and waits, so completion does not depend on the
            // calling thread's context. If the secure store has nothing but Preferences still
            // holds the key, that plain value is copied into secure storage. SetSecureValue then
            // deletes the Preferences entry, so the move happens once. When neither store has the
            // key, the result is "".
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
            // A null or empty value deletes the secure entry instead of storing an empty string.
            // In every case the Preferences copy is then removed, so the value ends up in at most
            // one place.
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
            get { return Preferences.Get(_UsersEmail, ""); }
            set { Preferences.Set(_UsersEmail, value); }
        }

        public string EmailCC1
        {
            // Three optional CC addresses are kept under separate keys, each "" until set.
            get { return Preferences.Get(_EmailCCOne, ""); }
            set { Preferences.Set(_EmailCCOne, value); }
        }

        public string EmailCC2
        {
            get { return Preferences.Get(_EmailCCTwo, ""); }
            set { Preferences.Set(_EmailCCTwo, value); }
        }

        public string EmailCC3
        {
            get { return Preferences.Get(_EmailCCThree, ""); }
            set { Preferences.Set(_EmailCCThree, value); }
        }

        public String UsersFullName
        {
            get { return Preferences.Get(_UsersFullName, ""); }
            set { Preferences.Set(_UsersFullName, value); }
        }

        public String AccessToken
        {
            get { return Preferences.Get(_AccessToken, ""); }
            set { Preferences.Set(_AccessToken, value); }
        }

        public string RefreshToken
        {
            get { return Preferences.Get(_RefreshToken, ""); }
            set { Preferences.Set(_RefreshToken, value); }
        }

        public string SessionToken
        {
            // Defaults to null rather than "", so an unset token stays distinguishable from an
            // empty one; Logout writes null back.
            get => Preferences.Get(_SessionToken, null);
            set => Preferences.Set(_SessionToken, value);
        }

        public bool IsValvoToEHS
        {
            get => Preferences.Get(_IsESHValvoTo, false);
            set => Preferences.Set(_IsESHValvoTo, value);
        }

        public void LoadVariablesAfterSuccessfulLogin(PelvoLor.Models.FormsUser user, string sessionToken)
        {
            // Auth is set before the parses, so a FormatException from a non-numeric AccountId or
            // FormsUserId leaves Auth at 1 and the later fields unchanged.
            Auth = 1;
            AccountID = Int32.Parse(user.AccountId);
            FormsUserId = Int32.Parse(user.FormsUserId);
            // Tablets keep TabletUUID and other devices keep UUID, as decided by IsTablet at login
            // time.
            UUID = IsTablet() ? user.TabletUUID : user.UUID;
            UsersLogin = user.UserName;
            // Goes through SetSecureValue, so a null or empty password deletes the stored
            // passcode.
            PassCode = user.Password;
            UsersEmail = user.Email;
            UsersFullName = user.FirstName + " " + user.LastName;
            SessionToken = sessionToken;
        }

        public void Logout()
        {
            Auth = 0;
            // AccountID is reset to -1, not to the 0 returned when the key is missing, and UUID to
            // the fixed string "xxxxxx".
            AccountID = -1;
            FormsUserId = 0;
            UUID = "xxxxxx";
            UsersLogin = "";
            PassCode = "";
            UsersEmail = "";
            UsersFullName = "";
            RefreshToken = "";
            AccessToken = "";
            SessionToken = null;
        }
        public bool IsEnglish()
        {
            var isenglish = false;
            // With no stored language the result is true; otherwise it is true only for "en" on a
            // known platform, so "fr" gives false.
            string language = Preferences.Get(Constants.languageKeyName, null);
            if (language == null)
            { isenglish = true; }
            else if ((DeviceInfo.Platform != DevicePlatform.Unknown && language != null
                && language == "en"))
            { isenglish = true; }
            return isenglish;
        }
    }
}
