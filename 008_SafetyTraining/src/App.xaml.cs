/*
 * Sets up the application at startup. It registers the services as lazy singletons in the Splat
 * locator, initializes the platform and chooses the data provider from the online status. It then
 * loads the style dictionary and builds the header styles and views in code before showing the
 * shell. The order matters: every GetService call relies on the registrations already being in
 * place. The static unauthorized-request command connects the REST layer back to the app, so that
 * a rejected request logs the user out and returns them to login.
 */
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
using SafetyTraining.Converters;

namespace SafetyTraining
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// These limits are in device-independent units. A device counts as small only when both
        /// its width and its height are at or under these limits.
        /// </summary>
        private const int _SmallWidthResolution = 460;
        private const int _SmallHeightResolution = 768;

        public App()
        {
            // need this guy to be set before any of these DependencyResolverMixins.GetService 
            InitializeDi();

            Sri.Xamarin.Platform.Init();

            // Runs after InitializeDi because it resolves IDataProviderObservable and IVariables,
            // and it runs before any page is shown.
            SetupDataProvider();

            LoadStyles();

            InitializeComponent();       

            MainPage = new AppShell();
        }

        /// <summary>
        /// Each read builds a new Command. A null parameter is replaced with the default
        /// session-expired text.
        /// </summary>
        public static ICommand UnauthorizedRequestCommand
        {
            get
            {
                return new Command<string>(x =>
                {
                    x = x ?? "Your session has expired. Please log back in.";
                    HandleUnauthorizedRequest(x);
                });
            }
        }

        /// <summary>
        /// Because this is async void, exceptions cannot be observed by the caller. Logout runs
        /// before the alert so the session is already cleared. The route "///login" is an absolute
        /// Shell route, which replaces the navigation stack.
        /// </summary>
        private static async void HandleUnauthorizedRequest(string message)
        {
            var variables = Locator.Current.GetService<IVariables>();
            variables.Logout();

            await Locator.Current.GetService<IDialogService>().DisplayAlert("Unauthorized", message, "OK");
            await Locator.Current.GetService<IRoutingService>().NavigateTo("///login");
        }

        private void LoadStyles()
        {
            ResourceDictionary resourceDictionary = DevicesStyleGeneral.SharedInstance;
            if (IsASmallDevice())
            {
                // The module has one style dictionary; small devices get the same one.
                resourceDictionary = DevicesStyleGeneral.SharedInstance;
            }
            Resources.Add(resourceDictionary);
        }

        private void InitializeDi()
        {
            // Each factory runs only on the first GetService call for its interface.
            Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());

            Locator.CurrentMutable.RegisterLazySingleton<IRestService>(() =>
            {
                // RestService is given UnauthorizedRequestCommand, which is how a rejected request
                // starts the logout flow.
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
                // Resolving IRestService here means that creating the ad provider also creates the
                // REST singleton if it does not exist yet.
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

            // Only the exact string "online" selects REST, and any other value, including null,
            // selects SQLite. The provider is swapped only when the current one has the wrong
            // type, so repeated calls with the same status do nothing. For example, if the status
            // is "offline" and the current provider is RestService, the provider changes to
            // SQLite.
            if (variablesManager.OnlineStatus == "online" && !(dataProvider.CurrentDataProvider is RestService))
            {
                var service = Locator.Current.GetService<IRestService>();
                dataProvider.SetNewProvider(service);
            }
            else if (variablesManager.OnlineStatus != "online" && !(dataProvider.CurrentDataProvider is SqliteDatabase))
            {
                // This creates a new SqliteDatabase on the same file instead of using the
                // registered IMenuItemDatabase instance.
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
            // The (int) cast drops the fractional part. For example, 1080×1920 at density 3 gives
            // 360×640, which is within both limits, so the device is treated as small.
            var width = (int)(displayInfo.Width);
            var height = (int)(displayInfo.Height);
            var density = displayInfo.Density;

            var widthResolution = width / density;
            var heightResolution = height / density;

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

        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.EnableAccessibilityScalingForNamedFontSizesProperty, false);

            Resources.Add("AppTitle", "Training App");
            Resources.Add("LeftMenuBgColor", Color.FromHex("#4a4a4a"));

            var headerPadding = new OnPlatform<Thickness>
            {
                Platforms =
                {
                    new On { Platform = new[] { Device.iOS }, Value = new Thickness(0, 0, 0, 10) },
                    new On { Platform = new[] { Device.Android }, Value = new Thickness(0, 0, 0, 0) }
                }
            };
            var headerStackLayout = new Style(typeof(StackLayout));
            headerStackLayout.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#4a4a4a") });
            headerStackLayout.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            headerStackLayout.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = (Thickness)headerPadding });
            Resources.Add("HeaderStackLayout", headerStackLayout);

            var headerLabel = new Style(typeof(Label));
            headerLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            headerLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            headerLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            Resources.Add("HeaderLabel", headerLabel);

            var headerImage = new Style(typeof(Image));
            headerImage.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = (double)new OnIdiom<double> { Phone = 17d, Tablet = 25d } });
            headerImage.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerImage.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("HeaderImage", headerImage);

            var starFour = new GridLength(4, GridUnitType.Star);
            var subPageSpacing = new OnIdiom<double> { Phone = 6d, Tablet = 0d };
            var subPagePhoneWidth = new OnPlatform<GridLength>
            {
                Platforms =
                {
                    new On { Platform = new[] { Device.Android }, Value = new GridLength(4, GridUnitType.Star) },
                    new On { Platform = new[] { Device.iOS }, Value = new GridLength(14, GridUnitType.Star) }
                }
            };

            Resources.Add("HeaderTitleGrid", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridOffline", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo_red.png"));
            Resources.Add("HeaderTitleGridForSubPages", CreateHeaderTitleGrid((double)subPageSpacing, (GridLength)subPagePhoneWidth, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridForSubPagesOffline", CreateHeaderTitleGrid((double)subPageSpacing, (GridLength)subPagePhoneWidth, "safety_reports_logo_red.png"));
            Resources.Add("HeaderTitleGridMeeting", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridSetting", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridManageUsersPage", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridTrainingTrackingPage", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridSafetyDocs", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));

            Resources.Add("BoolToHeaderConv", new BoolToHeaderViewConverter
            {
                OnlineView = (View)Resources["HeaderTitleGrid"],
                OfflineView = (View)Resources["HeaderTitleGridOffline"]
            });
            Resources.Add("BoolToHeaderForPopupsConv", new BoolToHeaderViewConverter
            {
                OnlineView = (View)Resources["HeaderTitleGridForSubPages"],
                OfflineView = (View)Resources["HeaderTitleGridForSubPagesOffline"]
            });
        }

        /// <summary>
        /// Builds a two-column header. The first column takes the given width on phones and 14* on
        /// tablets, and the second column is 1*. It reads the AppTitle, HeaderStackLayout,
        /// HeaderLabel and HeaderImage resources, so it must only be called after those have been
        /// added.
        /// </summary>
        private Grid CreateHeaderTitleGrid(double columnSpacing, GridLength phoneTitleWidth, string logoSource)
        {
            var grid = new Grid { ColumnSpacing = columnSpacing };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new OnIdiom<GridLength> { Phone = phoneTitleWidth, Tablet = new GridLength(14, GridUnitType.Star) }
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Style = (Style)Resources["HeaderStackLayout"]
            };
            stack.Children.Add(new Label
            {
                Text = (string)Resources["AppTitle"],
                Style = (Style)Resources["HeaderLabel"]
            });
            stack.Children.Add(new Image
            {
                Source = logoSource,
                Style = (Style)Resources["HeaderImage"]
            });
            // No column is set on the stack, so it goes into column 0.
            grid.Children.Add(stack);
            return grid;
        }
    }
}
