/*
 * Builds one shared resource dictionary of colors, a font, control styles, a converter and two
 * header views, all looked up by string key.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyJSA
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleSmall : ResourceDictionary
    {
        public static DevicesStyleSmall SharedInstance { get; } = new DevicesStyleSmall();
        public DevicesStyleSmall()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Entries are added in order because later styles read earlier keys, such as "Primary",
        /// through the indexer.
        /// </summary>
        private void InitializeComponent() {
            Add("Primary", new Color(0.03921568766236305, 0.6117647290229797, 0.29019609093666077, 1.0));
            Add("EntryDefaultColor", new Color(0.0, 0.0, 0.0, 1.0));
            Add("PrimaryFont", ((Font)new FontTypeConverter().ConvertFromInvariantString("Arial")).FontFamily);

            Add("HeaderStackLayout", new Style(typeof(StackLayout)) {
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Color(0.29019609093666077, 0.29019609093666077, 0.29019609093666077, 1.0) }
                }
            });

            Add("HeaderLabel", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = 18.0 },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            Add("HeaderImage", new Style(typeof(Image)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 30 } },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("Btn_Green_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] }
                }
            });

            Add("Btn_Red_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red }
                }
            });

            Add("Btn_Green_Small_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0 },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] }
                }
            });

            Add("Btn_White_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            Add("Btn_White_Smaller_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 105, Tablet = 120 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 14, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0 },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            Add("Btn_Yellow_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0 },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Yellow }
                }
            });

            Add("Btn_White_Small_Submit", new Style(typeof(Button)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2.0 },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10.0, 10.0, 10.0, 0.0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White }
                }
            });

            Add("Standard_Entry", new Style(typeof(Entry)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 310, Tablet = 420 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("Search_Entry", new Style(typeof(Entry)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 80 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 280, Tablet = 390 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("Standard_Label", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 310, Tablet = 420 } },
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start }
                }
            });

            Add("Label_Link", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } }
                }
            });

            Add("ListViewHeaderGridStyle", new Style(typeof(Grid)) {
                Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Color(0.772549033164978, 0.7568627595901489, 0.7764706015586853, 1.0) },
                    new Setter { Property = Grid.RowSpacingProperty, Value = 0.0 }
                }
            });

            Add("ListViewHeaderLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0.0) }
                }
            });

            Add("ListViewRowLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0.0) }
                }
            });

            Add("ListViewRowFrameStyle", new Style(typeof(Frame)) {
                Setters = {
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0.0) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30.0 },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30.0 },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center }
                }
            });

            Add("LargeInfoLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold }
                }
            });

            Add("MediumInfoLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black }
                }
            });

            Add("GreenActivityIndicatorStyle", new Style(typeof(ActivityIndicator)) {
                Setters = {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = ActivityIndicator.ColorProperty, Value = this["Primary"] }
                }
            });

            var headerGrid = new Grid { Padding = new Thickness(0.0, 0.0, 0.0, 0.0) };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition {
                Width = Device.RuntimePlatform == Device.iOS ? new GridLength(120)
                    : Device.RuntimePlatform == Device.Android ? new GridLength(65)
                    : GridLength.Star
            });
            var headerControlsHolder = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0.0,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 0, 10) : new Thickness(0),
                Style = (Style)this["HeaderStackLayout"]
            };
            Grid.SetRow(headerControlsHolder, 0);
            Grid.SetColumn(headerControlsHolder, 1);
            headerControlsHolder.Children.Add(new Label {
                Text = "JSA App 1",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Style = (Style)this["HeaderLabel"]
            });
            headerControlsHolder.Children.Add(new Image {
                Source = "safety_reports_logo.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)this["HeaderImage"]
            });
            headerGrid.Children.Add(headerControlsHolder);
            Add("HeaderTitleViewGrid", new ContentView { Content = headerGrid });

            var offlineHeaderGrid = new Grid { Padding = new Thickness(0.0, 0.0, 0.0, 0.0) };
            offlineHeaderGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            offlineHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0) });
            offlineHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            offlineHeaderGrid.ColumnDefinitions.Add(new ColumnDefinition {
                Width = Device.RuntimePlatform == Device.iOS ? new GridLength(120)
                    : Device.RuntimePlatform == Device.Android ? new GridLength(65)
                    : GridLength.Star
            });
            var offlineHeaderControlsHolder = new StackLayout {
                Orientation = StackOrientation.Vertical,
                Spacing = 0.0,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 0, 10) : new Thickness(0),
                Style = (Style)this["HeaderStackLayout"]
            };
            Grid.SetRow(offlineHeaderControlsHolder, 0);
            Grid.SetColumn(offlineHeaderControlsHolder, 1);
            offlineHeaderControlsHolder.Children.Add(new Label {
                Text = "JSA App",
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                Style = (Style)this["HeaderLabel"]
            });
            offlineHeaderControlsHolder.Children.Add(new Image {
                Source = "safety_reports_logo_red.png",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)this["HeaderImage"]
            });
            offlineHeaderGrid.Children.Add(offlineHeaderControlsHolder);
            Add("HeaderTitleViewGridOffline", new ContentView { Content = offlineHeaderGrid });

            Add("hexToColor", new Sri.Xamarin.Converters.HexStringToColorConverter());

            Add("QuestionStatusFrameStyle", new Style(typeof(Frame)) {
                Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30.0 },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30.0 },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 15f },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0.0) },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0.0, 3.0, 3.0, 0.0) }
                }
            });

            Add("ControlHeaderLabelStyle", new Style(typeof(Label)) {
                Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
                }
            });
        }
    }
}
