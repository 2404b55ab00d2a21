/*
 * Builds the Shell flyout menu and filters navigation. The constructor applies a saved culture,
 * inserts a default login and summary menu, registers detail routes, and adds an exit entry when
 * an exit command is supplied. GetMenuHttp fetches the menu from the REST service, replaces the
 * stored copy, rebuilds the flyout from the database through ReLoadMenuFromDB and then navigates
 * to forms. OnNavigating runs the exit command for the exit route, cancels most navigation while
 * Auth is 0, and cancels returns to the loading page once startup has reached it.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using System;
using System.Linq;
using System.Threading.Tasks;
using PelbeLor.Services;
using PelbeLor.Models;
using PelbeLor.Helpers;
using System.Collections.Generic;
using PelbeLor.Views;
using MenuItem = PelbeLor.Models.MenuItem;

namespace PelbeLor
{	
	public partial class AppShell : Xamarin.Forms.Shell
	{
		private readonly IVariables                       _Variables;
		private readonly IRestService                     _RestService;
		private readonly ICommand                         _ExitCommand;
		/// <summary>
		/// Becomes 1 on the first non-cancellable navigation to //loading and is never reset, so
		/// later cancellable navigations to //loading are cancelled.
		/// </summary>
		private          int                              _StartUpAuthChecked = 0;

		public ICommand ExitCommand { get { return _ExitCommand; } }

        public AppShell(ICommand exitCommand)
		{
			InitializeComponent ();

			// The parameterless constructor passes null here, which leaves out the exit entry and
			// stops OnNavigating from intercepting the exit route.
			_ExitCommand  = exitCommand;
			_Variables    = Splat.Locator.Current.GetService<IVariables>   ();
			_RestService  = Splat.Locator.Current.GetService<IRestService> ();

			// Runs before the menu is built, so the culture is already set when titles are read
			// from AppResources.
			LoadMultilingual();
			GetDefaultMenu   ();

			Routing.RegisterRoute("edit"      , typeof(EditFormPage));
			Routing.RegisterRoute("question"  , typeof(EditQuestionPage));
			Routing.RegisterRoute("create"    , typeof(CreateFormPage));
			Routing.RegisterRoute("complete"  , typeof(CompleteFormPage));
			Routing.RegisterRoute("followup"  , typeof(EditFollowupQuestionPage));

			Routing.RegisterRoute("///login"   , typeof(LoginPage));  
		}

		public AppShell() : this(null)
        {
		}

		public async Task GetMenuHttp()
		{
			// The REST call comes first, so if it throws, the stored menu and the flyout stay as
			// they were.
			var menuObj = await _RestService.GetMenuAsync();
			// The stored menu is dropped only when it has rows, then every fetched item is saved
			// one by one.
			var count = await App.Database.GetMenuAsync();
			if (count.Count > 0)
			{
				await App.Database.DropMenuAsync();
			}
			foreach (var item in menuObj)
			{
				await App.Database.SaveMenuAsync(item);
			}
			// The flyout is rebuilt before navigating, so the forms route belongs to the new
			// sections.
			await ReLoadMenuFromDB();
			await GoToAsync("///forms");
		}

		private void GetDefaultMenu()
		{
			ShellContent pageViewModel = new ShellContent();
			string title = ""; string route = ""; string icon = "";
			string styleid = "BaseStyle";
			// Runs for i = 1 and 2 only, and each section is inserted at index 0, so the summary
			// section (i = 2) ends up above the login section.
			for (int i = 1; i < 3; i++)
			{
				switch (i)
				{
					case 1:
						pageViewModel = new LoginPage();
						DataTemplate dt = new DataTemplate(typeof(LoginPage));
						title = PelbeLor.LocalizationResources.AppResources.LblTextMenuSettings; route = "login"; icon = "icon_about.png";
						break;
					case 2:
						pageViewModel = new SummaryPage();
						DataTemplate dt2 = new DataTemplate(typeof(SummaryPage));
						title = PelbeLor.LocalizationResources.AppResources.MenuTitlePelbeLor; route = "forms"; icon = "icon_feed.png";
						break;
				}
				Boolean enabled = true;
				if (i == 0) enabled = false;
				ShellSection shellSection = new ShellSection
				{
					Title = title,
					Icon = icon,
					Route = route,
					Style = GenFunctions.GetStyleFromLocalResource(Resources, styleid),
					IsEnabled = enabled
				};
				// Only the Content of the created page is reused, wrapped in a new ShellContent.
				shellSection.Items.Add(new ShellContent
				{
					Content = pageViewModel.Content
				});
				MainShell.Items.Insert(0, shellSection);
			}
			SetupExitShellItem();
		}

		private void SetupExitShellItem()
        {
			if (_ExitCommand == null)
				return;

			ShellSection exitCommandSection = new ShellSection()
			{
				Title   = _Variables.IsValvoToEHS ?  PelbeLor.LocalizationResources.AppResources.LblBackToEhsMenu : PelbeLor.LocalizationResources.AppResources.LblBackToSafetyMenu,
				Icon    = "btnSubg.png",
				Route   = "exit",
				Style   = GenFunctions.GetStyleFromLocalResource(Resources, "BaseStyle"),
				IsEnabled = true
			};
			exitCommandSection.Items.Add(new ShellContent
			{
					Title   = _Variables.IsValvoToEHS ?  PelbeLor.LocalizationResources.AppResources.LblBackToEhsMenu : PelbeLor.LocalizationResources.AppResources.LblBackToSafetyMenu,
					Content = new SummaryPage()
			});

			// Existing items are matched by title, so the repeated calls from the constructor and
			// from each reload add the exit entry only once, at the top.
			bool foundRouteToExit = false;
			foreach (var item in MainShell.Items)
			{
				if (item.Title == exitCommandSection.Title)
				{
					foundRouteToExit = true;
					break;
				}
			}

			if (foundRouteToExit == false)
			{
				var insertIdx = 0;
				MainShell.Items.Insert(insertIdx, exitCommandSection);
			}
		}

		public async Task ReLoadMenuFromDB()
		{
			var menuObj = await App.Database.GetMenuAsync();

			// With an empty stored menu, the current flyout is kept and only the exit entry is
			// ensured.
			if (menuObj.Count > 0)
			{
				menuObj = CustomMenuReorder(menuObj);

				// All items are cleared, including any exit entry, which SetupExitShellItem then
				// inserts again at index 0.
				MainShell.Items.Clear();
				ShellContent pageViewModel = new ShellContent();

				string title = ""; string route = ""; string icon = "";
				string styleid = "BaseStyle";
				
				foreach (var item in menuObj)
				{
					switch (item.Action)
					{
						case "settings":
							pageViewModel = new LoginPage();
							title = PelbeLor.LocalizationResources.AppResources.LblTextMenuSettings; route = "login"; icon = "icon_about.png";													
							break;

						case "pelbelor":
							pageViewModel = new SummaryPage();
							title = PelbeLor.LocalizationResources.AppResources.MenuTitlePelbeLor; route = "forms"; icon = "icon_feed.png";
							break;

						case "docs":
							// The docs query carries the current account id and a fixed product
							// id.
							Dictionary<string, string> queryStringParams = new Dictionary<string, string>() { { "accountId", _Variables.AccountID.ToString() }, { "productId", "9" }, { "syskey", "<SYSKEY>" } };

							var safetyDocsProvider = new Sri.Xamarin.Models.WebServiceSafetyDocItemProvider(Services.RestService.SafetyDocsUrl, queryStringParams);
							var noResultsText = _Variables.IsValvoToEHS ? PelbeLor.LocalizationResources.AppResources.LblDocsCentral : PelbeLor.LocalizationResources.AppResources.LblSafetyDocs;

							pageViewModel = new Sri.Xamarin.Pages.SafetyDocsPage
							{
								SafetyDocProvider    = safetyDocsProvider,	
								ShellTitleView       = Xamarin.Forms.Application.Current.Resources["HeaderTitleViewGrid"] as Grid,
								PlaceholderText      = noResultsText
							};

							title = _Variables.IsValvoToEHS ? PelbeLor.LocalizationResources.AppResources.TitleDocsCentrel : PelbeLor.LocalizationResources.AppResources.TitleSafetyDocs;

							route = "docs"; icon = "icon_feed.png";
							break;
					}						
					ShellSection shellSection = new ShellSection
					{
						Title = title,
						Icon = icon,
						Route = route,
						Style = GenFunctions.GetStyleFromLocalResource(Resources, styleid),
					};
					shellSection.Items.Add(new ShellContent
					{
						Content = pageViewModel.Content
					});
					MainShell.Items.Add(shellSection);
				}
			}
			SetupExitShellItem();
		}

		private void LoadMultilingual()
		{
			// The stored value must be a culture name that GetCultureInfo accepts, or the call
			// throws CultureNotFoundException.
			if (Preferences.Get("UserPreferedLanguage", null) != null)
			{
				var _userPreferedLanguage = Preferences.Get("UserPreferedLanguage", null);

				LocalizationResourceManager.Instance.SetCulture(System.Globalization.CultureInfo.GetCultureInfo(_userPreferedLanguage));
			}
		}

		protected override void OnNavigating(ShellNavigatingEventArgs args)
		{
			// The exit route is matched ignoring case; the command runs and the method returns
			// without calling the base handler or cancelling.
			if (_ExitCommand != null && string.Compare(args.Target.Location.OriginalString, "//exit", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				_ExitCommand.Execute(null);
				return;
			}

			base.OnNavigating(args);

			// The path is trimmed and lowercased so the checks below compare exact lowercase
			// strings.
			string targetPath  = args.Target.Location.OriginalString.Trim().ToLower();
			string currentPath = args.Current?.Location?.OriginalString?.Trim().ToLower();
			
			if (args.CanCancel)
			{
				// With Auth 0, target "//forms" and current "//login", none of the exceptions
				// apply and the navigation is cancelled. It goes ahead for "///login", any target
				// containing loginassistance, or a ".." target from a loginassistance page.
				if (_Variables.Auth == 0 && targetPath != "///login" && targetPath.Contains("loginassistance") == false && (currentPath?.Contains("loginassistance") != true || targetPath.Contains("..") == false))
				{
					args.Cancel();
				}
				else if (_StartUpAuthChecked == 1 && targetPath == "//loading")
				{
					// Once startup has reached //loading, later navigations back to it are
					// cancelled whenever they can be cancelled.
					args.Cancel();
				}
			}
			else if (targetPath == "//loading")
			{
				// A navigation to //loading that cannot be cancelled marks startup as reached.
				_StartUpAuthChecked = 1;
			}
		}
		/// <summary>
		/// Moves the first "settings" entry to the end, e.g. [settings, docs, pelbelor] becomes
		/// [docs, pelbelor, settings]. The list is changed in place and returned. A null Action
		/// throws here.
		/// </summary>
		private List<MenuItem> CustomMenuReorder(List<MenuItem> menus)
		{
			var settings = menus.Where(x => x.Action.ToLower() == "settings").FirstOrDefault();
			if (settings != null) {
				menus.Remove(settings);
				menus.Add(settings);
			}
			return menus;
		}

	}
}
