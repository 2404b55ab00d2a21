/*
 * Persists the signed-in user's session and profile on the device: most values go to
 * Xamarin.Essentials Preferences, while the pass code and the three tokens pass through
 * GetSecureSetting and SetSecureSetting into SecureStorage. LoadVariablesAfterSuccessfulLogin
 * fills these settings from a FormsUser after sign-in, and Logout overwrites them with reset
 * values. Every property reads and writes device storage directly, so instances keep no in-memory
 * state and any instance sees the same values. It also answers device questions: whether the
 * device counts as a tablet, which picks the UUID stored at login, and whether English is in use.
 */
using System;
using Xamarin.Essentials;

namespace PelbeLor
{
    public class Variables : IVariables
    {
        //Applications Version
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;

        /// <summary>
        /// Older key for the forms user id; FormsUserId reads it only to move a value into
        /// _FormsUserId.
        /// </summary>
        private const string _BadUserIdNamed_ScanUserId = "ScanUserid";
        private const string _FormsUserId = "FormsUserId";
        private const string _AccountId = "AccountID";
        private const string _JobStat = "online";
        private const string _UuId = "uuid";
        private const string _UsersLogin = "UsersLogin";
        private const string _PassCode = "PassCode";
        private const string _UsersEmail = "UsersEmail";
        private const string _UsersFullName = "UsersFullName";
        private const string _Auth = "Auth";
        private const string _AccessToken = "AccessToken";
        private const string _RefreshToken = "RefreshToken";
        private const string _EmailCCOne = "emailCCOne";
        private const string _EmailCCTwo = "emailCCTwo";
        private const string _EmailCCThree = "emailCCThree";
        private const string _SessionToken = "SessionToken";
        /// <summary>
        /// The platform name picks the rule: Android trusts the reported idiom, and any platform
        /// not matched by a case falls to the screen-size test. That test divides pixel size by
        /// density to get device-independent units, e.g. 1080x1920 at density 3 gives 360x640,
        /// whose smaller side 360 is below 460, so not a tablet, while 1600x2560 at density 2 gives
        /// 800 and counts as one.
        /// </summary>
        public bool IsTablet()
        {
            var device = DeviceInfo.Idiom.ToString();
            var os = DeviceInfo.Platform.ToString();
            var info = DeviceDisplay.MainDisplayInfo;
            switch (os)
            {
                case "ipad":
                    return true;
                case "android":
                    bool isTablet = false;
                    if (device == "tablet")
                    {
                        isTablet = true;
                    }
                    return isTablet;
                default:
                    return Math.Min(info.Height / info.Density, info.Width / info.Density) >= 460;
            }

        }

        public String JobStat{
            get{

                var setting = Preferences.Get(_JobStat, "");
                return setting;
            }
            set{

                Preferences.Set(_JobStat, value);
            }
        }

        /// <summary>
        /// Reads 1 after LoadVariablesAfterSuccessfulLogin, and 0 after Logout or when never set.
        /// </summary>
        public Int32 Auth{
            get
            {

                var setting = Preferences.Get(_Auth, 0);
                return setting;
            }
            set
            {

                Preferences.Set(_Auth, value);
            }
        }

        public Int32 FormsUserId{
            get{

                int storedValue = Preferences.Get(_FormsUserId, 0);
                // Zero doubles as "absent", so a stored zero also triggers the lookup under the
                // older key.
                if (storedValue == 0) {
                    int possibleBadValue = Preferences.Get(_BadUserIdNamed_ScanUserId, 0);
                    // After the move the new key holds the nonzero value and the old key is
                    // zeroed, so later reads skip this branch.
                    if (possibleBadValue != 0) {
                        //fix it and return value
                        Preferences.Set(_BadUserIdNamed_ScanUserId, 0);
                        Preferences.Set(_FormsUserId, possibleBadValue);
                        return possibleBadValue;
                    }
                }
                return storedValue;
            }
            set{

                Preferences.Set(_FormsUserId, value);
            }
        }

        public Int32 AccountID{
            get{

                var setting = Preferences.Get(_AccountId, 0);
                return setting;
            }
            set{

                Preferences.Set(_AccountId, value);
            }
        }

        public string UUID
        {
            get
            {

                var setting = Preferences.Get(_UuId, "");
                return setting;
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

                var setting = Preferences.Get(_UsersLogin, "");
                return setting;
            }
            set
            {

                Preferences.Set(_UsersLogin, value);
            }
        }

        /// <summary>
        /// Goes through the secure helpers and reads as an empty string when nothing is stored in
        /// either place.
        /// </summary>
        public String PassCode
        {
            get
            {

                var setting = GetSecureSetting(_PassCode, "");
                return setting;
            }
            set
            {

                SetSecureSetting(_PassCode, value);
            }
        }

        public String UsersEmail
        {
            get
            {

                var setting = Preferences.Get(_UsersEmail, "");
                return setting;
            }
            set
            {

                Preferences.Set(_UsersEmail, value);
            }
        }

        public String EmailCC1
        {
            get
            {

                var setting = Preferences.Get(_EmailCCOne, "");
                return setting;
            }
            set
            {

                Preferences.Set(_EmailCCOne, value);
            }
        }

        public String EmailCC2
        {
            get
            {

                var setting = Preferences.Get(_EmailCCTwo, "");
                return setting;
            }
            set
            {

                Preferences.Set(_EmailCCTwo, value);
            }
        }

        public String EmailCC3
        {
            get
            {

                var setting = Preferences.Get(_EmailCCThree, "");
                return setting;
            }
            set
            {

                Preferences.Set(_EmailCCThree, value);
            }
        }

        public String UsersFullName
        {
            get
            {
                var setting = Preferences.Get(_UsersFullName, "");
                return setting;
            }
            set
            {
                Preferences.Set(_UsersFullName, value);
            }
        }

        public string AccessToken
        {
            get
            {

                var setting = GetSecureSetting(_AccessToken, "");
                return setting;
            }
            
            set
            {

                SetSecureSetting(_AccessToken, value);
            }
        }

        public string RefreshToken
        {
            get
            {

                var setting = GetSecureSetting(_RefreshToken, "");
                return setting;
            }
            
            set
            {

                SetSecureSetting(_RefreshToken, value);
            }
        }

        public string SessionToken
        {
            get
            {
                // Defaults to null, unlike the other secure values, so a missing token reads as
                // null rather than an empty string.
                string token = GetSecureSetting(_SessionToken, null);
                return token;
            }
            set
            {
                SetSecureSetting(_SessionToken, value);
            }
        }

        /// <summary>
        /// A value still present in plain Preferences is read, written into SecureStorage through
        /// SetSecureSetting, which also removes the plain copy, and then returned; later calls
        /// therefore find it only in SecureStorage.
        /// </summary>
        private static string GetSecureSetting(string key, string defaultValue)
        {
            if (Preferences.ContainsKey(key))
            {
                var stored = Preferences.Get(key, defaultValue);
                SetSecureSetting(key, stored);
                return stored;
            }
            // Blocks the caller until the asynchronous read completes; a null result, meaning
            // nothing stored, is replaced by defaultValue.
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            return value ?? defaultValue;
        }

        private static void SetSecureSetting(string key, string value)
        {
            // Removing the plain copy first makes the next GetSecureSetting read SecureStorage
            // instead of repeating the move.
            Preferences.Remove(key);
            // Null deletes the secure entry, while an empty string is stored as a value, which is
            // how Logout resets AccessToken and RefreshToken but deletes SessionToken.
            if (value == null)
            {
                SecureStorage.Remove(key);
            }
            else
            {
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
        }
        public bool IsValvoToEHS
        {
            get
            {
                // Returns false unconditionally; no stored setting backs it.
                return false;
            }
        }

        
        public void LoadVariablesAfterSuccessfulLogin(PelvoLor.Models.FormsUser user, string sessionToken) {
            //Set Start Variable
            Auth = 1;

            // Auth is already 1 here, so if either Parse throws on a null or non-numeric id, Auth
            // stays 1 while the later fields keep their earlier values.
            AccountID = Int32.Parse(user.AccountId);
            FormsUserId = Int32.Parse(user.FormsUserId);
            // The tablet check decides which of the user's two identifiers becomes UUID.
            if (IsTablet())
            {
                UUID = user.TabletUUID;
            }
            else
            {
                UUID = user.UUID;
            }

            UsersLogin = user.UserName;
            PassCode = user.Password;
            UsersEmail = user.Email;
            UsersFullName = user.FirstName + " " + user.LastName;
            SessionToken = sessionToken;
        }


        public void Logout() {
            Auth = 0;
            // -1 here, whereas a never-set AccountID reads as 0, so the two states can be told
            // apart.
            AccountID = -1;
            FormsUserId = 0;

            // Written as a fixed placeholder rather than an empty string.
            UUID = "xxxxxx";
            UsersLogin = "";
            PassCode = "";
            UsersEmail = "";
            UsersFullName = "";
            // The CC addresses are not cleared here and remain after sign-out.
            AccessToken = "";
            RefreshToken = "";
            SessionToken = null;
        }

        public Boolean IsEnglish()
        {
            string lang = Preferences.Get("UserPreferedLanguage", null);
            // True when no language preference is stored; otherwise true only when the platform is
            // known and the stored code is "en", so a stored "fr" gives false.
            if (lang == null || ((DeviceInfo.Platform != DevicePlatform.Unknown) && (lang != null && lang == "en"))) {
                return true;
            }
            return false;
        }
    }
}
