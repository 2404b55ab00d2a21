/*
 * Code-behind for a page laid out in compiled XAML and shown without a navigation bar.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using SafetyInspection.ViewModels;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PhotoPage : ContentPage
	{
		public PhotoPage ()
		{
            NavigationPage.SetHasNavigationBar(this, false);
            // Builds the controls declared in the XAML; without this call the page stays empty.
            InitializeComponent();
		}

	}
}
