/*
 * Sets up the app by registering lazily created services with Splat's locator, initializing the
 * Sri.Xamarin platform in offline mode, choosing a style dictionary by screen size and showing the
 * shell. The services must be registered first, because later steps resolve them through the
 * locator. The shared Database is opened on its first read, with its folder created when the file
 * is missing. Unauthorized responses reach UnauthorizedRequestCommand, which logs out, shows an
 * alert and navigates to login.
 */
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Identity;
using SafetyInspection.Services.Routing;
using Sri.Xamarin;
using Sri.Xamarin.Logging;
using System;
using System.IO;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {

        /// <summary>
        /// Sizes in device-independent units; a device is small only when both width and height are
        /// within these limits.
        /// </summary>
        const int _SmallWidthResolution = 480;
        const int _SmallHeightResolution = 768;
        static Database _Database;

        /// <summary>
        /// Created on the first read and reused afterwards; it resolves IVariables, so it only
        /// works after InitializeDi has run.
        /// </summary>
        public static Database Database
        {
            get
            {
                if (_Database == null)
                {
                    var vars = Splat.Locator.Current.GetService<IVariables>();
                    // iOS joins the path with Path.Combine, but the other branch concatenates
                    // strings directly, so there the returned folder path must end with a
                    // separator.
                    if (DeviceInfo.Platform.ToString() == "iOS")
                    {
                        if (File.Exists(Path.Combine(vars.GetDatabasePath(), vars.GetDatabaseFileName())))
                        {
                            _Database = new Database(Path.Combine(vars.GetDatabasePath(), vars.GetDatabaseFileName()));
                        }
                        else
                        {
                            // Makes sure the folder exists before Database opens a new file inside
                            // it; the call succeeds if the folder is already there.
                            Directory.CreateDirectory(vars.GetDatabasePath());
                            _Database = new Database(Path.Combine(vars.GetDatabasePath(), vars.GetDatabaseFileName()));
                        }
                    }
                    else
                    {
                        if (File.Exists(vars.GetDatabasePath() + vars.GetDatabaseFileName()))
                        {
                            _Database = new Database(vars.GetDatabasePath() + vars.GetDatabaseFileName());
                        }
                        else
                        {
                            Directory.CreateDirectory(vars.GetDatabasePath());
                            _Database = new Database(vars.GetDatabasePath() + vars.GetDatabaseFileName());
                        }
                    }
                }
                return _Database;
            }
        }



        public App()
        {
            // Registration comes first so anything resolved during the later steps can find its
            // service.
            InitializeDi();
            Sri.Xamarin.Platform.Init();
            Sri.Xamarin.Platform.ShouldBeAvailableOffline = true;
            InitializeComponent();
            LoadStyles();
            MainPage = new AppShell();
        }

        /// <summary>
        /// Each read of this property builds a new Command. A null argument is replaced with the
        /// default session-expired message.
        /// </summary>
        public static ICommand UnauthorizedRequestCommand => new Command<string>(x =>
        {
            if (x == null)
            {
                x = "Your session has expired. Please log back in.";
            }

            HandleUnauthorizedRequest(x);
        });

        /// <summary>
        /// Logout runs before the alert and navigation, so the tokens are cleared even while the
        /// dialog is still open.
        /// </summary>
        private static async void HandleUnauthorizedRequest(string message)
        {
            // unauthorized - show a message, clear auth tokens
            Splat.Locator.Current.GetService<IVariables>().Logout();
            await Splat.Locator.Current.GetService<IDialogService>().DisplayAlert("Unauthorized", message, "OK");
            await Splat.Locator.Current.GetService<IRoutingService>().NavigateTo("login");
        }

        void InitializeDi()
        {
            Splat.Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());
            // RestService gets the unauthorized command so it can start the logout flow; nothing
            // is built until its first resolve.
            Splat.Locator.CurrentMutable.RegisterLazySingleton<IRestService>(() => new RestService(null, UnauthorizedRequestCommand));
            Splat.Locator.CurrentMutable.RegisterLazySingleton<IRoutingService>(() => new ShellRoutingService());
            Splat.Locator.CurrentMutable.RegisterLazySingleton<IIdentityService>(() => new IdentityService(null, null, null));
            Splat.Locator.CurrentMutable.RegisterLazySingleton<IDialogService>(() => new FormsDialogService());
            Splat.Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(() => new SentryLogger());
        }

        /// <summary>
        /// dictionary comes from the XAML, so this must run after InitializeComponent has created
        /// it.
        /// </summary>
        void LoadStyles()
        {
            if (IsASmallDevice())
            {
                dictionary.MergedDictionaries.Add(DevicesStyleSmall.SharedInstance);
            }
            else
            {
                dictionary.MergedDictionaries.Add(DevicesStyleGeneral.SharedInstance);
            }
        }

        public static bool IsASmallDevice()
        {
            DisplayInfo mainDisplayInfo = DeviceDisplay.MainDisplayInfo;
            int width = (int)mainDisplayInfo.Width;
            int height = (int)mainDisplayInfo.Height;
            double density = mainDisplayInfo.Density;
            // Converts pixels to device-independent units. Example: 1080 px wide at density 3
            // gives 360, which is at most 480. Density keeps its fractional part, so 2.75 and
            // values below 1 are used as reported.
            int Screenwidth = (int)(width / density);
            height = (int)(height / density);

            // Example: 1080x2340 px at density 3 gives 360x780; the height is over 768, so this is
            // not a small device.
            bool IsASmallDevice = false;
            if (Screenwidth <= _SmallWidthResolution && height <= _SmallHeightResolution)
            {
                IsASmallDevice = true;
            }

            return IsASmallDevice;
        }

        /// <summary>
        /// The lifecycle hooks are empty; no state is saved or restored on sleep or resume.
        /// </summary>
        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
