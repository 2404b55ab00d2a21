using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyReports.Services;

namespace SafetyInspection.Views
{
    public partial class InspectPage : ContentPage, IHasListView
    {
	    ListView IHasListView.LView => CatView;

		/// <summary>
		/// Hands this page to any IHasListViewModel context on each context change, so a newly
		/// assigned model can reach the list.
		/// </summary>
		protected override void OnBindingContextChanged() {
	        if (BindingContext is IHasListViewModel hasViewModel)
		        hasViewModel.View = this;
	        base.OnBindingContextChanged();
	    }
		public InspectPage()
        {
	        // Set before InitializeComponent; the page never shows a navigation bar.
	        NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

    }
}
