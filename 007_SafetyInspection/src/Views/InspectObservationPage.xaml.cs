/*
 * Sets up an inspection observation page with no navigation bar and a narrower add-parties button
 * when neither IsEnglish nor IsTablet holds. It also supplies a list row template that shows a
 * bound image and a description. The template's label takes its style from page resources first,
 * then from application resources.
 */
#region

using Sri.Xamarin.Controls;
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
            // Resolved before SetElementSize, which reads it; InitializeComponent must also run
            // first so the XAML-defined BtnAddNewParties exists.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();
            SetElementSize();
        }

        private void SetElementSize()
        {
            // The resize runs only when IsEnglish and IsTablet both return false; IsAndroid then
            // also fixes the height at 60.
            if (_Variables.IsEnglish() || _Variables.IsTablet())
                return;
            BtnAddNewParties.WidthRequest = 300;
            if (_Variables.IsAndroid())
                BtnAddNewParties.HeightRequest = 60;
        }

        /// <summary>
        /// Each read of this property builds a new template; the three star columns split the width
        /// 20:70:10, and the third stays empty.
        /// </summary>
        DataTemplate ObservationPhotoTemplate => new DataTemplate(() =>
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5)
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var image = new Image
            {
                WidthRequest = 50,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Start
            };
            // The paths "file" and "desc" must match property names on each bound item.
            image.SetBinding(Image.SourceProperty, "file");
            grid.Children.Add(image, 0, 0);

            var label = new Label();
            label.SetBinding(Label.TextProperty, "desc");
            label.Style = FindStyle("ListViewRowLabelStyle");
            label.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            grid.Children.Add(label, 1, 0);

            return new ViewCell { View = grid };
        });

        Style FindStyle(string key)
        {
            object style = null;
            // Returns null when neither dictionary holds a Style under the key.
            if (Resources == null || !Resources.TryGetValue(key, out style))
                Application.Current?.Resources?.TryGetValue(key, out style);
            return style as Style;
        }
    }
}
