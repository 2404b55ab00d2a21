/*
 * Sets up the application: registers services with Splat, initializes the platform and XAML
 * components, picks a small or general style dictionary from the screen size, restores the saved
 * language, then shows the shell. The static database property builds one Database on first
 * access. It picks a file path per platform. Off iOS, it moves a file from the old Android
 * databases folder when the new path has none.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaRio.Services;
using Xamarin.Essentials;
using Splat;
using Sri.Xamarin.Logging;
using SafetyInspection.Models;
using BrilaRio.Helpers;
using System.Globalization;
using BrilaRio.Services.Dialogs;
using BrilaRio.Services.EHS;

namespace BrilaRio {
	public partial class App : Application {

		/// <summary>
		/// These limits are in density-independent units. A device counts as small only when both
		/// dimensions are at or under them.
		/// </summary>
		private const int _SmallWidthResolution = 480;
		private const int _SmallHeightResolution = 768;

		private static Database _InspectionDatabase;
		
		public static Database InpectionDatabase {
			get {
				// The Database is built on first access and the same instance is returned
				// afterwards.
				if (_InspectionDatabase == null) {

					string fileName = "ssdb";
					if (DeviceInfo.Platform == DevicePlatform.iOS) {
						// https://developer.xamarin.com/guides/xamarin-forms/data-binding/databases/
						string folderPath = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library", "Private Documents");
						// Create Folder inside app specific directory if doesn't exist
						string filePath = Path.Combine(folderPath, fileName + ".sql");
						// Only the folder is created here; opening the file is left to Database.
						if (!File.Exists(filePath)) {
							Directory.CreateDirectory(folderPath);
						}
						_InspectionDatabase = new Database(filePath); // Create the file since it won't exist
					} else {
						// https://developer.xamarin.com/guides/xamarin-forms/data-binding/databases/
						string filePath = Path.Combine(Path.Combine(new string[] {Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}), fileName);
						if (!File.Exists(filePath)) {
							// moving database from one location to another is allowed before Android Q
							string oldPath = "/data/data/" + AppInfo.PackageName + "/databases/" + fileName;
							// The move runs only when the new file is missing and the old one
							// exists, so a database already at the new path is never overwritten.
							if (File.Exists(oldPath)) {
#pragma warning disable CA1416 // Validate platform compatibility
								File.Move(oldPath, filePath);
#pragma warning restore CA1416 // Validate platform compatibility
							}
						}
						_InspectionDatabase = new Database(filePath); // Create the file since it won't exist
					}
				}
				return _InspectionDatabase;
			}
		}


		// Dependency Injection done using Splat
		public App () {
			InitializeDi();
			Sri.Xamarin.Platform.Init();
			// InitializeComponent must run before LoadStyles, which merges into the dictionary
			// defined by the XAML.
			InitializeComponent();
			DependencyService.Register<MockDataStore>();
			LoadStyles();
			LoadMultilingual();
			MainPage = new AppShell();
			VersionTracking.Track();
		}

		private void LoadStyles () {
			if (IsASmallDevice()) {
				dictionary.MergedDictionaries.Add(DevicesStyleSmall.SharedInstance);
			} else {
				dictionary.MergedDictionaries.Add(DevicesStyleGeneral.SharedInstance);
			}
		}

		public static bool IsASmallDevice() {
			var DisplayInfo = DeviceDisplay.MainDisplayInfo;
			int width = (int)DisplayInfo.Width;
			int height = (int)DisplayInfo.Height;
			double density = DisplayInfo.Density;
			// Example: 1080x1920 pixels at density 3 gives 360x640, which is small; at density 2
			// it gives 540x960, which is not.
			int logicalWidthInDp = (int)(width / density);
			int logicalHeightInDp = (int)(height / density);

			return logicalWidthInDp <= _SmallWidthResolution &&
			       logicalHeightInDp <= _SmallHeightResolution;
		}

		protected override void OnStart () {
			// Handle when your app starts
		}

		protected override void OnSleep () {
			// Handle when your app sleeps
		}

		protected override void OnResume () {
			// Handle when your app resumes
		}

		// Dependency Injection done using Splat
		private void InitializeDi () {
			// Each factory runs only on the first resolve, then the same instance is returned.
			Locator.CurrentMutable.RegisterLazySingleton<IAppNavigation>(() => new AppNavigation());

			Locator.CurrentMutable.RegisterLazySingleton<IVariables>(() => new Variables());

			Locator.CurrentMutable.RegisterLazySingleton<IDialogService>(() => new DialogService());

			// Services
			Locator.CurrentMutable.RegisterLazySingleton<ISentryLogger>(() => new SentryLogger());
		}


		// Load multilingualism selection from last use (saved)
		private void LoadMultilingual() {
			// Without a saved value the current culture is left unchanged.
			if(Preferences.Get("UserPreferedLanguage", null) != null) {
				string language = Preferences.Get("UserPreferedLanguage", null);
            	LocalizationResourceManager.Instance.SetCulture(CultureInfo.GetCultureInfo(language));
			}
		}
	}
}
