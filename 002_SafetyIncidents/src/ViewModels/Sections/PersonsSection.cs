/*
 * Lists the claimant people of a general liability or property damage incident and opens an edit
 * page to add one or change one. Adding and selecting both hook a handler onto the static
 * EditPersonViewModel.PageClosed event. When the page closes, the handler unhooks itself, deletes
 * or saves the person the page holds, and reloads the list from the service. Unload does nothing,
 * because each save or delete is sent when the page closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using Sri.Xamarin.Services;

namespace SafetyIncidents.ViewModels.Sections
{
    public class PersonsSection : SectionBase
    {
        private readonly IRoutingService _RoutingService;
        private readonly IDialogService _DialogService;

        public override int SortOrder { get { return 55; } }
        public override string Title { get { return AppResources.LblTitlePersonClaimant; } }

        public IAsyncCommand AddPersonCommand { get; }
        public IAsyncCommand<Person> SelectPersonCommand { get; }

        public ObservableCollection<Person> People { get; }

        public PersonsSection(Incident incident, AccountSettings accountSettings, IRestService restService, IRoutingService routingService, IDialogService dialogService)
            : base(incident, accountSettings, restService)
        {
            People = new ObservableCollection<Person>();
            AddPersonCommand = new AsyncCommand(AddPerson);
            SelectPersonCommand = new AsyncCommand<Person>(SelectPerson);
            // Services that are not passed in come from the Splat locator. The three-argument
            // constructor, which SectionFactory uses, passes neither of them.
            _RoutingService = routingService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public PersonsSection(Incident incident, AccountSettings accountSettings, IRestService restService)
            : this(incident, accountSettings, restService, null, null)
        { }

        public override bool AppliesTo(IncidentType type)
        {
            return type == IncidentType.GeneralLiability || type == IncidentType.PropertyDamage;
        }

        public override async Task Load()
        {
            await LoadPeople();
        }

        public override async Task Unload()
        {
        }

        private async Task LoadPeople()
        {
            People.Clear();

            var peopleFromService = await TryToGetPeopleFromTheService();

            // A failed fetch (null) or an empty reply leaves People empty.
            if (peopleFromService == null || peopleFromService.Count == 0)
                return;

            peopleFromService.ForEach(x => People.Add(x));
        }

        private async Task<List<Person>> TryToGetPeopleFromTheService()
        {
            try
            {
                return await RestService.GetPeople(Incident.IncidentId, WitnessType.Claimant);
            }
            catch
            {
                return null;
            }
        }

        private async Task SelectPerson(Person person)
        {
            // Removing the handler before adding it leaves exactly one subscription from this
            // section, so the close handler runs once per close.
            EditPersonViewModel.PageClosed -= EditPerson_PageClosed;
            EditPersonViewModel.PageClosed += EditPerson_PageClosed;

            await _RoutingService.EditPerson(person, false);
        }

        private async Task AddPerson()
        {
            EditPersonViewModel.PageClosed -= EditPerson_PageClosed;
            EditPersonViewModel.PageClosed += EditPerson_PageClosed;

            // Nothing is sent to the service here. A save happens only when the page closes with
            // WasSaved set.
            var person = new Person
            {
                IncidentWitnessStatementId = "0",
                IncidentId = Incident.IncidentId,
                Type = WitnessType.Claimant,
                Statement = string.Empty
            };

            await _RoutingService.EditPerson(person, false);
        }

        private async void EditPerson_PageClosed(object sender, EditPersonClosedEventArgs e)
        {
            // Unhooking on the first close means that a later close of an edit page opened
            // elsewhere does not reach this section.
            EditPersonViewModel.PageClosed -= EditPerson_PageClosed;

            // The person is read from EditPersonViewModel.PassedPerson, not from the event args.
            // When neither flag is set, nothing is sent and the list is not reloaded.
            if (e.WasDeleted)
            {
                await Delete(EditPersonViewModel.PassedPerson);
                await LoadPeople();
            }
            else if (e.WasSaved)
            {
                await Save(EditPersonViewModel.PassedPerson);
                await LoadPeople();
            }
        }

        private async Task Save(Person passedPerson)
        {
            var result = await TryToSavePersonInTheService(passedPerson);
            // As for a witness: the call threw (null), or the reply is the reason and not the
            // person's id; the reason is shown in the alert.
            if (result == null || (!string.IsNullOrWhiteSpace(result) && !int.TryParse(result, out _)))
                await _DialogService.DisplayAlert(AppResources.AlertTitleErrorSaving, result, AppResources.DialogOK);
        }

        private async Task<string> TryToSavePersonInTheService(Person passedPerson)
        {
            try
            {
                return await RestService.SavePerson(passedPerson);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The boolean from the service is not checked, so unlike Save no alert is shown; the
        /// handler reloads the list either way.
        /// </summary>
        private Task Delete(Person passedPerson)
        {
            return TryToDeletePersonInTheService(passedPerson);
        }

        private async Task<bool> TryToDeletePersonInTheService(Person passedPerson)
        {
            try
            {
                return await RestService.DeletePerson(passedPerson);
            }
            catch
            {
                return false;
            }
        }
    }
}
