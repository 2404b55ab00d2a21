/*
 * Navigation calls for view models: by route, back, and to pages for a photo, a single signature,
 * or selecting offline JSAs.
 */
using System.Threading.Tasks;
using SafetyJSA.ViewModels;
using SafetyJSA.ViewModels.Photo;

namespace SafetyJSA.Services
{
    public interface IRoutingService
    {
        Task NavigateTo(string route);
        Task GoBack();
        Task EditPhoto(DisplayPhotoViewModel photo);
        Task EditSingleSignature(EditSignaturesViewModel viewModel);
        Task SelectOfflineJSAs(SelectOfflineJSAsViewModel viewModel);
    }
}
