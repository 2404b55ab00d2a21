/*
 * Declares asynchronous navigation: going back, either normally or from a modal, moving to a route
 * string, and opening editors for forms, questions, follow-up questions and login assistance.
 */
using PelbeLor.Models;

using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace PelbeLor.Services.Routing
{
    public interface IRoutingService
    {
        Task GoBack();
        Task GoBackModal();
        Task NavigateTo(string route);
        Task EditQuestion(string formId, string sectionId, string sectionName, ObservableCollection<FormItem> sectionItems, FormItem selectedItem);
        Task EditForm(string id);
        Task EditFollowupQuestion(FormItem selectedItem);
        Task LoginAssistance();
    }
}
