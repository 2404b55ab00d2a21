/*
 * Plain data for one flyout menu entry: an id, a title and a target type.
 */
namespace SafetyJSA.Views
{
    public class ListPageForTabletsFlyoutMenuItem
    {
        public ListPageForTabletsFlyoutMenuItem()
        {
            // The target type defaults to this class itself until a caller assigns another type.
            TargetType = typeof(ListPageForTabletsFlyoutMenuItem);
        }

        public int Id { get; set; }
        public string Title { get; set; }

        public System.Type TargetType { get; set; }
    }
}
