/*
 * Shows a localized message to the employee on a Shell page with a white-and-gray navigation bar,
 * and opens a new login page when its handler runs.
 */
using SafetyInspection.Helpers;
using SafetyReports.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageToEmployeePage : ContentPage
    {
        public MessageToEmployeePage()
        {
            InitializeComponent();

            // MessageLbl exists only after InitializeComponent, so this must follow it.
            MessageLbl.Text = AppResources.MessageToEmployeeMsg;
            Shell.SetNavBarIsVisible(this, true);

            Shell.SetBackgroundColor(this, Color.White);
            Shell.SetForegroundColor(this, Color.Gray);
        }

        private async void GoToLoginPage(object sender, System.EventArgs e)
        {
            // Pushes through the application's main page navigation, not this page's own.
            await Application.Current.MainPage.Navigation.PushAsync(new NewLoginPage());
        }
    }
}
