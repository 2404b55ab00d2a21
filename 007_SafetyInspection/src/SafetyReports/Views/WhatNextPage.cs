using SafetyInspection.Views;
using SafetyReports.Resources;
using SafetyReports.ViewModels;
using Xamarin.Forms;

namespace SafetyReports.Views
{
    /// <summary>
    /// The end of sign-up: the account is ready; the user goes on to log in.
    /// </summary>
    public class WhatNextPage : ContentPage
    {
        public WhatNextPage(CalendlyViewModel model)
        {
            var message = new Label { Text = AppResources.WhatNextMsg, TextColor = Color.Black, HorizontalTextAlignment = TextAlignment.Center };
            var login = new Button { Text = AppResources.BtnGoLogin, Style = (Style)Application.Current.Resources["Btn_Green_Submit"] };
            login.Clicked += async (s, e) => await Navigation.PushAsync(new NewLoginPage());
            Content = new StackLayout { Padding = 20, Spacing = 15, Children = { message, login } };
        }
    }
}
