// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): one entry of a drop-down list.
namespace Sri.Xamarin.Models
{
    public class DropDownListItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        public string DescriptionText { get; set; }
        /// <summary>Hex colour of the entry, e.g. "#0c9b4a".</summary>
        public string Color { get; set; }

        public override string ToString() => Text;
    }
}
