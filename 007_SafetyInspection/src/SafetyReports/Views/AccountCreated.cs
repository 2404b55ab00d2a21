using SafetyReports.ViewModels;
using Xamarin.Forms;

namespace SafetyReports.Views
{
    public class AccountCreated : ContentPage
    {
        public AccountCreated(CalendlyViewModel model)
        {
        }
    }
}
