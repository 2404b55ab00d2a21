/*
 * Builds, entirely in code, a page that lists an inspection's sub-categories above a multiline
 * comment box and a row of update and cancel buttons. InitializeComponent sets an
 * InspectSubCatViewModel as the binding context before anything else, so every relative binding
 * created afterwards resolves against it. CreateSubCategoryRow builds each list row. Taps in a row
 * go through AddTapCommand to commands on the page's view model, with the row's own item passed as
 * the parameter. Styles, colors and views come from resource dictionaries.
 */
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using SafetyInspection.Helpers;
using SafetyInspection.Models;
using SafetyInspection.ViewModels;
using Sri.Xamarin.Behaviors;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using Rectangle = Xamarin.Forms.Rectangle;

namespace SafetyInspection.Views
{
    public partial class InspectSubCatPage : ContentPage
    {
        public InspectSubCatPage()
        {
            // Hides the navigation bar, since the Shell title view set below replaces it.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        /// <summary>
        /// Lays out five grid rows from top to bottom: title, unchecked-items note, a Yes/Item/No
        /// header, the scrolling list with the comment box, and the buttons. Tapping the Yes or No
        /// header label runs YesAllCommand or NoAllCommand. The comment box binds two-way to
        /// Comment and is capped at 5000 characters.
        /// </summary>
        private void InitializeComponent()
        {
            BindingContext = new InspectSubCatViewModel();

            Shell.SetTitleView(this, new ContentView { Content = GetResource<View>("HeaderTitleGridForSubPages") });

            var backButtonBehavior = new BackButtonBehavior { CommandParameter = BackNavigationSource.ShellNavigation };
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackButtonCommand");
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            Behaviors.Add(CreateCommandBehavior("Appearing", "PageAppearingCommand"));
            Behaviors.Add(CreateCommandBehavior("Disappearing", "PageDisappearingCommand"));

            var waitLayout = new Sri.Xamarin.Controls.WaitIndicatingLayout
            {
                MessageColor = GetResource<Color>("Primary"),
                ActivityIndicatorColor = GetResource<Color>("Primary")
            };
            waitLayout.SetBinding(Sri.Xamarin.Controls.WaitIndicatingLayout.IsBusyProperty, "IsBusy");
            waitLayout.SetBinding(Sri.Xamarin.Controls.WaitIndicatingLayout.BusyMessageProperty, Translate("PleaseWait"));

            var mainGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            // Row 3, the scroll view, takes the height left, so a long list scrolls above the buttons.
            for (int row = 0; row < 5; row++)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = row == 3 ? GridLength.Star : GridLength.Auto });
            }

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                TextDecorations = TextDecorations.None,
                Style = GetResource<Style>("Standard_Label"),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
            titleLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetRow(titleLabel, 0);
            mainGrid.Children.Add(titleLabel);

            var uncheckedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Red,
                TextDecorations = TextDecorations.None,
                Style = GetResource<Style>("Standard_Label"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            uncheckedLabel.SetBinding(Label.TextProperty, Translate("LblUncheckedItems"));
            Grid.SetRow(uncheckedLabel, 1);
            mainGrid.Children.Add(uncheckedLabel);

            var headerGrid = new Grid
            {
                Style = GetResource<Style>("ListViewHeaderGridStyle"),
                RowSpacing = 0
            };
            Grid.SetRow(headerGrid, 2);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

            var separator = new Line
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            headerGrid.Children.Add(separator);

            var yesLabel = new Label
            {
                Margin = new Thickness(12, 0, 0, 0),
                Style = GetResource<Style>("ListViewHeaderLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start
            };
            yesLabel.SetBinding(Label.TextProperty, Translate("LblYes"));
            Grid.SetRow(yesLabel, 1);
            Grid.SetColumn(yesLabel, 0);
            var yesTap = new TapGestureRecognizer();
            yesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.YesAllCommand", source: this));
            yesLabel.GestureRecognizers.Add(yesTap);
            headerGrid.Children.Add(yesLabel);

            var itemLabel = new Label
            {
                Style = GetResource<Style>("ListViewHeaderLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center
            };
            itemLabel.SetBinding(Label.TextProperty, Translate("LblInspectionItem"));
            Grid.SetRow(itemLabel, 1);
            Grid.SetColumn(itemLabel, 1);
            headerGrid.Children.Add(itemLabel);

            var noLabel = new Label
            {
                Margin = new Thickness(0, 0, 12, 0),
                Style = GetResource<Style>("ListViewHeaderLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.End
            };
            noLabel.SetBinding(Label.TextProperty, Translate("LblNo"));
            Grid.SetRow(noLabel, 1);
            Grid.SetColumn(noLabel, 2);
            var noTap = new TapGestureRecognizer();
            noTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NoAllCommand", source: this));
            noLabel.GestureRecognizers.Add(noTap);
            headerGrid.Children.Add(noLabel);

            mainGrid.Children.Add(headerGrid);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Orientation = ScrollOrientation.Vertical,
                Padding = new Thickness(5)
            };
            Grid.SetRow(scrollView, 3);

            var contentGrid = new Grid { Margin = new Thickness(0) };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var subCategoriesLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(subCategoriesLayout, 0);
            subCategoriesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SubCategories");
            BindableLayout.SetItemTemplate(subCategoriesLayout, new DataTemplate(CreateSubCategoryRow));
            contentGrid.Children.Add(subCategoriesLayout);

            var commentBox = new Sri.Xamarin.Controls.TextBox();
            Grid.SetRow(commentBox, 1);
            commentBox.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Comment", BindingMode.TwoWay);
            commentBox.SetValue(Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
            commentBox.SetBinding(Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblCategoryComments"));
            commentBox.SetValue(Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
            commentBox.SetValue(Sri.Xamarin.Controls.TextBox.KeyboardLayoutProperty, Keyboard.Text);
            contentGrid.Children.Add(commentBox);

            scrollView.Content = contentGrid;
            mainGrid.Children.Add(scrollView);

            var buttonGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 10),
                Margin = new Thickness(0, 0, 0, 10)
            };
            Grid.SetRow(buttonGrid, 4);
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            var updateButton = new Button { Style = GetResource<Style>("Btn_Green_Submit") };
            Grid.SetRow(updateButton, 0);
            Grid.SetColumn(updateButton, 0);
            updateButton.SetBinding(Button.CommandProperty, "UpdatCommand");
            updateButton.SetBinding(Button.TextProperty, Translate("BtnUpdate"));
            buttonGrid.Children.Add(updateButton);

            var cancelButton = new Button { Style = GetResource<Style>("Btn_White_Submit") };
            Grid.SetRow(cancelButton, 0);
            Grid.SetColumn(cancelButton, 1);
            cancelButton.SetBinding(Button.CommandProperty, "CancelInspectionCommand");
            cancelButton.SetBinding(Button.TextProperty, Translate("BtnCancel"));
            buttonGrid.Children.Add(cancelButton);

            mainGrid.Children.Add(buttonGrid);

            waitLayout.Children.Add(mainGrid);
            Content = waitLayout;
        }

        /// <summary>
        /// Each Appearing or Disappearing event fires an InvokeCommandAction. The action's command
        /// path resolves against the page's binding context, which lets the view model react to
        /// page lifecycle changes.
        /// </summary>
        private static EventHandlerBehavior CreateCommandBehavior(string eventName, string commandPath)
        {
            var behavior = new EventHandlerBehavior();
            behavior.SetValue(EventHandlerBehavior.EventNameProperty, eventName);
            var action = new InvokeCommandAction();
            action.SetBinding(InvokeCommandAction.CommandProperty, commandPath);
            ((Collection<IAction>)behavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(action);
            return behavior;
        }

        /// <summary>
        /// Calls the translate markup extension directly, with no service provider, and returns its
        /// binding so that label and button text follow the translated value for the given key.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // The cast fails when the key is absent from the application resources or holds a
            // value of another type.
            return (T)Application.Current.Resources[key];
        }

		private DataTemplate CreateSubCategoryTemplate ()
		{
			return new DataTemplate (CreateSubCategoryRow);
		}

		/// <summary>
		/// Each row has four columns over two rows. The second row is one unit high and holds a
		/// separator spanning all four columns. Column 0 holds both the yes image and the safe
		/// counter, and column 3 holds both the no image and the unsafe counter. The item's
		/// IsCheckMark and IsNumeric values decide which control in each pair is visible.
		/// </summary>
		private View CreateSubCategoryRow ()
		{
			var row = new Grid { Margin = new Thickness (0) };
			// Tapping anywhere on the row runs DetailsCommand. The yes and no images and the
			// counter buttons carry their own recognizers for their own commands.
			AddTapCommand (row, "DetailsCommand");

			row.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			row.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (50, GridUnitType.Star) });
			row.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			row.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Auto });
			row.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			row.RowDefinitions.Add (new RowDefinition { Height = new GridLength (1) });

			var yesImage = new Image {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Start,
				HeightRequest = ByIdiom (35, 45)
			};
			yesImage.SetBinding (Image.SourceProperty, "YesSatusImg");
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
			Grid.SetColumnSpan (separator, 4);
			row.Children.Add (separator);

			return row;
		}

		/// <summary>
		/// Returns a horizontal minus image, count label and plus image, shown only when the item's
		/// IsNumeric is true. Binding the count's color to an item path lets each row tint its
		/// count on its own.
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
			// The command binding's source is the page, so "BindingContext." reaches the page's
			// view model rather than the row item. The "." parameter binding passes the row's
			// item, which lets one view-model command serve every row.
			tap.SetBinding (TapGestureRecognizer.CommandProperty, new Binding ("BindingContext." + commandName, source: this));
			tap.SetBinding (TapGestureRecognizer.CommandParameterProperty, new Binding ("."));
			view.GestureRecognizers.Add (tap);
		}

		private Style FindStyle (string key)
		{
			// Looks in the page's own resources first and falls back to the application resources,
			// which fails if the key exists in neither.
			if (Resources != null && Resources.TryGetValue (key, out object value))
				return (Style) value;
			return (Style) Application.Current.Resources [key];
		}

		private static double ByIdiom (double phone, double tablet)
		{
			// OnIdiom converts implicitly to double, so ByIdiom(35, 45) gives 35 on a phone and 45
			// on a tablet.
			return new OnIdiom<double> { Phone = phone, Tablet = tablet };
		}
    }
}
