/*
 * Wraps Xamarin.Forms Shell navigation. Routes go through Shell.Current.GoToAsync, while the login
 * assistance and registration pages are pushed as modal pages. Body features and person editing
 * hand their objects to static properties on the view models before navigating, because the route
 * string carries only the body part or the witness flag.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SafetyIncidents.Models;
using SafetyIncidents.Views;
using SafetyIncidents.ViewModels;

namespace SafetyIncidents.Services
{
    public class RoutingService : IRoutingService
    {
        public Task NavigateTo(string route) => Shell.Current.GoToAsync(route);
        public Task GoBack() => Shell.Current.Navigation.PopAsync();
        public Task GoBackModal() => Shell.Current.Navigation.PopModalAsync();
        public Task LoginAssistance()
        {
            var page = new LoginAssistance();
            return Shell.Current.Navigation.PushModalAsync(page);
        }
        public Task Registration()
        {
            var page = new RegistrationPage();
            return Shell.Current.Navigation.PushModalAsync(page);
        }
        public Task BodyFeatures(string bodyPart, List<InjuryLocationFeature> features)
        {
            BodyFeaturesViewModel.PassedFeatures = features;
            return NavigateTo($"bodyfeatures?part={bodyPart}");
        }
        public Task EditPerson(Person person, bool isWitness)
        {
            EditPersonViewModel.PassedPerson = person;
            return NavigateTo($"editperson?witness={isWitness}");
        }
    }
}
