/*
 * Keeps the user's whole inspection list in _AllJobs and copies a filtered subset into Jobs, which
 * the list binds to. LoadInitialData fills _AllJobs from the getjobs web service when JobStat is
 * "online", or from the local jobs table otherwise. It then calls RefreshList, which applies
 * SearchFilter and the scheduled-only checkbox. Tapping a row copies that job's fields into the
 * shared IVariables, so the other tabs read it as the current inspection, and then switches tabs.
 * The constructor resolves the services from Splat's locator, so they must be registered before
 * the first instance is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SafetyInspection.Models;
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Views;
using SafetyReports.Resources;
using Splat;
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    /// <summary>
    /// The Home tab: the user's inspections (from the server when online, from the local copy when
    /// offline), a search filter, and the start of a new inspection. Shared through Locator.Home.
    /// </summary>
    public class HomeViewModel : BaseViewModel
    {
        private readonly IVariables _Variables;
        private readonly IRestService _Service;
        private readonly IDialogService _DialogService;

        /// <summary>
        /// The unfiltered result of the last load. RefreshList only reads it, so changing the
        /// filter never needs a reload. It starts empty, so RefreshList works before any load.
        /// </summary>
        private List<job> _AllJobs = new List<job>();
        private job _SelectedJob;
        private bool _OnlyShowIsChecked;
        private bool _CanStartNew;
        private bool _IsKeyShown;

        public HomeViewModel() : base(null)
        {
            _Variables = Locator.Current.GetService<IVariables>();
            _Service = Locator.Current.GetService<IRestService>();
            _DialogService = Locator.Current.GetService<IDialogService>();
            StartNewCommand = new Command(async () => await StartNew());
            // IsTablet is read once here, so the size properties below stay fixed for the life of
            // the view model: a tablet gets 20 and 25, a phone 14 and 15.
            IsTablet = _Variables.IsTablet();
        }

        public ObservableCollection<job> Jobs { get; } = new ObservableCollection<job>();

        public Command StartNewCommand { get; }

        /// <summary>Text the search bar filters the list by (inspection or company name).</summary>
        public string SearchFilter { get; set; }

        public bool IsTablet { get; }
        public bool IsPhone => !IsTablet;
        public int FontSizeToUse => IsTablet ? 20 : 14;
        public int BoxSizeToUse => IsTablet ? 25 : 15;
        public int ColumnOneWidth => IsTablet ? 1 : 2;
        public CheckboxColor CheckboxColor => _Variables.IsValvoToEHS ? CheckboxColor.Location180 : CheckboxColor.Default;
        public string LimitedObservationsMsg => "";
        public bool ShowLimitedObservationsMsg => false;

        public bool CanStartNew
        {
            get => _CanStartNew;
            set => SetProperty(ref _CanStartNew, value);
        }

        /// <summary>The status key shows while online, as the rows' status images do.</summary>
        public bool IsKeyShown
        {
            get => _IsKeyShown;
            set => SetProperty(ref _IsKeyShown, value);
        }

        /// <summary>When checked, only scheduled inspections (not yet started) are listed.</summary>
        public bool OnlyShowIsChecked
        {
            get => _OnlyShowIsChecked;
            set
            {
                // SetProperty returns true only on a real change, so setting the same value again
                // does not rebuild the list. RefreshList finishes synchronously, so discarding its
                // task loses nothing.
                if (SetProperty(ref _OnlyShowIsChecked, value))
                {
                    RefreshList();
                }
            }
        }

        public job SelectedJob
        {
            get => _SelectedJob;
            set
            {
                // Only a non-null change opens the job. OpenJob sets this back to null, and that
                // re-enters the setter, where the null check stops it.
                if (SetProperty(ref _SelectedJob, value) && value != null)
                {
                    OpenJob(value);
                }
            }
        }

        /// <summary>
        /// Loads the list again: getjobs when online, the local jobs table when offline. A
        /// signed-out user sees an empty list.
        /// </summary>
        public async Task LoadInitialData()
        {
            // Only Auth == 1 counts as signed in. Any other value turns off starting a new
            // inspection and empties the list without touching the network or the database.
            CanStartNew = _Variables.Auth == 1;
            IsKeyShown = _Variables.JobStat == "online";
            if (_Variables.Auth != 1)
            {
                _AllJobs = new List<job>();
                await RefreshList();
                return;
            }

            IsBusy = true;
            try
            {
                // JobStat must equal "online" exactly; any other value, including null, reads the
                // local table instead.
                if (_Variables.JobStat == "online")
                {
                    var parameters = new Dictionary<string, string>
                    {
                        ["uuid"] = _Variables.UUID,
                        ["userid"] = _Variables.Userid,
                        ["jobtype"] = "1"
                    };
                    var json = await _Service.PostWebServiceAsync(_Variables.GetServerDomain() + "/loginserv.asmx/getjobs", parameters);
                    // A blank reply, and JSON "null" that deserializes to null, both become an
                    // empty list, so RefreshList never sees null.
                    _AllJobs = string.IsNullOrWhiteSpace(json) ? new List<job>() : JsonConvert.DeserializeObject<List<job>>(json) ?? new List<job>();
                }
                else
                {
                    _AllJobs = await App.Database.QueryJobTable("SELECT * FROM jobs ORDER BY dd");
                }
            }
            catch (Exception)
            {
                // On any failure the list is emptied and an alert is shown. Because the finally
                // clears IsBusy first, RefreshList runs whether the load worked or not.
                _AllJobs = new List<job>();
                await _DialogService.DisplayAlert(AppResources.ErrorAlertTitle, AppResources.JobErrorMsg, AppResources.BtnOkay);
            }
            finally
            {
                IsBusy = false;
            }
            await RefreshList();
        }

        /// <summary>
        /// Shows the loaded inspections that match SearchFilter (and, when checked, only the
        /// scheduled ones).
        /// </summary>
        public Task RefreshList()
        {
            // The filter is trimmed, and a null or all-space filter shows every job. For example,
            // "acme" matches a jobname of "ACME Plant" because the match ignores case. A job with
            // a null comp is matched as "".
            var filter = SearchFilter?.Trim();
            var shown = _AllJobs.Where(j =>
                (string.IsNullOrEmpty(filter)
                    || (j.jobname ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0
                    || (j.comp ?? "").IndexOf(filter, StringComparison.OrdinalIgnoreCase) >= 0)
                && (!OnlyShowIsChecked || j.StatusImage == "white.png")).ToList();

            // Jobs is cleared and refilled in place because the property is get-only and bound
            // views keep the same collection; each Add raises its own notification.
            Jobs.Clear();
            foreach (var j in shown)
            {
                Jobs.Add(j);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes the tapped inspection the current one and opens the Inspect tab.
        /// </summary>
        private void OpenJob(job selected)
        {
            _Variables.CurrentJobId = selected.jobid;
            _Variables.CurrentJobName = selected.jobname;
            _Variables.CurrentCompany = selected.comp;
            _Variables.CurrentCustomerId = selected.customerId;
            _Variables.CurrentLocation = selected.loc;
            _Variables.CurrentJobMode = selected.jobMode;
            // jobType arrives as a string, and anything that does not parse as an int (null, "",
            // "abc") becomes 0.
            _Variables.CurrentJobType = int.TryParse(selected.jobType, out var jobType) ? jobType : 0;
            _Variables.PerpetualJob = selected.perpetual;
            _Variables.DueDate = selected.dueDate;
            _Variables.CurrentJobScore = selected.score;
            // Null scl and planName are stored as "". SelectedCatId is cleared so no category
            // chosen on the previous job carries over.
            _Variables.CurrentSubContractors = selected.scl ?? "";
            _Variables.CurrentPlanName = selected.planName ?? "";
            _Variables.SelectedCatId = "";

            // Clearing the selection lets the same row be tapped again. If Shell.Current is null
            // or its page is not a BottomTabsPage, the tab stays put, but the variables are
            // already set.
            SelectedJob = null;
            (Shell.Current?.CurrentPage as BottomTabsPage)?.SwitchToTab2();
        }

        private async Task StartNew()
        {
            // Opens the create page modally over MainPage rather than through Shell routing; the
            // list is not reloaded here.
            await Application.Current.MainPage.Navigation.PushModalAsync(new CreateInspectionPage());
        }
    }
}
