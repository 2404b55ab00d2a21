/*
 * A role choice page that shows a white Shell navigation bar with gray foreground, and pushes
 * either the employee message page or the account creation page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyInspection.Helpers;
using SafetyReports.Models;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RolePage : ContentPage
    {
        public RolePage()
        {
            InitializeComponent();
            Shell.SetNavBarIsVisible(this, true);
            Shell.SetBackgroundColor(this, Color.White);
            Shell.SetForegroundColor(this, Color.Gray);
        }



		/// <summary>
		/// Pushes onto Application.Current.MainPage's navigation stack rather than this page's own
		/// Navigation property.
		/// </summary>
		async void EmployeeAccountCommand(object sender, EventArgs e)
        {
			await Application.Current.MainPage.Navigation.PushAsync(new MessageToEmployeePage());
		}

		async void AdminAccountCommand(object sender, EventArgs e)
		{
			await Application.Current.MainPage.Navigation.PushAsync(new CreateAccountPage());
		}

	}
}
