/*
 * Backs a page that lists the chemicals attached to one topic and lets the user attach another
 * from a searchable list or remove one. TopicId arrives from navigation, and every data call is
 * keyed on it. When the page appears, the available chemicals and the attached ones load together.
 * Add and Delete go through DataProvider and then reload the attached list, and changing the
 * selection re-checks whether Add may run.
 */
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Sri.Xamarin.Models;
using Sri.Xamarin.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Splat;

namespace SafetyJSA.ViewModels.Chemical
{
    /// <summary>
    /// Set from the "id" navigation query parameter, so it must arrive before the page appears or
    /// the loads use 0.
    /// </summary>
    [QueryProperty(nameof(TopicId), "id")]
    public class AddEditChemicalViewModel : BaseViewModel
    {
        private readonly IDialogService _DialogService;

        #region BINDING PROPS

        public int TopicId { get; set; }

        /// <summary>
        /// Choices for the picker; Value holds the chemical id as a string and DescriptionText
        /// holds its hazard.
        /// </summary>
        public ObservableCollection<DropDownListItem> Chemicals { get; }

        DropDownListItem _SelectedChemical;
        public DropDownListItem SelectedChemical
        {
            get => _SelectedChemical;
            set => SetProperty(ref _SelectedChemical, value);
        }

        /// <summary>
        /// Chemicals already attached to the topic; only rows with a nonzero TopicChemicalId are
        /// shown.
        /// </summary>
        public ObservableCollection<TopicChemical> TopicChemicals { get; }

        string _SearchTerms;
        public string SearchTerms
        {
            get => _SearchTerms;
            set => SetProperty(ref _SearchTerms, value);
        }

        #endregion

        #region CONSTRUCTORS

        public AddEditChemicalViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService) : base(routing, variables)
        {
            // Falls back to the Splat locator, which the parameterless constructor relies on
            // because it passes nulls.
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();

            Chemicals = new ObservableCollection<DropDownListItem>();
            TopicChemicals = new ObservableCollection<TopicChemical>();
            SearchChemicalsCommand = new Command(async () => { await SearchChemicals(); });
            AddCommand = new AsyncCommand(Add, CanAdd);
            DeleteCommand = new AsyncCommand<TopicChemical>(Delete);
        }

        public AddEditChemicalViewModel() : this(null, null, null)
        {

        }

        #endregion

        #region OVERRIDES

        /// <summary>
        /// Only a SelectedChemical change re-checks Add, so the Add button's enabled state follows
        /// the selection.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(SelectedChemical))
            {
                CheckIfCommandsCanExecute();
            }
        }

        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            // Both loads start before either is awaited; each fills its own collection, and IsBusy
            // stays set until both finish.
            Task[] tasks = new Task[]
            {
                LoadChemicals(),
                LoadTopicChemicals()
            };
            await Task.WhenAll(tasks);

            IsBusy = false;
        }

        #endregion

        #region COMMANDS/METHODS

        // Add New
        public IAsyncCommand AddCommand { get; }
        bool CanAdd()
        {
            return SelectedChemical != null;
        }
        async Task Add()
        {
            // CanAdd is re-evaluated asynchronously on the main thread, so this guard still stops
            // a run that arrives with no selection.
            if (SelectedChemical == null)
            {
                return;
            }

            IsBusy = true;

            // The new link copies the picked item: ChemicalId comes from the string Value, and
            // Hazard comes from DescriptionText.
            TopicChemical newRec = new TopicChemical
            {
                ChemicalId = SelectedChemical.Value,
                Name = SelectedChemical.Text,
                Hazard = SelectedChemical.DescriptionText,
                TopicId = TopicId
            };
            bool saved = await TryToSaveTopicChemicalToDataProvider(newRec);
            if (saved)
            {
                // Clearing the selection also disables Add through OnPropertyChanged. On a failed
                // save the selection is kept and no message is shown.
                SelectedChemical = null;
                await LoadTopicChemicals();
            }

            IsBusy = false;
        }

        // Delete
        public IAsyncCommand<TopicChemical> DeleteCommand { get; }
        async Task Delete(TopicChemical chemical)
        {
            if (chemical == null)
            {
                return;
            }

            // Nothing is removed unless the user confirms; cancelling leaves IsBusy untouched.
            bool okToProceed = await _DialogService.DisplayYesNoAlert(AppResources.TitleDeleteChemical, AppResources.MsgDeleteChemical, AppResources.BtnDelete, AppResources.BtnCancel);
            if (!okToProceed)
            {
                return;
            }

            IsBusy = true;

            bool deleted = await TryToDeleteTopicChemicalFromDataProvider(chemical);
            if (deleted)
            {
                await LoadTopicChemicals();
            }

            IsBusy = false;
        }

        // Load Records
        private async Task LoadChemicals()
        {
            // Cleared first, so a failed or empty fetch leaves the picker empty instead of showing
            // old results.
            Chemicals.Clear();

            var chemicals = await TryToGetChemicalsFromDataProvider();
            if (chemicals == null || chemicals.Count == 0)
            {
                return;
            }

            foreach (var chemical in chemicals)
            {
                Chemicals.Add(
                    new DropDownListItem { Text = chemical.Name, Value = chemical.ChemicalId.ToString(), DescriptionText = chemical.Hazard });
            }
        }

        private async Task LoadTopicChemicals()
        {
            TopicChemicals.Clear();

            var topicChemicals = await TryToGetTopicChemicalsFromDataProvider();
            if (topicChemicals == null || topicChemicals.Count == 0)
            {
                return;
            }

            foreach (var topicChemical in topicChemicals)
            {
                // Rows with a TopicChemicalId of 0 are skipped.
                if (topicChemical.TopicChemicalId != 0)
                {
                    TopicChemicals.Add(topicChemical);
                }
            }
        }

        // Search
        public Command SearchChemicalsCommand { get; }

        /// <summary>
        /// Reloads the picker using the current SearchTerms; the query is not sent to the data
        /// provider while typing.
        /// </summary>
        async Task SearchChemicals()
        {
            IsBusy = true;

            await LoadChemicals();

            IsBusy = false;
        }

        // Check if commands can Execute
        private void CheckIfCommandsCanExecute()
        {
            // The notification is posted to the main thread because bound controls react to it.
            Device.BeginInvokeOnMainThread(() =>
            {
                AddCommand.RaiseCanExecuteChanged();
            });
        }

        #endregion

        #region SERVICE-RELATED METHODS

        private async Task<List<Models.Chemical>> TryToGetChemicalsFromDataProvider()
        {
            try
            {
                // A null search is sent as an empty string. Any exception becomes null, which
                // LoadChemicals treats like an empty result.
                return await DataProvider.GetChemicals(TopicId, SearchTerms ?? string.Empty);
            }
            catch
            {
                return null;
            }
        }

        private async Task<List<TopicChemical>> TryToGetTopicChemicalsFromDataProvider()
        {
            try
            {
                // The overload taking only TopicId returns the attached rows rather than the
                // candidates.
                return await DataProvider.GetChemicals(TopicId);
            }
            catch
            {
                return null;
            }
        }

        private async Task<bool> TryToDeleteTopicChemicalFromDataProvider(TopicChemical chemical)
        {
            try
            {
                return await DataProvider.Delete(TopicId, chemical);
            }
            catch
            {
                // Errors become false, so Delete skips the reload and the user sees no message.
                return false;
            }
        }

        private async Task<bool> TryToSaveTopicChemicalToDataProvider(TopicChemical newRec)
        {
            try
            {
                return await DataProvider.Save(TopicId, newRec);
            }
            catch
            {
                // Errors become false, so Add keeps the selection and skips the reload.
                return false;
            }
        }

        #endregion
    }
}
