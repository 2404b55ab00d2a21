/*
 * Backs the incident list page. Each time the page appears, it reloads the user's incidents from
 * the REST service into a bound collection and then adjusts the start button for free accounts.
 * Selecting an incident is caught in OnPropertyChanged and routes to a summary for closed ("C")
 * incidents or to the editor for open ("O") ones. A free account, meaning an AccountID of 100000
 * or more, that has an open incident is pointed at that incident: the button text switches to
 * continue, and StartNewIncident opens it instead of id "0".
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using Xamarin.CommunityToolkit.ObjectModel;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace SafetyIncidents.ViewModels
{
    public class MainViewModel : BaseViewModel
    {
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private Incident _SelectedIncident;
        private string _StartNewIncidentButtonText;
        private string _HeaderImg;
        private bool _IsTitle;

        /// <summary>
        /// Created once and refilled in place, so bindings keep the same instance.
        /// </summary>
        public ObservableCollection<Incident> Incidents { get; }

        public Incident SelectedIncident
        {
            get => _SelectedIncident;
            set => SetProperty(ref _SelectedIncident, value);
        }

        public string StartNewIncidentButtonText
        {
            get => _StartNewIncidentButtonText;
            set => SetProperty(ref _StartNewIncidentButtonText, value);
        }

        public string HeaderImage
        {
            get => _HeaderImg;
            set => SetProperty(ref _HeaderImg, value);
        }

        public bool IsTitle
        {
            get => _IsTitle;
            set => SetProperty(ref _IsTitle, value);
        }

        public IAsyncCommand StartNewIncidentCommand { get; }

        /// <summary>
        /// Null dependencies fall back to Splat's Locator, which the parameterless constructor
        /// relies on.
        /// </summary>
        public MainViewModel(IRoutingService routing, IRestService restService, IVariables variables) : base(routing)
        {
            Incidents = new ObservableCollection<Incident>();

            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Variables = variables ?? Locator.Current.GetService<IVariables>();
            StartNewIncidentButtonText = AppResources.BtnStartNewIncident;

            StartNewIncidentCommand = new AsyncCommand(StartNewIncident, allowsMultipleExecutions: true);
        }

        public MainViewModel() : this(null, null, null)
        {
        }

        /// <summary>
        /// SetupForFreeAccountIfNeeded has to run after LoadIncidents because it inspects the
        /// loaded Incidents. The button text is only ever switched to continue and is not set back
        /// here.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            await LoadIncidents();
            SetupForFreeAccountIfNeeded();
            IsBusy = false;

            if (_Variables.SelectedApp == 1)
            {
                IsTitle = false;
            
            } else
            {
                HeaderImage = "safety_reports_logo.png";
                IsTitle = true;
            }
        }

        /// <summary>
        /// Sees every property change, but only a change to SelectedIncident triggers navigation.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == nameof(SelectedIncident))
            {
                await OnSelectedIncidentChanged();
            }
        }

        /// <summary>
        /// A null selection does nothing. Status "C" opens the summary with the id and the numeric
        /// Type, and "O" opens the editor. Any other status only toggles IsBusy.
        /// </summary>
        private async Task OnSelectedIncidentChanged()
        {
            if (SelectedIncident == null)
            {
                return;
            }

            IsBusy = true;
            if (SelectedIncident.Status == "C")
            {
                await Routing.NavigateTo($"incidentsummary?id={SelectedIncident.IncidentId}&type={(int)SelectedIncident.Type}");
            }
            if (SelectedIncident.Status == "O")
            {
                await Routing.NavigateTo($"editincident?id={SelectedIncident.IncidentId}");
            }

            IsBusy = false;
        }

        /// <summary>
        /// Clearing first means a failed fetch leaves the list empty instead of keeping the old
        /// items.
        /// </summary>
        private async Task LoadIncidents()
        {
            Incidents.Clear();
            var incidents = await TryToGetIncidentsFromService();
            if (incidents == null) {
                return;
            }

            incidents.ForEach(x => Incidents.Add(x));
        }
        
        private void SetupForFreeAccountIfNeeded()
        {
            if (IsAFreeAccount() && HasAnOpenIncident())
            {
                StartNewIncidentButtonText = AppResources.BtnContinueIncident;
            }
        }

        /// <summary>
        /// The default id "0" is used unless a free account has an open incident. In that case the
        /// first open one is chosen; with statuses C, O, O it is the first O.
        /// </summary>
        private async Task StartNewIncident()
        {
            var incidentId = "0";
            if (IsAFreeAccount() && HasAnOpenIncident())
            {
                incidentId = Incidents.First(x => x.Status == "O").IncidentId;
            }

            await Routing.NavigateTo($"editincident?id={incidentId}");
        }

        /// <summary>
        /// Example: an AccountID of 99999 is not a free account, while 100000 is.
        /// </summary>
        private bool IsAFreeAccount()
        {
            return _Variables.AccountID >= 100000;
        }

        private bool HasAnOpenIncident()
        {
            return Incidents.Any(x => x.Status == "O");
        }

        /// <summary>
        /// Passes "0" to GetIncidents. Any exception becomes null, which LoadIncidents treats as
        /// having no incidents.
        /// </summary>
        private async Task<List<Incident>> TryToGetIncidentsFromService()
        {
            try
            {
                return await _RestService.GetIncidents("0");
            }
            catch
            {
                return null;
            }
        }

    }
}
