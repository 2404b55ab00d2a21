using SafetyInspection.ViewModels;
using SafetyReports.Models;
using SafetyReports.Services;
using Splat;
using Sri.Xamarin.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InspectPage : ContentPage, IHasListView
    {
        private DataTemplate CreateCategoryTemplate()
        {
            // The factory runs once per realized cell, so each row gets its own grid, label and
            // image rather than sharing views.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(47, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // Row colour comes from the bound item; with EvenColor and UnevenColor both white,
                // alternating gives no visible striping.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var nameLabel = new Label
                {
                    Style = FindStyle("ListViewRowLabelStyle"),
                    FontSize = 12
                };
                // Binding paths are matched to item properties by exact name at runtime, so
                // renaming "n" or "CatSatusImg" on the model silently blanks the row.
                nameLabel.SetBinding(Label.TextProperty, "n");
                grid.Children.Add(nameLabel, 0, 0);

                var statusImage = new Image
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                statusImage.SetBinding(Image.SourceProperty, "CatSatusImg");
                grid.Children.Add(statusImage, 1, 0);

                return new AlternateRowColorViewCell
                {
                    StyleId = "OpenCell",
                    EvenColor = Color.White,
                    UnevenColor = Color.White,
                    View = grid
                };
            });
        }

        private DataTemplate CreateLargeCategoryTemplate()
        {
            // Larger layout: name gets 60 of 100 star units (against 53 in the compact one), the
            // image a fixed 150 width request.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var nameLabel = new Label
                {
                    Style = FindStyle("ListViewRowLabelStyle"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                nameLabel.SetBinding(Label.TextProperty, "n");
                grid.Children.Add(nameLabel, 0, 0);

                var statusImage = new Image
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 150
                };
                statusImage.SetBinding(Image.SourceProperty, "CatSatusImg");
                grid.Children.Add(statusImage, 1, 0);

                return new AlternateRowColorViewCell
                {
                    StyleId = "OpenCell",
                    EvenColor = Color.White,
                    UnevenColor = Color.White,
                    View = grid
                };
            });
        }

        private Style FindStyle(string key)
        {
            // Page-level resources win over application-wide ones with the same key; a value that
            // is not a Style yields null rather than throwing.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            // Null when the key is found nowhere, so the label keeps its default style instead of
            // failing while the cell is built.
            return null;
        }
    }
}
