using System.Collections.Generic;
using SafetyReports.Services;
using Sri.Xamarin.Controls;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class InspectPage : ContentPage, IHasListView
    {
        private sealed partial class bc
        {
            /// <summary>
            /// Builds the template for one list row. Every lookup goes through FindResource, so a
            /// missing style key throws here rather than leaving the row unstyled.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new AlternateRowColorViewCell
                {
                    EvenColor = Color.White,
                    UnevenColor = Color.White
                };

                // The header grid style is applied before the explicit properties below, so
                // BackgroundColor and RowSpacing set here take precedence over values from that
                // style.
                var rowGrid = new Grid
                {
                    Style = (Style)FindResource("ListViewHeaderGridStyle"),
                    BackgroundColor = Color.White,
                    RowSpacing = 0d
                };
                // The star column takes whatever width the fixed 40-unit status column leaves, so
                // the text shrinks first on narrow screens.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                rowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });

                var label = new Label();
                label.SetBinding(Label.TextProperty, "obsd");
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                label.Style = (Style)FindResource("ListViewRowLabelStyle");
                label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                label.Margin = new Thickness(5d, 5d, 5d, 5d);
                rowGrid.Children.Add(label);

                var statusGrid = new Grid
                {
                    Padding = new Thickness(0d, 2d, 0d, 2d)
                };
                Grid.SetRow(statusGrid, 0);
                Grid.SetColumn(statusGrid, 1);
                statusGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });

                // A 25x25 frame with corner radius 11 draws as a near-circle; the badge colour
                // comes only from the bound StatusColor.
                var statusFrame = new Frame
                {
                    HasShadow = false,
                    BorderColor = Color.Black,
                    WidthRequest = 25d,
                    HeightRequest = 25d,
                    CornerRadius = 11f,
                    Margin = new Thickness(1d, 2d, 4d, 2d)
                };
                Grid.SetRow(statusFrame, 0);
                Grid.SetColumn(statusFrame, 0);
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
                statusGrid.Children.Add(statusFrame);

                rowGrid.Children.Add(statusGrid);
                cell.View = rowGrid;
                return cell;
            }

            /// <summary>
            /// Searches the parentValues chain in order, so the first element defining the key
            /// wins. Application resources are only a fallback.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                // Reached when neither the parents nor the application hold the key, and also when
                // Application.Current is null.
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
