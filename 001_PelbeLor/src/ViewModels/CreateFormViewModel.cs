/*
 * Drives a screen where the user narrows down the choices for a new form and then creates it. When
 * the page appears, account settings decide which pickers are shown and which lists are loaded.
 * After that, the property-change override reloads the dependent lists whenever the sub-account or
 * customer group selection changes, and it re-evaluates Continue when a form is picked. Each list
 * has its own IListItemProvider, and the Load methods write the current selections into that
 * provider's Parameters dictionary before fetching. Continue asks the service for a new form built
 * from the selections and routes to the edit page with the returned id.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using PelbeLor.Models;
using PelbeLor.Services;
using PelbeLor.Services.Routing;
using Sri.Xamarin.Models;
using Splat;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace PelbeLor.ViewModels
{
    public class CreateFormViewModel : BaseViewModel
    {
        #region Public Properties

        /// <summary>
        /// All four visibility flags start false, and LoadAccountSettings resets them to false on
        /// every appearance before setting them from the account settings.
        /// </summary>
        private bool _IsSubAccountVisible = false;       
        public bool IsSubAccountVisible { get => _IsSubAccountVisible; set => SetProperty(ref _IsSubAccountVisible, value); }

        private bool _IsLocationVisible = false;
        public bool IsLocationVisible { get => _IsLocationVisible; set => SetProperty(ref _IsLocationVisible, value); }

        private bool _IsCustomerGroupVisible = false;
        public bool IsCustomerGroupVisible { get => _IsCustomerGroupVisible; set => SetProperty(ref _IsCustomerGroupVisible, value); }

        private bool _IsCustomerVisible = false;
        public bool IsCustomerVisible { get => _IsCustomerVisible; set => SetProperty(ref _IsCustomerVisible, value); }

        /// <summary>
        /// The five collections are created once in the constructor and only cleared and refilled
        /// afterwards, so the same instances stay bound for the life of the view model.
        /// </summary>
        public ObservableCollection<DropDownListItem> SubAccounts { get; }

        private DropDownListItem _SelectedSubAccount = null;
        /// <summary>
        /// Setting this raises OnPropertyChanged, which reloads forms, customer groups, customers
        /// and locations for the newly chosen sub-account.
        /// </summary>
        public DropDownListItem SelectedSubAccount { get => _SelectedSubAccount; set => SetProperty(ref _SelectedSubAccount, value); }

        public ObservableCollection<DropDownListItem> CustomerGroups { get; }

        private DropDownListItem _SelectedCustomerGroup = null;
        /// <summary>
        /// Setting this reloads only Customers, because LoadCustomers is the only loader that reads
        /// SelectedCustomerGroup.
        /// </summary>
        public DropDownListItem SelectedCustomerGroup { get => _SelectedCustomerGroup; set => SetProperty(ref _SelectedCustomerGroup, value); }

        public ObservableCollection<DropDownListItem> Customers { get; }

        private DropDownListItem _SelectedCustomer = null;
        public DropDownListItem SelectedCustomer { get => _SelectedCustomer; set => SetProperty(ref _SelectedCustomer, value); }

        public ObservableCollection<DropDownListItem> Locations { get; }

        private DropDownListItem _SelectedLocation = null;
        public DropDownListItem SelectedLocation { get => _SelectedLocation; set => SetProperty(ref _SelectedLocation, value); }

        public ObservableCollection<DropDownListItem> Forms { get; }

        private DropDownListItem _SelectedForm = null;
        /// <summary>
        /// This is the only selection Continue requires, and setting it refreshes ContinueCommand's
        /// enabled state.
        /// </summary>
        public DropDownListItem SelectedForm { get => _SelectedForm; set => SetProperty(ref _SelectedForm, value); }
        #endregion

        #region Commands

        public Command ContinueCommand { get; }
        public Command CancelCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Any null argument is replaced by a default, so tests can inject providers while the app
        /// can pass nulls.
        /// </summary>
        public CreateFormViewModel(IRestService service,
                                   IRoutingService routing,
                                   IListItemProvider subAccountItemProvider,
                                   IListItemProvider formsItemProvider,
                                   IListItemProvider customerGroupsProvider,
                                   IListItemProvider customersProvider,
                                   IListItemProvider locationsProvider) : base(routing)
        {
            _Service = service ?? Locator.Current.GetService<IRestService>();

            // Each default provider gets its own copy of these parameters, so what one Load method
            // writes (accountId, customerGroupId) stays with its own provider.
            Dictionary<string, string> serviceParameters = _Service.CreateServiceParameters();

            // The last two arguments are handed to each default provider as they stand, and each
            // provider gets its own URL.
            _SubAccountItemProvider = subAccountItemProvider
                                        ?? new WebServiceListItemProvider(RestService.GetSubAccountsUrl,
                                                                          new Dictionary<string, string>(serviceParameters),
                                                                          "aid",
                                                                          "an");
            _FormsItemProvider = formsItemProvider
                                    ?? new WebServiceListItemProvider(RestService.LoadChecklistsUrl,
                                                                      new Dictionary<string, string>(serviceParameters),
                                                                      "c",
                                                                      "cn");
            _CustomerGroupsProvider = customerGroupsProvider
                                        ?? new WebServiceListItemProvider(RestService.GetCustomerGroupsUrl,
                                                                          new Dictionary<string, string>(serviceParameters),
                                                                          "c",
                                                                          "cn");
            _CustomersProvider = customersProvider
                                        ?? new WebServiceListItemProvider(RestService.GetCustomersUrl,
                                                                          new Dictionary<string, string>(serviceParameters),
                                                                          "c",
                                                                          "cn");
            _LocationsProvider = locationsProvider
                                        ?? new WebServiceListItemProvider(RestService.LoadLocationsUrl,
                                                                          new Dictionary<string, string>(serviceParameters),
                                                                          "l",
                                                                          "ln");

            SubAccounts = new ObservableCollection<DropDownListItem>();
            Locations = new ObservableCollection<DropDownListItem>();
            CustomerGroups = new ObservableCollection<DropDownListItem>();
            Customers = new ObservableCollection<DropDownListItem>();
            Forms = new ObservableCollection<DropDownListItem>();

            // CanContinue is attached so that the command stays disabled until a form is selected.
            ContinueCommand = new Command(async () => await Continue(), CanContinue);
            CancelCommand = new Command(async () => await Cancel());
        }


        /// <summary>
        /// Passing all nulls means every dependency comes from Splat or from the default providers
        /// built above.
        /// </summary>
        public CreateFormViewModel() : this(null, null, null, null, null, null, null) {}

        #endregion

        #region Event Methods

        /// <summary>
        /// Busy is raised before the settings and the lists load, and it is cleared only after the
        /// base handler has also finished.
        /// </summary>
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            await LoadAccountSettings();
            await base.OnPageAppearing();
            IsBusy = false;
        }

        /// <summary>
        /// This is async void, so each reload runs without being awaited by the property setter.
        /// The base notification is raised only after the awaited reload completes or fails.
        /// </summary>
        protected override async void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            try
            {
                switch (propertyName)
                {
                    case nameof(SelectedCustomerGroup):
                        await OnSelectedCustomerGroupChanged();
                        break;
                    case nameof(SelectedSubAccount):
                        await OnSelectedSubAccountChanged();
                        break;
                    case nameof(SelectedForm):
                        OnSelectedFormChanged();
                        break;
                    default: break;
                }
            }
            catch
            {
                // A list that fails to load (for example with no network) is left as it is, and
                // busy is cleared.
                IsBusy = false;
            }

            base.OnPropertyChanged(propertyName);
        }

        private void OnSelectedFormChanged()
        {
            // The enabled-state refresh is posted to the main thread, so the bound button updates
            // there even when this runs after an await.
            Device.BeginInvokeOnMainThread(() => ContinueCommand.ChangeCanExecute());
        }

        private async Task OnSelectedSubAccountChanged()
        {
            IsBusy = true;
            // The four lists reload in parallel, and busy is cleared only when all of them are
            // done. If any load throws, OnPropertyChanged clears it.
            await Task.WhenAll(LoadForms(), LoadCustomerGroups(), LoadCustomers(), LoadLocations());
            IsBusy = false;
        }

        /// <summary>
        /// The customer list is filtered by group, so it is the only list that changes here.
        /// </summary>
        private async Task OnSelectedCustomerGroupChanged()
        {
            await LoadCustomers();
        }

        #endregion

        #region Command Methods

        /// <summary>
        /// Location, customer and sub-account are all optional, so a selected form alone is enough
        /// to continue.
        /// </summary>
        private bool CanContinue() => SelectedForm != null;
        private async Task Continue()
        {
            IsBusy = true;
            FormItem item = null;
            // A call that throws (for example with no network) leaves the item null.
            try
            {
                // The sub-account is sent only while its picker is visible, so a selection that
                // the current settings hide is not passed on.
                item = await _Service.GetNewFormAsync(SelectedForm.Value,
                                                      SelectedLocation?.Value,
                                                      SelectedCustomer?.Value,
                                                      IsSubAccountVisible ? SelectedSubAccount?.Value : null);
            }
            catch { }
            IsBusy = false;
            // The edit page opens only when a form came back, and on failure the user stays on
            // this page with no message.
            if (item != null) { await Routing.NavigateTo($"edit?id={item.FormsInspectionId}"); }
        }

        private async Task Cancel() { await Routing.GoBack(); }

        #endregion

        #region Private Methods

        /// <summary>
        /// If settings are null, every picker stays hidden and no list loads, not even Forms. For
        /// example, Master "Y" with UseCompany "N" shows the sub-account and location pickers and
        /// loads sub-accounts, locations and forms.
        /// </summary>
        private async Task LoadAccountSettings()
        {
            IsSubAccountVisible = false;
            IsLocationVisible = false;
            IsCustomerGroupVisible = false;
            IsCustomerVisible = false;

            AccountSetting settings = await GetAccountSettingsFromService();

            if (settings == null) return;

            // Sub-accounts are loaded here without setting SelectedSubAccount, so the other
            // loaders keep the accountId already in their parameters until the user picks one.
            if (settings.Master == "Y")
            {
                IsSubAccountVisible = true;
                await LoadSubAccounts();
            }

            // Customer group and customer pickers are shown together, and the location picker is
            // shown only when they are not.
            if (settings.UseCompany == "Y")
            {
                IsCustomerGroupVisible = true;
                IsCustomerVisible = true;
                await LoadCustomerGroups();
                await LoadCustomers();
            }
            else
            {
                IsLocationVisible = true;
                await LoadLocations();
            }

            // For any settings that were returned, forms load last.
            await LoadForms();
        }

        private async Task<AccountSetting> GetAccountSettingsFromService()
        {
            // A failed request becomes null, which LoadAccountSettings treats as "show nothing".
            try { return await _Service.GetAccountSettingsAsync(); }
            catch { return null; }
        }

        private async Task LoadSubAccounts()
        {
            // The list is cleared first, so reloading replaces the entries instead of appending
            // them.
            SubAccounts.Clear();
            (await _SubAccountItemProvider.GetAll()).ForEach(x => SubAccounts.Add(x));
        }

        private async Task LoadForms()
        {
            Forms.Clear();
            // When no sub-account is selected, the accountId already stored in this provider's
            // parameters is written back, so it stays unchanged.
            if (IsSubAccountVisible)
                _FormsItemProvider.Parameters["accountId"] = SelectedSubAccount?.Value ?? _FormsItemProvider.Parameters["accountId"];
            (await _FormsItemProvider.GetAll()).ForEach(x => Forms.Add(x));
        }

        private async Task LoadCustomerGroups()
        {
            CustomerGroups.Clear();
            if (IsSubAccountVisible == true)
                _CustomerGroupsProvider.Parameters["accountId"] = SelectedSubAccount?.Value ?? _CustomerGroupsProvider.Parameters["accountId"];
            var groups = await _CustomerGroupsProvider.GetAll();
            // A null or empty result leaves the list empty. An entry whose text is exactly "All"
            // shows the app resource string with the key "All" instead, and any other text is
            // shown as it is.
            if (groups != null && groups.Count > 0)
                groups.ForEach(x => CustomerGroups.Add(new DropDownListItem { Value = x.Value, Text = x.Text != "All" ? x.Text : LocalizationResources.AppResources.ResourceManager.GetString(x.Text) }));
        }

        private async Task LoadCustomers()
        {
            // With no customer group selected, "0" is sent as the group id.
            _CustomersProvider.Parameters["customerGroupId"] = SelectedCustomerGroup?.Value ?? "0";
            if (IsSubAccountVisible == true)
                _CustomersProvider.Parameters["accountId"] = SelectedSubAccount?.Value ?? _CustomersProvider.Parameters["accountId"];
            // Cleared after the fetch, so two loads running at once each replace the list rather than add to it.
            var customers = await _CustomersProvider.GetAll();
            Customers.Clear();
            customers.ForEach(x => Customers.Add(x));
        }

        private async Task LoadLocations()
        {
            // Locations follow the same pattern as forms: clear the list, apply the sub-account if
            // it is visible, then fetch and append.
            Locations.Clear();
            if (IsSubAccountVisible)
                _LocationsProvider.Parameters["accountId"] = SelectedSubAccount?.Value ?? _LocationsProvider.Parameters["accountId"];
            (await _LocationsProvider.GetAll()).ForEach(x => Locations.Add(x));
        }

        #endregion

        #region Privates

        /// <summary>
        /// Each provider is used by exactly one Load method, which is why each default provider
        /// gets its own parameter dictionary.
        /// </summary>
        private readonly IRestService _Service;
        private readonly IListItemProvider _SubAccountItemProvider;
        private readonly IListItemProvider _FormsItemProvider;
        private readonly IListItemProvider _CustomerGroupsProvider;
        private readonly IListItemProvider _CustomersProvider;
        private readonly IListItemProvider _LocationsProvider;

        #endregion
    }
}
