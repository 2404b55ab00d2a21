/*
 * Holds app-wide settings and session state as properties backed by Xamarin.Essentials
 * Preferences, with the password and tokens kept in SecureStorage instead. Every get reads
 * persisted storage and every set writes it at once, so values survive restarts and are shared by
 * every instance. LoadVariablesAfterSuccessfulLogin copies a user's fields into these properties
 * and Logout resets them. Other members read JobStat and Auth to decide what to do: the header
 * builder, the network check and the file check. It also answers device questions (tablet,
 * Android, screen width, language) and returns platform-specific folder and database paths.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using SafetyInspection.Models;
using SafetyReports.Models;
using Xamarin.Essentials;

namespace SafetyInspection
{
    public class Variables : IVariables
    {

        public string ServerDomain = "http://login.inspectionhub.example";
       
        public string ServerSSLDomain = "https://login.inspectionhub.example";

        /// <summary>
        /// Static initializers read VersionTracking once, when the class is first used. AppVer
        /// substitutes an empty string when the current version is null; AppVersion would then read
        /// just "V ".
        /// </summary>
        public static string AppVersion = "V " + VersionTracking.CurrentVersion;
        public static string AppVer = VersionTracking.CurrentVersion != null ? VersionTracking.CurrentVersion : "";
        public static string BuildVersion = VersionTracking.CurrentBuild;

        //Server Variables
        public string GetServerDomain()
        {
            // Both this and GetSyncDomain return the HTTPS domain; the stored UseSSL and
            // UseSSLSync flags are not consulted here.
            return ServerSSLDomain;
        }
        public string GetSyncDomain()
        {
            return ServerSSLDomain;
        }

        //Device Variables
        public bool IsTablet()
        {
            var idiomType = DeviceInfo.Idiom.ToString();
            var platform = DeviceInfo.Platform.ToString();

            var displayInfo = DeviceDisplay.MainDisplayInfo;

            // The platform name chooses the rule. A platform string of "ipad" is a tablet, Android
            // trusts the reported idiom, and every other platform falls back to screen size.
            switch (platform.ToLower())
            {
                case "ipad":
                    return true;
                case "android":
                    bool isTablet = false;
                    if (idiomType.ToLower() == "tablet" )
                    {
                        isTablet = true;
                    }
                    return isTablet;

                default:
                    // Uses the shorter side in device-independent units. E.g. 1536x2048 px at
                    // density 2 gives 768 and 1024, min 768 >= 460, so tablet; 1080x2340 px at
                    // density 3 gives 360, so not a tablet.
                    return Math.Min((displayInfo.Height / displayInfo.Density), (displayInfo.Width / displayInfo.Density)) >= 460;
            }
        }

        public bool IsEnglish()
        {
            // English is assumed when no language has been stored. Otherwise the stored value must
            // equal AppsLanguages.English.ToString() and the platform must be known, so any other
            // stored language, or an unknown platform with a stored value, gives false.
            if (Preferences.Get("UserPreferedLanguage", null) == null || //slider has not been selected to any other language (non first time user)
               (DeviceInfo.Platform != DevicePlatform.Unknown && Preferences.Get("UserPreferedLanguage", null) != null
               && Preferences.Get("UserPreferedLanguage", null) == AppsLanguages.English.ToString()))               //Selected slider language is set to English
            {
                return true;
            }
            return false;
        }
        
        public bool IsAndroid()
        {
            var platform = DeviceInfo.Platform.ToString();
            // Returns true only when the platform name is "android" in any letter case; anything
            // else, including an empty name, is false.
            if (!String.IsNullOrEmpty(platform))
            {
                switch (platform.ToLower())
                {
                    case "android":
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }
        public string ScreenWidth()
        {
            var displayInfo = DeviceDisplay.MainDisplayInfo;

            // Width in device-independent units, returned as text; GetHeaderAsync parses it back
            // to choose the badge margin. E.g. 1080 px at density 2.75 gives about 392.7.
            return (displayInfo.Width / displayInfo.Density).ToString();
        }

        /// <summary>
        /// Returns false only when the app is in online mode and Connectivity reports no Internet
        /// access; any other JobStat returns true without checking. With displayMsg true the user
        /// is asked whether to go offline. Choosing "Go Offline" stores JobStat "offline" and
        /// switches the bottom tabs to tab 5, but this call still returns false.
        /// </summary>
        public virtual async Task<bool> HasNetwork(bool displayMsg)
        {

            try
            {
                if (JobStat == "online")
                {
                    if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                    {
                        if (displayMsg)
                        {
                            if (await App.Current.MainPage.DisplayAlert(
                                "Limited Network",
                                "We have detected limited network connectivity. In order to continue, please re-establish network connectivity, or switch the app to offline mode to continue.",
                                "Go Offline",
                                "Cancel"))
                            {
                                // Once JobStat is stored as "offline", later HasNetwork calls skip
                                // the connectivity check and return true.
                                JobStat = "offline";
                                AppShell appShell = ((AppShell)Xamarin.Forms.Application.Current.MainPage);
                                SafetyInspection.Views.BottomTabsPage bottomTabsPage = ((SafetyInspection.Views.BottomTabsPage)appShell.CurrentPage);
                                bottomTabsPage.SwitchToTab5();
                            }
                        }
                        return false;
                    }
                    return true;
                }
                return true;


            }catch(Exception ex)
            {
                // Any exception in the try block is reported as having network. That includes one
                // from the alert or from the AppShell and BottomTabsPage casts.
                return true;
            }




        }

        /// <summary>
        /// Always reports a network, without checking connectivity or JobStat.
        /// </summary>
        public bool HasNetworkNoTime()
        {
            return true;
        }


        #region Private Variables
        /// <summary>
        /// Preference and secure-storage keys for the properties below. Changing a key string
        /// orphans the value already stored under the old key, and the property then reads as its
        /// default.
        /// </summary>
        private const string _AccountId = "Inspections_AccountID";
        private const string _IsFree = "Inspections_IsFree";
        private const string _JobStat = "Inspections_online";
        private const string _UserId = "Inspections_Userid";
        private const string _UuId = "Inspections_uuid";
        private const string _UsersLogin = "Inspections_UsersLogin";
        private const string _PassCode = "Inspections_PassCode";
        private const string _UsersEmail = "Inspections_UsersEmail";
        private const string _UsersName = "Inspections_UsersName";
        private const string _UsersHistoryUrl = "Inspections_UsersHistoryUrl";
        private const string _Auth = "Inspections_Auth";
        private const string _AccessToken = "Inspections_AccessToken";
        private const string _RefreshToken = "Inspections_RefreshToken";
        /// <summary>
        /// This key is a single letter without the prefix the other keys share; UserType reads and
        /// writes under it.
        /// </summary>
        private const string _UserType = "f";
        private const string _FirstTimeInspectionItem = "Inspections_FirstTimeInspectionItem";
        private const string _Downloading = "Inspections_Downloading";
        private const string _CurrentJobId = "Inspections_CurrentJobID";
        private const string _CurrentJobName = "Inspections_CurrentJobName";
        private const string _CurrentCompany = "Inspections_CurrentCompany";
        private const string _CurrentCustomerId = "Inspections_CurrentCustomerId";
        private const string _JobOrigId = "Inspections_JobOrigId";
        private const string _CurrentLocation = "Inspections_CurrentLocation";
        private const string _CurrentJobMode = "Inspections_CurrentJobMode";
        private const string _CurrentJobType = "Inspections_CurrentJobType";
        private const string _PerpetualJob = "Inspections_perpetualJob";
        private const string _DueDate = "Inspections_dueDate";
        private const string _CurrentJobScore = "Inspections_CurrentJobScore";
        private const string _CurrentGeoSet = "Inspections_CurrentGeoSet";
        private const string _CurrentWxSet = "Inspections_CurrentWxSet";
        private const string _CurrentSignatureSet = "Inspections_CurrentSignatureSet";
        private const string _CurrentSubContractors = "Inspections_CurrentSubContractors";
        private const string _DBDownload = "Inspections_dbDownload";
        private const string _DBSyncDate = "Inspections_dbSyncDate";
        private const string _AppMode = "Inspections_appMode";
        private const string _ApplePay = "Inspections_applePay";
        private const string _UseSSL = "Inspections_useSSL";
        private const string _UseSSLSync = "Inspections_useSSLSync";
        private const string _AutoCropPhotos = "Inspections_AutoCropPhotos";
        private const string _PhotoGalleryEnabled = "Inspections_PhotoGallery";
        /// <summary>
        /// The key doubles as the getter's default, so BackGroundColor reads "ORANGE" until
        /// something is set.
        /// </summary>
        private const string _BackGroundColor = "ORANGE";
        private const string _SessionToken = "Inspections_SessionToken";

        private const string _IsESHValvoTo = "Inspections_IsESHValvoTo";

        private const string _CurrentPlanName = "Inspections_CurrentPlanName";
        #endregion

        public string BackGroundColor
        {
            get => Preferences.Get(_BackGroundColor, _BackGroundColor);
            set => Preferences.Set(_BackGroundColor, value);
        }



        //Variables Region
        public string JobStat
        {
            // Unset reads "online". GetHeaderAsync and CheckFile treat any value other than the
            // exact lowercase "online" as offline, and HasNetwork skips its check for such values.
            get => Preferences.Get(_JobStat, "online");
            set => Preferences.Set(_JobStat, value);
        }
        public string UUID
        {
            get => Preferences.Get(_UuId, "");
            set => Preferences.Set(_UuId, value);    
        }
        public string Userid
        {
            // Stored as text, with "0" as the unset value, the same value Logout writes.
            get => Preferences.Get(_UserId, "0");
            set => Preferences.Set(_UserId, value);  
        }
        public string UserType
        {
            get => Preferences.Get(_UserType, "");
            set => Preferences.Set(_UserType, value);    
        }
        public string UsersEmail
        {
            get => Preferences.Get(_UsersEmail, "");
            set => Preferences.Set(_UsersEmail, value);
        }
        public string UsersLogin
        {
            get => Preferences.Get(_UsersLogin, "");
            set => Preferences.Set(_UsersLogin, value);
        }
        public string UsersName
        {
            get => Preferences.Get(_UsersName, "");
            set => Preferences.Set(_UsersName, value);
        }
        public string UsersHistoryUrl
        {
            get => Preferences.Get(_UsersHistoryUrl, "");
            set => Preferences.Set(_UsersHistoryUrl, value);
        }
        public string PassCode
        {
            // Kept in SecureStorage through GetSecureValue and SetSecureValue rather than
            // Preferences, so each read and write blocks on the secure store.
            get => GetSecureValue(_PassCode, "");
            set => SetSecureValue(_PassCode, value);
        }
        public int Auth
        {
            // 1 after LoadVariablesAfterSuccessfulLogin, 0 after Logout or when unset;
            // GetHeaderAsync shows the pending-job badge only when it is 1.
            get => Preferences.Get(_Auth, 0);
            set => Preferences.Set(_Auth, value);
        }
        public int AccountID
        {
            // Unset reads 0, while Logout writes -1, so a never-set account and a logged-out one
            // can be told apart.
            get => Preferences.Get(_AccountId, 0);
            set => Preferences.Set(_AccountId, value);
        }
        public bool IsFree
        {
            get => Preferences.Get(_IsFree, true);
            set => Preferences.Set(_IsFree, value);
        }
        public int FirstTimeInspectionItem
        {
            get => Preferences.Get(_FirstTimeInspectionItem, 0);
            set => Preferences.Set(_FirstTimeInspectionItem, value);
        }
        public int Downloading
        {
            get => Preferences.Get(_Downloading, 0);
            set => Preferences.Set(_Downloading, value);
        }

        public string AccessToken
        {
            get => GetSecureValue(_AccessToken, "");
            set => SetSecureValue(_AccessToken, value);
        }

        public string RefreshToken
        {
            get => GetSecureValue(_RefreshToken, "");
            set => SetSecureValue(_RefreshToken, value);
        }

        /// <summary>
        /// Reads the secure value synchronously by blocking on the async call. When SecureStorage
        /// has nothing but a plain preference exists under the same key, that value is moved:
        /// copied into SecureStorage and, via SetSecureValue, removed from Preferences, so the move
        /// happens at most once. E.g. an old plain "Inspections_AccessToken" entry is returned on
        /// first read and afterwards comes only from SecureStorage.
        /// </summary>
        private static string GetSecureValue(string key, string defaultValue)
        {
            string value = SecureStorage.GetAsync(key).GetAwaiter().GetResult();
            if (value == null && Preferences.ContainsKey(key))
            {
                value = Preferences.Get(key, defaultValue);
                SetSecureValue(key, value);
            }
            // A missing value yields defaultValue, which is null for SessionToken and an empty
            // string for the other callers.
            return value ?? defaultValue;
        }

        /// <summary>
        /// Null removes the secure entry instead of storing it, which is how Logout clears
        /// SessionToken; an empty string is stored as a real value.
        /// </summary>
        private static void SetSecureValue(string key, string value)
        {
            if (value == null)
            {
                SecureStorage.Remove(key);
            }
            else
            {
                SecureStorage.SetAsync(key, value).GetAwaiter().GetResult();
            }
            // The plain preference is always dropped, so GetSecureValue cannot later migrate a
            // stale plain copy back over a removed or newer secure value.
            Preferences.Remove(key);
        }

        public string CurrentJobId
        {
            // Job fields default to "0" for ids and "none" for names;
            // LoadVariablesAfterSuccessfulLogin resets CurrentJobId to "0".
            get => Preferences.Get(_CurrentJobId, "0");
            set => Preferences.Set(_CurrentJobId, value);
        }
        public string CurrentJobName
        {
            get => Preferences.Get(_CurrentJobName, "none");
            set => Preferences.Set(_CurrentJobName, value);
        }
        public string CurrentCompany
        {
            get => Preferences.Get(_CurrentCompany, "none");
            set => Preferences.Set(_CurrentCompany, value);
        }
        public string CurrentCustomerId
        {
            get => Preferences.Get(_CurrentCustomerId, "0");
            set => Preferences.Set(_CurrentCustomerId, value);
        }
        public string JobOrigId
        {
            get => Preferences.Get(_JobOrigId, "0");
            set => Preferences.Set(_JobOrigId, value);
        }
        public string CurrentLocation
        {
            get => Preferences.Get(_CurrentLocation, "none");
            set => Preferences.Set(_CurrentLocation, value);
        }
        public string CurrentJobMode
        {
            get => Preferences.Get(_CurrentJobMode, "0");
            set => Preferences.Set(_CurrentJobMode, value);
        }
        public int CurrentJobType
        {
            get => Preferences.Get(_CurrentJobType, 1);
            set => Preferences.Set(_CurrentJobType, value);
        }
        public string PerpetualJob
        {
            get => Preferences.Get(_PerpetualJob, "N");
            set => Preferences.Set(_PerpetualJob, value);
        }
        public string DueDate
        {
            get => Preferences.Get(_DueDate, "");
            set => Preferences.Set(_DueDate, value);
        }
        public string CurrentJobScore
        {
            get => Preferences.Get(_CurrentJobScore, "0");
            set => Preferences.Set(_CurrentJobScore, value);
        }
        public string CurrentGeoSet
        {
            get => Preferences.Get(_CurrentGeoSet, "0");
            set => Preferences.Set(_CurrentGeoSet, value);
        }
        public string CurrentWxSet
        {
            get => Preferences.Get(_CurrentWxSet, "0");
            set => Preferences.Set(_CurrentWxSet, value);
        }
        public string CurrentSignatureSet
        {
            get => Preferences.Get(_CurrentSignatureSet, "0");
            set => Preferences.Set(_CurrentSignatureSet, value);
        }
        public string CurrentSubContractors
        {
            get => Preferences.Get(_CurrentSubContractors, "0");
            set => Preferences.Set(_CurrentSubContractors, value);
        }
        public string DBDownload
        {
            get => Preferences.Get(_DBDownload, "");
            set => Preferences.Set(_DBDownload, value);
        }
        public string DBSyncDate
        {
            get => Preferences.Get(_DBSyncDate, "");
            set => Preferences.Set(_DBSyncDate, value);
        }
        public string AppMode
        {
            // Unset reads "F"; login overwrites it with the user's Mode.
            get => Preferences.Get(_AppMode, "F");
            set => Preferences.Set(_AppMode, value);
        }
        public string ApplePay
        {
            get => Preferences.Get(_ApplePay, "0");
            set => Preferences.Set(_ApplePay, value);
        }
        public string UseSSL
        {
            get => Preferences.Get(_UseSSL, "N");
            set => Preferences.Set(_UseSSL, value);
        }
        public string UseSSLSync
        {
            get => Preferences.Get(_UseSSLSync, "N"); 
            set => Preferences.Set(_UseSSLSync, value); 
        }

        public string CurrentPlanName
        {
            get => Preferences.Get(_CurrentPlanName, "");
            set => Preferences.Set(_CurrentPlanName, value);
        }
           
        public string SelectedCatId
        {
            // The key is a literal rather than one of the constants above. The default "0~0" keeps
            // a two-part, tilde-separated form.
            get => Preferences.Get("SelectedCatId", "0~0");
            set => Preferences.Set("SelectedCatId", value);
        }
        public string AutoCropPhotos
        {
            get => Preferences.Get(_AutoCropPhotos, "N");
            set => Preferences.Set(_AutoCropPhotos, value);
        }

        public bool PhotoGalleryEnabled
        {
            get => Preferences.Get(_PhotoGalleryEnabled, false);
            set => Preferences.Set(_PhotoGalleryEnabled, value);
        }

        public string SessionToken
        {
            // The default is null, so an unset or cleared token reads as null rather than an empty
            // string.
            get => GetSecureValue(_SessionToken, null);
            set => SetSecureValue(_SessionToken, value);
        }

        public bool IsValvoToEHS
        {
            get => Preferences.Get(_IsESHValvoTo, false);
            set => Preferences.Set(_IsESHValvoTo, value);
        }

        public int SelectedApp
        {
            get
            {
                // Read-only and not persisted; always the integer form of Apps.Inspections
                // obtained through GetInt.
                return (Apps.Inspections).GetInt();
            }
        }

        #region Shared Methods

        /// <summary>
        /// Builds the page header as a vertical stack of two parts: a grid with the title centred
        /// between two star columns, then a logo image. An optional pending-job badge sits in the
        /// grid's right column. It appears only when Auth is 1, JobStat is "online" and the local
        /// jobs table has rows with u = 'Y', and its number is that row count.
        /// </summary>
        public virtual async Task<Xamarin.Forms.StackLayout> GetHeaderAsync()
        {
            var s1 = new Xamarin.Forms.StackLayout();
            s1.Orientation = Xamarin.Forms.StackOrientation.Vertical;
            s1.Spacing = 0;
            s1.BackgroundColor = Xamarin.Forms.Color.FromHex("#4a4a4a");

            var grid = new Xamarin.Forms.Grid();

            // Right padding differs by platform, 60 on iOS and 65 elsewhere, which shifts the
            // centred title left.
            if (Xamarin.Essentials.DeviceInfo.Platform.ToString() == "iOS")
            {
                grid.Padding = new Xamarin.Forms.Thickness(0, 0, 60, 0);
            }
            else
            {
                grid.Padding = new Xamarin.Forms.Thickness(0, 0, 65, 0);
            }

            grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition());
            // The Star-Auto-Star columns keep the title in column 1 centred; the badge's circle
            // image and count label share column 2.
            grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition
            {
                Width = Xamarin.Forms.GridLength.Star
            });
            grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition
            {
                Width = Xamarin.Forms.GridLength.Auto
            });
            grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition
            {
                Width = Xamarin.Forms.GridLength.Star
            });

            var l1 = new Xamarin.Forms.Label();
            l1.Text = "Inspection App";

            if (Xamarin.Essentials.DeviceInfo.Platform.ToString() == "iOS")
            {
                grid.Margin = new Xamarin.Forms.Thickness(0, 0, 0, 0);
            }
            else
            {
                grid.Margin = new Xamarin.Forms.Thickness(0, 0, 10, 0);
            }

            l1.TextColor = Xamarin.Forms.Color.White;
            l1.FontAttributes = Xamarin.Forms.FontAttributes.Bold;
            l1.FontSize = 18;
            if (IsTablet())
            {
                l1.FontSize = 20;
            }
            l1.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
            grid.Children.Add(l1, 1, 0);

            if (Auth == 1)
            {
                string sql = "SELECT * FROM jobs WHERE u = 'Y'";
                // Awaited database query; the number of matching rows becomes the badge text,
                // padded with spaces, so 3 rows show " 3 ".
                var res = await App.Database.QueryJobsTable(sql);

                if (res.Count > 0 && JobStat == "online")
                {
                    var i1 = new Xamarin.Forms.Image();
                    i1.Source = "jobscircle.png";
                    grid.Children.Add(i1, 2, 0);

                    var l2 = new Xamarin.Forms.Label();
                    l2.Text = " " + res.Count.ToString() + " ";
                    l2.BackgroundColor = Xamarin.Forms.Color.Transparent;
                    l2.TextColor = Xamarin.Forms.Color.Red;
                    l2.HorizontalOptions = Xamarin.Forms.LayoutOptions.End;
                    // Tablets right-align the circle and use a fixed label margin. Phones pick the
                    // right margin by width: a 392-unit screen takes 30, a 360-unit screen takes
                    // 21.
                    if (IsTablet())
                    {
                        i1.HorizontalOptions = Xamarin.Forms.LayoutOptions.End;
                        l2.FontSize = 18;
                        l2.Margin = new Xamarin.Forms.Thickness(0, 2, 5, 0);
                    }
                    else
                    {
                        l2.FontSize = 13;
                        if (double.Parse(ScreenWidth()) > 380)
                        {
                            l2.Margin = new Xamarin.Forms.Thickness(0, 5, 30, 0);
                        }
                        else
                        {
                            l2.Margin = new Xamarin.Forms.Thickness(0, 5, 21, 0);
                        }
                    }

                    // Tapping the count sets LoginPage.ShowSync and switches to tab 5, the same
                    // tab HasNetwork opens when going offline.
                    l2.GestureRecognizers.Add(new Xamarin.Forms.TapGestureRecognizer
                    {
                        Command = new Xamarin.Forms.Command(() =>
                        {
                            SafetyInspection.Views.LoginPage.ShowSync = true;
                            AppShell appShell = ((AppShell)Xamarin.Forms.Application.Current.MainPage);
                            SafetyInspection.Views.BottomTabsPage bottomTabsPage = ((SafetyInspection.Views.BottomTabsPage)appShell.CurrentPage);
                            bottomTabsPage.SwitchToTab5();
                        })
                    });


                    grid.Children.Add(l2, 2, 0);
                }
            }

            s1.Children.Add(grid);

            var i2 = new Xamarin.Forms.Image();
            i2.HorizontalOptions = Xamarin.Forms.LayoutOptions.Center;
            i2.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
            i2.HeightRequest = 18; ;
            if (IsTablet())
            {
                i2.HeightRequest = 25;
            }
            // The logo colour signals mode: the red variant is shown for any JobStat other than
            // "online".
            if (JobStat == "online")
            {
                i2.Source = "safety_reports_logo.png";
            }
            else
            {
                i2.Source = "safety_reports_logo_red.png";
            }

            if (Xamarin.Essentials.DeviceInfo.Platform.ToString() == "iOS")
            {
                i2.Margin = new Xamarin.Forms.Thickness(0, 0, 60, 0);
            }
            else
            {
                i2.Margin = new Xamarin.Forms.Thickness(0, 0, 75, 0);
            }

            s1.Children.Add(i2);

            return s1;
        }

        /// <summary>
        /// Returns a path ending in '/', and creates the folder if it is missing. On iOS this is
        /// Documents under the user profile. On other platforms it is the app_appdata folder
        /// in the app's private data folder.
        /// </summary>
        public string GetFolderPath()
        {
            string libFolder = "";


            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
            {
                libFolder = System.IO.Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Documents");

                if (!System.IO.Directory.Exists(libFolder))
                {
                    System.IO.Directory.CreateDirectory(libFolder);
                }
                // The slash is appended after the directory check, so callers can append a file
                // name directly.
                libFolder = libFolder + "/";

            }
            else
            {
                libFolder = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "app_appdata") + "/";

                if (!System.IO.Directory.Exists(libFolder))
                {
                    System.IO.Directory.CreateDirectory(libFolder);
                }
            }

            return libFolder;

        }

        /// <summary>
        /// Only builds the path: unlike GetFolderPath it creates no folder, and only the non-iOS
        /// path ends in '/'.
        /// </summary>
        public string GetDatabasePath()
        {
            string inspdbFullPath = "";


            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
            {

                inspdbFullPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
            }
            else
            {
                inspdbFullPath = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.AppDataDirectory, "databases") + "/";
            }

            return inspdbFullPath;
        }

        public string GetDatabaseFileName()
        {

            string inspdbName = "";

            // The file name also differs by platform, "jsdb2.sql" on iOS and "jsdb2" elsewhere, so
            // pair it with GetDatabasePath on the same device.
            if (Xamarin.Essentials.DeviceInfo.Platform == Xamarin.Essentials.DevicePlatform.iOS)
            {
                inspdbName = "jsdb2.sql";
            }
            else
            {
                inspdbName = "jsdb2";

            }

            return inspdbName;
        }

        /// <summary>
        /// Returns an empty string when the file is reachable and a message otherwise. Online, url
        /// is probed with an HTTP HEAD request, and a WebException's message is returned, e.g. for
        /// a 404 status. Offline, url is treated as a local file path, and a missing file gives
        /// "Photo not found".
        /// </summary>
        public string CheckFile(string url)
        {
            string file_status = "";

            if (JobStat == "online")
            {

                HttpWebResponse response = null;

                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";

                try
                {
                    // Synchronous call that blocks the caller until the server answers or the
                    // request fails.
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex)
                {
                    // Error
                    file_status = ex.Message;
                }
                finally
                {
                    // Only a successful request assigns response, so this releases its connection
                    // after a HEAD that succeeded; on failure there is nothing to close.
                    if (response != null)
                        response.Close();
                }


            }
            else
            {

                if (!File.Exists(url))
                {
                    file_status = "Photo not found";
                }
            }
            return file_status;
        }

        /// <summary>
        /// Stores the login result in the persisted properties; the password goes to SecureStorage
        /// through PassCode. Int32.Parse throws on a non-numeric AccountId, and the properties
        /// already assigned above it stay stored.
        /// </summary>
        public void LoadVariablesAfterSuccessfulLogin(InspUser user, string email, string password, bool isPhotoGalleryEnabled, string sessionToken)
        {
            UsersLogin = email;
            PassCode =  password;
            Auth = 1;
            UUID = user.UUID;
            Userid = user.UserId;
            UserType = user.Type;
            AccountID = Int32.Parse(user.AccountId);
            IsFree = user.IsFree;
            UsersName = user.Name;
            AppMode = user.Mode;
            UseSSL = user.SSL;
            UseSSLSync = user.SSLS;
            ApplePay = user.ApplePay;
            // Resetting CurrentJobId to "0" clears any previously selected job.
            CurrentJobId = "0";
            PhotoGalleryEnabled = isPhotoGalleryEnabled;
            SessionToken = sessionToken;
        }

        /// <summary>
        /// Clears session state. Auth 0 hides the header badge, and the password and tokens are
        /// overwritten with empty strings. SessionToken is removed entirely, because SetSecureValue
        /// treats null as delete. Job settings such as CurrentJobId, and JobStat, are left as they
        /// are.
        /// </summary>
        public void Logout()
        {
            Auth = 0;
            AccountID = -1;
            Userid = "0";
            Userid = "0";
            UUID = "xxxxxx";
            UsersLogin = "";
            PassCode = "";
            UsersEmail = "";
            UsersName = "";
            RefreshToken = "";
            AccessToken = "";
            SessionToken = null;
        }

        #endregion

    }
}
