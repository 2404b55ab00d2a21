/*
 * Supplies the launcher's fixed module menu. The constructor builds seven items, each tying a
 * product to its label, icon and white background. GetItemsAsync hands back that same list as an
 * already completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrilaRio.Models;
using BrilaRio.Services.EHS;
using Xamarin.Forms;

namespace BrilaRio.Services
{
    /// <summary>
    /// The menu's items: one for each module the launcher's navigation starts.
    /// </summary>
    public class MockDataStore
    {
        readonly List<Item> items;

        public MockDataStore()
        {
            // The order here is the order in which ItemsViewModel adds the rows to the menu.
            items = new List<Item>()
            {
                new Item { Product = Enums.Product.Forms, Text = "Forms", Icon = "forms_icon.png", ItemBackground = Brush.White },
                new Item { Product = Enums.Product.Observations, Text = "Obs", Icon = "obs_icon.png", ItemBackground = Brush.White },
                new Item { Product = Enums.Product.Incidents, Text = "Incidents", Icon = "incidents_icon.png", ItemBackground = Brush.White },
                new Item { Product = Enums.Product.Inspections, Text = "Inspections", Icon = "inspections_icon.png", ItemBackground = Brush.White },
                new Item { Product = Enums.Product.Jsa, Text = "JSA", Icon = "jsa_icon.png", ItemBackground = Brush.White },
                new Item { Product = Enums.Product.Training, Text = "Training", Icon = "training_icon.png", ItemBackground = Brush.White },
                new Item { Product = Enums.Product.Scan, Text = "Scan", Icon = "scan_icon.png", ItemBackground = Brush.White }
            };
        }

        /// <summary>
        /// Whatever forceRefresh is, the result is the list built in the constructor, not a copy,
        /// so a caller that changes an Item changes it for every later call.
        /// </summary>
        public Task<IEnumerable<Item>> GetItemsAsync(bool forceRefresh = false)
        {
            return Task.FromResult<IEnumerable<Item>>(items);
        }
    }
}
