/*
 * Edit screen for a single topic record, holding its header fields, section checkboxes, tasks,
 * PPE, trainings, chemicals and photos. When the page appears it loads the lists from the data
 * provider, then photos, then copies the topic's fields and section settings into bindable
 * properties. Save copies the edited values back into the topic before sending it. Byte arrays
 * added to NewImages are uploaded at once, and a throttled stream reloads the photo list
 * afterwards. Every data provider call goes through a TryTo helper that turns an exception into a
 * null, zero or false result.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;
using SafetyJSA.ViewModels.Photo;
using SafetyJSA.ViewModels.Tasks;
using SafetyJSA.ViewModels.Chemical;
using SafetyJSA.ViewModels.Training;
using SafetyJSA.ViewModels.PPE;

using Section = SafetyJSA.Models.Sections;

namespace SafetyJSA.ViewModels
{
	public class EditTrainingViewModel : BaseViewModel
	{
		/// <summary>
		/// Dialog service used for every alert and yes/no prompt in this class.
		/// </summary>
		private readonly IDialogService _DialogService;
		private readonly IHtmlToPdfService _HtmlToPdfService;
		private readonly IVariables _Variables;
		private string _DocumentTitle;
		private string _Name;
		private string _Number;
		private string _Division;
		private int _TabJSAFooterHeight;
		private int _TabJSAPhotosHeight;
		private string _Project;
		private string _Location;
		private string _Author;
		private string _ChangeDate;
		private string _Company;
		private bool _PPEForcePageBreak;
		private bool _ChemicalForcePageBreak;
		private bool _PhotosForcePageBreak;
		private bool _FooterForcePageBreak;
		private bool _IsDetailsExpanded;
		private bool _IsLocalPdfVisible;
		private string _LocalPdfFilePath;
		private bool _AutoCropEnabled;
		/// <summary>
		/// Raw CollectionChanged stream of NewImages; each Subscribe call on it attaches its own
		/// handler to the collection.
		/// </summary>
		private IObservable<EventPattern<NotifyCollectionChangedEventArgs>> _PhotoAddedObservable;
		/// <summary>
		/// Same stream, emitting only after 2000 ms pass with no further change to NewImages.
		/// </summary>
		private IObservable<EventPattern<NotifyCollectionChangedEventArgs>> _PhotoAddedObservableThrottled;

		/// <summary>
		/// Must be assigned before the page appears: every loader, navigation route and save reads
		/// Topic or Topic.TopicId.
		/// </summary>
		public Topic Topic { get; set; }

		/// <summary>
		/// Optional callbacks run after a section's list is loaded with at least one item; they
		/// stay null unless something outside this class assigns them.
		/// </summary>
		public ICommand PhotoSectionUpdatedCommand { get; set; }
		public ICommand TaskSectionUpdatedCommand { get; set; }
		public ICommand PPESectionUpdatedCommand { get; set; }
		public ICommand TrainingSectionUpdatedCommand { get; set; }
		public ICommand ChemicalSectionUpdatedCommand { get; set; }

		public string DocumentTitle
		{
			get { return _DocumentTitle; }
			set { SetProperty(ref _DocumentTitle, value); }
		}

		public string Name
		{
			get { return _Name; }
			set { SetProperty(ref _Name, value); }
		}

		public string Number
		{
			get { return _Number; }
			set { SetProperty(ref _Number, value); }
		}

		public string Division
		{
			get { return _Division; }
			set { SetProperty(ref _Division, value); }
		}

		public int TabJSAFooterHeight
		{
			get { return _TabJSAFooterHeight; }
			set { SetProperty(ref _TabJSAFooterHeight, value); }
		}

		public int TabJSAPhotosHeight
		{
			get { return _TabJSAPhotosHeight; }
			set { SetProperty(ref _TabJSAPhotosHeight, value); }
		}

		public string Project
		{
			get { return _Project; }
			set { SetProperty(ref _Project, value); }
		}

		public string Location
		{
			get { return _Location; }
			set { SetProperty(ref _Location, value); }
		}

		public string Author
		{
			get { return _Author; }
			set { SetProperty(ref _Author, value); }
		}

		public string ChangeDate
		{
			get { return _ChangeDate; }
			set { SetProperty(ref _ChangeDate, value); }
		}

		public string Company
		{
			get { return _Company; }
			set { SetProperty(ref _Company, value); }
		}

		public ObservableCollection<CheckboxListItem> SectionOptions { get; }

		public bool PPEForcePageBreak
		{
			get { return _PPEForcePageBreak;}
			set { SetProperty(ref _PPEForcePageBreak, value); }
		}

		public bool ChemicalForcePageBreak
		{
			get { return _ChemicalForcePageBreak;}
			set { SetProperty(ref _ChemicalForcePageBreak, value); }
		}

		public bool PhotosForcePageBreak
		{
			get { return _PhotosForcePageBreak;}
			set { SetProperty(ref _PhotosForcePageBreak, value); }
		}

		public bool FooterForcePageBreak
		{
			get { return _FooterForcePageBreak;}
			set { SetProperty(ref _FooterForcePageBreak, value); }
		}

		public bool IsDetailsExpanded
		{
			get { return _IsDetailsExpanded; }
			set { SetProperty(ref _IsDetailsExpanded, value); }
		}

		public bool IsLocalPdfVisible
		{
			get { return _IsLocalPdfVisible; }
			set { SetProperty(ref _IsLocalPdfVisible, value); }
		}

		public string LocalPdfFilePath
		{
			get { return _LocalPdfFilePath; }
			set { SetProperty(ref _LocalPdfFilePath, value); }
		}

		public bool AutoCropEnabled
		{
			get { return _AutoCropEnabled; }
			set { SetProperty(ref _AutoCropEnabled, value); }
		}

		public ObservableCollection<DisplayTaskViewModel> Tasks { get; }
		public ObservableCollection<DisplayPPEViewModel> PPE { get; }
		public ObservableCollection<DisplayTrainingViewModel> Trainings { get; }
		public ObservableCollection<DisplayChemicalViewModel> Chemicals { get; }
		public ObservableCollection<DisplayPhotoViewModel> Photos { get; }
		/// <summary>
		/// Adding byte arrays here uploads each one as a photo, and the photo list is reloaded
		/// later by the throttled subscription.
		/// </summary>
		public ObservableCollection<byte[]> NewImages { get; }

		public IAsyncCommand SaveCommand { get; }

		public IAsyncCommand DeleteCommand { get; }

		public IAsyncCommand CloneCommand { get; }

		public IAsyncCommand AddEditPPECommand { get; }

		public IAsyncCommand AddEditTrainingCommand { get; }

		public IAsyncCommand AddEditChemicalCommand { get; }

		public IAsyncCommand<DisplayPhotoViewModel> EditPhotoCommand { get; }

		public IAsyncCommand AddEditTasksCommand { get; }

		public IAsyncCommand<DisplayHazardViewModel> AddEditHazardsCommand { get; }

		public IAsyncCommand<DisplayControlViewModel> AddEditControlsCommand { get; }

		public IAsyncCommand SharePdfFileCommand { get; }

		public EditTrainingViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService, IHtmlToPdfService htmlToPdfService) : base(routing, variables)
		{
			// _Variables is resolved from the Splat locator, while the injected variables go to
			// the base class and are read through Variables.
			_Variables = Locator.Current.GetService<IVariables>();
			SectionOptions = new ObservableCollection<CheckboxListItem>();
			Tasks = new ObservableCollection<DisplayTaskViewModel>();
			PPE = new ObservableCollection<DisplayPPEViewModel>();
			Trainings = new ObservableCollection<DisplayTrainingViewModel>();
			Chemicals = new ObservableCollection<DisplayChemicalViewModel>();
			Photos = new ObservableCollection<DisplayPhotoViewModel>();
			NewImages = new ObservableCollection<byte[]>();

			// The photo subscriptions are attached before anything can add to NewImages, so no
			// added image is missed.
			SetupNewPhotoObservable();

			SaveCommand = new AsyncCommand(Save);
			DeleteCommand = new AsyncCommand(Delete);
			CloneCommand = new AsyncCommand(Clone, CanClone);
			AddEditPPECommand = new AsyncCommand(AddEditPPE);
			AddEditTrainingCommand = new AsyncCommand(AddEditTraining);
			AddEditChemicalCommand = new AsyncCommand(AddEditChemical);
			EditPhotoCommand = new AsyncCommand<DisplayPhotoViewModel>(EditPhoto);
			AddEditTasksCommand = new AsyncCommand(AddEditTasks);
			AddEditHazardsCommand = new AsyncCommand<DisplayHazardViewModel>(AddEditHazards);
			AddEditControlsCommand = new AsyncCommand<DisplayControlViewModel>(AddEditControls);
			SharePdfFileCommand = new AsyncCommand(SharePdfFile, CanSharePdfFile);

			DocumentTitle = Variables.DocTitle;
			_DialogService = dialogService;
			_HtmlToPdfService = htmlToPdfService;

			AutoCropEnabled = Variables.AutoCropPhotos;

			// LoadSectionOptions must run before LoadPageBreakValues, which can only tick options
			// that already exist.
			LoadSectionOptions();
		}

		private void SetupNewPhotoObservable()
		{
			_PhotoAddedObservable = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
				handler => NewImages.CollectionChanged += handler,
				handler => NewImages.CollectionChanged -= handler);

			_PhotoAddedObservableThrottled = _PhotoAddedObservable.Throttle(TimeSpan.FromMilliseconds(2000));

			// Runs once for every change to NewImages; only Add events upload, one photo at a
			// time, in the order they were added.
			_PhotoAddedObservable.Subscribe(async query =>
			{
				await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
				{
					// IsBusy is set here but cleared only by the throttled handler below, so the
					// busy state lasts until the reload finishes.
					IsBusy = true;
					if (query.EventArgs.Action == NotifyCollectionChangedAction.Add)
					{
						foreach (byte[] photo in query.EventArgs.NewItems)
						{
							await SaveNewPhoto(photo);
						}
					}
				});
			});

            // Throttle emits on a timer thread, so the work is marshalled back to the main thread
            // before it touches bound collections. If three images are added within two seconds,
            // three uploads run but only one reload follows.
            _PhotoAddedObservableThrottled.Subscribe(async query =>
            {
                await Xamarin.Forms.Device.InvokeOnMainThreadAsync(async () =>
	            {
		            int countBeforeLoad = Photos.Count;
		            await LoadPhotos();
		            // The editor opens only when the reload grew the list by exactly one photo and
		            // auto-crop and description editing are both enabled. An increase of 2 or 0
		            // opens nothing.
		            if (Photos.Count - countBeforeLoad == 1 && AutoCropEnabled && Variables.EditDescriptionAfterAutoCrop)
		            {
			            if (IsOnline)
			            {
				            // When online the new photo is taken as the last item in the list;
				            // when offline it is taken as the first.
				            await EditPhotoCommand.ExecuteAsync(Photos.Last());
			            }
			            else
			            {
				            await EditPhotoCommand.ExecuteAsync(Photos.First());
			            }
		            }
		            IsBusy = false;
	            });
            });
		}

		protected override async Task OnPageAppearing()
		{
			IsBusy = true;

			if (_Variables.IsSpanish() && !_Variables.IsTablet())
			{
				// Applied only for Spanish on a non-tablet device; otherwise both heights keep
				// their current values.
				TabJSAFooterHeight = 55;
				TabJSAPhotosHeight = 55;
			}

			// These four loads run concurrently because none of them reads another's collection.
			await Task.WhenAll(new[] { LoadTasks(), LoadPPE(), LoadTrainings(), LoadChemicals()});

			// Photos load after the others because LoadPhotos looks up task names in Tasks, which
			// must already be filled.
			await LoadPhotos();

			LoadValuesFromTopic();
			// Runs after LoadValuesFromTopic; both read Topic.Sections, and this step ticks the
			// matching checkboxes.
			LoadPageBreakValues();

			IsBusy = false;
		}

		protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
		{
			base.OnPropertyChanged(propertyName);
			// SharePdfFileCommand's CanExecute depends on these two properties, so the button
			// state is refreshed whenever either one changes.
			if (propertyName == nameof(IsLocalPdfVisible) || propertyName == nameof(LocalPdfFilePath))
			{
				SharePdfFileCommand.RaiseCanExecuteChanged();
			}
		}

		private async Task Save()
		{
			IsBusy = true;

			// The edited fields must be written into Topic first, or the provider would receive
			// the old values.
			SetValuesBackToTopic();

			// Any exception from the data provider is turned into 0, which shows the error alert as
			// a save the provider refused does.
			int status = await TryToSaveTopicToDataProvider();

			// Any non-zero status counts as success; only 0 shows the error alert.
			if (status != 0)
			{
				await _DialogService.DisplayAlert(AppResources.TitleSaveJSA, AppResources.MsgSaveJSA, AppResources.BtnOK);
			}
			else
			{
				await _DialogService.DisplayAlert(AppResources.TitleErrorSaving, string.Empty, AppResources.BtnOK);
			}

			IsBusy = false;
		}

		private async Task Delete()
		{
			bool shouldDelete = await _DialogService.DisplayYesNoAlert(AppResources.TtileDeleteJSA, AppResources.MsgDeleteJSA, AppResources.BtnDelete, AppResources.BtnCancel);

			// Cancelling the prompt returns without calling the provider or showing any other
			// alert.
			if (!shouldDelete)
			{
				return;
			}

			bool success = await TryToDeleteTopicFromDataProvider();

			// On success the page navigates back, because the topic it shows is gone; on failure
			// the user stays on the page.
			if (success)
			{
				await _DialogService.DisplayAlert(AppResources.TitleDeleteSuccessJSA, string.Empty, AppResources.BtnOK);
				await Routing.GoBack();
				return;
			}

			await _DialogService.DisplayAlert(AppResources.TitleProblemDeletingJSA, AppResources.MsgProblemDeletingJSA, AppResources.BtnOK);
		}

		private bool CanClone()
		{
			// Cloning is offered only while online.
			return IsOnline;
		}

		private async Task Clone()
		{
			bool shouldClone = await _DialogService.DisplayYesNoAlert(AppResources.TitleCloneJSA, AppResources.MsgCloneJSA, AppResources.BtnClone, AppResources.BtnCancel);

			if (!shouldClone)
			{
				return;
			}

			bool success = await TryToCloneTopicInDataProvider();

			// As with delete, a successful clone leaves the page, and a failure or exception shows
			// the problem alert.
			if (success)
			{
				await _DialogService.DisplayAlert(AppResources.TitleCloneSuccessJSA, string.Empty, AppResources.BtnOK);
				await Routing.GoBack();
				return;
			}

			await _DialogService.DisplayAlert(AppResources.TitleProblemCloningJSA, AppResources.MsgProblemCloningJSA, AppResources.BtnOK);
		}

		private bool CanSharePdfFile()
		{
			// Sharing needs all three conditions: offline, a non-blank path and the local PDF
			// shown.
			return !IsOnline && !string.IsNullOrWhiteSpace(LocalPdfFilePath) && IsLocalPdfVisible;
		}

		private Task SharePdfFile()
		{
			// Uses the Xamarin.Essentials share sheet, with the topic name as its title and the
			// local PDF as the file.
			return Share.RequestAsync(new ShareFileRequest
			{
				Title = Topic.Name,
				File = new ShareFile(LocalPdfFilePath)
			});
		}

		private void SetValuesBackToTopic()
		{
			Topic.Name	= this.Name;
			Topic.Number = this.Number;
			Topic.Division = this.Division;
			Topic.Project = this.Project;
			Topic.Location = this.Location;
			// Sections are rebuilt from the current checkbox and page-break state rather than
			// edited in place.
			Topic.Sections = GetSectionList();
			// Setting Modified to 1 marks the topic as changed before it is saved.
			Topic.Modified = 1;
		}

		private void LoadSectionOptions()
		{
			// Keeps the options from being added twice if this is called again.
			if ( SectionOptions.Count > 0 )
			{
				return;
			}

			// Each option's Value is its section id as a string; LoadPageBreakValues compares
			// against it and GetSectionList parses it back to an int.
			SectionOptions.Add(new CheckboxListItem
			{
				Color = _Variables.IsValvoToEHS ? CheckboxColor.Blue : CheckboxColor.Green,
				Value = Section.Header.GetIntString(),
				Label = AppResources.LblIncludeHeader
			});

			SectionOptions.Add(new CheckboxListItem
			{
				Color = _Variables.IsValvoToEHS ? CheckboxColor.Blue : CheckboxColor.Green,
				Value = Section.TrainingPPE.GetIntString(),
				Label = AppResources.LblIncludeTrainingPPE
			});

			SectionOptions.Add(new CheckboxListItem
			{
				Color = _Variables.IsValvoToEHS ? CheckboxColor.Blue : CheckboxColor.Green,
				Value = Section.Chemical.GetIntString(),
				Label = AppResources.LblIncludeChemical
			});

			SectionOptions.Add(new CheckboxListItem
			{
				Color = _Variables.IsValvoToEHS ? CheckboxColor.Blue : CheckboxColor.Green,
				Value = Section.Photos.GetIntString(),
				Label = AppResources.LblIncludePhotos
			});

			SectionOptions.Add(new CheckboxListItem
			{
				Color = _Variables.IsValvoToEHS ? CheckboxColor.Blue : CheckboxColor.Green,
				Value = Section.Attendees.GetIntString(),
				Label = AppResources.LblIncludeAttendees
			});

			SectionOptions.Add(new CheckboxListItem
			{
				Color = _Variables.IsValvoToEHS ? CheckboxColor.Blue : CheckboxColor.Green,
				Value = Section.Footer.GetIntString(),
				Label = AppResources.LblIncludeFooter
			});
		}

		private async Task LoadTasks()
		{
			Tasks.Clear();

			List<TopicTask> tasksList = await TryToGetTasksFromDataProvider();

			// A provider failure gives null, which is handled like an empty list. The early return
			// also skips TaskSectionUpdatedCommand.
			if (tasksList == null || tasksList.Count == 0)
			{
				return;
			}

			// Rows are grouped by TaskId. A row whose TaskId matches an existing entry is passed
			// to that entry's AddHazard; otherwise a new entry is added to Tasks first.
			foreach (TopicTask t in tasksList)
			{
				DisplayTaskViewModel task = Tasks.FirstOrDefault(x => x.TaskId == t.TaskId);
				if (task == null)
				{
					task = new DisplayTaskViewModel();
					Tasks.Add(task);
				}
				task.AddHazard(t);
			}

			TaskSectionUpdatedCommand?.Execute(null);
		}

		private async Task LoadPPE()
		{
			PPE.Clear();

			List<TopicPPE> ppeList = await TryToGetPPEFromDataProvider();

			if (ppeList == null || ppeList.Count == 0)
			{
				return;
			}

			// Sequence numbers count only the rows that are kept. Ids [5, 0, 7] give the items
			// numbered 1 and 2.
			int index = 1;
			foreach (TopicPPE ppe in ppeList)
			{
				// Rows with TopicReqPPEId 0 are skipped and take no number.
				if (ppe.TopicReqPPEId != 0)
				{
					DisplayPPEViewModel ppeDisplay = new DisplayPPEViewModel
					{
						SequenceNumber = index,
						Name = ppe.Description
					};

					PPE.Add(ppeDisplay);
					index++;
				}
			}
			PPESectionUpdatedCommand?.Execute(null);
		}

		private async Task LoadTrainings()
		{
			Trainings.Clear();

			List<TopicTraining> trainingsList = await TryToGetTrainingsFromDataProvider();

			if (trainingsList == null || trainingsList.Count == 0)
			{
				return;
			}

			int index = 1;
			foreach (TopicTraining training in trainingsList)
			{
				// Same rule as PPE: rows with TopicReqTrainingId 0 are skipped and do not advance
				// the numbering.
				if (training.TopicReqTrainingId != 0)
				{
					DisplayTrainingViewModel trainingDisplay = new DisplayTrainingViewModel
					{
						SequenceNumber = index,
						Name = training.Description
					};

					Trainings.Add(trainingDisplay);
					index++;
				}
			}
			TrainingSectionUpdatedCommand?.Execute(null);
		}

		private async Task LoadChemicals()
		{
			Chemicals.Clear();

			List<TopicChemical> chemicalsList = await TryToGetChemicalsFromDataProvider();

			if (chemicalsList == null || chemicalsList.Count == 0)
			{
				return;
			}

			// Chemicals are neither filtered nor numbered; each row maps to one display item.
			foreach (TopicChemical chemical in chemicalsList)
			{
				DisplayChemicalViewModel chemicalDisplay = new DisplayChemicalViewModel
				{
					Name = chemical.Name,
					Description = chemical.Hazard
				};

				Chemicals.Add(chemicalDisplay);
			}

			ChemicalSectionUpdatedCommand?.Execute(null);
		}

		private async Task LoadPhotos()
		{
			// Clearing first makes repeated reloads replace the list rather than append to it.
			Photos.Clear();

			List<Models.Photo> photosList = await TryToGetPhotosFromDataProvider();

			if (photosList == null || photosList.Count == 0)
			{
				return;
			}

			foreach (Models.Photo photo in photosList)
			{
				DisplayPhotoViewModel photoDisplay = new DisplayPhotoViewModel
				{
					TopicId = Topic.TopicId,
					PictureId = photo.PictureId,
					TaskId = photo.TaskId,
					File = photo.File,
					Description = photo.Description,
					PhotoRecord = photo
				};

				// TaskId 0 means the photo has no task. A TaskId not found in Tasks leaves the
				// Task label unset.
				if (photo.TaskId != 0)
				{
					DisplayTaskViewModel task = Tasks.FirstOrDefault(x => x.TaskId == photo.TaskId);
					if (task != null)
					{
						photoDisplay.Task = task.Name;
					}
				}

				Photos.Add(photoDisplay);
			}

			PhotoSectionUpdatedCommand?.Execute(null);
		}

		private async Task SaveNewPhoto(byte[] photo)
		{
			int status = await TryToUploadPhotoToDataProvider(photo);

			// Status 0, whether returned by the provider or produced from an exception, shows an
			// error alert for that photo only; other photos in the same batch still upload.
			if (status == 0)
			{
				await _DialogService.DisplayAlert(AppResources.TitleErrorSavingPhoto, string.Empty, AppResources.BtnOK);
			}
		}

		private void LoadValuesFromTopic()
		{
			// With no topic the bound fields keep their current values.
			if ( Topic == null )
			{
				return;
			}

			Name = Topic.Name;
			Number = Topic.Number;
			Division = Topic.Division;
			Project = Topic.Project;
			Location = Topic.Location;
			// Missing author and change date fall back to the current user's name and today's
			// date, formatted as month-day-year with zero padding.
			Author = Topic.Author ?? Variables.UsersFullName;
			ChangeDate = Topic.ChangeDate ?? DateTime.Now.ToString("MM-dd-yyyy");
			Company = Topic.Company;

			TopicSection ppeSection = Topic.Sections?.FirstOrDefault(x => x.SectionId == Section.TrainingPPE.GetInt());
			// A page break is on only when the section exists and its flag is exactly "Y"; a
			// missing section or a null Sections list gives false.
			PPEForcePageBreak = ppeSection?.ForcePageBreak == "Y";

			TopicSection chemicalSection = Topic.Sections?.FirstOrDefault(x => x.SectionId == Section.Chemical.GetInt());
			ChemicalForcePageBreak = chemicalSection?.ForcePageBreak == "Y";

			TopicSection photoSection = Topic.Sections?.FirstOrDefault(x => x.SectionId == Section.Photos.GetInt());
			PhotosForcePageBreak = photoSection?.ForcePageBreak == "Y";

			TopicSection footerSection = Topic.Sections?.FirstOrDefault(x => x.SectionId == Section.Footer.GetInt());
			FooterForcePageBreak = footerSection?.ForcePageBreak == "Y";
		}

		private void LoadPageBreakValues()
		{
			if ( Topic == null || Topic.Sections == null || Topic.Sections.Count == 0)
			{
				return;
			}

			// Options are only ever ticked here, never unticked; a section id with no matching
			// option is ignored.
			foreach ( TopicSection section in Topic.Sections )
			{
				CheckboxListItem option = SectionOptions.FirstOrDefault(x => x.Value == section.SectionId.ToString());
				if ( option != null )
				{
					option.IsChecked = true;
				}
			}
		}

		private async Task AddEditTasks()
		{
			// Each route passes the topic id as the id query parameter to the target page.
			await Routing.NavigateTo($"addedittasks?id={Topic.TopicId}");
		}

		private Task AddEditHazards(DisplayHazardViewModel hazard)
		{
			return Routing.NavigateTo($"addedithazards?id={Topic.TopicId}&taskid={hazard.TaskId}");
		}

		private Task AddEditControls(DisplayControlViewModel control)
		{
			// A control with TaskHazardId 0 has no task-hazard link to edit, so the command does
			// nothing.
			if (control.TaskHazardId == 0)
			{
				return Task.CompletedTask;
			}
			return Routing.NavigateTo($"addeditcontrols?id={Topic.TopicId}&taskid={control.TaskId}&hazardid={control.HazardId}&taskhazardid={control.TaskHazardId}");
		}

		private async Task AddEditPPE()
		{
			await Routing.NavigateTo($"addeditppe?id={Topic.TopicId}");
		}

		private async Task AddEditTraining()
		{
			await Routing.NavigateTo($"addedittraining?id={Topic.TopicId}");
		}

		private async Task AddEditChemical()
		{
			await Routing.NavigateTo($"addeditchemical?id={Topic.TopicId}");
		}

		private async Task EditPhoto(DisplayPhotoViewModel photo)
		{
			await Routing.EditPhoto(photo);
		}

		private async Task<List<TopicTask>> TryToGetTasksFromDataProvider()
		{
			try
			{
				// Any exception becomes null, which LoadTasks treats like an empty result; the
				// same pattern is used by the other getters below.
				return await DataProvider.GetTasks(Topic.TopicId);
			}
			catch
			{
				return null;
			}
		}

		private async Task<List<TopicPPE>> TryToGetPPEFromDataProvider()
		{
			try
			{
				return await DataProvider.GetPPE(Topic.TopicId);
			}
			catch
			{
				return null;
			}
		}

		private async Task<List<TopicTraining>> TryToGetTrainingsFromDataProvider()
		{
			try
			{
				return await DataProvider.GetTrainings(Topic.TopicId);
			}
			catch
			{
				return null;
			}
		}

		private async Task<List<TopicChemical>> TryToGetChemicalsFromDataProvider()
		{
			try
			{
				return await DataProvider.GetChemicals(Topic.TopicId);
			}
			catch
			{
				return null;
			}
		}

		private async Task<List<Models.Photo>> TryToGetPhotosFromDataProvider()
		{
			try
			{
				return await DataProvider.GetPhotos(Topic.TopicId);
			}
			catch
			{
				return null;
			}
		}

		private async Task<int> TryToSaveTopicToDataProvider()
		{
			try
			{
				// The provider's int result is passed through to Save, where 0 means failure.
				return await DataProvider.Save(Topic, 0);
			}
			catch
			{
				return 0;
			}
		}

		private List<TopicSection> GetSectionList()
		{
			// The list always starts with section id 2 and page break "N", ahead of the checked
			// options. If a checked option also has value 2, that id appears twice.
			List<TopicSection> result = new List<TopicSection>() {new TopicSection() { SectionId = 2, ForcePageBreak = "N" } };

			List<CheckboxListItem> selectedSections = SectionOptions.Where(x => x.IsChecked).ToList();
			foreach (CheckboxListItem item in selectedSections)
			{
				// int.Parse relies on Value holding a section id as written by LoadSectionOptions.
				int sectionId = int.Parse(item.Value);
				bool forcePageBreak = false;
				// Only four sections carry a page-break flag; Header, Attendees and any other id
				// fall through with false, giving "N". For example, Chemical checked with
				// ChemicalForcePageBreak true adds Chemical's id with "Y".
				switch (sectionId)
				{
					case (int) Section.TrainingPPE:
						forcePageBreak = PPEForcePageBreak;
						break;
					case (int) Section.Chemical:
						forcePageBreak = ChemicalForcePageBreak;
						break;
					case (int) Section.Photos:
						forcePageBreak = PhotosForcePageBreak;
						break;
					case (int) Section.Footer:
						forcePageBreak = FooterForcePageBreak;
						break;
				}

				result.Add(new TopicSection
				{
					SectionId = sectionId,
					ForcePageBreak =  forcePageBreak ? "Y" : "N"
				});

			}

			return result;
		}

		private async Task<int> TryToUploadPhotoToDataProvider(byte[] photo)
		{
			try
			{
				// Uploads the image for this topic with an empty description; the result is
				// checked for 0 in SaveNewPhoto.
				return await DataProvider.Save(Topic.TopicId, 0, string.Empty, photo);
			}
			catch
			{
				return 0;
			}
		}

		private async Task<bool> TryToDeleteTopicFromDataProvider()
		{
			try
			{
				// An exception is reported as false, so Delete shows the problem alert and stays
				// on the page.
				return await DataProvider.Delete(Topic.TopicId);
			}
			catch
			{
				return false;
			}
		}

		private async Task<bool> TryToCloneTopicInDataProvider()
		{
			try
			{
				// An exception is reported as false, giving the same problem alert as a clone the
				// provider refused.
				return await DataProvider.Clone(Topic.TopicId);
			}
			catch
			{
				return false;
			}
		}
	}
}
