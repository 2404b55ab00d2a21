/*
 * Boots the app by registering lazily created singletons with Splat's Locator, initializing the
 * platform library, building the shell, and merging a style dictionary chosen by screen size. It
 * then blocks until an internet check finishes. The Database property opens the local database
 * file on first access and caches it in a static field. When a request is reported unauthorized,
 * UnauthorizedRequestCommand logs the user out, shows an alert and routes to login, using services
 * taken from the Locator.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using PelbeLor.LocalizationResources;
using PelbeLor.Models;
using PelbeLor.Services;
using PelbeLor.Services.Identity;
using PelbeLor.Services.Routing;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using System.Windows.Input;

namespace PelbeLor
{
    public partial class App : Application
	{
        /// <summary>
        /// IsASmallDevice compares these in density-independent units, and both width and height
        /// must be at or below them.
        /// </summary>
        private const int _SmallWidthResolution = 460;
        private const int _SmallHeightResolution = 768;

        private static Database _Database;

        public App()
        {
            // Registration comes first so the services exist before any later step might resolve
            // them.
            InitializeDi();

            Sri.Xamarin.Platform.Init();

            InitializeComponent();
            LoadStyles();
            MainPage = new AppShell();
            // Runs the asynchronous check on the thread pool and blocks the constructor until it
            // completes.
            Task.Run(async () => await Sri.Xamarin.Platform.CheckInternetConnection()).Wait();
        }
        public static Database Database
        {
            get
            {
                if (_Database == null)
                {
                    string dir;
                    string fileName = "ssdb";
                    if (DeviceInfo.Platform == DevicePlatform.iOS)
                    {
                        // On iOS the file sits under Library/Private Documents in the user profile
                        // and gets a .sql suffix.
                        string libraryPath = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                        string folderPath = Path.Combine(libraryPath, "Library", "Private Documents");
                        dir = Path.Combine(folderPath, fileName + ".sql");

                        if (!File.Exists(dir))
                            Directory.CreateDirectory(folderPath);
                    }
                    else
                    {
                        var folderPath = Path.Combine(new[] { Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) });
                        dir = Path.Combine(folderPath, fileName);
                        // When the new location has no file but the package's databases folder has
                        // one, it is moved instead of a new one being created.
                        if (!File.Exists(dir))
                        {
                            var oldDbPath = $"/data/data/{AppInfo.PackageName}/databases/{fileName}";
                            if (File.Exists(oldDbPath))
                                File.Move(oldDbPath, dir);
                        }
                    }

                    _Database = new Database(dir);
                }
                return _Database;
            }
        }
        private void LoadStyles()
        {
            // Only one of the two style dictionaries is merged.
            if (IsASmallDevice())
                dictionary.MergedDictionaries.Add(DevicesStyleSmall.SharedInstance);
            else
                dictionary.MergedDictionaries.Add(DevicesStyleGeneral.SharedInstance);
        }

        private void InitializeDi()
        {
            Locator.CurrentMutable.RegisterLazySingleton(() => new Variables() as IVariables);
            Locator.CurrentMutable.RegisterLazySingleton(() => new RestService(null, UnauthorizedRequestCommand) as IRestService);
            Locator.CurrentMutable.RegisterLazySingleton(() => new ShellRoutingService() as IRoutingService);
            Locator.CurrentMutable.RegisterLazySingleton(() => new IdentityService(null, null, null) as IIdentityService);
            Locator.CurrentMutable.RegisterLazySingleton(() => new DialogService() as IDialogService);
            // The factory runs on first resolution, so FormsUserId is read then and stays fixed in
            // this singleton's parameters.
            Locator.CurrentMutable.RegisterLazySingleton<IAdvertisementProvider>(() => {
                var parameters = Locator.Current.GetService<IRestService>().CreateServiceParameters();

                var variables = Locator.Current.GetService<IVariables>();

                parameters["scanUserId"] = variables.FormsUserId.ToString();
                return new WebServiceAdvertisementProvider(RestService.GetAdsUrl, parameters);
            });
            Locator.CurrentMutable.RegisterLazySingleton(() => new SentryLogger() as ISentryLogger);
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
        public static bool IsASmallDevice()
        {
            var di = DeviceDisplay.MainDisplayInfo;
            var width = di.Width;
            var height = di.Height;
            var density = di.Density;

            // A density of 0 is treated as 1 to avoid division by zero.
            if (density == 0)
                density = 1;

            // Dividing pixels by density gives density-independent units: 1080x2340 at density
            // 2.75 becomes about 393x851, and because 851 exceeds 768 the device is not small.
            width /= density;
            height /= density;
            return (width <= _SmallWidthResolution && height <= _SmallHeightResolution);
        }

        /// <summary>
        /// Each read of this property creates a new Command, and a null parameter falls back to the
        /// session-expired text.
        /// </summary>
        public static ICommand UnauthorizedRequestCommand => new Command<string>(x =>
        {
            if (x == null)
                x = AppResources.LblSessionExpired;
            HandleUnauthorizedRequest(x);
        });

        /// <summary>
        /// The command cannot await this async void method, but inside it logout happens first,
        /// then the alert, then navigation once the alert's task completes.
        /// </summary>
        private static async void HandleUnauthorizedRequest(string message)
        {
            var vars = Locator.Current.GetService<IVariables>();
            vars.Logout();
            await Locator.Current.GetService<IDialogService>().DisplayAlert(AppResources.AlertTitleUnauthorized, message, AppResources.AlertBtnOK);
            await Locator.Current.GetService<IRoutingService>().NavigateTo("///login");
        }
	}
}
