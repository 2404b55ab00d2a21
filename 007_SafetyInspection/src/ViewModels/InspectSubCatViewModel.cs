using SafetyInspection.Models;

namespace SafetyInspection.ViewModels
{
    public class InspectSubCatViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the item detail page when it added an instance, so the list is loaded again.
        /// </summary>
        public static bool addedNewInstance = false;

        /// <summary>
        /// The item the detail page changed, so the list can show its new state.
        /// </summary>
        public static subCatDisplay UpdatedItemFromSubCatDetailPage;

        public InspectSubCatViewModel() : base(null)
        {
        }
    }
}
