/*
 * Shows an existing form one section at a time, with its header details, the items of the current
 * section and the answer counts. Id arrives through the "id" query parameter. On appearing,
 * details and sections load in parallel, and loading the sections selects the first one. Then the
 * current section's items and answer counts are loaded. The Previous and Next commands move
 * through Sections and reload the items and counts. Selecting an item either opens the question
 * editor or, for a label, shows its text in an alert. Delete sets the status to "D", and
 * PreviewOrComplete routes to the completion page.
 */
using System.Collections.ObjectModel;
using PelbeLor.Models;
using PelbeLor.Services;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Collections.Generic;
using PelbeLor.Services.Routing;
using Sri.Xamarin.Services;
using Splat;
using System.Linq;
using PelbeLor.LocalizationResources;

namespace PelbeLor.ViewModels
{
    /// <summary>
    /// The query parameter "id" is mapped to Id, so a route such as "edit?id=42" sets Id to "42".
    /// </summary>
    [QueryProperty("Id", "id")]
    public class EditFormViewModel : BaseViewModel
    {
        #region Public Properties

        string _Id;
        public string Id { get => _Id; set => SetProperty(ref _Id, value); }

        string _Date;
        public string Date { get => _Date; set => SetProperty(ref _Date, value); }

        string _Colors;
        public string Colors { get => _Colors; set => SetProperty(ref _Colors, value); }

        string _Name;
        public string Name { get => _Name; set => SetProperty(ref _Name, value); }

        string _Location;
        public string Location { get => _Location; set => SetProperty(ref _Location, value); }

        /// <summary>
        /// This is 1-based, so the matching index into Sections is CurrentSectionNumber minus 1.
        /// </summary>
        int _CurrentSectionNumber;
        public int CurrentSectionNumber { get => _CurrentSectionNumber; set => SetProperty(ref _CurrentSectionNumber, value); }

        string _CurrentSectionName;
        public string CurrentSectionName { get => _CurrentSectionName; set => SetProperty(ref _CurrentSectionName, value); }

        string _CurrentSectionId;
        public string CurrentSectionId { get => _CurrentSectionId; set => SetProperty(ref _CurrentSectionId, value); }

        string _CurrentSectionAnswerCount;
        public string CurrentSectionAnswerCount { get => _CurrentSectionAnswerCount; set => SetProperty(ref _CurrentSectionAnswerCount, value); }

        string _TotalAnswerCount;
        public string TotalAnswerCount { get => _TotalAnswerCount; set => SetProperty(ref _TotalAnswerCount, value); }

        int _TotalSections;
        public int TotalSections { get => _TotalSections; set => SetProperty(ref _TotalSections, value); }

        /// <summary>
        /// Sections are fetched only once per instance, because LoadSections returns early when the
        /// list is not empty.
        /// </summary>
        public ObservableCollection<Section> Sections { get; }

        public ObservableCollection<FormItem> CurrentSectionItems { get; }

        /// <summary>
        /// Setting a non-null item triggers the alert or the navigation in OnPropertyChanged.
        /// OnPageAppearing resets it to null, so nothing stays selected after returning from the
        /// editor.
        /// </summary>
        FormItem _SelectedItem;
        public FormItem SelectedItem { get => _SelectedItem; set => SetProperty(ref _SelectedItem, value); }
       
        #endregion

        #region Commands

        public Command DeleteCommand { get; }
        public Command PreviousSectionCommand { get; }
        public Command NextSectionCommand { get; }
        public Command SelectItemCommand { get; }
        public Command PreviewOrCompleteCommand { get; }

        #endregion

        #region Constructors

        public EditFormViewModel(
            IRestService service,
            IDialogService dialogs,
            IRoutingService routing) : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();
            _Dialogs = dialogs ?? Locator.Current.GetService<IDialogService>();

            Sections = new ObservableCollection<Section>();
            CurrentSectionItems = new ObservableCollection<FormItem>();

            DeleteCommand = new Command(async () => await Delete());

            // The enabled states of both commands depend on the section number and are refreshed
            // at the end of SetCurrentSection.
            PreviousSectionCommand = new Command(async () => await PreviousSection(), CanGoToPreviousSection);
            NextSectionCommand = new Command(async () => await NextSection(), CanGoToNextSection);

            SelectItemCommand = new Command(SelectItem);

            PreviewOrCompleteCommand = new Command(async () => await PreviewOrComplete());
        }

        public EditFormViewModel() : this(null, null, null) { }

        #endregion

        #region Event Methods

        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            // Loading the sections may already select section 0 and load its items. The second
            // pass below reloads the items and counts for whichever section is current, for
            // example after returning from editing a question.
            await Task.WhenAll(LoadDetails(), LoadSections(), base.OnPageAppearing());

            CurrentSectionItems.Clear();

            await Task.WhenAll(LoadFormItems(), LoadAnswers());

            SelectedItem = null;

            IsBusy = false;
        }

        protected override async Task OnBackButton(object source)
        {
            // The absolute "///forms" route returns to the forms list, not to the page that opened
            // this one.
            await Routing.NavigateTo("///forms");
        }

        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            switch (propertyName)
            {
                case nameof(SelectedItem):
                    if (SelectedItem != null)
                    {
                        // Label items are not editable: their ItemOption1Value text is shown in an
                        // alert, and the method returns before raising the base notification for
                        // SelectedItem.
                        if (SelectedItem.QuestionTypeId == QuestionType.Label)
                        {
                            await _Dialogs.DisplayAlert(string.Empty,
                                                        SelectedItem.ItemOption1Value,
                                                        AppResources.AlertBtnOK);
                            return;
                        }
                        else
                            await Routing.EditQuestion(Id,
                                                       CurrentSectionId,
                                                       CurrentSectionName,
                                                       CurrentSectionItems,
                                                       SelectedItem);
                    }
                    break;
                default: break;
            }

            base.OnPropertyChanged(propertyName);
        }

        #endregion

        #region Command Methods

        private void SelectItem(object parameter)
        {
            // Any parameter that is not a FormItem is ignored.
            if (!(parameter is FormItem item)) return;

            SelectedItem = item;
        }

        private async Task PreviewOrComplete()
        {
            // The answer total is passed as the string it was loaded as, giving a route like
            // "complete?id=42&answered=5".
            await Routing.NavigateTo($"complete?id={Id}&answered={TotalAnswerCount}");
        }

        #endregion

        #region Private Methods

        private async Task LoadDetails()
        {
            // A non-blank Name means the details were already loaded, so they are not fetched
            // again.
            if (!string.IsNullOrWhiteSpace(Name)) return;

            FormDetail details = await GetDetailsFromService();

            if (details == null) return;

            // The "d" format gives the short date pattern of the current culture.
            Date = details.DateAndTime.ToString("d");
            Name = details.Name;
            Location = details.Location;
            Colors = details.Colors;
        }

        private async Task<FormDetail> GetDetailsFromService()
        {
            try { return await _Service.GetDetailsAsync(Id); }
            catch { return null; }
        }

        private async Task Delete()
        {
            bool result = await _Dialogs.DisplayYesNoAlert(AppResources.AlertTitleEditFormCmpltDelete,
                                                           AppResources.AlertMessageEditFormCmpltDelete,
                                                           AppResources.Btn_Delete,
                                                           AppResources.Btn_Cancel);

            if (!result) return;

            // If the status update fails, the user is told and stays on this page.
            if (!await UpdateStatusToDeletedInService())
            {
                await _Dialogs.DisplayAlert(AppResources.AlertTitleEditFormCouldNtDelete,
                                            AppResources.AlertMessageEditFormCouldNtDelete,
                                            AppResources.AlertBtnOK);
                return;
            }

            await _Dialogs.DisplayAlert(AppResources.AlertTitleEditFormDeleted,
                                        AppResources.AlertMessageEditFormDeleted,
                                        AppResources.AlertBtnOK);

            await Routing.NavigateTo("///forms");
        }

        private async Task<bool> UpdateStatusToDeletedInService()
        {
            try
            {
                // Any exception from the service is turned into false, which Delete reports as a
                // failure.
                await _Service.UpdateStatusAsync(Id, "D");
                return true;
            }
            catch { return false; }
        }

        private bool CanGoToPreviousSection() { return CurrentSectionNumber > 1; }

        private async Task PreviousSection()
        {
            // The number is 1-based, so section 3 gives index 3 - 1 - 1 = 1, which is the second
            // section.
            int index = CurrentSectionNumber - 1 - 1;
            await SetCurrentSection(index);
        }

        private bool CanGoToNextSection() { return CurrentSectionNumber < TotalSections; }

        private async Task NextSection()
        {
            // Section 3 gives index 3 - 1 + 1 = 3, which is the fourth section, and
            // SetCurrentSection ignores it if no such section exists.
            int index = CurrentSectionNumber - 1 + 1;
            await SetCurrentSection(index);
        }

        private async Task SetCurrentSection(int index)
        {
            // An out-of-range index returns before busy is raised, so the busy state is never left
            // on.
            if (index >= Sections.Count || index < 0) return;

            IsBusy = true;

            TotalSections = Sections.Count;

            CurrentSectionNumber = index + 1;
            CurrentSectionName = Sections[index].Name;
            CurrentSectionId = Sections[index].Id;
            // This is cleared until LoadAnswers fills it, and it stays empty if the answers
            // request fails.
            CurrentSectionAnswerCount = string.Empty;

            CurrentSectionItems.Clear();

            await Task.WhenAll(LoadFormItems(), LoadAnswers());

            // Both commands are refreshed only after the loads finish, because their enabled state
            // depends on the new section number.
            PreviousSectionCommand.ChangeCanExecute();
            NextSectionCommand.ChangeCanExecute();

            IsBusy = false;
        }

        private async Task LoadSections()
        {
            if (Sections.Count > 0) return;

            List<Section> sections = await GetSectionsFromService();

            // When no sections come back, no section is selected and CurrentSectionId stays unset.
            if (sections == null || !sections.Any()) return;

            sections.ForEach(x => Sections.Add(x));

            await SetCurrentSection(0);
        }

        private async Task<List<Section>> GetSectionsFromService()
        {
            try { return await _Service.GetSectionsAsync(Id); }
            catch { return null; }
        }

        private async Task LoadFormItems()
        {
            CurrentSectionItems.Clear();

            List<FormItem> items = await GetFormItemsFromService();

            if (items == null) return;

            items.ForEach(x =>
            {
                // Each item gets the form's colour value, so this depends on LoadDetails having
                // set Colors.
                x.FormsColors = Colors;
                CurrentSectionItems.Add(x);
            });
        }

        private async Task<List<FormItem>> GetFormItemsFromService()
        {
            try { return await _Service.GetFormItemsAsync(Id, CurrentSectionId); }
            catch { return null; }
        }

        private async Task LoadAnswers()
        {
            AnswerInfo answers = await GetAnswerInfoFromService();
            // A failed request leaves TotalAnswerCount at its previous value.
            if (answers == null) return;
            CurrentSectionAnswerCount = answers.AnsweredInCurrentSection;
            TotalAnswerCount = answers.AnsweredInAllSections;
        }

        private async Task<AnswerInfo> GetAnswerInfoFromService()
        {
            try { return await _Service.GetAnswerInfoAsync(Id, CurrentSectionId); }
            catch { return null; }
        }

        #endregion

        #region Private Properties

        private readonly IRestService _Service;
        private readonly IDialogService _Dialogs;

        #endregion
    }
}
