/*
 * Lists the incident's witnesses and lets the user add or edit one on a separate person page
 * opened through the routing service. Before navigating, the section subscribes once to
 * EditPersonViewModel.PageClosed; when the page closes it unsubscribes, deletes or saves
 * EditPersonViewModel.PassedPerson through the REST service, and reloads the list from the server.
 * Saving stores the person first, then uploads the signature and a local audio recording, each
 * failure raising its own alert. Nothing is held back for Unload, since each change is sent when
 * the page closes.
 */
using Sri.Xamarin.Services;
using SafetyIncidents.LocalizationResources;
using SafetyIncidents.Models;
using SafetyIncidents.Services;
using Splat;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using System.IO;

namespace SafetyIncidents.ViewModels.Sections
{
    public class WitnessesSection : SectionBase
    {
        private readonly IRoutingService _RoutingService;
        private readonly IDialogService _DialogService;

        public override int SortOrder => 60;

        public override string Title => AppResources.LblTitleIncidentWitnesses;

        public IAsyncCommand AddPersonCommand { get; }

        public IAsyncCommand<Person> SelectPersonCommand { get; }

        public ObservableCollection<Person> People { get; }

        public WitnessesSection(Incident incident,
                                AccountSettings accountSettings,
                                IRestService restService,
                                IRoutingService routingService,
                                IDialogService dialogService)
            : base(incident, accountSettings, restService)
        {
            People = new ObservableCollection<Person>();

            AddPersonCommand = new AsyncCommand(AddPerson);
            SelectPersonCommand = new AsyncCommand<Person>(SelectPerson);

            _RoutingService = routingService ?? Locator.Current.GetService<IRoutingService>();
            _DialogService = dialogService ?? Locator.Current.GetService<IDialogService>();
        }

        public WitnessesSection(Incident incident,
                                AccountSettings accountSettings,
                                IRestService restService)
            : this(incident, accountSettings, restService, null, null)
        {
        }

        /// <summary>
        /// Witnesses are shown for every incident type.
        /// </summary>
        public override bool AppliesTo(IncidentType type) => true;

        public override async Task Load()
        {
            await LoadPeople();
        }

        public override async Task Unload()
        {
        }

        private async Task LoadPeople()
        {
            // Cleared before the fetch, so a failed or empty fetch leaves no people shown.
            People.Clear();

            var people = await TryToGetPeopleFromTheService();

            if (people == null || people.Count == 0)
                return;

            people.ForEach(x => People.Add(x)); 
        }

        private async Task<List<Person>> TryToGetPeopleFromTheService()
        {
            try
            {
                return await RestService.GetPeople(Incident.IncidentId, WitnessType.Witness);
            }
            catch
            {
                return null;
            }
        }

        private async Task SelectPerson(Person person)
        {
            // Removing before adding keeps a single subscription even when an earlier navigation
            // left the handler attached.
            EditPersonViewModel.PageClosed -= EditPerson_PageClosed;
            EditPersonViewModel.PageClosed += EditPerson_PageClosed;

            await _RoutingService.EditPerson(person, true);
        }

        private async Task AddPerson()
        {
            EditPersonViewModel.PageClosed -= EditPerson_PageClosed;
            EditPersonViewModel.PageClosed += EditPerson_PageClosed;

            // Id "0" marks a new witness; Save replaces it with the id the service returns.
            var person = new Person
            {
                IncidentWitnessStatementId = "0",
                IncidentId = Incident.IncidentId,
                Type = WitnessType.Witness,
                Statement = string.Empty
            };

            await _RoutingService.EditPerson(person, true);
        }

        private async void EditPerson_PageClosed(object sender, EditPersonClosedEventArgs e)
        {
            // Unsubscribed at once, so this handler reacts to one close per navigation.
            EditPersonViewModel.PageClosed -= EditPerson_PageClosed;

            // A close that reports neither deletion nor saving changes nothing and skips the
            // reload.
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
            var incidentId = await TryToSavePersonToService(passedPerson);

            var incidentIdAsInt = 0;

            // The save returns a string: null means the call threw; a non-blank value that is not
            // an int is error text and becomes the alert body; an int is the saved id; a blank
            // value continues with 0. Example: "17" continues with 17, while "Invalid name" is
            // shown in the alert.
            if (incidentId == null || (!string.IsNullOrWhiteSpace(incidentId) && !int.TryParse(incidentId, out incidentIdAsInt)))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving, incidentId, AppResources.DialogOK);

                return;
            }

            // Only a new witness takes the returned id, so the uploads below address the stored
            // record; for a blank result the id stays "0".
            if (passedPerson.IncidentWitnessStatementId == "0")
                passedPerson.IncidentWitnessStatementId = incidentIdAsInt.ToString();

            if (passedPerson.SignatureBytes != null && !await TryToUpdateSignatureInTheService(passedPerson))
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving, string.Empty, AppResources.DialogOK);

            // Audio is uploaded only when AudioFile is set and does not start with "http"; any
            // other value is read as a local file path.
            if (!string.IsNullOrWhiteSpace(passedPerson.AudioFile) && !passedPerson.AudioFile.StartsWith("http")
                && !await TryToUpdateAudioInTheService(passedPerson))
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorSaving, string.Empty, AppResources.DialogOK);
        }

        private async Task<bool> TryToUpdateAudioInTheService(Person passedPerson)
        {
            try
            {
                // A failure to read the file is caught below and reported as a failed upload.
                return await RestService.UpdateAudio(passedPerson.IncidentId, 
                    passedPerson.IncidentWitnessStatementId, File.ReadAllBytes(passedPerson.AudioFile));
            }
            catch
            {
                return false;
            }
        }
        
        private async Task<bool> TryToUpdateSignatureInTheService(Person passedPerson)
        {
            try
            {
                return await RestService.UpdateSignature(passedPerson.IncidentId, 
                    passedPerson.IncidentWitnessStatementId, passedPerson.SignatureBytes);
            }
            catch
            {
                return false;
            }
        }

        private async Task Delete(Person passedPerson)
        {
            if(!await TryToDeletePersonFromService(passedPerson))
            {
                await _DialogService.DisplayAlert(
                    AppResources.AlertTitleErrorDeleting, 
                    AppResources.AlertMessageNotDelete, AppResources.DialogOK);
            }
        }

        private async Task<string> TryToSavePersonToService(Person passedPerson)
        {
            try
            {
                return await RestService.SavePerson(passedPerson);
            }
            catch
            {
                // Null, unlike any string the service returns, tells Save the call threw.
                return null;
            }
        }

        private async Task<bool> TryToDeletePersonFromService(Person passedPerson)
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
