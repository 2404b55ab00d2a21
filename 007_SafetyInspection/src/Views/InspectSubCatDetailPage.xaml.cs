using Xamarin.Forms;
using Splat;
using SafetyInspection.ViewModels;
using Xamarin.CommunityToolkit.UI.Views.Options;
using ImageButton = Xamarin.CommunityToolkit.UI.Views.ImageButton;
using Syncfusion.SfPicker.XForms;
using static SafetyInspection.ViewModels.SubCategoryItemViewModel;

namespace SafetyInspection.Views
{
    public partial class InspectSubCatDetailPage : ContentPage
    {
        private readonly IVariables _Variables;

        public InspectSubCatDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Throws if IVariables is not registered with Splat, since the result is used without
            // a null check.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();

            // Runs after InitializeComponent, because BtnAddNewParties is created there and would
            // still be null before it.
            SetElementSize();
        }

        private void SetElementSize()
        {
            if (!_Variables.IsEnglish())
            {
                if (!_Variables.IsTablet())
                {
                    // Only non-English phones change size; tablets and English keep the sizes set
                    // in XAML. Android phones also get a height of 60.
                    BtnAddNewParties.WidthRequest = 300;
                    if (_Variables.IsAndroid())
                    {
                        BtnAddNewParties.HeightRequest = 60d;
                    }

                }
            }
        }

    }
}
