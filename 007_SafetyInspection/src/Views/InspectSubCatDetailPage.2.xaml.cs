using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyInspection.ViewModels;
using Syncfusion.SfPicker.XForms;
using System.Reactive;
using Sri.Xamarin.Behaviors;
using Sri.Xamarin.Controls;
using static SafetyInspection.Models.ItemInspection;
using SafetyInspection.Models;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectSubCatDetailPage : ContentPage
    {
        public InspectSubCatDetailPage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateOpenCellTemplate()
        {
            // Each cell alternates between white and light grey by row, and its label gets no left
            // margin.
            return new DataTemplate(() => new AlternateRowColorViewCell
            {
                StyleId = "OpenCell",
                EvenColor = Color.White,
                UnevenColor = Color.LightGray,
                View = CreateFileRow(new Thickness(0))
            });
        }

        private DataTemplate CreateFileCellTemplate()
        {
            // A plain cell with no alternating background, so its label gets a 5-unit left margin.
            return new DataTemplate(() => new ViewCell
            {
                View = CreateFileRow(new Thickness(5, 0, 0, 0))
            });
        }

        private Grid CreateFileRow(Thickness labelMargin)
        {
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Padding = new Thickness(5)
            };
            // The Auto column sizes to the 50x50 image, and the star column gives the description
            // all remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var image = new Image
            {
                WidthRequest = 50,
                HeightRequest = 50
            };
            // The image and label bind by name to "file" and "desc" on each row's item.
            image.SetBinding(Image.SourceProperty, "file");
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, 0);
            grid.Children.Add(image);

            var label = new Label
            {
                Margin = labelMargin,
                Style = FindStyle("ListViewRowLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                VerticalTextAlignment = TextAlignment.Start,
                VerticalOptions = LayoutOptions.Start
            };
            label.SetBinding(Label.TextProperty, "desc");
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);

            return grid;
        }

        private Style FindStyle(string key)
        {
            // The page's own resources are checked before the application's, so a page-level style
            // with the same key overrides the app-wide one. A missing key, or a value that is not
            // a Style, yields null, and the label then keeps its default look.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
