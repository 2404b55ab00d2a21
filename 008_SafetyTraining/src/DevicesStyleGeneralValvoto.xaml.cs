/*
 * Builds an app-wide resource dictionary in code, not markup: shared colors, a font family, named
 * Styles, two prebuilt header views and a converter, all stored under string keys.
 * InitializeComponent adds the entries in order. Values needed by several entries (primary color,
 * entry color, font, the header stack and image styles) are first held in locals so later entries
 * can reuse the same objects. Static helpers build the repeated button and entry styles.
 * CreateIdiom pairs phone and tablet values so that size setters follow the device idiom.
 * SharedInstance holds one dictionary, built when the type is first used.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Sri.Xamarin.Converters;

namespace SafetyTraining
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneralValvoto : ResourceDictionary
    {
        public DevicesStyleGeneralValvoto()
        {
            // Fills the dictionary by running every Add in InitializeComponent, so a new instance
            // is complete as soon as the constructor returns.
            InitializeComponent();
        }

        /// <summary>
        /// Static auto-property initializer, so a single instance is created when the type
        /// initializes and every caller of SharedInstance gets that same dictionary.
        /// </summary>
        public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

		private void InitializeComponent ()
		{
			var primary = Color.FromHex ("#4C84FC");
			var entryDefaultColor = Color.FromHex ("#20333C");
			// Converts the text "Arial" to a Font through the type converter and keeps only its
			// FontFamily string, which the label and entry styles then reuse.
			var primaryFont = ((Font)new FontTypeConverter ().ConvertFromInvariantString ("Arial")).FontFamily;

			// Keys must be unique within the dictionary: ResourceDictionary.Add throws if a key is
			// already present, so renaming or duplicating a key here can break construction.
			Add ("Primary", primary);
			Add ("EntryDefaultColor", entryDefaultColor);
			Add ("PrimaryFont", primaryFont);

			// Kept in a local because CreateHeaderTitleView applies this same Style object to its
			// stack; its background hex matches EntryDefaultColor.
			var headerStackLayout = new Style (typeof (StackLayout)) {
				Setters = {
					CreateSetter (VisualElement.BackgroundColorProperty, Color.FromHex ("#20333C")),
					CreateSetter (StackLayout.SpacingProperty, 0d)
				}
			};
			Add ("HeaderStackLayout", headerStackLayout);

			Add ("HeaderLabel", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, 20d),
					CreateSetter (View.HorizontalOptionsProperty, LayoutOptions.Center),
					CreateSetter (Label.TextColorProperty, Color.White),
					CreateSetter (Label.FontAttributesProperty, FontAttributes.Bold)
				}
			});

			// Also kept in a local for the header views: the image height is 55 on phones and 62
			// on tablets.
			var headerImage = new Style (typeof (Image)) {
				Setters = {
					CreateSetter (VisualElement.HeightRequestProperty, CreateIdiom (55d, 62d))
				}
			};
			Add ("HeaderImage", headerImage);

			// Arguments are phone width, tablet width, bordered, text color and background. For
			// example, Btn_Green_Small_Submit gets width 120 on a phone and 240 on a tablet, plus
			// a black 2-unit border.
			Add ("Btn_Green_Submit", CreateButtonStyle (240d, 420d, false, Color.White, primary));
			Add ("Btn_Red_Submit", CreateButtonStyle (240d, 420d, false, Color.White, Color.Red));
			Add ("Btn_Green_Small_Submit", CreateButtonStyle (120d, 240d, true, Color.White, primary));
			Add ("Btn_White_Submit", CreateButtonStyle (240d, 420d, true, Color.Black, Color.White));
			Add ("Btn_Yellow_Submit", CreateButtonStyle (240d, 420d, true, Color.Black, Color.Yellow));
			Add ("Btn_White_Small_Submit", CreateButtonStyle (120d, 240d, true, Color.Black, Color.White));

			// Both entries share the font and color. The search entry is 20 units narrower on each
			// idiom (220/400 against 240/420).
			Add ("Standard_Entry", CreateEntryStyle (240d, 420d, primaryFont, entryDefaultColor));
			Add ("Search_Entry", CreateEntryStyle (220d, 400d, primaryFont, entryDefaultColor));

			Add ("Standard_Label", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (VisualElement.WidthRequestProperty, CreateIdiom (240d, 420d)),
					CreateSetter (Label.FontSizeProperty, CreateIdiom (18d, 25d)),
					CreateSetter (Label.TextColorProperty, Color.Black),
					CreateSetter (Label.FontAttributesProperty, FontAttributes.Bold),
					CreateSetter (Label.FontFamilyProperty, primaryFont),
					CreateSetter (View.HorizontalOptionsProperty, LayoutOptions.Center),
					CreateSetter (Label.HorizontalTextAlignmentProperty, TextAlignment.Start)
				}
			});

			Add ("Label_Link", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, CreateIdiom (18d, 25d))
				}
			});

			Add ("ListViewHeaderGridStyle", new Style (typeof (Grid)) {
				Setters = {
					CreateSetter (VisualElement.BackgroundColorProperty, Color.FromHex ("#C5C1C6")),
					CreateSetter (Grid.RowSpacingProperty, 0d)
				}
			});

			Add ("ListViewHeaderLabelStyle", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, Device.GetNamedSize (NamedSize.Medium, typeof (Label))),
					CreateSetter (Label.TextColorProperty, Color.Black),
					CreateSetter (Label.FontAttributesProperty, FontAttributes.Bold),
					CreateSetter (View.VerticalOptionsProperty, LayoutOptions.Center),
					CreateSetter (View.MarginProperty, new Thickness (0d))
				}
			});

			Add ("ListViewRowLabelStyle", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, Device.GetNamedSize (NamedSize.Medium, typeof (Label))),
					CreateSetter (Label.TextColorProperty, Color.Black),
					CreateSetter (View.VerticalOptionsProperty, LayoutOptions.Center),
					CreateSetter (View.MarginProperty, new Thickness (0d))
				}
			});

			// A 30 by 30 bordered frame with no padding; unlike QuestionStatusFrameStyle, it sets
			// no corner radius.
			Add ("ListViewRowFrameStyle", new Style (typeof (Frame)) {
				Setters = {
					CreateSetter (Frame.BorderColorProperty, Color.Black),
					CreateSetter (Layout.PaddingProperty, new Thickness (0d)),
					CreateSetter (VisualElement.WidthRequestProperty, 30d),
					CreateSetter (VisualElement.HeightRequestProperty, 30d),
					CreateSetter (View.VerticalOptionsProperty, LayoutOptions.Center)
				}
			});

			Add ("LargeInfoLabelStyle", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, Device.GetNamedSize (NamedSize.Large, typeof (Label))),
					CreateSetter (Label.TextColorProperty, Color.Black),
					CreateSetter (Label.FontAttributesProperty, FontAttributes.Bold)
				}
			});

			Add ("MediumInfoLabelStyle", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, Device.GetNamedSize (NamedSize.Medium, typeof (Label))),
					CreateSetter (Label.TextColorProperty, Color.Black)
				}
			});

			Add ("GreenActivityIndicatorStyle", new Style (typeof (ActivityIndicator)) {
				Setters = {
					CreateSetter (View.HorizontalOptionsProperty, LayoutOptions.Center),
					CreateSetter (View.VerticalOptionsProperty, LayoutOptions.Center),
					CreateSetter (ActivityIndicator.ColorProperty, primary)
				}
			});

			// Each call builds its own view tree around the named image file, sharing the header
			// stack and image styles defined above.
			Add ("HeaderTitleViewGrid", CreateHeaderTitleView ("valvoto_training_app_old.png", headerStackLayout, headerImage));
			Add ("HeaderTitleViewGridOffline", CreateHeaderTitleView ("valvoto_training_app_offline_Old.png", headerStackLayout, headerImage));

			// Registers a converter instance under the key hexToColor, for bindings to look up by
			// that name.
			Add ("hexToColor", new HexStringToColorConverter ());

			Add ("QuestionStatusFrameStyle", new Style (typeof (Frame)) {
				Setters = {
					CreateSetter (VisualElement.HeightRequestProperty, 30d),
					CreateSetter (VisualElement.WidthRequestProperty, 30d),
					CreateSetter (Frame.CornerRadiusProperty, 15f),
					CreateSetter (Layout.PaddingProperty, new Thickness (0d)),
					CreateSetter (Frame.BorderColorProperty, Color.Black),
					CreateSetter (View.HorizontalOptionsProperty, LayoutOptions.End),
					CreateSetter (View.VerticalOptionsProperty, LayoutOptions.Center),
					CreateSetter (View.MarginProperty, new Thickness (0d, 3d, 3d, 0d))
				}
			});

			Add ("ControlHeaderLabelStyle", new Style (typeof (Label)) {
				Setters = {
					CreateSetter (Label.FontSizeProperty, CreateIdiom (18d, 25d)),
					CreateSetter (Label.TextColorProperty, entryDefaultColor),
					CreateSetter (Label.FontAttributesProperty, FontAttributes.Bold),
					CreateSetter (Label.FontFamilyProperty, primaryFont),
					CreateSetter (VisualElement.BackgroundColorProperty, Color.Transparent)
				}
			});
		}

		private static Style CreateButtonStyle (double phoneWidth, double tabletWidth, bool bordered, Color textColor, Color backgroundColor)
		{
			var style = new Style (typeof (Button));
			// Height is 50 on phones and 60 on tablets for every button style. Width comes from
			// the caller's pair.
			style.Setters.Add (CreateSetter (VisualElement.HeightRequestProperty, CreateIdiom (50d, 60d)));
			style.Setters.Add (CreateSetter (VisualElement.WidthRequestProperty, CreateIdiom (phoneWidth, tabletWidth)));
			style.Setters.Add (CreateSetter (Button.CornerRadiusProperty, CreateIdiom (20, 40)));
			style.Setters.Add (CreateSetter (Button.FontSizeProperty, CreateIdiom (16d, 24d)));
			// The black 2-unit border is added only for bordered styles. The filled green and red
			// buttons get none.
			if (bordered) {
				style.Setters.Add (CreateSetter (Button.BorderColorProperty, Color.Black));
				style.Setters.Add (CreateSetter (Button.BorderWidthProperty, 2d));
			}
			// 10 units on the left, top and right and none below, so stacked buttons are spaced
			// only by the top margins.
			style.Setters.Add (CreateSetter (View.MarginProperty, new Thickness (10d, 10d, 10d, 0d)));
			style.Setters.Add (CreateSetter (Button.CornerRadiusProperty, 20));
			style.Setters.Add (CreateSetter (Button.FontAttributesProperty, FontAttributes.Bold));
			style.Setters.Add (CreateSetter (View.HorizontalOptionsProperty, LayoutOptions.Center));
			style.Setters.Add (CreateSetter (Button.TextColorProperty, textColor));
			style.Setters.Add (CreateSetter (VisualElement.BackgroundColorProperty, backgroundColor));
			return style;
		}

		/// <summary>
		/// textColor sets Entry.TextColor. Height, font size, text keyboard and centering are the
		/// same for every entry style built here.
		/// </summary>
		private static Style CreateEntryStyle (double phoneWidth, double tabletWidth, string primaryFont, Color textColor)
		{
			return new Style (typeof (Entry)) {
				Setters = {
					CreateSetter (VisualElement.HeightRequestProperty, CreateIdiom (50d, 60d)),
					CreateSetter (VisualElement.WidthRequestProperty, CreateIdiom (phoneWidth, tabletWidth)),
					CreateSetter (Entry.FontSizeProperty, CreateIdiom (18d, 25d)),
					CreateSetter (Entry.FontAttributesProperty, FontAttributes.None),
					CreateSetter (Entry.FontFamilyProperty, primaryFont),
					CreateSetter (Entry.TextColorProperty, textColor),
					CreateSetter (InputView.KeyboardProperty, Keyboard.Text),
					CreateSetter (View.HorizontalOptionsProperty, LayoutOptions.Center)
				}
			};
		}

		/// <summary>
		/// Returns a ContentView around a one-row grid. Column 0 has zero width, column 1 takes the
		/// star share and holds the image stack, and column 2 is fixed at 120 on iOS and 65 on
		/// Android. On other platforms column 2 is also star, so columns 1 and 2 split the
		/// remaining width equally.
		/// </summary>
		private static ContentView CreateHeaderTitleView (string imageFile, Style stackStyle, Style imageStyle)
		{
			var grid = new Grid {
				Padding = new Thickness (0d, 0d, 0d, 0d)
			};
			grid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = new GridLength (0d) });
			grid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			grid.ColumnDefinitions.Add (new ColumnDefinition {
				Width = Device.RuntimePlatform == Device.iOS ? new GridLength (120d)
					: Device.RuntimePlatform == Device.Android ? new GridLength (65d)
					: GridLength.Star
			});

			var stack = new StackLayout {
				Orientation = StackOrientation.Vertical,
				Spacing = 0d,
				Padding = Device.RuntimePlatform == Device.iOS ? new Thickness (0d, 0d, 0d, 10d) : new Thickness (0d, 0d, 0d, 0d),
				Style = stackStyle
			};
			// Places the stack in the star column. Column 0 is zero width and column 2 stays
			// empty.
			Grid.SetRow (stack, 0);
			Grid.SetColumn (stack, 1);

			var image = new Image {
				Source = ImageSource.FromFile (imageFile),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Style = imageStyle
			};

			stack.Children.Add (image);
			grid.Children.Add (stack);

			// A new grid and image are created per call, so each header resource has its own view
			// instances.
			return new ContentView { Content = grid };
		}

		private static Setter CreateSetter (BindableProperty property, object value)
		{
			return new Setter { Property = property, Value = value };
		}

		/// <summary>
		/// The Setter holds the OnIdiom object itself, and the phone or tablet value is chosen when
		/// the style is applied. Only Phone and Tablet are set here, so other idioms get no
		/// explicit value.
		/// </summary>
		private static OnIdiom<T> CreateIdiom<T> (T phone, T tablet)
		{
			return new OnIdiom<T> { Phone = phone, Tablet = tablet };
		}
    }
}
