using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using PelbeLor.Models;
using PelbeLor.ViewModels;
using Xamarin.Forms;

namespace PelbeLor.Services.Routing
{
    /// <summary>
    /// Routing service that implements Shell Navigation
    /// </summary>
    class ShellRoutingService : IRoutingService
    {
        /// <summary>
        /// C'tor
        /// </summary>
        public ShellRoutingService()
        { }


        #region IRoutingService members

        /// <summary>
        /// Navigates to a route
        /// </summary>
        public Task NavigateTo(string route)
        {
            return Shell.Current.GoToAsync(route);
        }

        /// <summary>
        /// Goes back
        /// </summary>
        public Task GoBack()
        {
            return Shell.Current.Navigation.PopAsync();
        }

        /// <summary>
        /// Goes back a modal
        /// </summary>
        public Task GoBackModal()
        {
            return Shell.Current.Navigation.PopModalAsync();
        }

        /// <summary>
        /// Edits a question
        /// </summary>
        public Task EditQuestion(
            string formId,
            string sectionId,
            string sectionName, 
            ObservableCollection<FormItem> sectionItems,
            FormItem selectedItem)
        {
            // Large objects go through static properties because a Shell route can only carry
            // strings; the view model must read them after navigation, and the next call
            // overwrites them.
            EditQuestionViewModel.PassedFormItems = sectionItems;
            EditQuestionViewModel.PassedSelectedItem = selectedItem;

            // The section name is URL-escaped so that characters such as & or = do not break the
            // parsed route.
            string route = $"question?formid={formId}&sectionid={sectionId}&formitemid={selectedItem.ChecklistItemId}&sectionname={Uri.EscapeDataString(sectionName ?? string.Empty)}";
            return NavigateTo(route);
        }

        /// <summary>
        /// Edits a form
        /// </summary>
        public Task EditForm(string id)
        {
            string route = $"edit?id={id}";
            return NavigateTo(route);
        }

        /// <summary>
        /// Edits a question's followups
        /// </summary>
        public Task EditFollowupQuestion(FormItem selectedItem)
        {
            EditFollowupQuestionViewModel.PassedSelectedItem = selectedItem;
            // The selected item is set before navigating so the followup page can find it as soon
            // as it is created.
            return NavigateTo("followup");
        }

        /// <summary>
        /// Gets login assistance
        /// </summary>
        public Task LoginAssistance()
        {
            // Shown as a modal outside the Shell routes, so it must be closed with GoBackModal
            // rather than GoBack.
            return Shell.Current.Navigation.PushModalAsync(new Views.LoginAssistance());
        }

        #endregion
    }
}
