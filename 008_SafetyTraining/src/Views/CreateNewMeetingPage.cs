/*
 * Builds the row cells for this page's lists. Each of the three nested classes has a
 * LoadDataTemplate method that returns a ViewCell holding a two-column grid, with a bound label in
 * the first column and a dimmed arrow image in the second. The classes differ only in the bound
 * property and the background: k binds Name on white, l binds Title on WhiteSmoke, and m binds
 * Title on white. The return type is object, which matches the Func<object> shape that a
 * Xamarin.Forms DataTemplate accepts.
 */
namespace SafetyTraining.Views
{
    using Xamarin.Forms;

    public partial class CreateNewMeetingPage : ContentPage
    {
        private sealed partial class k
        {
            /// <summary>
            /// Every call builds a fresh cell, grid, label and image, so no row shares views with
            /// another row.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var grid = new Grid();
                grid.BackgroundColor = Color.White;
                // The Auto column is sized to the arrow, and this star column takes the rest of
                // the width. For example, an arrow laid out 30 wide with its 10 right margin makes
                // the Auto column 40, which leaves 360 of a 400-wide row for the label.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var nameLabel = new Label();
                // The binding resolves against the cell's BindingContext, so the label shows
                // whatever Name the bound item holds. No column is set, so the label stays in
                // column 0.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                nameLabel.TextColor = Color.Black;
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                nameLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(nameLabel);

                var arrowImage = new Image();
                // Putting the arrow in column 1 keeps it to the right of the label.
                Grid.SetColumn(arrowImage, 1);
                arrowImage.Source = "ItemSelectArrow.png";
                arrowImage.HeightRequest = 30;
                arrowImage.Opacity = 0.5;
                arrowImage.Margin = new Thickness(0, 0, 10, 0);
                grid.Children.Add(arrowImage);

                cell.View = grid;
                return cell;
            }
        }

        private sealed class l
        {
            /// <summary>
            /// LoadDataTemplate never reads these two fields.
            /// </summary>
            internal object[] parentValues;
            internal CreateNewMeetingPage root;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var grid = new Grid();
                // WhiteSmoke is the only part of this cell that differs from m's cell.
                grid.BackgroundColor = Color.WhiteSmoke;
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.TextColor = Color.Black;
                titleLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                titleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(titleLabel);

                var arrowImage = new Image();
                Grid.SetColumn(arrowImage, 1);
                arrowImage.Source = "ItemSelectArrow.png";
                arrowImage.HeightRequest = 30;
                arrowImage.Opacity = 0.5;
                arrowImage.Margin = new Thickness(0, 0, 10, 0);
                grid.Children.Add(arrowImage);

                cell.View = grid;
                return cell;
            }
        }

        private sealed class m
        {
            internal object[] parentValues;
            internal CreateNewMeetingPage root;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var grid = new Grid();
                grid.BackgroundColor = Color.White;
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var titleLabel = new Label();
                // The cell binds Title here, while k's cell binds Name.
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.TextColor = Color.Black;
                titleLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                titleLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
                grid.Children.Add(titleLabel);

                var arrowImage = new Image();
                Grid.SetColumn(arrowImage, 1);
                arrowImage.Source = "ItemSelectArrow.png";
                arrowImage.HeightRequest = 30;
                arrowImage.Opacity = 0.5;
                arrowImage.Margin = new Thickness(0, 0, 10, 0);
                grid.Children.Add(arrowImage);

                cell.View = grid;
                return cell;
            }
        }
    }
}
