/*
 * Keeps the signed-in user's details and session state in Xamarin.Essentials Preferences, and
 * keeps the password and tokens in SecureStorage. Each property reads or writes storage on every
 * access, with no copy held in memory. LoadVariablesAfterSuccessfulLogin fills these values and
 * Logout resets them. GetSecure and SetSecure move any older plain-preference copy of a secret
 * into secure storage. IsTablet and IsSpanish answer device and language questions from the
 * platform and saved preferences.
 */
using System;
using Xamarin.Essentials;
using SafetyTraining.Models;

namespace SafetyTraining
{
    /// <summary>
    /// The module's IVariables, kept in preferences (secrets in secure storage). The standalone
    /// start registers it as is; the launcher's Training Variables derives from it and only says
    /// which app is selected.
    /// </summary>
    public class Variables : IVariables
    {
        /// <summary>
        /// These strings are the storage keys, so renaming one loses the value already saved under
        /// it.
        /// </summary>
        private const string _AccountId = "Training_AccountID";
        private const string _TrainingUserId = "Training_TrainingUserid";
        private const string _UuId = "Training_uuid";
        private const string _UsersLogin = "Training_UsersLogin";
        private const string _PassCode = "Training_PassCode";
        private const string _UsersEmail = "Training_UsersEmail";
        private const string _UsersFullName = "Training_UsersFullName";
        private const string _Auth = "Training_Auth";
        private const string _CanStartNewTranings = "Training_CanStartNewTrainings";
        private const string _AccessToken = "Training_AccessToken";
        private const string _RefreshToken = "Training_RefreshToken";
        private const string _OnlineStatus = "Training_OnlineStatus";
        private const string _SessionToken = "Training_SessionToken";
        private const string _EmailCCOne = "Training_emailCCOne";
        private const string _EmailCCTwo = "Training_emailCCTwo";
        private const string _EmailCCThree = "Training_emailCCThree";
        private const string _IsESHValvoTo = "Training_IsESHValvoTo";

        /// <summary>
        /// Computed once, when the type is first used, from the installed version with a "V "
        /// prefix.
        /// </summary>
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;

        /// <summary>
        /// The interface member returns the same static string.
        /// </summary>
        string IVariables.AppVersion => AppVersion;

        /// <summary>
        /// Platform strings other than "ipad" or "android" fall through to the screen-size test.
        /// </summary>
        public bool IsTablet()
        {
            var Device = DeviceInfo.Idiom.ToString();
            var DevicePlatform = DeviceInfo.Platform.ToString();

            // android and iOS can return tablet via DeviceInfo.Idiom call
            switch (DevicePlatform)
            {
                case "ipad":
                    return true;
                case "android":
                    {
                        bool rt_value = false;

                        if (Device.ToLower() == "tablet")
                        {
                            rt_value = true;
                        }
                        return rt_value;
                    }
                default:
                    {
                        var displayInfo = DeviceDisplay.MainDisplayInfo;
                        // The screen is measured in device-independent units. For example,
                        // 1200×1920 pixels at density 2 gives 600×960, the smaller side 600 is at
                        // least 460, so the device counts as a tablet.
                        return (Math.Min(displayInfo.Height / displayInfo.Density, displayInfo.Width / displayInfo.Density) >= 460); // 7 inches - tablet
                    }
            }
        }

        // True only when the user has chosen Spanish as the preferred language.
        public bool IsSpanish()
        {
            // On an unknown platform this returns false without reading preferences. Otherwise
            // only the exact value "es" counts.
            if (DeviceInfo.Platform != DevicePlatform.Unknown &&
                Preferences.Get("UserPreferedLanguage", null) != null &&
                Preferences.Get("UserPreferedLanguage", null) == "es")
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// 0 when the module runs on its own; the launcher's class answers 2.
        /// </summary>
        public virtual int SelectedApp => 0;

        /// <summary>
        /// 1 after a successful login and 0 after logout; 0 is also the default before anything is
        /// stored.
        /// </summary>
        public int Auth
        {
            get => Preferences.Get(_Auth, 0);
            set => Preferences.Set(_Auth, value);
        }

        public int TrainingUserId
        {
            get => Preferences.Get(_TrainingUserId, 0);
            set => Preferences.Set(_TrainingUserId, value);
        }

        public int AccountID
        {
            get => Preferences.Get(_AccountId, 0);
            set => Preferences.Set(_AccountId, value);
        }

        /// <summary>
        /// Sent as "uuid" on most service calls; empty until a login stores one.
        /// </summary>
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

        /// <summary>
        /// Kept in secure storage through GetSecure and SetSecure rather than in plain preferences.
        /// </summary>
        public string PassCode
        {
            get => GetSecure(_PassCode, "");
            set => SetSecure(_PassCode, value);
        }

        public string UsersEmail
        {
            get => Preferences.Get(_UsersEmail, "");
            set => Preferences.Set(_UsersEmail, value);
        }

        /// <summary>
        /// Text with "N" as its default; the login copies in the user's own value.
        /// </summary>
        public string CanStartNewTrainings
        {
            get => Preferences.Get(_CanStartNewTranings, "N");
            set => Preferences.Set(_CanStartNewTranings, value);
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
            get => GetSecure(_AccessToken, "");
            set => SetSecure(_AccessToken, value);
        }
        public string RefreshToken
        {
            get => GetSecure(_RefreshToken, "");
            set => SetSecure(_RefreshToken, value);
        }

        /// <summary>
        /// Defaults to "online" when nothing has been stored.
        /// </summary>
        public string OnlineStatus
        {
            get => Preferences.Get(_OnlineStatus, "online");
            set => Preferences.Set(_OnlineStatus, value);
        }

        /// <summary>
        /// Its default is null rather than empty, so "no token" reaches RestService as null, and
        /// RestService sends no Authorization header.
        /// </summary>
        public string SessionToken
        {
            get => GetSecure(_SessionToken, null);
            set => SetSecure(_SessionToken, value);
        }

        /// <summary>
        /// Blocks on the asynchronous secure-storage read. When nothing is stored there but a plain
        /// preference exists under the same key, that value is moved into secure storage and the
        /// plain copy removed, so the move happens only once. Without either, the default is
        /// returned.
        /// </summary>
        private static string GetSecure(string key, string defaultValue)
        {
            var value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value != null)
            {
                return value;
            }

            if (Preferences.ContainsKey(key))
            {
                value = Preferences.Get(key, defaultValue);
                Preferences.Remove(key);
                if (value != null)
                {
                    SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
                }
                return value;
            }

            return defaultValue;
        }

        /// <summary>
        /// Always clears the plain preference first, so no copy stays outside secure storage. A
        /// null value deletes the secure entry, while an empty string is stored as is.
        /// </summary>
        private static void SetSecure(string key, string value)
        {
            Preferences.Remove(key);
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
        /// A stored flag with false as its default; nothing in this class sets it.
        /// </summary>
        public bool IsValvoToEHS
        {
            get => Preferences.Get(_IsESHValvoTo, false);
            set => Preferences.Set(_IsESHValvoTo, value);
        }

        /// <summary>
        /// Auth is set to 1 before the ids are parsed, and int.Parse throws if AccountId or
        /// TrainingUserId is not numeric text. The stored UUID depends on the device type: a tablet
        /// keeps the user's TabletUUID.
        /// </summary>
        public void LoadVariablesAfterSuccessfulLogin(TrainingUser user, string sessionToken)
        {
            Auth = 1;

            AccountID = int.Parse(user.AccountId);
            TrainingUserId = int.Parse(user.TrainingUserId);
            UUID = IsTablet() ? user.TabletUUID : user.UUID;
            // The user can have a different email address associated with their anonymous tablet account.
            // Don't assume the CC email addresses from the log in still hold.
            if (UsersLogin != user.Username)
            {
                EmailCC1 = string.Empty;
                EmailCC2 = string.Empty;
                EmailCC3 = string.Empty;
            }
            // This must follow the comparison above, which reads the previous login before it is
            // overwritten.
            UsersLogin = user.Username;
            PassCode = user.Password;
            UsersEmail = user.Email;
            // Joined with a single space, so a missing last name leaves a trailing space.
            UsersFullName = user.FirstName + " " + user.LastName;
            CanStartNewTrainings = user.CanStartNewTrainings;
            SessionToken = sessionToken;
        }

        public void Logout()
        {
            // AccountID -1 differs from the getter's default of 0, so a logged-out state can be
            // told apart from one never set. The CC addresses and language choice are kept
            // across logout.
            Auth = 0;
            // UUID is replaced by a fixed text that is sent as "uuid" until the next login.
            AccountID = -1;
            TrainingUserId = 0;
            UUID = "xxxxxx";
            UsersLogin = string.Empty;
            PassCode = string.Empty;
            UsersEmail = string.Empty;
            UsersFullName = string.Empty;
            // These store empty strings in secure storage, while the null session token removes
            // its entry.
            AccessToken = "";
            RefreshToken = "";
            SessionToken = null;
        }
    }
}
