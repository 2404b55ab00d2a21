using Sri.Xamarin;

using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Sri.Xamarin.Logging;
using Sri.Xamarin.Services;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.ViewModels.Sections;

using Splat;
using SSB = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
	{
		const int _SmallWidthResolution = 460;
		const int _SmallHeightResolution = 768;

		#region  static variables
		static Database _Database;
		#endregion

		#region Events
		public static Database Database
		{
			get
			{
				// Built on first access and reused afterwards.
				if (_Database == null)
				{
					string sqliteFilename = "srtdb";
					if (DeviceInfo.Platform == DevicePlatform.iOS)
					{
						// we need to put in /Library/ on iOS5.1 to meet Apple's iCloud terms
						// (they don't want non-user-generated data in Documents)
						string storeFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
						string sqliteFilepath = Path.Combine(storeFolder, sqliteFilename + ".sql");
						// The folder is created only when the database file is not already there.
						if (!File.Exists(sqliteFilepath))
						{
							Directory.CreateDirectory(storeFolder);
						}
						_Database = new Database(sqliteFilepath);
					}
					else // Android
					{
						string path = Path.Combine(new[] {
                                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)});
						string sqliteFilepath = System.IO.Path.Combine(path, sqliteFilename);

						// The legacy file is moved only when nothing exists at the new path, so an
						// existing database is never overwritten.
						if (!File.Exists(sqliteFilepath))
						{
							// even if the database file doesn't exist at this path
							// we can check to see if there is a database at a location
							// used in version 4.0 and lower.
							// If so, then move it to the new location.

							// This is where the file would have been saved
							// when an absolute filepath wasn't given
							var oldPath = "/data/data/" + AppInfo.PackageName + "/databases/" + sqliteFilename;
							if (File.Exists(oldPath))
							{
								File.Move(oldPath, sqliteFilepath);
							}
						}

						_Database = new Database(sqliteFilepath);
					}
				}
				return _Database;
			}
		}
		#endregion

		#region constructor

		public App()
		{
			// Services must be registered before anything below resolves them through Locator.
			InitializeDi();

			Sri.Xamarin.Platform.Init();
			LoadStyles();
			InitializeComponent();

			MainPage = new AppShell();

			// Blocks the constructor until the connectivity check completes. Running it through
			// Task.Run keeps the awaited continuation off the UI context, so Wait does not
			// deadlock on it.
			Task.Run(async () => await Sri.Xamarin.Platform.CheckInternetConnection()).Wait();

			VersionTracking.Track();
		}
		#endregion

		#region ICommand
		/// <summary>
		/// Each read of this property builds a new Command instance.
		/// </summary>
		public static ICommand UnauthorizedRequestCommand =>
			new Command<string>((message) =>
			{
				// A null message falls back to the generic session-expired text.
				if(message == null)
                {
					message = AppResources.LblSessionExpired;
                }

				HandleUnauthorizedRequest(message);
			});

		#endregion

		#region Utilities
		/// <summary>
		/// Clears the session first, then waits for the alert to be dismissed, and only then routes
		/// to login.
		/// </summary>
		private static async void HandleUnauthorizedRequest(string message)
		{
			var identity = Locator.Current.GetService<IVariables>();
			identity.Logout();

			var ui = Locator.Current.GetService<IDialogService>();
			await ui.DisplayAlert(AppResources.AlertTitleUnauthorized,
								   message,
								   AppResources.DialogOK);

			await Locator.Current.GetService<IRoutingService>().NavigateTo("///login");

		}
		void LoadStyles()
		{
			ResourceDictionary stylerDictionary = DevicesStyleGeneral.SharedInstance;
			if (IsASmallDevice())
			{
				stylerDictionary = DevicesStyleSmall.SharedInstance;
			}

			Resources.Add(stylerDictionary);
		}
		void InitializeDi()
		{
			Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());
			// The rest service gets the unauthorized command so an expired session on any request
			// ends in logout and the login screen.
			Locator.CurrentMutable.RegisterLazySingleton<IRestService>(() => new RestService(null, UnauthorizedRequestCommand));
			Locator.CurrentMutable.RegisterLazySingleton<IRoutingService>(() => new RoutingService());
			Locator.CurrentMutable.RegisterLazySingleton<IIdentityService>(() => new IdentityService(null, null, null));
			Locator.CurrentMutable.RegisterLazySingleton<IDialogService>(() => new DialogService());
			Locator.CurrentMutable.RegisterLazySingleton<ISectionFactory>(() => new SectionFactory());
			Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(() => new SentryLogger());


        }

		public static bool IsASmallDevice()
		{
			var mainDisplayInfo = DeviceDisplay.MainDisplayInfo;

			var width = (int)mainDisplayInfo.Width;
			var height = (int)mainDisplayInfo.Height;
			var density = mainDisplayInfo.Density;
			// Density is kept fractional, so the division is in floating point. For
			// example, 1080x1920 at density 3 gives 360x640.
			var widthInDp = width / density;
			var heightInDp = height / density;

			// Both dimensions must be within the limits. The 360x640 example counts as small,
			// while 480 wide does not.
			return (widthInDp <= _SmallWidthResolution && heightInDp <= _SmallHeightResolution) ? true : false;
		}

        #endregion

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
