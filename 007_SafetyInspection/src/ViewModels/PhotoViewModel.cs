using SafetyInspection.Services.Routing;

namespace SafetyInspection.ViewModels
{
    public class PhotoViewModel : BaseViewModel
    {
        /// <summary>
        /// Set by the photo detail pages when the photos tab must load its list again.
        /// </summary>
        public static bool reloadPhotos = false;

        public PhotoViewModel() : base(null)
        {
        }
    }
}
