using SafetyTraining.ViewModels;
using SafetyTraining.Helpers;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
namespace SafetyTraining.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CreateNewMeetingPage : ContentPage
	{
		// Row template for the selection lists, on a lightly shaded background.
		private static DataTemplate ShadedSelectionItemTemplate
		{
			// Each read builds a new template; none is cached.
			get { return CreateSelectionItemTemplate(Color.WhiteSmoke); }
		}

		// Row template for the selection lists, on a white background.
		private static DataTemplate PlainSelectionItemTemplate
		{
			get { return CreateSelectionItemTemplate(Color.White); }
		}

		private static DataTemplate CreateSelectionItemTemplate(Color backgroundColor)
		{
			// Runs once per row created, so rows never share views.
			return new DataTemplate(() =>
			{
				var grid = new Grid { BackgroundColor = backgroundColor };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				// The name takes column 0's leftover width; the arrow's Auto column sizes to the
				// image.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var nameLabel = new Label
				{
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				// Items need a Name property, or the label stays blank.
				nameLabel.SetBinding(Label.TextProperty, "Name");
				grid.Children.Add(nameLabel);

				var arrowImage = new Image
				{
					Source = "ItemSelectArrow.png",
					HeightRequest = 30d,
					Opacity = 0.5,
					Margin = new Thickness(0d, 0d, 10d, 0d)
				};
				Grid.SetColumn(arrowImage, 1);
				grid.Children.Add(arrowImage);

				return new ViewCell { View = grid };
			});
		}
	}
}
