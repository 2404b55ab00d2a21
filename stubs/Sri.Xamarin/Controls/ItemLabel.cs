// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): the text a list control shows for an item
// (its Label property, else its ToString).
namespace Sri.Xamarin.Controls
{
    internal static class ItemLabel
    {
        public static string Of(object item)
        {
            var label = item?.GetType().GetProperty("Label")?.GetValue(item) as string;
            return label ?? item?.ToString();
        }
    }
}
