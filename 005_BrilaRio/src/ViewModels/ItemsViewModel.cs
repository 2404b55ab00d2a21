/*
 * Drives the module menu. LoadItemsCommand refills Items from the data store, and setting
 * SelectedItem starts the chosen module through the shared navigation service. IsBusy brackets
 * each load, and OnAppearing clears the selection each time the page shows.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Threading.Tasks;
using BrilaRio.Models;
using BrilaRio.Resources;
using BrilaRio.Services;
using BrilaRio.Services.EHS;
using Xamarin.Forms;

namespace BrilaRio.ViewModels
{
    /// <summary>
    /// The module menu: one item per module, and picking one starts that module.
    /// </summary>
    public class ItemsViewModel : BaseViewModel
    {
        private Item _selectedItem;

        public ObservableCollection<Item> Items { get; }
        public Command LoadItemsCommand { get; }

        public ItemsViewModel(IAppNavigation appNavigation) : base(appNavigation)
        {
            Title = AppResources.MenuUnifiedSafetyMain;
            Items = new ObservableCollection<Item>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        async Task ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                // Clearing before the await leaves the list empty while the store answers, and it
                // means a refill never duplicates earlier rows.
                Items.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var item in items)
                {
                    Items.Add(item);
                }
            }
            catch (Exception ex)
            {
                // A failed load is only written to the debug output. Items keeps whatever rows
                // were added before the failure, and finally still clears IsBusy.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public void OnAppearing()
        {
            IsBusy = true;
            // Setting null goes through the setter, which ends in OnItemSelected returning at
            // once, so no module starts.
            SelectedItem = null;
        }

        public Item SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // Runs even when SetProperty found the same item and raised nothing, so assigning
                // the current item again starts its module again.
                OnItemSelected(value);
            }
        }

        async void OnItemSelected(Item item)
        {
            if (item == null)
                return;

            // A Product with no case below starts nothing.
            switch (item.Product)
            {
                case Enums.Product.Forms:
                    await AppNavigation.StartSRForms();
                    break;
                case Enums.Product.Observations:
                    await AppNavigation.StartSRObs();
                    break;
                case Enums.Product.Incidents:
                    await AppNavigation.StartSRIncidents();
                    break;
                case Enums.Product.Inspections:
                    await AppNavigation.StartSRInspections();
                    break;
                case Enums.Product.Jsa:
                    await AppNavigation.StartSRJSA();
                    break;
                case Enums.Product.Training:
                    await AppNavigation.StartSRTraining();
                    break;
                case Enums.Product.Scan:
                    await AppNavigation.StartSRScan();
                    break;
            }
        }
    }
}
