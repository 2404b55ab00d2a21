/*
 * Backs a checklist page. When the page appears, it fetches service groups from the server and
 * turns each into a checkbox. Its finish command sends the values of one or two checked boxes to
 * the REST service. On success it pushes the next page, passing along the view model given at
 * construction; failures show dialog alerts. The checkbox list is filled at most once per view
 * model instance, so later appearances reuse it.
 */
using SafetyInspection.Services;
using SafetyInspection.Services.Dialogs;
using SafetyInspection.Services.Routing;
using SafetyReports.Models;
using SafetyReports.Resources;
using SafetyReports.ViewModels;
using SafetyReports.Views;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace SafetyInspection.ViewModels
{
    internal class SafetyChecklistViewModel : BaseViewModel
    {
        private readonly IRoutingService _NavigationService;
        private readonly IDialogService _DialogService;
        private readonly IRestService _RestService;
        private readonly IVariables _Variables;
        private readonly IRoutingService _Routing;
        /// <summary>
        /// Passed unchanged to the next page after a successful submit; it stays null when a
        /// constructor without it is used.
        /// </summary>
        public CalendlyViewModel model;

        public ObservableCollection<CheckboxListItem> CheckboxItems { get; }
        /// <summary>
        /// The submit step reads this list, not CheckboxItems, and casts each entry to
        /// CheckboxListItem, so an entry of any other type makes the cast throw.
        /// </summary>
        public IList<object> SelectedCheckboxItems { get; }
        public ICommand FinishCommand { get; set; }

        public SafetyChecklistViewModel(IRoutingService navigationService = null, IDialogService dialogService = null, IRestService restService = null, IRoutingService routing = null) : base(routing)
        {
            _NavigationService = navigationService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
            _RestService = restService ?? Locator.Current.GetService<IRestService>();
            _Variables = Locator.Current.GetService<IVariables>();
            _Routing = Locator.Current.GetService<IRoutingService>();

            CheckboxItems = new ObservableCollection<CheckboxListItem>();
            SelectedCheckboxItems = new List<object>();

            // The task returned by the submit is not awaited, so the command returns once the
            // submit reaches its first await.
            FinishCommand = new Command(() => { InsertSafetyChecklist(); });
        }

        public SafetyChecklistViewModel() : this(navigationService: null, dialogService: null, restService: null)
        {
        }

        public SafetyChecklistViewModel(CalendlyViewModel model = null) : this(navigationService: null, dialogService: null, restService: null)
        {
            this.model = model;
        }

        /// <summary>
        /// Joins the values of checked items into a comma list; for example, values 4 and 7 give
        /// "4,7". A third checked item is unchecked again and stops the submit with an alert, and
        /// with none checked an alert asks for at least one. Otherwise the list goes to the
        /// service, and a 200 reply moves on to the next page.
        /// </summary>
        private async Task InsertSafetyChecklist()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters["syskey"] = "YOUR_SYSKEY";
            parameters["userid"] = _Variables.Userid;

            String checkList = "";
            int countChecked = 0;
            foreach (CheckboxListItem item in SelectedCheckboxItems.Cast<CheckboxListItem>())
            {
                if (item.IsChecked == true)
                {
                    countChecked++;
                    if (checkList == "")
                    {
                        checkList += item.Value;
                    }
                    else
                    {
                        checkList = checkList + "," + item.Value;
                    }
                    // The test runs after the third value is appended, but the return discards
                    // that partial list, so nothing is sent.
                    if (countChecked > 2)
                    {
                        item.IsChecked = false;
                        await _DialogService.DisplayAlert("Error", "Please select only two lists.", "OK");
                        return;
                    }

                }
            }
            if (countChecked == 0)
            {
                await _DialogService.DisplayAlert("Error", "Please select At least one box.", "OK");
                return;
            }
            parameters["checkList"] = checkList;


            var response = await TryToRegisterInRestService(parameters);

            if (response != null && response.ResponseCode == HttpStatusCode.OK)
            {
                await Application.Current.MainPage.Navigation.PushAsync(new WhatNextPage(model));
            }
            else
            {
                // Covers both a non-200 reply and a call that threw; in the latter case the
                // response is null, so title and message are null.
                await _DialogService.DisplayAlert(response?.MessageHeader, response?.ResponseMessage, AppResources.BtnOkay);
            }
        }

        private async Task<WebServiceResponse> TryToRegisterInRestService(Dictionary<string, string> parameters)
        {
            try
            {
                return await _RestService.UpdateSafetyCheckList(parameters);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Loading is started without awaiting it, so the base handler runs while the fetch may
        /// still be in flight.
        /// </summary>
        protected override Task OnPageAppearing()
        {
            LoadChecklists();
            return base.OnPageAppearing();
        }

        /// <summary>
        /// Returns at once if items already exist, so returning to the page neither refetches nor
        /// duplicates them. A null fetch result leaves the list empty, which lets the next
        /// appearance try again. Each label shortens "Industry" to "Ind", so "Construction
        /// Industry" becomes "Construction Ind".
        /// </summary>
        private async Task LoadChecklists()
        {
            if (CheckboxItems.Count > 0)
            {
                return;
            }

            List<Checklist> checklists = await TryToGetServiceGroups();

            if (checklists == null)
            {
                return;
            }

            foreach (Checklist checklist in checklists)
            {
                CheckboxItems.Add(new CheckboxListItem() { Color = CheckboxColor.Secondary, Value = checklist.i, Label = checklist.n.Replace("Industry", "Ind") });
            }
        }

        /// <summary>
        /// Posts to getservicegroups under the server domain and parses the reply as a JSON array
        /// of Checklist objects. Any exception, from the network or from parsing, shows a
        /// connection alert and yields null.
        /// </summary>
        private async Task<List<Checklist>> TryToGetServiceGroups()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters["syskey"] = "YOUR_SYSKEY";
                String result = await _RestService.PostWebServiceAsync(_Variables.GetServerDomain() + "/" + "loginserv.asmx/" + "getservicegroups", parameters);
                List<Checklist> checklists = null;
                checklists = Newtonsoft.Json.JsonConvert.DeserializeObject<List<Checklist>>(result);
                result = result.Replace("/g", "");

                return checklists;
            }
            catch
            {
                await _DialogService.DisplayAlert("Error", "There was a problem getting service groups. Please ensure you have a network connection.", "OK");

                return null;
            }
        }

        /// <summary>
        /// One service group from the server reply: i becomes a checkbox value and n becomes its
        /// label.
        /// </summary>
        public class Checklist
        {
            [Newtonsoft.Json.JsonProperty("i")]
            public string i { get; set; }
            [Newtonsoft.Json.JsonProperty("n")]
            public string n { get; set; }
        }
    }
}
