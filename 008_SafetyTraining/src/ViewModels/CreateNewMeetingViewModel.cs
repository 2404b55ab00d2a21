/*
 * View model for a screen that walks the user from picking a training source, or typing a search,
 * through a category and a toolbox talk list to a PDF preview, and then to a form that creates a
 * meeting. Setting a non-null selection property moves the flow on: OnPropertyChanged calls the
 * matching handler, which calls SetState to pick the one visible stage and then loads that stage's
 * list from DataProvider. The _Current* fields hold the industry, category and search filters that
 * the toolbox talk query reads, and SetState updates them as stages change. OnBackButton steps
 * back one stage at a time. Every data provider call catches its own exceptions and returns null
 * or false, so a failed load shows an empty list and a failed save stays on the form.
 */
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.CommunityToolkit.ObjectModel;
using Sri.Xamarin.Models.Enums;
using SafetyTraining.Services;
using SafetyTraining.Helpers;
using SafetyTraining.LocalizationResources;
using SafetyTraining.Models;
using Xamarin.Forms.Xaml;
using Sri.Xamarin.Controls;
using Splat;

namespace SafetyTraining.ViewModels
{
    public class CreateNewMeetingViewModel : BaseViewModel
    {
        #region Private Fields

        private readonly IDialogService _DialogService;
        private readonly IFileManager _FileManager;
        private readonly IVariables _Variables;
        private string _SearchTerms;
        private Industry _SelectedSource;
        private Category _SelectedCategory;
        private ToolBoxTalk _SelectedToolBoxTalk;
        private string _PdfFileToShow;
        /// <summary>
        /// Industry filter for the toolbox talk query; SetState copies it from SelectedSource at
        /// the category stage and resets it to 0 at the search stage.
        /// </summary>
        private int _CurrentIndustryId;
        /// <summary>
        /// Category filter for the toolbox talk query; SetState copies it from SelectedCategory at
        /// the toolbox talk stage, which gives 0 when no category is selected.
        /// </summary>
        private int _CurrentCategoryId;
        /// <summary>
        /// Non-blank only when the talk list came from Search; OnBackButton uses it to decide
        /// whether Back returns to categories or to the search stage.
        /// </summary>
        private string _CurrentSearchTerms = string.Empty;
        /// <summary>
        /// These five stage flags are written only by SetState, which leaves exactly one of them
        /// true for each CreateNewState value.
        /// </summary>
        private bool _IsSourcesShown;
        private bool _IsCategoriesShown;
        private bool _IsToolboxTalksShown;
        private bool _IsPreviewShown;
        private bool _CanChooseLanguage;
        private bool _IsConfirmationShown;
        private RadioButtonListItem _SelectedLanguage;
        private string _NewTitle;
        private string _NewDescription;
        private DateTime _NewDate;
        private string _NewLocation;
        private string _NewProject;
        private string _NewDivision;
        private string _NewCommunity;
        private string _NewNotes;

        #endregion



        #region Public Properties

        public string SearchTerms
        {
            get => _SearchTerms;
            set => SetProperty(ref _SearchTerms, value);
        }

        public ObservableCollection<Industry> Sources { get; }

        public ObservableCollection<Category> Categories { get; }

        public ObservableCollection<ToolBoxTalk> ToolBoxTalks { get; }

        /// <summary>
        /// A non-null value moves the flow to the category stage through OnPropertyChanged; null is
        /// ignored there, so clearing it on Back does not reload anything.
        /// </summary>
        public Industry SelectedSource
        {
            get => _SelectedSource;
            set => SetProperty(ref _SelectedSource, value);
        }

        public Category SelectedCategory
        {
            get => _SelectedCategory;
            set => SetProperty(ref _SelectedCategory, value);
        }

        public ToolBoxTalk SelectedToolBoxTalk
        {
            get => _SelectedToolBoxTalk;
            set => SetProperty(ref _SelectedToolBoxTalk, value);
        }

        /// <summary>
        /// Local path of the downloaded preview PDF, or empty while nothing can be shown.
        /// </summary>
        public string PdfFileToShow
        {
            get => _PdfFileToShow;
            set => SetProperty(ref _PdfFileToShow, value);
        }

        public bool IsSourcesShown
        {
            get => _IsSourcesShown;
            set => SetProperty(ref _IsSourcesShown, value);
        }

        public bool IsCategoriesShown
        {
            get => _IsCategoriesShown;
            set => SetProperty(ref _IsCategoriesShown, value);
        }

        public bool IsToolboxTalksShown
        {
            get => _IsToolboxTalksShown;
            set => SetProperty(ref _IsToolboxTalksShown, value);
        }

        public bool IsPreviewShown
        {
            get => _IsPreviewShown;
            set => SetProperty(ref _IsPreviewShown, value);
        }

        public bool CanChooseLanguage
        {
            get => _CanChooseLanguage;
            set => SetProperty(ref _CanChooseLanguage, value);
        }

        public bool IsConfirmationShown
        {
            get => _IsConfirmationShown;
            set => SetProperty(ref _IsConfirmationShown, value);
        }

        public ObservableCollection<RadioButtonListItem> Languages { get; }

        public ObservableCollection<CheckboxListItem> EmployeeGroups { get; }

        /// <summary>
        /// Any change, including null, reruns the preview handler so the PDF switches between the
        /// two language files.
        /// </summary>
        public RadioButtonListItem SelectedLanguage
        {
            get => _SelectedLanguage;
            set => SetProperty(ref _SelectedLanguage, value);
        }

        public string NewTitle
        {
            get => _NewTitle;
            set => SetProperty(ref _NewTitle, value);
        }

        public string NewDescription
        {
            get => _NewDescription;
            set => SetProperty(ref _NewDescription, value);
        }

        public DateTime NewDate
        {
            get => _NewDate;
            set => SetProperty(ref _NewDate, value);
        }

        public string NewLocation
        {
            get => _NewLocation;
            set => SetProperty(ref _NewLocation, value);
        }

        public string NewProject
        {
            get => _NewProject;
            set => SetProperty(ref _NewProject, value);
        }

        public string NewDivision
        {
            get => _NewDivision;
            set => SetProperty(ref _NewDivision, value);
        }

        public string NewCommunity
        {
            get => _NewCommunity;
            set => SetProperty(ref _NewCommunity, value);
        }

        public string NewNotes
        {
            get => _NewNotes;
            set => SetProperty(ref _NewNotes, value);
        }

        public IAsyncCommand SearchCommand { get; }

        public IAsyncCommand EmailSupportCommand { get; }

        public IAsyncCommand CreateMeetingCommand { get; }

        public IAsyncCommand ConfirmMeetingCommand { get; }

        #endregion

        #region Constructors
        /// <summary>
        /// Passes nulls for every service, so the constructor below resolves them from the Splat
        /// locator.
        /// </summary>
        public CreateNewMeetingViewModel()
          : this(routing: null, variables: null, dialogService: null, fileManager: null)
        {
        }

        public CreateNewMeetingViewModel(IRoutingService routing, IVariables variables,
          IDialogService dialogService, IFileManager fileManager)
          : base(routing, variables)
        {
            SearchCommand = new AsyncCommand(execute: Search);
            EmailSupportCommand = new AsyncCommand(execute: EmailSupport);
            CreateMeetingCommand = new AsyncCommand(execute: CreateMeeting);
            ConfirmMeetingCommand = new AsyncCommand(execute: ConfirmMeeting);
            Sources = new ObservableCollection<Industry>();
            Categories = new ObservableCollection<Category>();
            ToolBoxTalks = new ObservableCollection<ToolBoxTalk>();
            Languages = new ObservableCollection<RadioButtonListItem>
      {
        new RadioButtonListItem { Value = "en", Label="EN" },
        new RadioButtonListItem { Value = "es", Label="ES" }
      };
            EmployeeGroups = new ObservableCollection<CheckboxListItem>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _FileManager = fileManager ?? Locator.Current.GetService<IFileManager>();
            // Always taken from the locator; the variables argument only reaches the base class.
            _Variables = Locator.Current.GetService<IVariables>();
            // Set once here and not updated later: blue when IsValvoToEHS is set, otherwise green,
            // and green when no IVariables is registered.
            LanguageColor = _Variables != null && _Variables.IsValvoToEHS ? Color.Blue : Color.Green;
        }
        #endregion

        #region Lifecycle
        protected override async Task OnPageAppearing()
        {
            // Reads the saved language only on a known platform; an unmatched or missing value
            // falls back to the first entry, EN.
            if (DeviceInfo.Platform != DevicePlatform.Unknown)
            {
                var PreferedLanguage = Preferences.Get("UserPreferedLanguage", default(string));
                var language = Languages.FirstOrDefault(x => x.Value == PreferedLanguage) ?? Languages.First();
                var index = Languages.IndexOf(language);
                // Setting the language fires the preview handler, which briefly selects the
                // preview stage; the SetState call after loading sets the search stage again.
                SelectedLanguage = Languages[index];
            }
            else
            {
                SelectedLanguage = Languages.First();
            }
            using (ShowBusyWhileExecuting())
            {
                // Both loads return at once when their list is already filled, so reappearing does
                // not fetch again unless an earlier load came back empty.
                await Task.WhenAll(LoadSources(), LoadEmployeeGroups());
                SearchTerms = string.Empty;
                SetState(CreateNewState.SearchAndSource);
            }
        }

        /// <summary>
        /// Declared async void to match the base override, so callers that set a property do not
        /// wait for the load it starts.
        /// </summary>
        protected override async void OnPropertyChanged(string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedSource) && SelectedSource != null)
            {
                await SelectedSourceChanged();
            }

            if (propertyName == nameof(SelectedCategory) && SelectedCategory != null)
            {
                await SelectedCategoryChanged();
            }

            if (propertyName == nameof(SelectedToolBoxTalk) && SelectedToolBoxTalk != null)
            {
                await SelectedToolBoxTalkChanged();
            }

            if (propertyName == nameof(SelectedLanguage))
            {
                await SelectedToolBoxTalkChanged();
            }
        }

        /// <summary>
        /// Each branch moves to a stage whose check comes earlier in this method, so a single press
        /// steps back exactly one stage; reordering the checks would let one press fall through
        /// several.
        /// </summary>
        protected override async Task OnBackButton(object source)
        {
            if (IsSourcesShown)
            {
                await base.OnBackButton(source);
            }

            if (IsCategoriesShown)
            {
                SelectedSource = null;
                SetState(CreateNewState.SearchAndSource);
            }

            // Talks reached by browsing go back to the category list, and talks reached by search
            // go back to the search stage.
            if (IsToolboxTalksShown && string.IsNullOrWhiteSpace(_CurrentSearchTerms))
            {
                SelectedCategory = null;
                SetState(CreateNewState.Category);
            }

            if (IsToolboxTalksShown && !string.IsNullOrWhiteSpace(_CurrentSearchTerms))
            {
                SetState(CreateNewState.SearchAndSource);
            }

            if (IsPreviewShown)
            {
                SelectedToolBoxTalk = null;
                SetState(CreateNewState.ToolboxTalk);
            }

            if (IsConfirmationShown)
            {
                SetState(CreateNewState.DocumentPreview);
            }
        }

        /// <summary>
        /// Clears every stage flag first so only the chosen stage is shown, then records the filter
        /// that stage adds.
        /// </summary>
        private void SetState(CreateNewState state)
        {
            IsSourcesShown = false;
            IsCategoriesShown = false;
            IsToolboxTalksShown = false;
            IsPreviewShown = false;
            IsConfirmationShown = false;

            switch (state)
            {
                case CreateNewState.SearchAndSource:
                    _CurrentIndustryId = 0;
                    _CurrentCategoryId = 0;
                    _CurrentSearchTerms = string.Empty;
                    IsSourcesShown = true;
                    break;
                case CreateNewState.Category:
                    _CurrentIndustryId = SelectedSource?.IndustryId ?? 0;
                    IsCategoriesShown = true;
                    break;
                case CreateNewState.ToolboxTalk:
                    _CurrentCategoryId = SelectedCategory?.CategoryId ?? 0;
                    IsToolboxTalksShown = true;
                    break;
                case CreateNewState.DocumentPreview:
                    IsPreviewShown = true;
                    break;
                case CreateNewState.Confirmation:
                    IsConfirmationShown = true;
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Logic Methods
        /// <summary>
        /// Loads at most once per instance; a failed or empty result leaves the list empty so the
        /// next appearance tries again.
        /// </summary>
        private async Task LoadSources()
        {
            if (Sources.Count > 0)
            {
                return;
            }

            var industries = await TryToGetIndustriesFromDataProvider();

            if (industries == null || industries.Count == 0)
            {
                return;
            }

            industries.ForEach(x => Sources.Add(x));
        }

        /// <summary>
        /// Clears first so a new source never shows the previous source's categories, even when the
        /// new request fails.
        /// </summary>
        private async Task LoadCategories()
        {
            Categories.Clear();
            var categories = await TryToGetCategoriesFromDataProvider();

            if (categories == null || categories.Count == 0)
            {
                return;
            }

            categories.ForEach(x => Categories.Add(x));
        }

        private async Task LoadToolBoxTalks()
        {
            ToolBoxTalks.Clear();
            var result = await TryToGetToolBoxTalksFromDataProvider();

            if (result == null || result.Count == 0)
            {
                return;
            }

            result.ForEach(x => ToolBoxTalks.Add(x));
        }

        /// <summary>
        /// On a successful first load, the first group is marked selected, so at least one box
        /// starts checked.
        /// </summary>
        private async Task LoadEmployeeGroups()
        {
            if (EmployeeGroups.Count > 0)
            {
                return;
            }

            var employeeGroups = await TryToGetUserGroupsFromDataProvider();

            if (employeeGroups == null || employeeGroups.Count == 0)
            {
                return;
            }

            var defaultEmployeeGroup = employeeGroups.First();
            defaultEmployeeGroup.Selected = "1";

            // A group is checked unless its Selected value is exactly "0", so null also counts as
            // checked; in Spanish the groups named "All Users" and "All Field" get translated
            // labels.
            employeeGroups.ForEach(x => EmployeeGroups.Add(new CheckboxListItem
            {
                Value = x.GroupId.ToString(),
                Label = x.Name == "All Users" && _Variables.IsSpanish() ? AppResources.ChkAllUsers : x.Name == "All Field" && _Variables.IsSpanish() ? AppResources.ChkAllField : x.Name,
                IsChecked = x.Selected != "0",
                Color = _Variables != null && _Variables.IsValvoToEHS ? CheckboxColor.Tertiary : CheckboxColor.Primary,
            }));
        }

        private async Task SelectedSourceChanged()
        {
            using (ShowBusyWhileExecuting())
            {
                SetState(CreateNewState.Category);
                await LoadCategories();
            }
        }

        private async Task SelectedCategoryChanged()
        {
            using (ShowBusyWhileExecuting())
            {
                SetState(CreateNewState.ToolboxTalk);
                await LoadToolBoxTalks();
            }
        }

        /// <summary>
        /// Also runs when only the language changes, and then reuses the current talk.
        /// </summary>
        private async Task SelectedToolBoxTalkChanged()
        {
            using (ShowBusyWhileExecuting())
            {
                SetState(CreateNewState.DocumentPreview);
                CanChooseLanguage = !string.IsNullOrWhiteSpace(SelectedToolBoxTalk?.SecondLanguage);
                // The Spanish file is used only when the talk has a second language and it matches
                // the chosen code ignoring case, for example SecondLanguage "ES" with "es"
                // selected; otherwise FileName is used.
                var fileToShow = CanChooseLanguage && SelectedLanguage?.Value == SelectedToolBoxTalk.SecondLanguage.ToLower()
                  ? SelectedToolBoxTalk?.FileNameSpanish
                  : SelectedToolBoxTalk?.FileName;
                // Cleared before any download so a talk without a file does not keep showing the
                // previous PDF.
                PdfFileToShow = string.Empty;

                if (string.IsNullOrWhiteSpace(fileToShow))
                {
                    return;
                }

                var localPdfPath = TryToCreateTemporaryPdfFilePath();
                await TryToCreateTemporaryPdfFile(fileToShow, localPdfPath);
                // The path is assigned even when the download failed, because
                // TryToCreateTemporaryPdfFile swallows its errors.
                PdfFileToShow = localPdfPath;
            }
        }

        /// <summary>
        /// Searches across all industries and categories: both ids are zeroed, and clearing the
        /// category makes SetState store 0 as well.
        /// </summary>
        private async Task Search()
        {
            using (ShowBusyWhileExecuting())
            {
                _CurrentSearchTerms = SearchTerms;
                _CurrentIndustryId = 0;
                _CurrentCategoryId = 0;
                // A category still selected from an earlier browse would be taken by SetState.
                SelectedCategory = null;
                SetState(CreateNewState.ToolboxTalk);
                await LoadToolBoxTalks();
            }
        }

        /// <summary>
        /// Any exception from composing, for example when no mail account is set up, becomes an
        /// alert asking the user to set one up.
        /// </summary>
        private async Task EmailSupport()
        {
            try
            {
                var message = new EmailMessage
                {
                    To = new List<string> { "info@example-support.example" },
                    Subject = "Request for new training source",
                    BodyFormat = EmailBodyFormat.PlainText,
                    Body = "Hello Example Support,\n\nPlease contact me regarding adding my own custom Toolbox Talks to the Safety Training App."
                };

                await Email.ComposeAsync(message);
            }
            catch
            {
                await _DialogService.DisplayAlert(string.Empty, AppResources.SetupEmailAccountMsg, AppResources.BtnOK);
            }
        }

        /// <summary>
        /// Needs SelectedToolBoxTalk to be set, which holds when this is reached from the preview
        /// stage; retries the group load in case it failed earlier, then fills the form with
        /// defaults and today's date at midnight.
        /// </summary>
        private async Task CreateMeeting()
        {
            using (ShowBusyWhileExecuting())
            {
                await LoadEmployeeGroups();
                NewTitle = SelectedToolBoxTalk.Title;
                NewDescription = "Weekly Toolbox Talk";
                NewDate = DateTime.Now.Date;
                NewLocation = string.Empty;
                NewProject = string.Empty;
                NewDivision = string.Empty;
                NewCommunity = string.Empty;
                NewNotes = string.Empty;
                SetState(CreateNewState.Confirmation);
            }
        }

        /// <summary>
        /// Checks title, then description, then groups, and stops at the first failure; the alert
        /// task is discarded so the method returns false without waiting for the dialog.
        /// </summary>
        private bool Validate()
        {
            if (string.IsNullOrWhiteSpace(NewTitle))
            {
                _ = _DialogService.DisplayAlert(AppResources.TitleCannotSave,
                AppResources.RequiredTitleMsg, AppResources.BtnOK);
                return false;
            }

            if (string.IsNullOrWhiteSpace(NewDescription))
            {
                _ = _DialogService.DisplayAlert(AppResources.TitleCannotSave,
                AppResources.RequiredDescriptionMsg, AppResources.BtnOK);
                return false;
            }

            if (!EmployeeGroups.Any(x => x.IsChecked))
            {
                _ = _DialogService.DisplayAlert(AppResources.TitleCannotSave,
                AppResources.RequiredGroupMsg, AppResources.BtnOK);
                return false;
            }

            return true;
        }

        private async Task ConfirmMeeting()
        {

            using (ShowBusyWhileExecuting())
            {
                if (!Validate())
                {
                    return;
                }

                // CheckboxListItem values hold each group id as a string, copied from GroupId when
                // the list was built.
                var selectedEmployeeGroupIds = EmployeeGroups.Where(x => x.IsChecked).Select(x => x.Value).ToList();

                var result = await TryToCreateMeetingInDataProvider(selectedEmployeeGroupIds);

                // A false result, including one caused by an exception, leaves the user on the
                // confirmation form with no message.
                if (result)
                {
                    // Navigates back before awaiting the success alert, so the alert appears over
                    // the previous page.
                    await Routing.GoBack();
                    await _DialogService.DisplayAlert(AppResources.TitleMeetingCreated, AppResources.MeetingCreatedMsg, AppResources.BtnOK);
                }
            }
        }
        #endregion

        #region Web Service Methods
        private async Task<bool> TryToCreateMeetingInDataProvider(List<string> selectedEmployeeGroupIds)
        {
            try
            {
                return await DataProvider.CreateMeeting(NewTitle, NewDescription, SelectedToolBoxTalk.ToolBoxTalkId, NewDate,
                  NewLocation, NewProject, NewNotes, selectedEmployeeGroupIds, NewDivision, NewCommunity);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs SelectedSource to be set; it is only called after a non-null source has been
        /// chosen.
        /// </summary>
        private async Task<List<Category>> TryToGetCategoriesFromDataProvider()
        {
            try
            {
                return await DataProvider.GetCategories(SelectedSource.IndustryId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<Industry>> TryToGetIndustriesFromDataProvider()
        {
            try
            {
                return await DataProvider.GetIndustries();
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<ToolBoxTalk>> TryToGetToolBoxTalksFromDataProvider()
        {
            try
            {
                // Uses the filters held in the fields, not the current selection properties, so it
                // must run after SetState has stored them.
                return await DataProvider.GetToolBoxTalks(_CurrentIndustryId, _CurrentCategoryId, _CurrentSearchTerms);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<UserGroup>> TryToGetUserGroupsFromDataProvider()
        {
            try
            {
                return await DataProvider.GetUserGroups(0);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns an empty string when building the path fails, which makes the later write fail
        /// quietly and leaves PdfFileToShow empty.
        /// </summary>
        private string TryToCreateTemporaryPdfFilePath()
        {
            try
            {
                var path = string.Empty;

                if (DeviceInfo.Platform != DevicePlatform.iOS)
                {
                    // On other platforms the preview always reuses the single name preview.pdf.
                    path = _FileManager.CreatePdfFilePath("preview.pdf");
                }
                else
                {
                    // On iOS the name carries the current millisecond, 0 to 999, for example
                    // preview537.pdf, so each preview gets a new file name.
                    var fileName = "preview" + DateTime.Now.Millisecond + ".pdf";
                    path = CreateLocalPdfFilePath(fileName);
                }

                return path;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a path in a temp folder under the document directory, creating the folder if
        /// needed, and deletes earlier preview PDFs there before returning.
        /// </summary>
        public string CreateLocalPdfFilePath(string fileName)
        {
            var path = System.IO.Path.Combine(DependencyService.Get<IFileHelper>().DocumentFilePath, "temp");

            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }
            // Keeps the base name and forces the .pdf extension, so "preview537.pdf" stays the
            // same and "x.txt" would become "x.pdf".
            var filePath = System.IO.Path.Combine(path, System.IO.Path.GetFileNameWithoutExtension(fileName) + ".pdf");

            var getFiles = System.IO.Directory.GetFiles(path);
            foreach (var item in getFiles)
            {
                // Matches "preview" without regard to case but ".pdf" only in lower case, and
                // tests the whole path, not just the file name.
                if (item.ToLower().Contains("preview") && item.Contains(".pdf"))
                {
                    if (System.IO.File.Exists(item))
                    {
                        System.IO.File.Delete(item);
                    }
                }
            }
            return filePath;
        }

        /// <summary>
        /// Downloads the bytes behind the given URL and writes them to the local path; any failure
        /// in either step is swallowed and leaves no file.
        /// </summary>
        private async Task TryToCreateTemporaryPdfFile(string pdfUrl, string localPdfPath)
        {
            try
            {
                var pdfData = await DataProvider.GetPhotoBytes(pdfUrl);
                System.IO.File.WriteAllBytes(localPdfPath, pdfData);
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Each value selects exactly one Is*Shown flag in SetState, listed in the order the user
        /// moves through the screen.
        /// </summary>
        private enum CreateNewState
        {
            SearchAndSource = 0,
            Category = 1,
            ToolboxTalk = 2,
            DocumentPreview = 3,
            Confirmation = 4,
        }

        public Color LanguageColor { get; set; }
    }
}
