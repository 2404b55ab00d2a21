using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class PhotoDetailPage : ContentPage
    {
        private readonly IVariables _Variables;
        public PhotoDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            InitializeComponent();

            // Runs after InitializeComponent so BtnAddNewParties exists; calling it earlier would
            // hit a null field.
            SetElementSize();
        }
        private void SetElementSize()
        {
            // Only non-English phones change; tablets and English keep the XAML sizes, and Android
            // phones also get 60 height.
            if (!_Variables.IsEnglish() && !_Variables.IsTablet())
            {
                BtnAddNewParties.WidthRequest = 300;
                if (_Variables.IsAndroid())
                {
                    BtnAddNewParties.HeightRequest = 60;
                }
            }
        }
    }
}
