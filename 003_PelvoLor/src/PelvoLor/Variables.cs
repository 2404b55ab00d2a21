/*
 * Keeps session state as Preferences entries. Each property reads or writes its entry on every
 * access and holds no copy in memory, so any instance with the same key prefix sees the same
 * values. LoadVariablesAfterSuccessfulLogin fills the entries from a signed-in user, and Logout
 * resets them. IsTablet decides both which UUID login stores and the sizes GetHeaderAsync uses for
 * the header title and logo.
 */
using PelvoLor.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace PelvoLor
{
    /// <summary>
    /// Persists the signed-in user's session in Preferences so values survive app restarts. The
    /// standalone app uses the plain key names; a host that runs this module beside others passes
    /// its own key prefix.
    /// </summary>
    public class Variables : IVariables
    {
        //Applications Version
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;

        // Server and sign-in settings read by RestService, IdentityService and LoginPage.
        public static string WebServiceUrl = Constants.ServerDomain;
        /// <summary>
        /// These are copied from Constants when the type initializes; assigning one later changes
        /// only this field, not Constants.
        /// </summary>
        public static string ObdaRixSyskey = Constants.SystemKeyPassword;
        public static string ADB2CAppClientId = Constants.OAuthClientId;
        public static string ADTokenUrl = Constants.OAuthTokenURL;

        /// <summary>
        /// These preference key names are set once in the constructor as prefix plus a fixed name;
        /// instances with equal prefixes read and write the same entries.
        /// </summary>
        private readonly string _ObsUserIdVal;
        private readonly string _AccountId;
        private readonly string _JobStat;
        private readonly string _UserId;
        private readonly string _UuId;
        private readonly string _UsersLogin;
        private readonly string _PassCode;
        private readonly string _UsersEmail;
        private readonly string _UsersFullName;
        private readonly string _Auth;
        private readonly string _AccessToken;
        private readonly string _RefreshToken;
        private readonly string _SessionToken;
        private readonly string _IsESHValvoTo;

        /// <summary>
        /// With the empty prefix, the keys are the fixed names alone, such as "Auth" or "uuid".
        /// </summary>
        public Variables() : this("")
        {
        }

        /// <summary>
        /// With prefix "X", for example, Auth is stored under "XAuth" and UUID under "Xuuid".
        /// </summary>
        protected Variables(string keyPrefix)
        {
            _ObsUserIdVal = keyPrefix + "OBSUserid";
            _AccountId = keyPrefix + "AccountID";
            // JobStat is stored under the key "online", not under its own name.
            _JobStat = keyPrefix + "online";
            _UserId = keyPrefix + "Userid";
            _UuId = keyPrefix + "uuid";
            _UsersLogin = keyPrefix + "UsersLogin";
            _PassCode = keyPrefix + "PassCode";
            _UsersEmail = keyPrefix + "UsersEmail";
            _UsersFullName = keyPrefix + "UsersFullName";
            _Auth = keyPrefix + "Auth";
            _AccessToken = keyPrefix + "AccessToken";
            _RefreshToken = keyPrefix + "RefreshToken";
            _SessionToken = keyPrefix + "SessionToken";
            // IsValvoToEHS is stored under "IsESHValvoTo".
            _IsESHValvoTo = keyPrefix + "IsESHValvoTo";
        }

        /// <summary>
        /// The platform name decides first, and screen size decides only for platforms that match
        /// no case label; the match against the labels is exact and case-sensitive.
        /// </summary>
        public bool IsTablet()
        {
            var deviceIdiom = DeviceInfo.Idiom;
            string platform = DeviceInfo.Platform.ToString();
            string Device = deviceIdiom.ToString();
            DisplayInfo mainDisplayInfo;
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            switch (platform)
            {
                case "ipad":

                    return true;
                case "android":
                    // Android relies on the idiom name alone; only the exact text "tablet" counts.
                    if (Device != "tablet")
                    {
                        return false;
                    }
                    return true;
                default:
                    // Tablet if the shorter side is at least 460 device-independent units.
                    var minimumDimension = Math.Min(mainDisplayInfo.Height / mainDisplayInfo.Density, mainDisplayInfo.Width / mainDisplayInfo.Density);
                    return minimumDimension >= 460;
            }
        }

        public string JobStat
        {
            // Text entries read "" and number entries read 0 when they have never been written.
            get { return Preferences.Get(_JobStat, ""); }
            set { Preferences.Set(_JobStat, value); }
        }
        public int Auth
        {
            // Auth is 0 by default and after Logout, and 1 after
            // LoadVariablesAfterSuccessfulLogin.
            get { return Preferences.Get(_Auth, 0); }
            set { Preferences.Set(_Auth, value); }
        }
        public int ObsUserIDVal
        {
            get { return Preferences.Get(_ObsUserIdVal, 0); }
            set { Preferences.Set(_ObsUserIdVal, value); }
        }
        public int AccountID
        {
            // AccountID reads 0 when never set but -1 after Logout, so the two states differ.
            get { return Preferences.Get(_AccountId, 0); }
            set { Preferences.Set(_AccountId, value); }
        }
        public int Userid
        {
            get { return Preferences.Get(_UserId, 0); }
            set { Preferences.Set(_UserId, value); }
        }
        public string UUID
        {
            // UUID reads "" when never set and "xxxxxx" after Logout.
            get { return Preferences.Get(_UuId, ""); }
            set { Preferences.Set(_UuId, value); }
        }
        public string UsersLogin
        {
            get { return Preferences.Get(_UsersLogin, ""); }
            set { Preferences.Set(_UsersLogin, value); }
        }
        public string PassCode
        {
            get { return Preferences.Get(_PassCode, ""); }
            set { Preferences.Set(_PassCode, value); }
        }
        public string UsersEmail
        {
            get { return Preferences.Get(_UsersEmail, ""); }
            set { Preferences.Set(_UsersEmail, value); }
        }
        public string UsersFullName
        {
            get { return Preferences.Get(_UsersFullName, ""); }
            set { Preferences.Set(_UsersFullName, value); }
        }
        public string AccessToken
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
            // Defaults to null rather than empty, so a missing session token sends no header.
            get { return Preferences.Get(_SessionToken, null); }
            set { Preferences.Set(_SessionToken, value); }
        }
        public bool IsValvoToEHS
        {
            // IsValvoToEHS is false when never written, and neither login nor Logout changes it.
            get { return Preferences.Get(_IsESHValvoTo, false); }
            set { Preferences.Set(_IsESHValvoTo, value); }
        }

        /// <summary>
        /// The standalone app is the single Obs app.
        /// </summary>
        public virtual int SelectedApp => Apps.Single.GetInt();

        /// <summary>
        /// Auth is set to 1 before the ids are parsed. If AccountId or OUserId is not an integer,
        /// int.Parse throws with Auth already 1 and the later values still as they were.
        /// </summary>
        public void LoadVariablesAfterSuccessfulLogin(ObsUser user, string sessionToken)
        {
            this.Auth = 1;
            this.AccountID = int.Parse(user.AccountId);
            // The same OUserId fills both ObsUserIDVal and Userid.
            this.ObsUserIDVal = int.Parse(user.OUserId);
            this.Userid = int.Parse(user.OUserId);

            // Tablets and phones are registered with different UUIDs.
            if (IsTablet())
            {
                // The tablet UUID is chosen by the same IsTablet result that sizes the header.
                this.UUID = user.TabletUUID;
            }
            else
            {
                this.UUID = user.UUID;
            }

            this.UsersLogin = user.UserName;
            this.PassCode = user.Password;
            this.UsersEmail = user.Email;
            // First and last name are joined with one space, so an empty last name leaves a
            // trailing space.
            this.UsersFullName = user.FirstName + " " + user.LastName;
            this.SessionToken = sessionToken;
        }

        /// <summary>
        /// Resets session values; AccountID becomes -1 and UUID a placeholder string.
        /// </summary>
        public void Logout()
        {
            // JobStat and IsValvoToEHS are not reset here.
            this.Auth = 0;
            this.AccountID = -1;
            this.ObsUserIDVal = 0;
            this.Userid = 0;
            this.UUID = "xxxxxx";
            this.UsersLogin = "";
            this.PassCode = "";
            this.UsersEmail = "";
            this.UsersFullName = "";
            this.RefreshToken = "";
            this.AccessToken = "";
            // Set to null, not "", matching the default the SessionToken getter uses.
            this.SessionToken = null;
        }

        /// <summary>
        /// Builds the header synchronously: nothing inside is awaited, so the returned task is
        /// already complete. Title and logo sit side by side in a horizontal stack on a grey
        /// background.
        /// </summary>
        public async Task<StackLayout> GetHeaderAsync()
        {
            // Main Header
            StackLayout headerStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#4a4a4a")
            };

            // The grid has three columns (star, auto, star), and the title goes in the auto middle
            // column so the equal star columns centre it. The right padding, 60 on iOS and 65
            // elsewhere, shifts that centre to the left.
            var padBar = new Grid();
            // auto margin width to put title text in the center
            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                padBar.Padding = new Thickness(0, 0, 60, 0);
            }
            else
            {
                padBar.Padding = new Thickness(0, 0, 65, 0);
            }

            padBar.RowDefinitions.Add(new RowDefinition() { });
            padBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            padBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            padBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

            // Main Title
            var obsAppLabel = new Label
            {
                Text = "Observation App",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
            };
            // Adds an extra right margin of 10 outside iOS, on top of the 65 padding.
            padBar.Margin = DeviceInfo.Platform.ToString() == "iOS" ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 10, 0);

            // Tablets get a 20-point title instead of 18, and a logo 25 high instead of 18.
            if (this.IsTablet())
            {
                obsAppLabel.FontSize = 20;
            }

            // The title goes in column 1, row 0, which is the auto middle column.
            padBar.Children.Add(obsAppLabel, 1, 0);
            headerStackLayout.Children.Add(padBar);

            // Safety Reports Logo
            var logoImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 18,
                Source = "safety_reports_logo.png",
                Margin = DeviceInfo.Platform.ToString() == "iOS" ? new Thickness(0, 0, 60, 0) : new Thickness(0, 0, 75, 0),
            };

            if (this.IsTablet())
            {
                logoImage.HeightRequest = 25;
            }

            headerStackLayout.Children.Add(logoImage);
            return headerStackLayout;
        }

        public bool IsEnglish()
        {
            // True when no language is saved, or when the saved value is English.
            string language = Preferences.Get(Constants.LanguageKeyName, null);
            // The saved text must equal the name of AppsLanguages.en exactly; any other saved
            // language, or a different casing, gives false.
            return language == null || language == AppsLanguages.en.ToString();
        }
    }
}
