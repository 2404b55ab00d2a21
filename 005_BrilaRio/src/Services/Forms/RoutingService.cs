/*
 * Drives Shell navigation for form editing. Each edit method builds a route string and passes it
 * to NavigateTo, which hands it to Shell.Current.GoToAsync. Values that do not travel in the query
 * string are placed on static fields of the target view models before navigating. Those fields
 * must therefore be set first so the page built for the route can read them. The back methods pop
 * either the normal or the modal navigation stack of the current Shell.
 */
using PelbeLor.Models;
using PelbeLor.Services.Routing;
using PelbeLor.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BrilaRio.Services.Forms
{
    public class RoutingService : IRoutingService
    {
        public Task EditFollowupQuestion(FormItem selectedItem)
        {
            EditFollowupQuestionViewModel.PassedSelectedItem = selectedItem;
            return NavigateTo("followup");
        }

        public Task EditForm(string id)
        {
            string route = $"edit?id={id}";
            return NavigateTo(route);
        }

        public Task EditQuestion(string formId, string sectionId, string sectionName, ObservableCollection<FormItem> sectionItems, FormItem selectedItem)
        {
            EditQuestionViewModel.PassedFormItems = sectionItems;
            EditQuestionViewModel.PassedSelectedItem = selectedItem;

            // selectedItem must be non-null because its ChecklistItemId fills formitemid; for
            // example, formId "5", sectionId "2" and item 7 give
            // question?formid=5&sectionid=2&formitemid=7&sectionname=....
            string route = $"question?formid={formId}&sectionid={sectionId}&formitemid={selectedItem.ChecklistItemId}&sectionname={sectionName}";

            return NavigateTo(route);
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
            // Pops the modal stack, which is where LoginAssistance pushes its page; GoBack pops
            // the ordinary stack instead.
            return Shell.Current.Navigation.PopModalAsync();
        }

        public Task LoginAssistance()
        {
            return Shell.Current.Navigation.PushModalAsync(new PelbeLor.Views.LoginAssistance());
        }
    }
}
