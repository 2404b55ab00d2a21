/*
 * Builds the page shown once the account exists: a centred message, the new user's email from the
 * sign-up model, and a continue button that pushes the profile page. The same model is handed on,
 * so the details entered during sign-up carry forward.
 */
using SafetyInspection.Views;
using SafetyReports.Resources;
using SafetyReports.ViewModels;
using Xamarin.Forms;

namespace SafetyReports.Views
{
    /// <summary>
    /// Shown once the owner's account is made: tells them and leads on to completing the profile.
    /// </summary>
    public class AccountCreated : ContentPage
    {
        public AccountCreated(CalendlyViewModel model)
        {
            var message = new Label { Text = AppResources.AccountCreatedMsg, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center };
            // With a null model the email label is simply left empty instead of throwing.
            var email = new Label { Text = model?.Email, TextColor = Color.Black, HorizontalOptions = LayoutOptions.Center };
            var next = new Button { Text = AppResources.BtnContinue, Style = (Style)Application.Current.Resources["Btn_Green_Submit"] };
            next.Clicked += async (s, e) => await Navigation.PushAsync(new ProfilePage(model));
            Content = new StackLayout { Padding = 20, Spacing = 15, Children = { message, email, next } };
        }
    }
}
