using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sri.Xamarin;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using SafetyTraining.Services;
using Sri.Xamarin.Logging;
using Splat;
using Xamarin.Essentials;

namespace SafetyTraining
{
    public partial class App : Xamarin.Forms.Application
    {
        private const int _SmallWidthResolution = 460;
        private const int _SmallHeightResolution = 768;

        public App()
        {
            // need this guy to be set before any of these DependencyResolverMixins.GetService 
            InitializeDi();

            Sri.Xamarin.Platform.Init();

            // Resolves services through Locator, so it must run after InitializeDi.
            SetupDataProvider();

            LoadStyles();

            InitializeComponent();       

            MainPage = new AppShell();
        }

        public ICommand UnauthorizedRequestCommand
        {
            get
            {
                // Each access creates a new Command; RestService keeps the one it was given at
                // construction.
                return new Command<string>(x =>
                {
                    // A null message falls back to the session-expired text.
                    x = x ?? "Your session has expired. Please log back in.";
                    HandleUnauthorizedRequest(x);
                });
            }
        }

        /// <summary>
        /// Being async void, exceptions here never reach the command's caller. Logout runs first,
        /// so the session is cleared even if the alert or navigation fails.
        /// </summary>
        private async void HandleUnauthorizedRequest(string message)
        {
            var variables = Locator.Current.GetService<IVariables>();
            variables.Logout();

            await Locator.Current.GetService<IDialogService>().DisplayAlert("Unauthorized", message, "OK");
            // The leading "///" makes this an absolute Shell route, replacing the navigation stack
            // instead of pushing onto it.
            await Locator.Current.GetService<IRoutingService>().NavigateTo("///login");
        }

        private void LoadStyles()
        {
            ResourceDictionary resourceDictionary = DevicesStyleGeneral.SharedInstance;
            if (IsASmallDevice())
            {
                resourceDictionary = DevicesStyleSmall.SharedInstance;
            }
            Resources.Add(resourceDictionary);
        }

        private void InitializeDi()
        {
            // Lazy singletons run their factories on first GetService, not here, so the order of
            // registration does not matter.
            Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());

            Locator.CurrentMutable.RegisterLazySingleton<IRestService>(() =>
            {
                return new RestService(null, UnauthorizedRequestCommand);
            });

            Locator.CurrentMutable.RegisterLazySingleton<IRoutingService>(() => new ShellRoutingService());

            Locator.CurrentMutable.RegisterLazySingleton<IIdentityService>(() =>
            {
                return new IdentityService(null, null, null);
            });

            Locator.CurrentMutable.RegisterLazySingleton<IDialogService>(() => new DialogService());

            Locator.CurrentMutable.RegisterLazySingleton<IFileManager>(() => new FileManager());

            Locator.CurrentMutable.RegisterLazySingleton<IAdvertisementProvider>(() => {
                var parameters = Locator.Current.GetService<IRestService>().CreateServiceParameters();
                var variables = Locator.Current.GetService<IVariables>();

                return new WebServiceAdvertisementProvider(RestService.GetAdsUrl, parameters);
            });

            Locator.CurrentMutable.RegisterLazySingleton<IMenuItemDatabase>(() => new SqliteDatabase(GetDatabaseFilePath()));

            Locator.CurrentMutable.RegisterLazySingleton<IDataProviderObservable>(() =>
            {
                return new DataProviderObservable();
            });


            Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(() => new SentryLogger());
        }

        public static void SetupDataProvider()
        {
            IDataProviderObservable dataProvider = Locator.Current.GetService<IDataProviderObservable>();
            IVariables variablesManager = Locator.Current.GetService<IVariables>();

            // A provider is only replaced when its type differs from the one the status calls for,
            // so calling this again keeps the current instance. Any status other than exactly
            // "online", null included, selects the offline database.
            if (variablesManager.OnlineStatus == "online" && !(dataProvider.CurrentDataProvider is RestService))
            {
                var service = Locator.Current.GetService<IRestService>();
                dataProvider.SetNewProvider(service);
            }
            else if (variablesManager.OnlineStatus != "online" && !(dataProvider.CurrentDataProvider is SqliteDatabase))
            {
                // Builds its own SqliteDatabase rather than resolving the registered
                // IMenuItemDatabase singleton, so the two are separate instances on the same file
                // path.
                dataProvider.SetNewProvider(new SqliteDatabase(GetDatabaseFilePath()));
            }
        }

        public static string GetDatabaseFilePath()
        {
            return Locator.Current.GetService<IFileManager>().GetDatabaseFilePath();
        }

        public static bool IsASmallDevice()
        {
            // https://developer.xamarin.com/api/type/Xamarin.Essentials.DeviceDisplay/
            var displayInfo = DeviceDisplay.MainDisplayInfo;
            var width = (int)(displayInfo.Width);
            var height = (int)(displayInfo.Height);
            var density = (int)(displayInfo.Density);

            // Converts pixels to device-independent units. For example, 1080×1920 at density 3
            // gives 360×640, which is within 460×768, so the device counts as small.
            var widthResolution = width / density;
            var heightResolution = height / density;

            // Both dimensions must be within the limits; a narrow but tall screen gets the general
            // styles.
            bool isSmallDevice = (widthResolution <= _SmallWidthResolution)
                                && heightResolution <= _SmallHeightResolution;

            return isSmallDevice;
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
