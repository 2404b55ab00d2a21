using PelvoLor.Helpers;
using PelvoLor.Models;
using PelvoLor.Services;
using PelvoLor.Services.Dialogs;
using PelvoLor.Services.Identity;
using PelvoLor.Services.Routing;
using Splat;
using Sri.Xamarin;
using Sri.Xamarin.Logging;
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Splat.Locator;

namespace PelvoLor
{
    public partial class App : Application
    {

        private const int _SmallWidthResolution = 460;
        private const int _SmallHeightResolution = 768;
        private static Database _Database;

        public App()
        {
            // Services must be registered before anything below resolves them from the locator.
            InitializeDi();
            Sri.Xamarin.Platform.Init();
            InitializeComponent();

            // Styles are merged after InitializeComponent, because the dictionary field exists
            // only once the XAML has loaded.
            LoadStyles();

            LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo("en"));
            MainPage = new AppShell();

            // Blocks the constructor until the connectivity check finishes, so the app waits on it
            // before startup completes.
            Task.Run(async () =>
            {
                await Sri.Xamarin.Platform.CheckInternetConnection();
            }).Wait();


        }

        /// <summary>
        /// Created on first access, using the database path from the registered IFileManager.
        /// </summary>
        public static Database Database
        {
            get
            {
                if (_Database == null)
                {
                    _Database = new Database(Locator.Current.GetService<IFileManager>().GetDatabaseFilePath());
                }

                return _Database;
            }
        }

        /// <summary>
        /// Returns a new Command on each read; a null parameter falls back to the default
        /// session-expired text.
        /// </summary>
        public static ICommand UnauthorizedRequestCommand => new Command<string>((x) =>
        {
            if (x == null)
            {
                x = "Your session has expired. Please log back in.";
            }
            HandleUnauthorizedRequest(x);
        });

        /// <summary>
        /// Logs out before alerting, then routes to login only after the user dismisses the alert.
        /// </summary>
        private static async void HandleUnauthorizedRequest(string message)
        {
            Locator.Current.GetService<IVariables>().Logout();
            await Locator.Current.GetService<IDialogService>().DisplayAlert("Unauthorized", message, "OK");
            await Locator.Current.GetService<IRoutingService>().NavigateTo("///login");
        }

        private void InitializeDi()
        {
            CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());
            CurrentMutable.RegisterLazySingleton<IFileManager>(() => new FileManager());
            // RestService receives UnauthorizedRequestCommand, so the expired-session flow is
            // reachable from REST calls.
            CurrentMutable.RegisterLazySingleton<IRestService>(() => new RestService(null, UnauthorizedRequestCommand));
            CurrentMutable.RegisterLazySingleton<IRoutingService>(() => new ShellRoutingService());
            CurrentMutable.RegisterLazySingleton<IIdentityService>(() => new IdentityService(null, null, null));
            CurrentMutable.RegisterLazySingleton<IDialogService>(() => new FormsDialogService());
            CurrentMutable.RegisterLazySingleton<ISentryLogger>(() => new SentryLogger());
        }


        private void LoadStyles()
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

        /// <summary>
        /// Compares size in device-independent units, e.g. 1080x1920 pixels at density 3 gives
        /// 360x640, which counts as small.
        /// </summary>
        public static bool IsASmallDevice()
        {
            var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

            var heightPixels = mainDisplayInfo.Height;

            var widthPixels = mainDisplayInfo.Width;

            var density = mainDisplayInfo.Density;

            var w = (int)(widthPixels / density);
            var h = (int)(heightPixels / density);

            // Both dimensions must be within limits; a narrow but tall screen is not small.
            if (w <= _SmallWidthResolution && h <= _SmallHeightResolution)
            {
                return true;
            }

            else
            {
                return false;
            }
        }

        public static Stream Stream { get; set; }

        public static string BaseImageUrl()
        {
#if DEBUG
            return "https://storage-test.example/";
#endif
            return "https://storage.example/";
        }

        public enum Screen
        {
            Twin,
            SinglePortrait,
            SingleLandscape
        }
        public static Screen DeviceScreen
        {
            get
            {
                var height = Math.Max(Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height);
                var width = Math.Min(Xamarin.Forms.Application.Current.MainPage.Width, Xamarin.Forms.Application.Current.MainPage.Height);
                var ratio = height / width;

                //check for Surface duo.
                if (ratio < 1.5)
                {
                    return Screen.Twin;
                }
                else if (Device.RuntimePlatform == Device.Android && UserModel.CurrentUser != null && UserModel.CurrentUser.UserID != 0)
                {
                    if (App.Current.MainPage.Width < 850)
                    {
                        return Screen.SinglePortrait;
                    }
                    else
                    {
                        return Screen.SingleLandscape;
                    }
                }
                return Screen.SinglePortrait;
            }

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
