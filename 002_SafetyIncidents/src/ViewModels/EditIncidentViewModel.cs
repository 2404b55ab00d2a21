using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Text;
using System.Collections;
using System.ComponentModel;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using SafetyIncidents.ViewModels.Sections;
using Sri.Xamarin.Services;
using Splat;
using System.Linq;
using SafetyIncidents.LocalizationResources;
using System.Collections.Generic;

namespace SafetyIncidents.ViewModels
{
	[QueryProperty("Id", "id")]
	[QueryProperty("SectionNumber", "section")]
	public class EditIncidentViewModel : BaseViewModel
	{
		#region Fields
		private readonly IRestService _RestService;
		private readonly ISectionFactory _SectionFactory;
		private readonly IDialogService _DialogService;

		private IncidentType _CurrentType;
		private Incident _Incident;
		private SectionBase _CurrentSection;
		private int _TotalSections;
		private int _CurrentSectionIndex;
		#endregion

		#region Properties
		public string Id { get; set; }
		public int SectionNumber { get; set; }

		public Incident Incident
		{
			get { return _Incident; }
			set { SetProperty(ref _Incident, value); }
		}

		public ObservableCollection<SectionBase> Sections { get; }

		public SectionBase CurrentSection
		{
			get { return _CurrentSection; }
			set { SetProperty(ref _CurrentSection, value); }
		}

		public int TotalSections
		{
			get { return _TotalSections; }
			set { SetProperty(ref _TotalSections, value); }
		}

		public int CurrentSectionIndex
		{
			get { return _CurrentSectionIndex; }
			set { SetProperty(ref _CurrentSectionIndex, value); }
		}

		public IAsyncCommand PreviousSectionCommand { get; }
		public IAsyncCommand NextSectionCommand { get; }

		public AccountSettings AccountSettings { get; private set; }
		#endregion

		#region Constructors
		public EditIncidentViewModel(IRoutingService routing, IRestService restService, ISectionFactory sectionFactory, IDialogService dialogService)
			: base(routing)
		{
			_RestService = restService ?? Locator.Current.GetService<IRestService>();
			_SectionFactory = sectionFactory ?? Locator.Current.GetService<ISectionFactory>();
			_DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

			Sections = new ObservableCollection<SectionBase>();

			PreviousSectionCommand = new AsyncCommand(PreviousSection, CanPreviousSection);
			NextSectionCommand = new AsyncCommand(NextSection, CanNextSection);
		}

        public EditIncidentViewModel() : this(null, null, null, null) { }
		#endregion

		#region Callbacks
		protected override async Task OnPageAppearing()
		{
			IsBusy = true;

			await LoadAccountSettings();

			await LoadIncident();

			// Sections are built only on the first appearance with a loaded incident, so returning
			// from another page keeps the user's place.
			if (Sections.Count == 0 && Incident != null)
			{
				await SetupSections();
			}

			// Check if we are coming back from a redirect
			CheckIfNavigatingBackFromRedirect();

			IsBusy = false;
		}

		private bool CanPreviousSection()
		{
			return CurrentSectionIndex > 0;
		}

		private async Task PreviousSection()
		{
			if (CanPreviousSection())
			{
				await MoveToSectionAtIndex(CurrentSectionIndex - 1);
			}
		}

		private bool CanNextSection()
		{
			return CurrentSectionIndex < (TotalSections - 1);
		}

		private async Task NextSection()
		{
			if (CanNextSection())
			{
				await MoveToSectionAtIndex(CurrentSectionIndex + 1);
			}
		}

		/// <summary>Checks whether or not the current section is valid</summary>
		private async Task<bool> CurrentSectionIsValid()
		{
			// Sections that do not report errors are always treated as valid.
			if (CurrentSection is not INotifyDataErrorInfo notifier)
				return true;

			if (!notifier.HasErrors)
				return true;

			await ShowValidationErrors(notifier.GetErrors(null));
			return false;
		}

		private Task ShowValidationErrors(IEnumerable errors)
		{
			var message = new StringBuilder();
			// Each error is cast to string, so GetErrors must yield strings here.
			foreach (string item in errors)
				message.AppendLine(item);

			return _DialogService.DisplayAlert(AppResources.AlertTitleMissingInformation, message.ToString(), AppResources.DialogOK);
		}

		private async Task MoveToSectionAtIndex(int index)
		{
			IsBusy = true;

			// Unload the current section
			if (CurrentSection != null)
			{
				// Make sure this section is valid
				if (!await CurrentSectionIsValid())
				{
					IsBusy = false;
					return;
				}

				// Unloaded before the type check so the section's edits, including a changed type,
				// are in the incident.
				await CurrentSection.Unload();

				// Check if the incident type changed, if so, recreate the sections
				if (Incident.Type != _CurrentType)
				{
					// Rebuilding resets to section 0 and loads it; the requested index is then
					// applied to the new list.
					await SetupSections();
					_CurrentType = Incident.Type;
				}
			}

			// Special case for when the user navigates back from the redirect page
			if (SectionNumber > 0)
			{
				index = Sections.Count - 1;
				SectionNumber = 0;
			}

			// Change the current section
			SetCurrentSection(index);

			// Load the newly found section
			await CurrentSection.Load();

			IsBusy = false;
		}

		private void UpdatePagingCommands()
		{
			// Command state is refreshed on the main thread because moves may finish on a
			// background thread.
			Device.BeginInvokeOnMainThread(() =>
			{
				// Update the paging command status
				PreviousSectionCommand.RaiseCanExecuteChanged();
				NextSectionCommand.RaiseCanExecuteChanged();
			});
		}

		private void SetCurrentSection(int index)
		{
			CurrentSectionIndex = index;
			// The index is set first so the Can* checks see it when the commands re-query.
			CurrentSection = Sections[index];

			UpdatePagingCommands();
		}
		#endregion

		#region Methods
		private async Task LoadAccountSettings()
		{
			AccountSettings = await TryToGetAccountSettingsFromTheService();
		}

		private async Task<AccountSettings> TryToGetAccountSettingsFromTheService()
		{
			try
			{
				// Any failure yields null settings instead of stopping the page from loading.
				return await _RestService.GetAccountSettings();
			}
			catch
			{
				return null;
			}
		}

		private async Task LoadIncident()
		{
			// If we already have the incident, then don't reload it (e.g. on page appearing getting called again)
			if (Incident != null)
			{
				return;
			}

			// An id of "0" means a new, empty incident, which leaves the current type at its
			// default.
			if (Id == "0")
			{
				Incident = CreateNewIncident();
				return;
			}

			Incident = await TryToGetIncidentFromService();
            // A failed or empty fetch leaves Incident null and the type as Injury.
            _CurrentType = Incident?.Type ?? IncidentType.Injury;
		}

		private Incident CreateNewIncident()
		{
			return new Incident();
		}

		private async Task SetupSections()
		{
			// Clear any existing sections
			Sections.Clear();

			// Populate the sections
			var sections = _SectionFactory.GetSectionsForIncident(Incident, AccountSettings, _RestService);
			sections.ForEach(x => Sections.Add(x));

			// Save the total amount of sections
			TotalSections = sections.Count;

			// Set the current section [0] and load it
			SetCurrentSection(0);
			await CurrentSection.Load();
		}

		private void CheckIfNavigatingBackFromRedirect()
		{
			// Don't try and load this page when we navigate back
			if (CurrentSectionIndex > 0 && CurrentSection is RedirectSection && SectionNumber == 0)
			{
				SetCurrentSection(CurrentSectionIndex - 1);
				return;
			}

			// Are we trying to navigate to a specific section?			
			if (SectionNumber > 0 && Sections.Count >= SectionNumber)
			{
				SetCurrentSection(SectionNumber - 1);
			}
		}
        
		private async Task<Incident> TryToGetIncidentFromService()
		{
			try
			{
				// Only the first returned incident is used; errors are swallowed and give null.
				var incidents = await _RestService.GetIncidents(Id);
                if (incidents.Count > 0)
                {
                    return incidents[0];
                }
            }
			catch { }

            return null;
		}
		#endregion
	}
}
