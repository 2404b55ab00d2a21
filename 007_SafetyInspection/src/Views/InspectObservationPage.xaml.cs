#region

using Sri.Xamarin.Controls;
using SafetyInspection.Interface;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

#endregion

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectObservationPage : ContentPage
    {
        private readonly IVariables _Variables;

        public InspectObservationPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            // Runs after InitializeComponent, which creates BtnAddNewParties; called earlier, the
            // button would still be null.
            SetElementSize();
        }

        private void SetElementSize()
        {
            // Only non-English phones are resized; English or tablet layouts keep the sizes set in
            // XAML.
            if (_Variables.IsEnglish() || _Variables.IsTablet())
                return;
            BtnAddNewParties.WidthRequest = 300;
            // Height grows on Android alone; other platforms get only the 300 width.
            if (_Variables.IsAndroid())
                BtnAddNewParties.HeightRequest = 60;
        }
    }
}
