using Xamarin.Forms;

namespace SafetyJSA.Views.Edit
{
    public partial class TrainingContent : ContentView
	{
        DataTemplate CreateReadTemplate()
        {
            // Read mode uses the same row as edit mode, so a layout change here shows in both.
            return new DataTemplate(() => CreateItemRow());
        }

        DataTemplate CreateEditTemplate()
        {
            return new DataTemplate(() => CreateItemRow());
        }

        /// <summary>
        /// Builds one row; each DataTemplate call invokes this factory, so every list cell gets its
        /// own grid and labels rather than sharing view instances.
        /// </summary>
        static View CreateItemRow()
        {
            var grid = new Grid
            {
                BackgroundColor = Color.LightGray,
                Padding = new Thickness(5),
                HeightRequest = 30
            };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The Auto column sizes to the arrow, and the Star column gives the name all remaining
            // width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var stack = new StackLayout { Orientation = StackOrientation.Horizontal };

            var numberLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            // Shows the number with a trailing dot, e.g. 3 becomes "3.".
            numberLabel.SetBinding(Label.TextProperty, "SequenceNumber", stringFormat: "{0}.");
            stack.Children.Add(numberLabel);

            var nameLabel = new Label
            {
                TextColor = Color.Black,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
            };
            nameLabel.SetBinding(Label.TextProperty, "Name");
            stack.Children.Add(nameLabel);

            // With no column set, the stack stays in column 0.
            grid.Children.Add(stack);

            var arrow = new Image
            {
                Source = "ItemSelectArrow.png",
                HeightRequest = 20,
                Opacity = 0.3
            };
            Grid.SetColumn(arrow, 1);
            grid.Children.Add(arrow);

            return grid;
        }
    }
}
