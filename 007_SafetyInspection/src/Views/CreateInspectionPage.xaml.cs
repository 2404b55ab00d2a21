/*
 * Sets up a page with no navigation bar and widens one text element for non-English phone layouts,
 * using a helper from the Splat locator.
 */
using SafetyInspection.Helpers;
using SafetyInspection.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    public partial class CreateInspectionPage : ContentPage
    {
        readonly IVariables _Variables;

        public CreateInspectionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            _Variables = Splat.Locator.Current.GetService<IVariables>();

            InitializeComponent();

            // Must run after the locator lookup and InitializeComponent, which assigns the
            // XAML-named RPSelectAllRemoveAllText; before them, both fields would be null.
            SetElementSize();
        }

        void SetElementSize()
        {
            if (!_Variables.IsEnglish() && !_Variables.IsTablet())
            {
                RPSelectAllRemoveAllText.WidthRequest = 150;
                if (_Variables.IsAndroid())
                {
                    RPSelectAllRemoveAllText.HeightRequest = 60;
                }
            }
        }
    }
}
