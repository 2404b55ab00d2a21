/*
 * Code-behind for the settings page. The constructor loads the XAML, reads the title from the
 * resources once, and binds a new SettingsViewModel built from the given navigation. That view
 * model's OnAppearing runs after the page's own each time the page shows.
 */
using BrilaRio.Resources;
using BrilaRio.Services;
using BrilaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        readonly SettingsViewModel _viewModel;

        public SettingsPage(IAppNavigation appNavigation)
        {
            InitializeComponent();

            Title = AppResources.MenuUnifiedSettings;
            BindingContext = _viewModel = new SettingsViewModel(appNavigation);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnAppearing();
        }
    }
}
