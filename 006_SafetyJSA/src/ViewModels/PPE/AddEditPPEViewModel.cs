/*
 * Lists the PPE entries for the topic whose id arrives as a Shell query value, and writes the
 * user's checkbox choices back through DataProvider. On each appearance the list is cleared and
 * reloaded, and an item starts checked when it already has a stored link. Update walks the same
 * collection, saving or deleting each item, and navigates back only when every call succeeded. The
 * TryTo helpers turn data-provider exceptions into null or false, so callers only check return
 * values.
 */
using SafetyJSA.LocalizationResources;
using SafetyJSA.Models;
using SafetyJSA.Services;
using Sri.Xamarin.Models.Enums;
using Splat;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.ObjectModel;
using Xamarin.Forms;

namespace SafetyJSA.ViewModels.PPE
{
    /// <summary>
    /// Shell sets TopicId from the "id" query value when navigating here, and every data-provider
    /// call in this class uses it.
    /// </summary>
    [QueryProperty("TopicId", "id")]
    public class AddEditPPEViewModel : BaseViewModel
    {
        #region Private Variables

        /// <summary>
        /// Resolved from the Splat locator, not taken from the variables argument, which only goes
        /// to the base class.
        /// </summary>
        private readonly IVariables _Variables;

        #endregion Private Variables

        #region Public Properies

        public int TopicId { get; set; }

        /// <summary>
        /// Chosen once in the constructor, so a later change of the flag does not recolour the
        /// checkboxes.
        /// </summary>
        public CheckboxColor CheckboxColor { get; set; }

        /// <summary>
        /// Update reads IsSelected and TopicReqPPEId from these same objects, so checkbox changes
        /// bound to them are what gets saved.
        /// </summary>
        public ObservableCollection<TopicPPE> PPE { get; }

        public IAsyncCommand UpdateCommand { get; }

        #endregion Public Properies

        #region Constructors

        public AddEditPPEViewModel(IRoutingService routing, IVariables variables)
            : base(routing, variables)
        {
            PPE = new ObservableCollection<TopicPPE>();
            UpdateCommand = new AsyncCommand(Update);
            _Variables = Locator.Current.GetService<IVariables>();
            // YellowWhite only when the flag equals true, BlueWhite in every other case.
            CheckboxColor = _Variables.IsValvoToEHS == true
                ? CheckboxColor.YellowWhite
                : CheckboxColor.BlueWhite;
        }

        /// <summary>
        /// Passes null services, so the base class receives nulls for both.
        /// </summary>
        public AddEditPPEViewModel() : this(null, null) { }
        #endregion Constructors

        #region Base Overrides

        protected override async Task OnPageAppearing()
        {
            // IsBusy is reset only after the load finishes; data-provider failures come back as
            // null and do not skip the reset.
            IsBusy = true;
            await LoadPPE();
            IsBusy = false;
        }

        #endregion Base Overrides

        #region Private Functions
        private async Task LoadPPE()
        {
            // Cleared first so a reappearing page does not duplicate items; a failed or empty load
            // leaves the list empty.
            PPE.Clear();
            var loadedPPE = await TryToGetPPEFromDataProvider();
            if (loadedPPE == null || loadedPPE.Count == 0)
            {
                return;
            }
            loadedPPE.ForEach(x =>
            {
                // TopicReqPPEId 0 means no stored link for this topic, so the item starts
                // unchecked; ids 0 and 17 give false and true.
                x.IsSelected = x.TopicReqPPEId == 0 ? false : true;
                PPE.Add(x);
            });
        }

        /// <summary>
        /// Every checked item is saved again on each update. An unchecked item is deleted only if
        /// it was stored before. If any save or delete fails, the page stays open.
        /// </summary>
        private async Task Update()
        {
            IsBusy = true;
            var failed = false;
            // A failure does not stop the loop, so later items are still saved or deleted and only
            // the flag records it.
            foreach (var item in PPE)
            {
                if (item.IsSelected)
                {
                    var result = await TryToSaveToDataProvider(item);
                    if (!result)
                    {
                        failed = true;
                    }
                }
                else
                {
                    // An unchecked item with id 0 was never stored, so no call is made for it.
                    if (item.TopicReqPPEId != 0)
                    {
                        if (!await TryToDeleteFromDataProvider(item))
                        {
                            failed = true;
                        }
                    }
                }
            }
            if (!failed)
            {
                // Only a fully successful update leaves the page; on failure it stays open and
                // shows no message.
                await Routing.GoBack();
            }
            IsBusy = false;
        }

        /// <summary>
        /// Any exception becomes false, which Update treats like a refused delete.
        /// </summary>
        private async Task<bool> TryToDeleteFromDataProvider(TopicPPE ppe)
        {
            try
            {
                return await DataProvider.Delete(TopicId, ppe);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception becomes false, which Update counts as a failed save.
        /// </summary>
        private async Task<bool> TryToSaveToDataProvider(TopicPPE ppe)
        {
            try
            {
                return await DataProvider.Save(TopicId, ppe);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null on exception, which LoadPPE treats like an empty list.
        /// </summary>
        private async Task<List<TopicPPE>> TryToGetPPEFromDataProvider()
        {
            try
            {
                return await DataProvider.GetPPE(TopicId);
            }
            catch
            {
                return null;
            }
        }
        #endregion Private Functions
    }
}
