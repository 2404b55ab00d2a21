using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InspectSubCatPage : ContentPage
	{
		public InspectSubCatPage ()
		{
			InitializeComponent ();
		}

		private DataTemplate CreateSubCategoryTemplate ()
		{
			return new DataTemplate (CreateSubCategoryRow);
		}

		private View CreateSubCategoryRow ()
		{
			var row = new Grid { Margin = new Thickness (0) };
			// The whole row opens details on tap; the yes, no, plus and minus images carry their
			// own recognizers for their own commands.
			AddTapCommand (row, "DetailsCommand");

			row.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			row.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (50, GridUnitType.Star) });
			row.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			row.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			row.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			// The second row is a fixed 1-unit strip that holds only the separator line.
			row.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1) });

			var yesImage = new Image {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = ByIdiom (35, 45)
			};
			yesImage.SetBinding (Image.SourceProperty, "YesSatusImg");
			// The yes/no images and the two counters share cells 0 and 3; IsCheckMark and
			// IsNumeric decide which pair shows, so an item meant for one mode should not have
			// both flags true or they overlap.
			yesImage.SetBinding (VisualElement.IsVisibleProperty, "IsCheckMark");
			AddTapCommand (yesImage, "YesCommand");
			row.Children.Add (yesImage, 0, 0);

			var safeCounter = CreateCounter ("SafeMinusImg", "SafeMinusCommand", "p", "SafeFontColor", "SafePlusImg", "SafePlusCommand", LayoutOptions.Start);
			row.Children.Add (safeCounter, 0, 0);

			var textStack = new StackLayout { Orientation = StackOrientation.Vertical };

			var nameLabel = new Label {
				MinimumWidthRequest = 100,
				Style = FindStyle ("ListViewRowLabelStyle"),
				HorizontalOptions = LayoutOptions.Start,
				FontSize = ByIdiom (12, 21)
			};
			nameLabel.SetBinding (Label.TextProperty, "name");
			nameLabel.SetBinding (VisualElement.BackgroundColorProperty, "backgroundColor");
			textStack.Children.Add (nameLabel);

			var instanceLabel = new Label {
				MinimumWidthRequest = 100,
				FontAttributes = FontAttributes.Bold,
				Style = FindStyle ("ListViewRowLabelStyle"),
				HorizontalOptions = LayoutOptions.Start,
				FontSize = ByIdiom (12, 20)
			};
			instanceLabel.SetBinding (Label.TextProperty, "instance");
			instanceLabel.SetBinding (VisualElement.BackgroundColorProperty, "backgroundColor");
			textStack.Children.Add (instanceLabel);

			row.Children.Add (textStack, 1, 0);

			var detailsImage = new Image {
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness (0, 5, 0, 0),
				HeightRequest = ByIdiom (26, 32)
			};
			detailsImage.SetBinding (Image.SourceProperty, "MoreDetailsImg");
			row.Children.Add (detailsImage, 2, 0);

			var noImage = new Image {
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = ByIdiom (35, 45)
			};
			noImage.SetBinding (Image.SourceProperty, "NoSatusImg");
			noImage.SetBinding (VisualElement.IsVisibleProperty, "IsCheckMark");
			AddTapCommand (noImage, "NoCommand");
			row.Children.Add (noImage, 3, 0);

			var unsafeCounter = CreateCounter ("UnSafeMinusImg", "UnSafeMinusCommand", "f", "UnSafeFontColor", "UnSafePlusImg", "UnSafePlusCommand", LayoutOptions.EndAndExpand);
			row.Children.Add (unsafeCounter, 3, 0);

			var separator = new Line {
				HeightRequest = 1,
				BackgroundColor = Color.Black,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow (separator, 1);
			// Spans all four columns so the line runs under the whole row.
			Grid.SetColumnSpan (separator, 4);
			row.Children.Add (separator);

			return row;
		}

		/// <summary>
		/// Builds a minus/count/plus strip shown only when the item is numeric; the path arguments
		/// name view-model properties, so the safe and unsafe counters differ only by these names.
		/// </summary>
		private StackLayout CreateCounter (string minusImagePath, string minusCommand, string countPath, string colorPath, string plusImagePath, string plusCommand, LayoutOptions horizontalOptions)
		{
			var counter = new StackLayout {
				Orientation = StackOrientation.Horizontal,
				HorizontalOptions = horizontalOptions,
				VerticalOptions = LayoutOptions.Start
			};
			counter.SetBinding (VisualElement.IsVisibleProperty, "IsNumeric");

			var minusImage = new Image {
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = ByIdiom (30, 45)
			};
			minusImage.SetBinding (Image.SourceProperty, minusImagePath);
			AddTapCommand (minusImage, minusCommand);
			counter.Children.Add (minusImage);

			var countLabel = new Label {
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
				HorizontalTextAlignment = TextAlignment.Center,
				HorizontalOptions = LayoutOptions.CenterAndExpand,
				VerticalOptions = LayoutOptions.Center,
				WidthRequest = 18
			};
			countLabel.SetBinding (Label.TextProperty, countPath);
			countLabel.SetBinding (Label.TextColorProperty, colorPath);
			counter.Children.Add (countLabel);

			var plusImage = new Image {
				HorizontalOptions = LayoutOptions.Start,
				HeightRequest = ByIdiom (30, 45)
			};
			plusImage.SetBinding (Image.SourceProperty, plusImagePath);
			AddTapCommand (plusImage, plusCommand);
			counter.Children.Add (plusImage);

			return counter;
		}

		private void AddTapCommand (View view, string commandName)
		{
			var tap = new TapGestureRecognizer ();
			// The command binds to the page's BindingContext, not the row's, so every row shares
			// the page view model's commands; the row's own context travels as the parameter
			// instead.
			tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext." + commandName, source: this));
			// "." passes the row's item (the view's BindingContext) as the parameter, so the
			// shared command knows which checklist item was tapped.
			tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			view.GestureRecognizers.Add (tap);
		}

		private Style FindStyle (string key)
		{
			// A key in the page's own Resources wins over the application-wide one; the indexer
			// below throws if the key is in neither.
			if (Resources != null && Resources.TryGetValue (key, out object value))
				return (Style) value;
			return (Style) Application.Current.Resources [key];
		}

		private static double ByIdiom (double phone, double tablet)
		{
			// OnIdiom converts implicitly to double; idioms other than Phone and Tablet get the
			// default 0.
			return new OnIdiom<double> { Phone = phone, Tablet = tablet };
		}
	}
}
