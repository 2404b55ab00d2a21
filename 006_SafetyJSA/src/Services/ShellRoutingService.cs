/*
 * Carries out IRoutingService on the current Xamarin.Forms Shell: NavigateTo hands a route string
 * to GoToAsync, and GoBack pops the Shell's navigation stack. The signature page and the
 * offline-selection page are pushed directly, with the caller's view model already bound to them.
 */
using System.Threading.Tasks;
using SafetyJSA.ViewModels;
using SafetyJSA.ViewModels.Photo;
using SafetyJSA.Views;
using Xamarin.Forms;

namespace SafetyJSA.Services
{
    public class ShellRoutingService : IRoutingService
    {
        public ShellRoutingService()
        {
        }

        public Task NavigateTo(string route)
        {
            return Shell.Current.GoToAsync(route);
        }

        public Task GoBack()
        {
            return Shell.Current.Navigation.PopAsync();
        }

        public Task EditPhoto(DisplayPhotoViewModel photo)
        {
            // The photo is handed over through a static field before the route is opened,
            // because the "addeditphoto" route carries no parameters.
            AddEditPhotoViewModel.PassedPhoto = photo;
            return NavigateTo("addeditphoto");
        }

        public Task EditSingleSignature(EditSignaturesViewModel viewModel)
        {
            // Building and pushing the page here, rather than going by route, lets the caller's
            // own view model object become the binding context, so edits made on the page land in
            // that object.
            var page = new EditSingleSignaturePage { BindingContext = viewModel };
            return Shell.Current.Navigation.PushAsync(page);
        }

        public Task SelectOfflineJSAs(SelectOfflineJSAsViewModel viewModel)
        {
            var page = new SelectOfflineJSAsPage { BindingContext = viewModel };
            return Shell.Current.Navigation.PushAsync(page);
        }
    }
}
