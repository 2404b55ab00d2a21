using PelvoLor;
using PelvoLor.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;


namespace BrilaRio.Services.Obs
{
    /// <summary>
    /// Persists the signed-in user's session in Preferences under "Obs_" keys so values survive app
    /// restarts.
    /// </summary>
    public class Variables : IVariables
    {
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;

        private const string _ObsUserIdVal = "Obs_OBSUserid";
        private const string _AccountId = "Obs_AccountID";
        private const string _JobStat = "Obs_online";
        private const string _UserId = "Obs_Userid";
        private const string _UuId = "Obs_uuid";
        private const string _UsersLogin = "Obs_UsersLogin";
        private const string _PassCode = "Obs_PassCode";
        private const string _UsersEmail = "Obs_UsersEmail";
        private const string _UsersFullName = "Obs_UsersFullName";
        private const string _Auth = "Obs_Auth";
        private const string _AccessToken = "Obs_AccessToken";
        private const string _RefreshToken = "Obs_RefreshToken";
        private const string _SessionToken = "Obs_SessionToken";
        private const string _IsESHValvoTo = "Obs_IsESHValvoTo";

        public bool IsTablet()
        {
            var deviceIdiom = DeviceInfo.Idiom;
            string platform = DeviceInfo.Platform.ToString();
            string Device = deviceIdiom.ToString();
            DisplayInfo mainDisplayInfo;
            mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            switch (platform)
            {
                // Matches only the lowercase platform strings shown; any other casing falls
                // through to the size check below.
                case "ipad":
                    
                    return true;
                case "android":
                    if (Device != "tablet")
                    {
                        return false;
                    }
                    return true;
                default:
                    // Fallback for platforms matched by neither case: tablet if the shorter side
                    // is at least 460 device-independent units, e.g. 1536x2048 px at density 2
                    // gives 768.
                    var minimumDimension = Math.Min(mainDisplayInfo.Height / mainDisplayInfo.Density, mainDisplayInfo.Width / mainDisplayInfo.Density);
                    return minimumDimension >= 460;
            }
        }

        public string JobStat
        {
            get { return Preferences.Get(_JobStat, ""); }
            set { Preferences.Set(_JobStat, value); }
        }
        public int Auth
        {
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
            // Defaults to null rather than empty, so callers can tell a missing session token from
            // an empty one.
            get { return Preferences.Get(_SessionToken, null); }
            set { Preferences.Set(_SessionToken, value); }
        }
        public bool IsValvoToEHS
        {
            get { return Preferences.Get(_IsESHValvoTo, false); }
            set { Preferences.Set(_IsESHValvoTo, value); }
        }

        public int SelectedApp => (Apps.Obs).GetInt();

        /// <summary>
        /// Throws FormatException if AccountId or OUserId is not numeric, leaving the fields set
        /// before it already stored.
        /// </summary>
        public void LoadVariablesAfterSuccessfulLogin(ObsUser user, string sessionToken)
        {
            this.Auth = 1;
            this.AccountID = int.Parse(user.AccountId);
            this.ObsUserIDVal = int.Parse(user.OUserId);
            // Userid and ObsUserIDVal both take OUserId, so the two always match after login.
            this.Userid = int.Parse(user.OUserId);

            // Tablets and phones are registered with different UUIDs, so the stored one depends on
            // the device type.
            if (IsTablet())
            {
                this.UUID = user.TabletUUID;
            }
            else
            {
                this.UUID = user.UUID;
            }

            this.UsersLogin = user.UserName;
            this.PassCode = user.Password;
            this.UsersEmail = user.Email;
            this.UsersFullName = user.FirstName + " " + user.LastName;
            this.SessionToken = sessionToken;
        }

        /// <summary>
        /// Resets session values; AccountID becomes -1 and UUID a placeholder string rather than
        /// their defaults, so readers cannot rely on 0 or empty meaning logged out.
        /// </summary>
        public void Logout()
        {
            this.Auth = 0;
            this.AccountID = -1;
            this.ObsUserIDVal = 0;
            this.Userid = 0;
            this.UUID = "xxxxxx";
            this.UsersLogin = "";
            this.PassCode = "";
            this.UsersEmail = "";
            this.UsersFullName = "";
            // AccessToken, JobStat and IsValvoToEHS are not reset here and keep their values
            // after logout.
            this.RefreshToken = "";
            this.SessionToken = null;
        }

        /// <summary>
        /// Builds the gray title bar: a centered title grid followed by the logo, both sized up on
        /// tablets.
        /// </summary>
        public async Task<StackLayout> GetHeaderAsync()
        {
            // Main Header
            StackLayout headerStackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                BackgroundColor = Color.FromHex("#4a4a4a" /* obs header gray */)
            };

            var padBar = new Grid();
            // auto margin width to put title text in the center
            if (DeviceInfo.Platform.ToString() == "iOS")
            {
                // Right padding offsets the logo width so the title sits visually centered;
                // Android needs a few more units.
                padBar.Padding = new Thickness(0, 0, 60, 0);
            }
            else
            {
                padBar.Padding = new Thickness(0, 0, 65, 0);
            }


            padBar.RowDefinitions.Add(new RowDefinition() { });
            // Star columns on both sides of the Auto column keep the title centered within the
            // padded grid.
            padBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            padBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
            padBar.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });

            // Main Title (ObsAppV2)
            var obsAppLabel = new Label
            {
                Text = "Observation App",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
            };
            padBar.Margin = DeviceInfo.Platform.ToString() == "iOS" ? new Thickness(0, 0, 0, 0) : new Thickness(0, 0, 10, 0);

            if (this.IsTablet())
            {
                obsAppLabel.FontSize = 20;
            }

            padBar.Children.Add(obsAppLabel, 1, 0);
            headerStackLayout.Children.Add(padBar);


            // Safety Reports Logo
            var logoImage = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 18,
                Source = "safety_reports_logo.png",

                // auto margin width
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
            // True when no language is saved, or when the saved value equals English; any other
            // saved value gives false.
            if (Preferences.Get("UserPreferedLanguage", null) == null || (DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get("UserPreferedLanguage", null) != null) && Preferences.Get("UserPreferedLanguage", null) == AppsLanguages.English.ToString())
            {
                return true;
            }

            return false;
        }
    }
}
