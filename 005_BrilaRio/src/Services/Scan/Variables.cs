/*
 * Keeps the signed-in scan user's session state in Xamarin.Essentials Preferences, with the
 * passcode and tokens held in SecureStorage, and adds helpers for device type, a header view and a
 * language check. LoadVariablesAfterSuccessfulLogin fills the properties from a ScanUser and a
 * session token, and Logout writes reset values over them. Secure values pass through
 * GetSecureValue and SetSecureValue, which move any plain Preferences copy into SecureStorage. The
 * stored properties read or write storage on each access, so values persist across app restarts
 * and no instance fields hold them.
 */
using SafetyScan;
using SafetyScan.Models;
using SafetyScan.Models.Enums;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrilaRio.Services.Scan
{
    public class Variables : IVariables
    {
        /// <summary>
        /// Set once when the type initializes, giving text such as "V 1.2" from VersionTracking.
        /// </summary>
        public static string AppVersion = "V " + Xamarin.Essentials.VersionTracking.CurrentVersion;

        /// <summary>
        /// Each constant is a storage key, so renaming one leaves values saved under the old key
        /// unread; the passcode and token keys are used with SecureStorage through the helpers
        /// below.
        /// </summary>
        private const string _UserId = "Scan_Userid";
        private const string _ScanUserId = "Scan_ScanUserid";
        private const string _AccountId = "Scan_AccountID";
        private const string _JobStat = "Scan_online";
        private const string _UuId = "Scan_uuid";
        private const string _UsersLogin = "Scan_UsersLogin";
        private const string _PassCode = "Scan_PassCode";
        private const string _UsersEmail = "Scan_UsersEmail";
        private const string _UsersFullName = "Scan_UsersFullName";
        private const string _Auth = "Scan_Auth";
        private const string _AccessToken = "Scan_AccessToken";
        private const string _RefreshToken = "Scan_RefreshToken";

        private const string _AllowEditAsset = "Scan_AllowEditAsset";
        private const string _AllowReplaceAsset = "Scan_AllowReplaceAsset";
        private const string _SessionToken = "Scan_SessionToken";
        private const string _IsESHValvoTo = "Scan_IsESHValvoTo";

        public bool IsTablet()
        {
            string dType, platformType;
            Xamarin.Essentials.DeviceIdiom deviceType = Xamarin.Essentials.DeviceInfo.Idiom;
            dType = deviceType.ToString();
            Xamarin.Essentials.DevicePlatform deviceModelType = Xamarin.Essentials.DeviceInfo.Platform;
            platformType = deviceModelType.ToString();
            Xamarin.Essentials.DisplayInfo display = Xamarin.Essentials.DeviceDisplay.MainDisplayInfo;
            switch (platformType)
            {
                case "ipad":
                    return true;
                case "android":
                    bool isDType = false;
                    if (dType == "tablet")
                    {
                        isDType = true;
                    }
                    return isDType;
                default:
                    // Compares the shorter side in device-independent units: a 1080x1920 screen at
                    // density 2.625 gives 411 by 731, and 411 is below 460, so this returns false.
                    return Math.Min(display.Height / display.Density, display.Width / display.Density) >= 460;
            }
        }

        public string JobStat
        {
            // An empty string comes back when the key was never set.
            get { return Xamarin.Essentials.Preferences.Get(_JobStat, ""); }
            set { Xamarin.Essentials.Preferences.Set(_JobStat, value); }
        }

        public int Auth
        {
            // Login sets this to 1 and Logout to 0; 0 is also the value when nothing is stored.
            get { return Xamarin.Essentials.Preferences.Get(_Auth, 0); }
            set { Xamarin.Essentials.Preferences.Set(_Auth, value); }
        }

        public int ScanUserId
        {
            get { return Xamarin.Essentials.Preferences.Get(_ScanUserId, 0); }
            set { Xamarin.Essentials.Preferences.Set(_ScanUserId, value); }
        }

        public int UserId
        {
            get { return Xamarin.Essentials.Preferences.Get(_UserId, 0); }
            set { Xamarin.Essentials.Preferences.Set(_UserId, value); }
        }

        public int AccountID
        {
            // Unset storage reads as 0, while Logout writes -1, so callers can meet either value
            // when no account is loaded.
            get { return Xamarin.Essentials.Preferences.Get(_AccountId, 0); }
            set { Xamarin.Essentials.Preferences.Set(_AccountId, value); }
        }

        public string UUID
        {
            get { return Xamarin.Essentials.Preferences.Get(_UuId, ""); }
            set { Xamarin.Essentials.Preferences.Set(_UuId, value); }
        }

        public string UsersLogin
        {
            get { return Xamarin.Essentials.Preferences.Get(_UsersLogin, ""); }
            set { Xamarin.Essentials.Preferences.Set(_UsersLogin, value); }
        }

        public string PassCode
        {
            // Goes through the secure helpers, so reading this may also move an older plain
            // Preferences entry into SecureStorage.
            get { return GetSecureValue(_PassCode, ""); }
            set { SetSecureValue(_PassCode, value); }
        }

        public string UsersEmail
        {
            get { return Xamarin.Essentials.Preferences.Get(_UsersEmail, ""); }
            set { Xamarin.Essentials.Preferences.Set(_UsersEmail, value); }
        }

        public string UsersFullName
        {
            get { return Xamarin.Essentials.Preferences.Get(_UsersFullName, ""); }
            set { Xamarin.Essentials.Preferences.Set(_UsersFullName, value); }
        }

        public string AccessToken
        {
            get { return GetSecureValue(_AccessToken, ""); }
            set { SetSecureValue(_AccessToken, value); }
        }

        public string RefreshToken
        {
            get { return GetSecureValue(_RefreshToken, ""); }
            set { SetSecureValue(_RefreshToken, value); }
        }

        public string AllowEditAsset
        {
            get { return Xamarin.Essentials.Preferences.Get(_AllowEditAsset, ""); }
            set { Xamarin.Essentials.Preferences.Set(_AllowEditAsset, value); }
        }

        public string AllowReplaceAsset
        {
            get { return Xamarin.Essentials.Preferences.Get(_AllowReplaceAsset, ""); }
            set { Xamarin.Essentials.Preferences.Set(_AllowReplaceAsset, value); }
        }

        public string SessionToken
        {
            // Defaults to null rather than the empty string the other secure properties use, so
            // callers can tell an absent session apart from an empty one.
            get { return GetSecureValue(_SessionToken, null); }
            set { SetSecureValue(_SessionToken, value); }
        }

        /// <summary>
        /// Blocks on the async SecureStorage call so a synchronous property can use it. When
        /// SecureStorage has nothing but Preferences holds the key, the plain value is copied over;
        /// SetSecureValue then removes the Preferences entry, so the move happens only once.
        /// Example: Preferences holds "abc" and SecureStorage is empty, so this returns "abc" and
        /// afterwards only SecureStorage has it.
        /// </summary>
        private static string GetSecureValue(string key, string defaultValue)
        {
            string value = Xamarin.Essentials.SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value == null && Xamarin.Essentials.Preferences.ContainsKey(key))
            {
                value = Xamarin.Essentials.Preferences.Get(key, defaultValue);
                SetSecureValue(key, value);
            }
            return value ?? defaultValue;
        }

        private static void SetSecureValue(string key, string value)
        {
            // The plain copy is removed first so the fallback in GetSecureValue cannot bring back
            // an older value after a new write.
            Xamarin.Essentials.Preferences.Remove(key);
            if (value == null)
            {
                // Only null deletes the entry; an empty string is stored as an empty string.
                Xamarin.Essentials.SecureStorage.Remove(key);
            }
            else
            {
                Xamarin.Essentials.SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
        }

        //properties for IsValvoToEHS
        public bool IsValvoToEHS
        {
            // The key constant has a different spelling from the property; login and logout leave
            // this flag unchanged.
            get { return Xamarin.Essentials.Preferences.Get(_IsESHValvoTo, false); }
            set { Xamarin.Essentials.Preferences.Set(_IsESHValvoTo, value); }
        }

        public void LoadVariablesAfterSuccessfulLogin(ScanUser user, string sessionToken)
        {
            Auth = 1;
            // int.Parse throws on text that is not a whole number. Auth is already written as 1 by
            // then, and each setter writes storage at once.
            AccountID = int.Parse(user.AccountId);
            ScanUserId = int.Parse(user.ScanUserId);
            // Chooses which UUID to keep from IsTablet, so the same account can store a different
            // value on different devices.
            UUID = IsTablet() ? user.TabletUUID : user.UUID;
            UsersLogin = user.UserName;
            PassCode = user.Password;
            UsersEmail = user.Email;
            // Joined with a single space, so a missing first or last name leaves a leading or
            // trailing space.
            UsersFullName = user.FirstName + " " + user.LastName;
            AllowEditAsset = user.AllowEdit;
            AllowReplaceAsset = user.AllowReplace;
            // AccessToken and RefreshToken are not set here.
            SessionToken = sessionToken;
        }

        public void Logout()
        {
            Auth = 0;
            AccountID = -1;
            ScanUserId = 0;
            // Writes a fixed string rather than clearing the value, so a later read returns that
            // string, not an empty one.
            UUID = "xxxxxx";
            UsersLogin = string.Empty;
            // An empty string stays in SecureStorage as an entry, while the null writes below
            // delete their entries.
            PassCode = string.Empty;
            UsersEmail = string.Empty;
            UsersFullName = string.Empty;
            AllowEditAsset = string.Empty;
            AllowReplaceAsset = string.Empty;
            SessionToken = null;
            AccessToken = null;
            // JobStat and IsValvoToEHS are left unchanged by logout.
            RefreshToken = null;
        }

        /// <summary>
        /// Has no await, so it builds the views synchronously on the calling thread and returns a
        /// task that has already completed. The result is a horizontal bar that holds a title grid
        /// followed by a logo image.
        /// </summary>
        public async Task<StackLayout> GetScanHeaderAsync()
        {
            StackLayout navStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#4a4a4a")
            };

            Grid gridContainer = new Grid();

            // Compares the platform's text form; any platform other than iOS takes the wider right
            // padding.
            if (Xamarin.Essentials.DeviceInfo.Platform.ToString() == "iOS")
            {
                gridContainer.Padding = new Thickness(0, 0, 60, 0);
            }
            else
            {
                gridContainer.Padding = new Thickness(0, 0, 65, 0);
            }
            gridContainer.RowDefinitions.Add(new RowDefinition());
            // The Star, Auto, Star columns split the spare width evenly on both sides of the
            // middle column, which centres the title.
            gridContainer.ColumnDefinitions.Add(
                new ColumnDefinition { Width = GridLength.Star });
            gridContainer.ColumnDefinitions.Add(
                new ColumnDefinition { Width = GridLength.Auto });
            gridContainer.ColumnDefinitions.Add(
                new ColumnDefinition { Width = GridLength.Star });

            Label labelMainLabel = new Label
            {
                Text = "Safety Scan",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center
            };

            if (IsTablet())
            {
                // Tablets get the 20-point title in place of the 18-point one.
                labelMainLabel.FontSize = 20;
            }

            if (Xamarin.Essentials.DeviceInfo.Platform.ToString() == "iOS")
            {
                gridContainer.Margin = new Thickness(0, 0, 0, 0);
            }
            else
            {
                gridContainer.Margin = new Thickness(0, 0, 10, 0);
            }

            // Places the label in column 1 (the Auto column) of row 0.
            gridContainer.Children.Add(labelMainLabel, 1, 0);
            navStack.Children.Add(gridContainer);

            Image headerImage = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            headerImage.HeightRequest = 18;
            if (IsTablet())
            {
                // Tablets get a 25-unit logo height in place of 18.
                headerImage.HeightRequest = 25;
            }
            headerImage.Source = "safety_reports_logo.png";
            if (Xamarin.Essentials.DeviceInfo.Platform.ToString() == "iOS")
            {
                headerImage.Margin = new Thickness(0, 0, 60, 0);
            }
            else
            {
                // Non-iOS platforms get the larger right margin of 75, where iOS gets 60.
                headerImage.Margin = new Thickness(0, 0, 75, 0);
            }
            navStack.Children.Add(headerImage);

            return navStack;
        }

        public int SelectedApp => 2;

        public bool IsEnglish()
        {
            // Returns true when no language preference is stored, or when the platform is known
            // and the stored value equals the en_US enum name. Any other stored string returns
            // false, and so does a stored value on an Unknown platform, even "en_US".
            if (Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) == null ||
                (Xamarin.Essentials.DeviceInfo.Platform != Xamarin.Essentials.DevicePlatform.Unknown) && Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) != null &&
                Xamarin.Essentials.Preferences.Get("UserPreferedLanguage", null) == AppsLanguages.en_US.ToString())
                return true;
            else
                return false;
        }
    }
}
