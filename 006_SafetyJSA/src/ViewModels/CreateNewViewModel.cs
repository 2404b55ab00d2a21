/*
 * Drives the screen for creating a new JSA topic, either blank when Source is "Standard" or
 * prefilled from a bank entry when Source is "JSA Bank". A three-value state, applied by SetState,
 * decides whether the editing form, the bank-group list or the bank list is shown. The back button
 * steps backward through those states before leaving the page. Choices in the two lists are picked
 * up in the OnPropertyChanged override, which loads banks or copies the chosen topic into the
 * form. SaveNew builds a Topic from the form fields and the checked section options, saves it
 * through the data provider and, on success, navigates to the edit page for the new id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Sri.Xamarin.Services;

using DataProvider = SafetyJSA.Services.IDataProvider;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Splat;

namespace SafetyJSA.ViewModels
{
    /// <summary>
    /// Each state maps in SetState to exactly one of the IsEditing, IsBankGroupsShown and
    /// IsBanksShown flags.
    /// </summary>
    public enum CreateNewState
    {
        Editing,
        ChooseBankGroup,
        ChooseBank
    }

    /// <summary>
    /// Source receives the routing query parameter named "source"; OnPageAppearing and OnBackButton
    /// compare it with "Standard" and "JSA Bank".
    /// </summary>
    [QueryProperty(nameof(Source), "source")]
    public class CreateNewViewModel : BaseViewModel
    {
        private CreateNewState _CurrentState;
        private readonly IVariables _Variables;
        private bool _IsEditing;
        private bool _IsBankGroupsShown;
        private bool _IsBanksShown;
        private string _Name;
        private string _Number;
        private string _Division;
        private string _Project;
        private string _Location;
        private string _Author;
        private string _ChangeDate;
        private string _Company;
        private BankGroup _SelectedBankGroup;
        private string _BankSearchTerms;
        private Topic _SelectedBank;
        private readonly IDialogService _DialogService;
            
        public string Source { get; set; }

        public bool IsEditing
        {
            get { return _IsEditing; }
            set { SetProperty(ref _IsEditing, value); }
        }

        public bool IsBankGroupsShown
        {
            get { return _IsBankGroupsShown; }
            set { SetProperty(ref _IsBankGroupsShown, value); }
        }

        public bool IsBanksShown
        {
            get { return _IsBanksShown; }
            set { SetProperty(ref _IsBanksShown, value); }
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

        public ObservableCollection<BankGroup> BankGroups { get; }

        public BankGroup SelectedBankGroup
        {
            get { return _SelectedBankGroup; }
            set { SetProperty(ref _SelectedBankGroup, value); }
        }

        public string BankSearchTerms
        {
            get { return _BankSearchTerms; }
            set { SetProperty(ref _BankSearchTerms, value); }
        }

        public ObservableCollection<Topic> Banks { get; }

        public Topic SelectedBank
        {
            get { return _SelectedBank; }
            set { SetProperty(ref _SelectedBank, value); }
        }

        public IAsyncCommand SaveNewCommand { get; }

        public CreateNewViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService)
            : base(routing, variables)
        {
            // _Variables is always resolved from the locator here, whatever variables argument was
            // passed to the base constructor.
            _Variables = Locator.Current.GetService<IVariables>();
            SectionOptions = new ObservableCollection<CheckboxListItem>();
            BankGroups = new ObservableCollection<BankGroup>();
            Banks = new ObservableCollection<Topic>();
            // Must come after the _Variables assignment because each option reads IsValvoToEHS.
            LoadSectionOptions();
            SaveNewCommand = new AsyncCommand(SaveNew);
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        /// <summary>
        /// Passing three nulls makes every service come from the Splat locator.
        /// </summary>
        public CreateNewViewModel() : this(null,null,null)
        {
        }

        /// <summary>
        /// Every property setter reaches this override through SetProperty, so selecting an item in
        /// either list starts its follow-up work. Because the method is async void, the setter
        /// returns before that work finishes.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedBankGroup))
            {
                await OnBankGroupSelected();
                return;
            }

            if (propertyName == nameof(SelectedBank))
            {
                await OnBankSelected();
                return;
            }
        }

        /// <summary>
        /// This override does not call the base, so advertisements are not loaded for this page.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            // Any other Source value, including null, leaves all three view flags false.
            if (Source == "Standard")
            {
                CreateNewStandard();
            }
            else if (Source == "JSA Bank")
            {
                await CreateNewFromBank();
            }

            IsBusy = false;
        }

        protected override Task OnBackButton(object source)
        {
            // Goes back one step. From the bank list it returns to the group list only when groups
            // were loaded. From the form it returns to the bank list only for bank-based creation.
            // Otherwise the base handles navigation.
            if (_CurrentState == CreateNewState.ChooseBank && BankGroups.Count > 0)
            {
                SetState(CreateNewState.ChooseBankGroup);
                return Task.CompletedTask;
            }
            if (_CurrentState == CreateNewState.Editing && Source == "JSA Bank")
            {
                SetState(CreateNewState.ChooseBank);
                return Task.CompletedTask;
            }

            return base.OnBackButton(source);
        }
        #region Helpers

        private void CreateNewStandard()
        {
            SetState(CreateNewState.Editing);
        }

        private async Task CreateNewFromBank()
        {
            // When no groups come back, the bank list is loaded directly with group id "0". If
            // that list is empty too, the user is alerted and routed back.
            await LoadBankGroups();

            if (BankGroups.Count == 0)
            {
                await LoadBanks();

                if (Banks.Count == 0)
                {
                    await _DialogService.DisplayAlert(AppResources.TitleDownloadJSABank, string.Empty, AppResources.BtnOK);
                    await Routing.GoBack();
                }

                SetState(CreateNewState.ChooseBank);
            }
            else
            {
                SetState(CreateNewState.ChooseBankGroup);
            }
        }

        private async Task OnBankGroupSelected()
        {
            // Setting SelectedBankGroup to null, for example when a list clears its selection,
            // does nothing.
            if (SelectedBankGroup == null)
                return;

            IsBusy = true;

            await LoadBanks();

            SetState(CreateNewState.ChooseBank);

            IsBusy = false;
        }

        private async Task OnBankSelected()
        {
            if (SelectedBank == null)
                return;

            IsBusy = true;

            // A failed fetch leaves the form unchanged and the bank list still shown.
            var topic = await TryToGetTopicFromDataProvider();
            if (topic == null)
            {
                IsBusy = false;
                return;
            }

            Name = topic.Name;
            Number = topic.Number;
            Division = topic.Division;
            Project = topic.Project;
            Location = topic.Location;

            // Check boxes if a section exists for this topic.
            foreach (var section in SectionOptions)
            {
                // Each option's Value must parse as an integer. An option is checked only when the
                // topic has a section with that id, so a topic with no sections unchecks every
                // option.
                section.IsChecked = topic.Sections.Any(x => x.SectionId == int.Parse(section.Value));
            }

            SetState(CreateNewState.Editing);

            IsBusy = false;
        }

        private async Task SaveNew()
        {
            IsBusy = true;

            // 0 means there is no source bank topic; it is passed to Save for standard creation or
            // when no bank is selected.
            int bankTopicId = 0;
            if (Source == "JSA Bank" && SelectedBank != null)
            {
                bankTopicId = SelectedBank.TopicId;
            }

            // Set up new topic.
            var newTopic = new Topic()
            {
                Name = this.Name,
                Number = this.Number,
                Division = this.Division,
                Project = this.Project,
                Location = this.Location,
                Sections = new List<TopicSection>()
            };

            // Setting empty defaults at instantiation if null.
            if (newTopic.Number == null) { newTopic.Number = ""; }
            if (newTopic.Division == null) { newTopic.Division = ""; }
            if (newTopic.Project == null) { newTopic.Project = ""; }
            if (newTopic.Location == null) { newTopic.Location = ""; }

            // Add selected sections.
            foreach (var section in SectionOptions.Where(x => x.IsChecked))
            {
                newTopic.Sections.Add(new TopicSection()
                {
                    ForcePageBreak = "N",
                    SectionId = int.Parse(section.Value)
                });
            }

            // Make sure the JSA Analysis is always there for a valid JSA.
            newTopic.Sections.Add(new TopicSection()
            {
                SectionId = 2,
                ForcePageBreak = "N"
            });

            // TryToSaveToDataProvider returns 0 after showing the exception message in an alert.
            var newTopicId = await TryToSaveToDataProvider(bankTopicId, newTopic);

            // A zero id keeps the user on the form after the error has been shown.
            if (newTopicId != 0)
            {
                // Go to the new document to begin entering info. The "isnew" parameter tells the editing form to set itself up for that new document.
                await Routing.NavigateTo($"../edit?id={newTopicId}&isnew=true");
            }

            IsBusy = false;
        }

        private async Task LoadBankGroups()
        {
            // Cleared first, so a failed or empty fetch leaves an empty list, which
            // CreateNewFromBank reads as no groups.
            BankGroups.Clear();

            var bankGroups = await TryToGetBankGroupsFromDataProvider();
            if (bankGroups == null || bankGroups.Count == 0)
            {
                return;
            }

            foreach (var bankGroup in bankGroups)
            {
                // The server name "All JSAs" is replaced with the localized label; other names are
                // kept as they are.
                if (bankGroup.Name == "All JSAs")
                    bankGroup.Name = AppResources.OptionAllJSAs;

                BankGroups.Add(bankGroup);
            }
        }

        private async Task LoadBanks()
        {
            Banks.Clear();

            var searchTerms = BankSearchTerms ?? string.Empty;
            // With no group chosen, "0" is sent as the group id, and a null search becomes an
            // empty string.
            var groupId = SelectedBankGroup == null ? "0" : SelectedBankGroup.GroupId;

            // Get the Banks and load them into the CollectionView control.
            var banks = await TryToGetBanksFromDataProvider(searchTerms, groupId);
            if (banks == null || banks.Count == 0)
            {
                return;
            }

            banks.ForEach(x => Banks.Add(x));
        }

        private void LoadSectionOptions()
        {
            // This guard keeps the six options from being added twice.
            if (SectionOptions.Count > 0)
                return;

            // All six options start checked, so a standard topic includes every section unless the
            // user unchecks some. Each Value is a Sections member as an integer string, which
            // SaveNew and OnBankSelected parse back.
            SectionOptions.Add(new CheckboxListItem()
            {
                IsChecked = true,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Alternative : CheckboxColor.Standard,
                Value = Sections.Header.GetIntString(),
                Label = AppResources.LblIncludeHeader
            });
            SectionOptions.Add(new CheckboxListItem()
            {
                IsChecked = true,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Alternative : CheckboxColor.Standard,
                Value = Sections.TrainingPPE.GetIntString(),
                Label = AppResources.LblIncludeTrainingPPE
            });
            SectionOptions.Add(new CheckboxListItem()
            {
                IsChecked = true,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Alternative : CheckboxColor.Standard,
                Value = Sections.Chemical.GetIntString(),
                Label = AppResources.LblIncludeChemical
            });
            SectionOptions.Add(new CheckboxListItem()
            {
                IsChecked = true,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Alternative : CheckboxColor.Standard,
                Value = Sections.Photos.GetIntString(),
                Label = AppResources.LblIncludePhotos
            });
            SectionOptions.Add(new CheckboxListItem()
            {
                IsChecked = true,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Alternative : CheckboxColor.Standard,
                Value = Sections.Attendees.GetIntString(),
                Label = AppResources.LblIncludeAttendees
            });
            SectionOptions.Add(new CheckboxListItem()
            {
                IsChecked = true,
                Color = _Variables.IsValvoToEHS ? CheckboxColor.Alternative : CheckboxColor.Standard,
                Value = Sections.Footer.GetIntString(),
                Label = AppResources.LblIncludeFooter
            });
        }

        private void SetState(CreateNewState state)
        {
            // All flags are cleared before one is set, so two panels are never shown together.
            // PropertyChanged fires only for the flags whose value actually changes.
            IsEditing = false;
            IsBankGroupsShown = false;
            IsBanksShown = false;

            switch (state)
            {
                case CreateNewState.Editing: IsEditing = true; break;
                case CreateNewState.ChooseBankGroup: IsBankGroupsShown = true; break;
                case CreateNewState.ChooseBank: IsBanksShown = true; break;
            }

            // OnBackButton reads _CurrentState to choose the previous step.
            _CurrentState = state;
        }

        #endregion

        #region Data methods

        /// <summary>
        /// Each Try method catches every exception and returns 0 or null, which callers treat as
        /// failure.
        /// </summary>
        private async Task<int> TryToSaveToDataProvider(int bankTopicId, Topic newTopic) 
        {
            try
            {
                // Save receives the new topic and the bank topic id, which is 0 when the topic
                // does not come from a bank.
                return await DataProvider.Save(newTopic, bankTopicId);
            }
            catch (Exception ex)
            {
                await _DialogService.DisplayAlert(string.Empty, ex.Message, AppResources.BtnOK);
            }

            return 0;
        }

        private async Task<List<BankGroup>> TryToGetBankGroupsFromDataProvider()
        {
            // Unlike the save, failures here are swallowed without an alert and null is returned.
            // Callers treat null the same as an empty list.
            try
            {
                return await DataProvider.GetBankGroups();
            }
            catch
            {
            }

            return null;
        }

        private async Task<List<Topic>> TryToGetBanksFromDataProvider(string search, string groupId)
        {
            try
            {
                return await DataProvider.GetBanks(search, groupId);
            }
            catch
            {
            }

            return null;
        }

        private async Task<Topic> TryToGetTopicFromDataProvider()
        {
            try
            {
                // SelectedBank is non-null here because OnBankSelected checks it before calling
                // this method.
                return await DataProvider.GetTopic(SelectedBank.TopicId);
            }
            catch
            {
            }

            return null;
        }
        #endregion
    }
}
