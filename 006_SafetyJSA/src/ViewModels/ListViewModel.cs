/*
 * Lists topics for the current app and search terms, and routes to the edit or create-new screens.
 * Records is cleared and refilled on each appearance or search. The data comes from the inherited
 * DataProvider or from the current provider of IDataProviderObservable, depending on SelectedApp.
 * Choosing a record goes through SelectedRecord: setting it, directly or through
 * SetSelectedRecordCommand, leads OnPropertyChanged to navigate to the edit screen.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;

using Sri.Xamarin.Services;

using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels
{
    public class ListViewModel : BaseViewModel
    {
        #region Private Properties

        private readonly IDialogService _DialogService;

        /// <summary>
        /// Setting this through the SelectedRecord property starts navigation to the edit screen.
        /// </summary>
        private Topic _SelectedRecord;
        private string _SearchTerms;
        private bool _ShowKey;
        private bool _ShowStatus;
        private string _HeaderImg;
        private bool _IsTitle;

        #endregion

        #region Properties

        public ObservableCollection<Topic> Records { get; }
        public Topic SelectedRecord
        {
            get { return _SelectedRecord; }
            set { SetProperty(ref _SelectedRecord, value); }
        }
        public string SearchTerms
        {
            get { return _SearchTerms; }
            set { SetProperty(ref _SearchTerms, value); }
        }
        public bool ShowKey
        {
            get { return _ShowKey; }
            set { SetProperty(ref _ShowKey, value); }
        }
        public bool ShowStatus
        {
            get { return _ShowStatus; }
            set { SetProperty(ref _ShowStatus, value); }
        }
        public string HeaderImage
        {
            get { return _HeaderImg; }
            set { SetProperty(ref _HeaderImg, value); }
        }
        public bool IsTitle
        {
            get { return _IsTitle; }
            set { SetProperty(ref _IsTitle, value); }
        }

        #endregion

        #region Commands

        public ICommand SetSelectedRecordCommand { get; }
        public IAsyncCommand SearchCommand { get; }
        public IAsyncCommand CreateNewCommand { get; }

        #endregion

        #region Constructor

        public ListViewModel(IRoutingService routing, IVariables variables, IDialogService dialogService)
            : base(routing, variables)
        {
            Records = new ObservableCollection<Topic>();

            SetSelectedRecordCommand = new Command(SetSelectedRecord);
            SearchCommand = new AsyncCommand(Search);
            CreateNewCommand = new AsyncCommand(CreateNew);

            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            // These are read once, at construction. ShowKey is true only when approvals are
            // required ("Y") and ApprovalLevel is not "F", while ShowStatus is true either way.
            if (Variables.RequireApprovals == "Y" && Variables.ApprovalLevel != "F")
            {
                ShowKey = true;
                ShowStatus = true;
            }
            else 
            {
                ShowKey = false;
                ShowStatus = true;
            }
        }

        #endregion

        #region Methods

        protected override async Task OnPageAppearing()
        {
            IsBusy = true;

            await LoadRecords();

            // SelectedApp 1 hides the title and leaves HeaderImage as it was. Any other app shows
            // the title, with the normal logo when online and the red logo otherwise.
            if (Variables.OnlineStatus == "online")
            {
                if (Variables.SelectedApp == 1)
                {
                    IsTitle = false;
                }
                else
                {
                    HeaderImage = "safety_reports_logo.png";
                    IsTitle = true;
                }
            }
            else
            {
                 if (Variables.SelectedApp == 1)
                {
                    IsTitle = false;
                }
                else
                {
                    HeaderImage = "safety_reports_logo_red.png";
                    IsTitle = true;
                }                
            }

            IsBusy = false;
        }
        #endregion
        #region Extra Methods

        public ListViewModel()
            : this(null, null, null)
        {

        }

        /// <summary>
        /// This is async void because it overrides a void method. Any SelectedRecord change,
        /// including one to null, reaches EditSelectedRecord, which ignores null.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(SelectedRecord):
                    await EditSelectedRecord();
                    break;
            }
        }

        #endregion

        #region Private Methods

        private async Task LoadRecords()
        {
            // The list is cleared before the fetch, so a failed or empty query leaves it empty
            // rather than stale.
            Records.Clear();

            var queryResult = await TryToGetTopics();
            if ((queryResult == null) || queryResult.Count == 0)
            {
                return;
            }

            queryResult.ForEach(x =>
            {
                Records.Add(x);
            });
        }

        private void SetSelectedRecord(object parameter)
        {
            // Parameters that are not a Topic are ignored.
            if (!(parameter is Topic topic))
            {
                return;
            }

            SelectedRecord = topic;
        }

        private async Task Search()
        {
            IsBusy = true;
            await LoadRecords();
            IsBusy = false;
        }

        private async Task CreateNew()
        {
            // Free accounts skip the choice and always start from the standard source.
            if (Variables.IsFreeAccount)
            {
                await Routing.NavigateTo("createnew?source=Standard");
            }
            else
            {
                string selection = await _DialogService.DisplayMultipleChoiceAlert(
                AppResources.TitleCreateStandardJSA,
                AppResources.BtnCancel,
                null,
                new[] { AppResources.JSASourceStandard, AppResources.JSASourceJSABank });

                // Cancel ends without navigating.
                if (selection == AppResources.BtnCancel)
                {
                    return;
                }

                // The localized button text is mapped to fixed source names, so the route carries
                // "Standard" or "JSA Bank" whatever the display language. Any other reply is
                // passed on as returned.
                if (selection == AppResources.JSASourceStandard)
                {
                    selection = "Standard";
                }
                else if (selection == AppResources.JSASourceJSABank)
                {
                    selection = "JSA Bank";
                }

                await Routing.NavigateTo($"createnew?source={selection}");
            }            
        }

        private async Task EditSelectedRecord()
        {
            if (SelectedRecord == null)
            {
                return;
            }

            IsBusy = true;

            // The edit screen reads id and isnew from this query, and isnew=false marks an
            // existing topic.
            await Routing.NavigateTo($"edit?id={SelectedRecord.TopicId}&isnew=false");

            IsBusy = false;
        }

        private async Task<List<Topic>> TryToGetTopics()
        {
            try
            {
                // SelectedApp 0 uses the inherited DataProvider. Any other value uses whichever
                // provider IDataProviderObservable holds, looked up on each call. SearchTerms is
                // passed as is, even when null.
                if(Variables.SelectedApp == 0)
                {
                    return await DataProvider.GetTopics(SearchTerms, 1);
                }
                var _dataProviderObservable = Locator.Current.GetService<IDataProviderObservable>();
                return await _dataProviderObservable.CurrentDataProvider.GetTopics(SearchTerms, 1);
            }
            catch
            {
                // Any exception yields null, which LoadRecords treats as no records.
                return null;
            }
        }

        #endregion
    }
}
