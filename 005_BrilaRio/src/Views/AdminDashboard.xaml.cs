/*
 * When a web view navigates, this admin page opens an external admin page in the system browser,
 * then sends the shell to the items page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BrilaRio.Services;

namespace BrilaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdminDashboard : ContentPage
    {
        private IAppNavigation _appNavigation;

        public AdminDashboard(IAppNavigation appNavigation)
        {
            InitializeComponent();

            _appNavigation = appNavigation;
        }

        public async void WebView_Navigating(object sender, WebNavigatingEventArgs args)
        {
            // The shell route change waits until this launch call completes.
            await Launcher.OpenAsync(new Uri("https://login.example/admin/indexadmin"));
            // The leading // makes this an absolute shell route rather than a push onto the
            // current stack.
            await Shell.Current.GoToAsync("//ItemsPage");
        }
    }
}
