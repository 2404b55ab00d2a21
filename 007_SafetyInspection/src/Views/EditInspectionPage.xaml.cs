/*
 * Code-behind for a full-screen page that resolves IVariables through Splat's locator, loads its
 * XAML, then sets button margins and, for non-English phone layouts, fixes a text element's width,
 * plus its height on Android.
 */
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditInspectionPage : ContentPage
    {
        private readonly IVariables _Variables;

        public EditInspectionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Must follow InitializeComponent, which creates the named elements, and the
            // _Variables lookup it reads.
            SetElementSize();
        }

        private void SetElementSize()
        {
            BtnUpdateInspection.Margin = new Thickness(10, 0, 5, 0);
            BtnDeleteInspection.Margin = new Thickness(0, 0, 5, 0);
            BtnCancelInspection.Margin = new Thickness(0, 0, 10, 0);
            if (!_Variables.IsEnglish() && !_Variables.IsTablet())
            {
                RPSelectAllRemoveAllText.WidthRequest = 150;
                if (_Variables.IsAndroid())
                    RPSelectAllRemoveAllText.HeightRequest = 60;
            }
        }

    }
}
