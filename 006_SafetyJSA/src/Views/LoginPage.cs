using System.Linq;
using SafetyJSA.ViewModels;
using Xamarin.Forms;

namespace SafetyJSA.Views
{
    /// <summary>
    /// The sign-in screen is the settings page, whose first tab is the account.
    /// </summary>
    public class LoginPage : SettingsPage
    {
        /// <summary>
        /// The account tab's view model gets the page's appearing, so a logout made elsewhere is
        /// shown here as signed out.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            FindLoginViewModel(this)?.PageAppearingCommand.Execute(null);
        }

        private static LoginViewModel FindLoginViewModel(Element element)
            => element.BindingContext as LoginViewModel
               ?? ((IElementController)element).LogicalChildren.Select(FindLoginViewModel).FirstOrDefault(x => x != null);
    }
}
