/*
 * Turns app navigation requests into Xamarin.Forms Shell calls on Shell.Current. String routes go
 * through GoToAsync. The login assistance, registration and signature pages are built here and
 * pushed onto the navigation stack, the first two as modals.
 */
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.ViewModels;
using SafetyTraining.ViewModels.Edit;
using SafetyTraining.Views;
using Xamarin.Forms;

namespace SafetyTraining.Services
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

        public Task GoBackModal()
        {
            return Shell.Current.Navigation.PopModalAsync();
        }

        public Task LoginAssistance()
        {
            return Shell.Current.Navigation.PushModalAsync(new LoginAssistance());
        }

        public Task Registration()
        {
            return Shell.Current.Navigation.PushModalAsync(new RegistrationPage());
        }

        public Task EditSingleSignature(SignaturesViewModel viewModel)
        {
            var page = new EditSingleSignaturePage { BindingContext = viewModel };
            return Shell.Current.Navigation.PushAsync(page);
        }

        public Task Edit(TrainingEvent trainingEvent)
        {
            // The meeting is handed over through a static property. It is set before the route is
            // opened, so it is already in place when the edit route is reached.
            EditViewModel.PassedMeeting = trainingEvent;
            return NavigateTo("edit");
        }
    }
}
