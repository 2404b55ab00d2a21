/*
 * Backs the page that picks which trainings a topic requires. When the page appears it reloads the
 * topic's trainings and checks each one that has a link id. UpdateCommand saves checked trainings
 * and deletes unchecked ones that were linked. It navigates back only when every call succeeded;
 * otherwise the page simply stays open. The checkbox color is fixed once in the constructor from a
 * variables flag.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.ObjectModel;

using Splat;

using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;

using SafetyJSA.Models;
using SafetyJSA.Services;

namespace SafetyJSA.ViewModels.Training
{
    /// <summary>
    /// Shell sets TopicId from the navigation query. It is the only key every provider call here
    /// uses.
    /// </summary>
    [QueryProperty(nameof(TopicId), NavKeys.Id)]
    public class AddEditTrainingViewModel : BaseViewModel
    {

        private readonly IVariables _Variables;

        public int TopicId { get; set; }
        public CheckboxColor CheckboxColor { get; set; }

        public ObservableCollection<TopicTraining> Trainings { get; }

        public IAsyncCommand UpdateCommand { get; }

        public AddEditTrainingViewModel(IRoutingService routing, IVariables variables) : base(routing, variables)
        {
            Trainings = new ObservableCollection<TopicTraining>();
            UpdateCommand = new AsyncCommand(Update, allowsMultipleExecutions: false);

            _Variables = Locator.Current.GetService<IVariables>();
            // The color is chosen once: Orange when IsValvoToEHS is true, Green otherwise.
            CheckboxColor = (_Variables.IsValvoToEHS) ? CheckboxColor.Orange : CheckboxColor.Green;
        }

        // Default constructor for runtime instantiation
        public AddEditTrainingViewModel()
            : this(null, null) { }

        // 
        // Page loading
        // 
        protected override async Task OnPageAppearing()
        {
            IsBusy = true;
            
            await LoadTrainings();

            IsBusy = false;
        }

        // 
        // Loading
        // 
        private async Task LoadTrainings()
        {
            // Clearing on every load means each appearance shows fresh rows without duplicates.
            Trainings.Clear();

            var trainings = await TryToGetTrainingFromDataProvider();

            if (trainings == null || trainings.Count == 0)
                return;

            trainings.ForEach(x =>
            {
                // A nonzero TopicReqTrainingId marks a training already required by this topic, so
                // it starts checked.
                x.IsSelected = (x.TopicReqTrainingId != 0);
                Trainings.Add(x);

            });

        }

        // 
        // Updating
        // 
        private async Task Update()
        {
            IsBusy = true;

            var allSucceeded = true;
            // Every training is processed even after a failure. Unlike the task pages, no alert is
            // shown; a failure only stops the navigation back.
            foreach (var t in Trainings)
            {
                if (t.IsSelected)
                {
                    // A failed save keeps the page open so the changes are not lost.
                    var result = await TryToSaveToDataProvider(t);
                    if (!result)
                        allSucceeded = false;
                }
                else
                {
                    // `&&` short-circuits, so a delete runs only for rows with a nonzero id.
                    // Unchecked rows that were never linked cost no provider call.
                    if (t.TopicReqTrainingId != 0 && !await TryToDeleteFromDataProvider(t))
                        allSucceeded = false;
                } // If selected
            } // For each

            if (allSucceeded)
                await Routing.GoBack();

            IsBusy = false;
        }

        // 
        // Data provider
        // 
        private async Task<bool> TryToDeleteFromDataProvider(TopicTraining t)
        {
            try { return await DataProvider.Delete(TopicId, t); }
            catch { return false; }
        }

        private async Task<bool> TryToSaveToDataProvider(TopicTraining t)
        {
            try { return await DataProvider.Save(TopicId, t); }
            catch { return false; }
        }

        private async Task<List<TopicTraining>> TryToGetTrainingFromDataProvider()
        {
            try { return await DataProvider.GetTrainings(TopicId); }
            catch { return null; }
        }
    }
}
