using BrilaRio.Services.EHS;
using Xamarin.Forms;

namespace BrilaRio.Models
{
    /// <summary>
    /// One row of the launcher's module menu: the module it starts and how the row looks.
    /// </summary>
    public class Item
    {
        public Enums.Product Product { get; set; }
        public string Icon { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public Brush ItemBackground { get; set; }
    }
}
