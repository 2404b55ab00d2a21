/*
 * Landing screen with two button handlers that push either the login page or the role page onto
 * the app main page's navigation stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LandingPage : ContentPage
    {
        public LandingPage()
        {
            InitializeComponent();
            // Hides the Shell navigation bar on this page only.
            Shell.SetNavBarIsVisible(this, false);
        }

        private async void LoginCommand(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new NewLoginPage());
        }

        private async void GetStartedCommand(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new RolePage());
        }
    }
}
