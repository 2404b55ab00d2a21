/*
 * Declares asynchronous navigation: plain and modal back steps, route-string navigation, and
 * dedicated entries that carry data such as injury features or a person.
 */
using System.Threading.Tasks;
using SafetyIncidents.Models;

namespace SafetyIncidents.Services
{
    public interface IRoutingService
    {
        Task GoBack();
        Task GoBackModal();
        Task NavigateTo(string route);
        Task LoginAssistance();
        Task Registration();
        Task BodyFeatures(string bodyPart, System.Collections.Generic.List<InjuryLocationFeature> features);
        Task EditPerson(Person person, bool isWitness);
    }
}
