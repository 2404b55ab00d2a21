/*
 * Builds a shared Xamarin.Forms resource dictionary in code. It holds brand colours and a font
 * name, keyed styles for buttons, entries, labels, frames, grids and an activity indicator, two
 * prebuilt header views and a value converter. Everything is filled in one pass: the constructor
 * calls the private InitializeComponent, which adds each entry in turn with Add. Later styles read
 * earlier entries back through the indexer, so the base entries at the top must stay ahead of
 * every style that reads them. Pages can use the static SharedInstance or build their own copy
 * with new, and each instance holds its own style and view objects.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary {
        /// <summary>
        /// SharedInstance is created once, when the class's statics are initialized, and is then
        /// returned on every access. It is a separate object from any dictionary made with new, so
        /// changes to one do not show in the other.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
        /// <summary>
        /// The constructor only fills the dictionary, so a new instance is fully populated as soon
        /// as it returns.
        /// </summary>
        public DevicesStyleGeneral() {
            InitializeComponent();
        }

        /// <summary>
        /// Adds every entry under an explicit key. Add on a ResourceDictionary rejects a key that
        /// is already present, so each key here must be unique and this method can run only once
        /// per instance. Because each style is added under a key rather than as an implicit style,
        /// it applies only to elements that name that key, not to every element of its target type.
        /// </summary>
        private void InitializeComponent () {
            // The brand green, read back as this["Primary"] by the green button styles and the
            // activity indicator. Those reads copy the colour into their setters at build time, so
            // replacing this entry later does not recolour them.
            this.Add("Primary", (Color.FromHex("#0A9C4A")));
            // Black text colour shared by the entry styles and ControlHeaderLabelStyle. Like
            // Primary, it must be added before the styles that read it, or their indexer lookup
            // finds no entry.
            this.Add("EntryDefaultColor", (Color.FromRgb(0,0,0)));
            // The font family's name, read by the entry, Standard_Label and ControlHeaderLabelStyle
            // setters through this["PrimaryFont"].
            this.Add("PrimaryFont", (Font.OfSize("Arial", NamedSize.Default).FontFamily));
            
            // A dark grey band with no spacing between children. The two header views below use it
            // as the Style of their StackLayout through this local variable rather than through a
            // dictionary lookup.
            var HeaderStackLayout = new Style(typeof(StackLayout)) {
                Setters = {
                    new Setter { Property = StackLayout.BackgroundColorProperty, Value=Color.FromHex("#4a4a4a")  },
                    new Setter { Property = StackLayout.SpacingProperty, Value= 0 }

                }
            };
            this.Add("HeaderStackLayout", HeaderStackLayout);

            // White, bold, 20-point title text centred horizontally. Both header views also apply
            // it directly through the local variable.
            Style HeaderLabel = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value= 20d },
                    new Setter { Property = Label.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = (FontAttributes.Bold) }

                }
            };
            this.Add("HeaderLabel", HeaderLabel);

            // Only the height is styled: 17 on a phone and 25 on a tablet. Both header logos use
            // this style.
            Style HeaderImage = new Style(typeof(Image)) {
                Setters = {
                    new Setter { Property = Image.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 17, Tablet = 25 } }
                }
            };
            this.Add("HeaderImage", HeaderImage);

            // Full-width primary action button. An OnIdiom value resolves to its Phone or Tablet
            // figure on the running device, so this button is 240 by 50 on a phone and 420 by 60
            // on a tablet. Thickness(10, 10, 10, 0) gives a margin of 10 on the left, top and
            // right and none below. The background is the colour stored under Primary.
            Style Btn_Green_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty,  Value = (Color.White) },
                    new Setter { Property = Button.BackgroundColorProperty, Value=(this["Primary"])}
                }
            };
            this.Add("Btn_Green_Submit", Btn_Green_Submit);

            // Same sizes, margin, text colour and layout as Btn_Green_Submit. Only the background
            // differs: a fixed red instead of the Primary entry.
            Style Btn_Red_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = Button.BackgroundColorProperty, Value=Color.Red }

                }
            };
            this.Add("Btn_Red_Submit", Btn_Red_Submit);

            // Half the width of the full buttons: 120 on a phone and 240 on a tablet. Unlike
            // Btn_Green_Submit, it adds a 2-unit black border around white text on the Primary
            // green.
            Style Btn_Green_Small_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = Button.BackgroundColorProperty, Value=this["Primary"]}

                }
            };
            this.Add("Btn_Green_Small_Submit", Btn_Green_Small_Submit);

            // Full-width white button with black text and a 2-unit black border. Its sizes, margin
            // and font match Btn_Green_Submit.
            Style Btn_White_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BackgroundColorProperty, Value=Color.White }

                }
            };
            this.Add("Btn_White_Submit", Btn_White_Submit);

            // The narrowest button: 100 wide on a phone and 140 on a tablet. Its text is also
            // smaller, 14 and 18 against the 16 and 24 of the other button styles. Height, border
            // and colours match Btn_White_Submit.
            Style Btn_White_Smaller_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 100, Tablet = 140 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 14, Tablet = 18 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BackgroundColorProperty, Value=Color.White }

                }
            };
            this.Add("Btn_White_Smaller_Submit", Btn_White_Smaller_Submit);

            // Full-width button with black text and a black border on yellow. All other setters
            // are the same as in Btn_White_Submit.
            Style Btn_Yellow_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BackgroundColorProperty, Value=Color.Yellow }

                }
            };
            this.Add("Btn_Yellow_Submit", Btn_Yellow_Submit);

            // White counterpart of Btn_Green_Small_Submit, with the same 120/240 width and black
            // text on a white background.
            Style Btn_White_Small_Submit = new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = Button.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Button.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = Button.MarginProperty, Value = new Thickness(10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value= 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value=FontAttributes.Bold },
                    new Setter { Property = Button.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BackgroundColorProperty, Value=Color.White }

                }
            };
            this.Add("Btn_White_Small_Submit", Btn_White_Small_Submit);

            // Text-input style at the same 240/420 width as the full-width buttons. The font
            // family and text colour are the values read from PrimaryFont and EntryDefaultColor,
            // and Keyboard.Text selects the general text keyboard.
            Style Standard_Entry = new Style(typeof(Entry)) {
                Setters = {
                    new Setter { Property = Entry.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Entry.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = (FontAttributes.None) },
                    new Setter { Property = Entry.FontFamilyProperty, Value = (this["PrimaryFont"]) },
                    new Setter { Property = Entry.TextColorProperty, Value = (this["EntryDefaultColor"]) },
                    new Setter { Property = Entry.KeyboardProperty, Value=(Keyboard.Text) },
                    new Setter { Property = Entry.HorizontalOptionsProperty, Value= LayoutOptions.Center },
                }
            };
            this.Add("Standard_Entry", Standard_Entry);


            // Identical to Standard_Entry except that it is 20 units narrower: 220 on a phone and
            // 400 on a tablet.
            Style Search_Entry = new Style(typeof(Entry)) {
                Setters = {
                    new Setter { Property = Entry.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = Entry.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 220, Tablet = 400 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value=FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value=(this["PrimaryFont"]) },
                    new Setter { Property = Entry.TextColorProperty, Value=(this["EntryDefaultColor"]) },
                    new Setter { Property = Entry.KeyboardProperty, Value = (Keyboard.Text) },
                    new Setter { Property = Entry.HorizontalOptionsProperty, Value = LayoutOptions.Center },


                }
            };
            this.Add("Search_Entry", Search_Entry);

            // Bold black label with the same 240/420 width as Standard_Entry. HorizontalOptions
            // centres the label's box, while HorizontalTextAlignment Start keeps the text at the
            // start edge inside that box. A label above a centred entry of equal width therefore
            // starts its text at the entry's left edge.
            Style Standard_Label = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value=Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value=(this["PrimaryFont"]) },
                    new Setter { Property = Label.HorizontalOptionsProperty, Value= LayoutOptions.Center},
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value= TextAlignment.Start },
                }
            };
            this.Add("Standard_Label", Standard_Label);

            // Sets only the font size (18 on a phone, 25 on a tablet) and leaves colour, weight
            // and any decoration to the label itself.
            Style Label_Link = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                }
            };
            this.Add("Label_Link", Label_Link);

            // Light grey background with zero row spacing, so the rows of a header grid touch
            // without gaps.
            Style ListViewHeaderGridStyle = new Style(typeof(Grid)) {
                Setters = {
                    new Setter { Property = Grid.BackgroundColorProperty, Value=Color.FromHex("#C5C1C6")},
                    new Setter { Property = Grid.RowSpacingProperty, Value = 0 },
                }
            };
            this.Add("ListViewHeaderGridStyle", ListViewHeaderGridStyle);

            // Device.GetNamedSize is evaluated once, while the dictionary is built, so the setter
            // holds a fixed number. The vertical-options and margin setters name View properties,
            // which Label inherits, so they apply to labels using this style.
            var ListViewHeaderLabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value=Device.GetNamedSize(NamedSize.Medium, typeof(Label))},
                    new Setter { Property = Label.TextColorProperty, Value=Color.Black},
                    new Setter { Property = Label.FontAttributesProperty, Value=FontAttributes.Bold},
                    new Setter { Property = View.VerticalOptionsProperty, Value=(LayoutOptions.Center)},
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0)},
                }
            };
            this.Add("ListViewHeaderLabelStyle", ListViewHeaderLabelStyle);

            // The header label style without the bold weight, giving normal-weight row text at the
            // same medium size.
            var ListViewRowLabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value=Device.GetNamedSize(NamedSize.Medium, typeof(Label))},
                    new Setter { Property = Label.TextColorProperty, Value=Color.Black},
                    new Setter { Property = View.VerticalOptionsProperty, Value=(LayoutOptions.Center)},
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0)},
                }
            };
            this.Add("ListViewRowLabelStyle", ListViewRowLabelStyle);

            // Square 30 by 30 box with a black border and no padding, centred vertically in its
            // row.
            Style ListViewRowFrameStyle = new Style(typeof(Frame)) {
                Setters = {
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black},
                    new Setter { Property = Frame.PaddingProperty, Value = new Thickness(0)},
                    new Setter { Property = Frame.WidthRequestProperty, Value = (30) },
                    new Setter { Property = Frame.HeightRequestProperty,Value = (30)},
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                }
            };
            this.Add("ListViewRowFrameStyle", ListViewRowFrameStyle);

            // Black, bold text at the Large named size. As with the list styles, the size is fixed
            // when the dictionary is built.
            Style LargeInfoLabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label))},
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black},
                    new Setter { Property = Label.FontAttributesProperty, Value=FontAttributes.Bold},
                }
            };
            this.Add("LargeInfoLabelStyle", LargeInfoLabelStyle);

            // Medium, non-bold counterpart of LargeInfoLabelStyle.
            Style MediumInfoLabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label))},
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black},
                }
            };
            this.Add("MediumInfoLabelStyle", MediumInfoLabelStyle);

            // Centres the indicator in both directions and colours it with the Primary entry read
            // at build time, the same green as the green buttons.
            Style GreenActivityIndicatorStyle = new Style(typeof(ActivityIndicator)) {
                Setters = {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter { Property=ActivityIndicator.ColorProperty, Value=(this["Primary"])},
                }
            };
            this.Add("GreenActivityIndicatorStyle", GreenActivityIndicatorStyle);


            // A complete header view, not a template: the dictionary holds this one ContentView
            // object, so every lookup of this key on the same instance returns the same view. Its
            // grid has one Auto-height row and three columns: a zero-width first column, a star
            // column holding the content, and a right column of 120 on iOS, 65 on Android and star
            // elsewhere. On other platforms the two star columns split the width evenly, so the
            // content in column 1 gets half the width.
            var HeaderTitleViewGrid = new ContentView() {
                Content = new Grid() {
                    Padding = new Thickness(0),
                    RowDefinitions =
                        {
                            new RowDefinition () { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("Auto") }
                        },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition () { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("0") },
                            new ColumnDefinition () { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("*") },
                            new ColumnDefinition () { Width = Device.RuntimePlatform == Device.iOS ? new GridLength(120) : Device.RuntimePlatform == Device.Android ? new GridLength(65) : GridLength.Star }
                        },
                    Children = {
                        { new StackLayout() {
                            // Only on iOS does the stack get 10 units of bottom padding. The
                            // {view, 1, 0} entry that closes this stack places it in column 1, row
                            // 0 of the grid.
                            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0,0,0,10) : new Thickness(0),
                            Style = (HeaderStackLayout),
                            Children = {
                                new Label() {
                                    // TextColor and FontAttributes set here are local values,
                                    // which take precedence over the HeaderLabel style's setters.
                                    // They match the style's values, so the style still
                                    // contributes the 20-point size and the centring.
                                    Text = "JSA App",
                                    TextColor = Color.White,
                                    FontAttributes = FontAttributes.Bold,
                                    Style = (HeaderLabel)
                                },
                                new Image(){
                                    Source = ImageSource.FromFile("safety_reports_logo.png"),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,

                                    Style = (HeaderImage)
                                }
                            },
                            Orientation=StackOrientation.Vertical,
                            Spacing = 0
                        }, 1, 0 },
                    }
                }
            };
            // Stored under HeaderTitleViewGrid. The variant built next differs only in its logo
            // file.
            this.Add("HeaderTitleViewGrid", HeaderTitleViewGrid);

            // Same grid, platform-dependent column widths, padding and title as
            // HeaderTitleViewGrid. The only difference is the image source,
            // safety_reports_logo_red.png. It is a separate object, so each key holds its own view
            // instance.
            var HeaderTitleViewGridOffline = new ContentView() {
                Content = new Grid() {
                    Padding = new Thickness(0),
                    RowDefinitions =
                        {
                            new RowDefinition () { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("Auto") }
                        },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition () { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("0") },
                            new ColumnDefinition () { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString ("*") },
                            new ColumnDefinition () { Width = Device.RuntimePlatform == Device.iOS ? new GridLength(120) : Device.RuntimePlatform == Device.Android ? new GridLength(65) : GridLength.Star }
                        },
                    Children = {
                        { new StackLayout() {
                            // Same iOS-only bottom padding of 10 as in the header built above.
                            Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0,0,0,10) : new Thickness(0),
                            Style = (HeaderStackLayout),
                            Children = {
                                new Label() {
                                    Text ="JSA App",
                                    TextColor = Color.White,
                                    FontAttributes = FontAttributes.Bold,
                                    Style = (HeaderLabel)
                                },
                                new Image(){
                                    Source = ImageSource.FromFile("safety_reports_logo_red.png"),
                                    HorizontalOptions = LayoutOptions.Center,
                                    VerticalOptions = LayoutOptions.Center,
                                    Style = (HeaderImage)
                                }
                            },
                            Orientation=StackOrientation.Vertical,
                            Spacing = 0
                        }, 1, 0 },
                    }
                }
            };
            // Stored under its own key, alongside HeaderTitleViewGrid.
            this.Add("HeaderTitleViewGridOffline", HeaderTitleViewGridOffline);

            // Registers one converter instance under the key hexToColor, so every binding that
            // looks up that key on this dictionary shares that object. Its conversion logic comes
            // from the Sri.Xamarin.Converters namespace.
            this.Add("hexToColor",new Sri.Xamarin.Converters.HexStringToColorConverter ());

            // A 30 by 30 frame with corner radius 15, half its side, so it draws as a circle. It
            // sits at the end of its row, centred vertically. Thickness(0, 3, 3, 0) gives 3 units
            // of margin above and to the right.
            Style QuestionStatusFrameStyle = new Style(typeof(Frame)) {
                Setters = {
                    new Setter { Property = Frame.HeightRequestProperty, Value = (30) },
                    new Setter { Property = Frame.WidthRequestProperty,Value = (30)},
                    new Setter { Property = Frame.CornerRadiusProperty,Value = (15)},
                    new Setter { Property = Frame.PaddingProperty,Value = new Thickness(0)},
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black},
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End},
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter { Property = View.MarginProperty,  Value = new Thickness(0,3,3,0)},
                }
            };
            this.Add("QuestionStatusFrameStyle", QuestionStatusFrameStyle);

            // Bold control heading at the entries' font size (18 or 25), with a transparent
            // background. It reads EntryDefaultColor and PrimaryFont, so it must stay after those
            // entries.
            var ControlHeaderLabelStyle = new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value=(this["EntryDefaultColor"]) },
                    new Setter { Property = Label.FontAttributesProperty, Value=(FontAttributes.Bold) },
                    new Setter { Property = Label.FontFamilyProperty, Value=(this["PrimaryFont"])},
                    new Setter { Property = Label.BackgroundColorProperty, Value=(Color.Transparent)},
                }
            };
            this.Add("ControlHeaderLabelStyle", ControlHeaderLabelStyle);
        }
    }
}
