/*
 * Code-behind for a compiled XAML page that hides its navigation bar, then builds its markup
 * content.
 */
using SafetyInspection.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectSubCatPhotoDetailPage : ContentPage
    {
        public InspectSubCatPhotoDetailPage()
        {
            // Takes effect only when the page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);

            InitializeComponent();

        }
    }
}
