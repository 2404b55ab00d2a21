using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA.Views.Edit
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingContent : ContentView
    {
        public TrainingContent()
        {
            InitializeComponent();
        }

        private DataTemplate CreatePhotoItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    BackgroundColor = Color.LightGray,
                    Padding = new Thickness(5)
                };

                var tap = new TapGestureRecognizer();
                // The command lives on this view's BindingContext, not on the row item, so the
                // binding source is this view; each row's own BindingContext is its photo item.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.TrainingViewModel.EditPhotoCommand", source: this));
                // "." passes the whole photo item, not one property, to EditPhotoCommand.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                grid.GestureRecognizers.Add(tap);

                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                // The Star row takes the height left over, so with the task hidden the description
                // fills the row beside the thumbnail.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var photo = new Image
                {
                    WidthRequest = 80,
                    HeightRequest = 60
                };
                photo.SetBinding(Image.SourceProperty, new Binding("File"));
                // The thumbnail spans both rows so the description and optional task line stack
                // beside it.
                Grid.SetRowSpan(photo, 2);
                grid.Children.Add(photo);

                var description = new Label
                {
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                description.SetBinding(Label.TextProperty, new Binding("Description"));
                Grid.SetColumn(description, 1);
                grid.Children.Add(description);

                var task = new Label
                {
                    TextColor = Color.Black,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label))
                };
                task.SetBinding(Label.TextProperty, new Binding("Task", stringFormat: "{0}"));
                // If the converter is not found at template creation, the binding runs without one
                // and visibility is not driven by Task.
                task.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Task", converter: FindConverter("StringVisConverter")));
                Grid.SetColumn(task, 1);
                Grid.SetRow(task, 1);
                grid.Children.Add(task);

                var arrow = new Image
                {
                    Source = ImageSource.FromFile("ItemSelectArrow.png"),
                    HeightRequest = 20,
                    Opacity = 0.3
                };
                Grid.SetColumn(arrow, 2);
                Grid.SetRowSpan(arrow, 2);
                grid.Children.Add(arrow);

                return grid;
            });
        }

        /// <summary>
        /// Walks from this view up through its parents, then the application, returning the first
        /// resource with the key; a match that is not a converter yields null without searching
        /// further.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            Element element = this;
            while (element != null)
            {
                if (element is VisualElement visual && visual.Resources != null
                    && visual.Resources.TryGetValue(key, out var value))
                {
                    return value as IValueConverter;
                }
                // Parent is null until the view is attached, so before then only this view's own
                // resources are searched.
                element = element.Parent;
            }

            if (Application.Current?.Resources != null
                && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as IValueConverter;
            }

            return null;
        }
    }
}
