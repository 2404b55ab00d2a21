/*
 * Declares the app's navigation steps: going to a route, going back or out of a modal, and opening
 * the login-help, registration and edit screens.
 */
using System.Threading.Tasks;
using SafetyTraining.Models;
using SafetyTraining.ViewModels.Edit;

namespace SafetyTraining.Services
{
    public interface IRoutingService
    {
        Task NavigateTo(string route);
        Task GoBack();
        Task GoBackModal();
        Task LoginAssistance();
        Task Registration();
        Task EditSingleSignature(SignaturesViewModel viewModel);
        Task Edit(TrainingEvent trainingEvent);
    }
}
