/*
 * Starts the app. It registers lazy singleton services with the Splat locator, initializes the
 * Sri.Xamarin platform, and chooses a data provider from the online status. It then adds a style
 * dictionary sized to the screen, builds the shell and starts version tracking. Each service is
 * created on its first GetService call, so the registrations must exist before SetupDataProvider
 * or any other lookup runs. The command handed to RestService logs the user out, shows an alert
 * and routes back to the login page.
 */
using System;
using System.Net.Http;
using System.Windows.Input;
using Newtonsoft.Json;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Sri.Xamarin;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SafetyJSA
{
    public partial class App : Application
    {
        const int _SmallWidthResolution = 460;
        const int _SmallHeightResolution = 768;

        /// <summary>
        /// A new Command is built on each read of this property, and a null parameter is replaced
        /// by the default session-expired message.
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
        /// The steps run in order: clear the session through Logout, await the alert, and only
        /// after that task completes navigate to the absolute login route.
        /// </summary>
        static async void HandleUnauthorizedRequest(string message)
        {
            Locator.Current.GetService<IVariables>().Logout();
            await Locator.Current.GetService<IDialogService>().DisplayAlert("Unauthorized", message, "OK");
            await Locator.Current.GetService<IRoutingService>().NavigateTo("///login");
        }

        public App()
        {
            // Registration must come first because SetupDataProvider resolves its services through
            // the locator.
            InitializeDi();

            Sri.Xamarin.Platform.Init();

            SetupDataProvider();

            LoadStyles();

            InitializeComponent();

            MainPage = new AppShell();

            VersionTracking.Track();
        }

        void LoadStyles()
        {
            ResourceDictionary styles = DevicesStyleGeneral.SharedInstance;
            // Small devices get DevicesStyleSmall in place of the general dictionary, so exactly
            // one of the two is added.
            if (IsASmallDevice())
            {
                styles = DevicesStyleSmall.SharedInstance;
            }

            Resources.Add(styles);
        }

        void InitializeDi()
        {
            Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() =>
            {
                return new Variables();
            });
            Locator.CurrentMutable.RegisterLazySingleton<IRestService>(() =>
            {
                return new RestService(null, UnauthorizedRequestCommand);
            });
            Locator.CurrentMutable.RegisterLazySingleton<IRoutingService>(() =>
            {
                return new ShellRoutingService();
            });
            Locator.CurrentMutable.RegisterLazySingleton<IIdentityService>(() =>
            {
                return new IdentityService(null, null, null);
            });
            Locator.CurrentMutable.RegisterLazySingleton<IDialogService>(() =>
            {
                return new DialogService();
            });
            Locator.CurrentMutable.RegisterLazySingleton<IFileManager>(() =>
            {
                return new FileManager();
            });
            Locator.CurrentMutable.RegisterLazySingleton<IHtmlToPdfService>(() =>
            {
                // This resolves through Xamarin DependencyService, so the instance is the platform
                // implementation registered there, looked up on first use.
                return DependencyService.Get<IHtmlToPdfService>();
            });
            Locator.CurrentMutable.RegisterLazySingleton<IAdvertisementProvider>(() =>
            {
                // This factory resolves IRestService and IVariables, so those singletons are
                // created before the advertisement provider exists.
                var headers = Locator.Current.GetService<IRestService>().CreateServiceParameters();
                // important to call make sure this is instatiated for 
                Locator.Current.GetService<IVariables>();
                return new WebServiceAdvertisementProvider(RestService.GetAdsUrl, headers);
            });
            Locator.CurrentMutable.RegisterLazySingleton<IMenuItemDatabase>(() =>
            {
                return new SqliteDatabase(GetDatabaseFilePath());
            });
            Locator.CurrentMutable.RegisterLazySingleton<IDataProviderObservable>(() =>
            {
                return new DataProviderObservable();
            });
            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(() =>
            {
                return new SentryLogger();
            });
        }

        /// <summary>
        /// used when the app starts and when the user logs out
        /// </summary>
        public static void SetupDataProvider()
        {
            var dataProvider = Locator.Current.GetService<IDataProviderObservable>();
            var variables = Locator.Current.GetService<IVariables>();
            // The provider is switched only when the current one is not already of the wanted
            // type, so repeated calls keep the existing instance. Any status other than exactly
            // "online", null included, selects a fresh SqliteDatabase at the IFileManager path,
            // separate from the IMenuItemDatabase singleton.
            if (variables.OnlineStatus == "online" && !(dataProvider.CurrentDataProvider is RestService))
            {
                var restService = Locator.Current.GetService<IRestService>();
                dataProvider.SetNewProvider(restService);
            }
            else if (variables.OnlineStatus != "online" &&
                     !(dataProvider.CurrentDataProvider is SqliteDatabase))
            {
                dataProvider.SetNewProvider(new SqliteDatabase(GetDatabaseFilePath()));
            }
        }

        public static string GetDatabaseFilePath()
        {
            return Locator.Current.GetService<IFileManager>().GetDatabaseFilePath();
        }

        public static bool IsASmallDevice()
        {
            DisplayInfo info = DeviceDisplay.MainDisplayInfo;
            var width = (int)info.Width;
            var height = (int)info.Height;
            // Density is used as reported, fractions included. 1080×1920 at density 3 gives 360×640,
            // which is small. 720 wide at density 1.5 gives 480.
            var density = info.Density;

            var logicalScreenWidth = width / density;
            var logicalScreenHeight = height / density;
            // Small means a logical width of at most 460 and a height of at most 768. For example,
            // 1080×2340 at density 2.625 gives about 411×891, which is too tall, so the device is
            // not small.
            return (logicalScreenWidth <= _SmallWidthResolution) && !(logicalScreenHeight > _SmallHeightResolution);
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
    }
}
