/*
 * Builds a page whose constructor hides the navigation bar, resolves the shared IVariables service
 * through Splat's locator, loads the XAML and then narrows or enlarges one button depending on
 * language and device. Two template factories produce list cells that share one row layout from
 * CreateFileRow: an image bound to "file" beside a label bound to "desc". The label's style comes
 * from FindStyle, which searches page resources before application resources.
 */
using Xamarin.Forms;
using Splat;
using SafetyInspection.ViewModels;
using ImageButton = Xamarin.CommunityToolkit.UI.Views.ImageButton;
using static SafetyInspection.ViewModels.SubCategoryItemViewModel;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using System.Reactive;
using Sri.Xamarin.Behaviors;
using Sri.Xamarin.Controls;
using static SafetyInspection.Models.ItemInspection;
using SafetyInspection.Models;

namespace SafetyInspection.Views
{
    public partial class InspectSubCatDetailPage : ContentPage
    {
        private readonly IVariables _Variables;

        public InspectSubCatDetailPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // Assigned before SetElementSize, which reads it for the language and device checks.
            _Variables = Locator.Current.GetService<IVariables>();
            InitializeComponent();

            // Runs after InitializeComponent because BtnAddNewParties only exists once the XAML
            // has been loaded.
            SetElementSize();
        }

        private void SetElementSize()
        {
            // Only a non-English phone is changed: width 300, plus height 60 on Android; English
            // or tablet keeps the XAML sizes.
            if (!_Variables.IsEnglish())
            {
                if (!_Variables.IsTablet())
                {
                    BtnAddNewParties.WidthRequest = 300;
                    if (_Variables.IsAndroid())
                    {
                        BtnAddNewParties.HeightRequest = 60d;
                    }

                }
            }
        }

        private DataTemplate CreateOpenCellTemplate()
        {
            // The lambda runs once per cell, so every row gets its own grid; rows alternate white
            // and light gray and the label has no margin.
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
            // Same row layout in a plain cell, with a 5-unit left margin on the label.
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
            // An auto-width image column, with the label taking all remaining width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var image = new Image
            {
                WidthRequest = 50,
                HeightRequest = 50
            };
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
            // A missing key or a value that is not a Style yields null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }
    }
}
