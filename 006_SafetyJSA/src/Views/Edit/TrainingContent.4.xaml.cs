using SafetyJSA.Helpers;
using SafetyJSA.LocalizationResources;
using SafetyJSA.Services.Review;
using SafetyJSA.ViewModels.Base;
using SafetyJSA.ViewModels.Review;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Edit
{
    /// <summary>
    /// Allows to User to Review The Data Entered for Training
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingContent : ContentView
    {
        public TrainingContent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the item template for a training control row.
        /// </summary>
        private DataTemplate CreateControlItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var tapGesture = new TapGestureRecognizer();
                // The command is bound through the view's own BindingContext, not the row's,
                // because each row's context is the control item; the item itself is sent as the
                // parameter below.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.TrainingViewModel.AddEditControlsCommand", source: this));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                var grid = new Grid
                {
                    BackgroundColor = Color.White,
                    Padding = new Thickness(3),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                grid.GestureRecognizers.Add(tapGesture);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                // Text colour is derived from the name via the resource-keyed converter; if no
                // converter is found the binding gets a null converter and passes the name
                // unchanged.
                nameLabel.SetBinding(Label.TextColorProperty,
                    new Binding("Name", converter: FindConverter("ControlColorConv")));
                grid.Children.Add(nameLabel);

                var notesLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                    TextColor = Color.Black
                };
                Grid.SetRow(notesLabel, 1);
                notesLabel.SetBinding(Label.TextProperty,
                    new Binding("Notes", stringFormat: AppResources.LblFormatNotes));
                // Notes row stays in the layout but is hidden when IsNotesVisible is false,
                // leaving the name alone in the row.
                notesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNotesVisible"));
                grid.Children.Add(notesLabel);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("ItemSelectArrow.png"),
                    HeightRequest = 20,
                    Opacity = 0.3
                };
                Grid.SetColumn(arrowImage, 1);
                // Spanning both rows keeps the arrow beside the name and the notes together.
                Grid.SetRowSpan(arrowImage, 2);
                grid.Children.Add(arrowImage);

                return grid;
            });
        }

        /// <summary>
        /// Looks in the view's resources first, then the application's, so a local entry with the
        /// same key wins. Returns null when the key is missing in both or the value is not an
        /// IValueConverter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as IValueConverter;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;

            return null;
        }
    }
}
