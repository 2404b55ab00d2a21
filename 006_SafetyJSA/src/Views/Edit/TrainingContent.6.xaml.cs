using Xamarin.Forms;


namespace SafetyJSA.Views.Edit {

	public partial class TrainingContent : ContentView {

		/// <summary>
		/// Builds one list row; name and description bind to "Name" and "Description" on whatever
		/// object becomes the row's BindingContext, so every row needs those properties.
		/// </summary>
		private static View CreateTrainingItem () {
			var grid = new Grid {
				BackgroundColor = Color.LightGray,
				Padding = new Thickness (5.0),
				MinimumHeightRequest = 30.0
			};
			// The two star columns split the leftover width evenly between name and description;
			// the arrow column is sized to its image first.
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });

			var nameLabel = new Label {
				TextColor = Color.Black,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
				MaxLines = 3,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			nameLabel.SetBinding (Label.TextProperty, "Name");
			// No column set, so the name stays in column 0.
			grid.Children.Add (nameLabel);

			var descriptionLabel = new Label {
				TextColor = Color.Black,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
				MaxLines = 3,
				LineBreakMode = LineBreakMode.TailTruncation
			};
			Grid.SetColumn (descriptionLabel, 1);
			descriptionLabel.SetBinding (Label.TextProperty, "Description");
			grid.Children.Add (descriptionLabel);

			var arrow = new Image {
				Source = ImageSource.FromFile ("ItemSelectArrow.png"),
				HeightRequest = 20.0,
				Opacity = 0.3
			};
			Grid.SetColumn (arrow, 2);
			grid.Children.Add (arrow);

			return grid;
		}
	}
}
