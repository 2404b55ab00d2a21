/*
 * Builds the app's shared resource dictionary in code: colours, a font, button, entry, label and
 * frame styles, online and offline header title views, and a hex-to-colour converter, all filled
 * once per instance.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reflection;
using Sri.Xamarin.Converters;

namespace SafetyTraining
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        /// <summary>
        /// Loads the compiled XAML style definitions, so merging this dictionary exposes them
        /// immediately.
        /// </summary>
        public DevicesStyleGeneral()
        {
            // Required before use; without it the dictionary stays empty.
            InitializeComponent();
        }

        /// <summary>
        /// Created once when the type is first used; every caller shares this same dictionary.
        /// </summary>
        public static DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();

        /// <summary>
        /// Keys are added in order because later entries read earlier ones through this[...], such
        /// as Primary, PrimaryFont, EntryDefaultColor and HeaderStackLayout. Moving a base key
        /// below its first reader makes that lookup throw, and a second call throws on duplicate
        /// keys.
        /// </summary>
        private void InitializeComponent()
        {
            this.Add ("AppTitle", "Training App");
            this.Add ("Primary", Color.FromRgba (10, 156, 74, 255));
            this.Add ("EntryDefaultColor", Color.FromRgba (0, 0, 0, 255));
            this.Add ("PrimaryFont", (Font) new FontTypeConverter ().ConvertFromInvariantString ("Arial"));

            {
                var style = new Style (typeof (StackLayout)) { Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex ("#4a4a4a") },
                    new Setter { Property = StackLayout.SpacingProperty, Value = 0d },
                } };
                this.Add ("HeaderStackLayout", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = 20d },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                } };
                this.Add ("HeaderLabel", style);
            }

            {
                var style = new Style (typeof (Image)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 17, Tablet = 25 } },
                } };
                this.Add ("HeaderImage", style);
            }

            {
                var style = new Style (typeof (Button)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] },
                } };
                this.Add ("Btn_Green_Submit", style);
            }

            {
                var style = new Style (typeof (Button)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red },
                } };
                this.Add ("Btn_Red_Submit", style);
            }

            {
                var style = new Style (typeof (Button)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] },
                } };
                this.Add ("Btn_Green_Small_Submit", style);
            }

            {
                var style = new Style (typeof (Button)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                } };
                this.Add ("Btn_White_Submit", style);
            }

            {
                var style = new Style (typeof (Button)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Yellow },
                } };
                this.Add ("Btn_Yellow_Submit", style);
            }

            {
                var style = new Style (typeof (Button)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120, Tablet = 240 } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16, Tablet = 24 } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (10, 10, 10, 0) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                } };
                this.Add ("Btn_White_Small_Submit", style);
            }

            {
                var style = new Style (typeof (Entry)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = ((Font) this["PrimaryFont"]).FontFamily },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                } };
                this.Add ("Standard_Entry", style);
            }

            {
                var style = new Style (typeof (Entry)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50, Tablet = 60 } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 220, Tablet = 400 } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = ((Font) this["PrimaryFont"]).FontFamily },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                } };
                this.Add ("Search_Entry", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240, Tablet = 420 } },
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = ((Font) this["PrimaryFont"]).FontFamily },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                } };
                this.Add ("Standard_Label", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                } };
                this.Add ("Label_Link", style);
            }

            {
                var style = new Style (typeof (Grid)) { Setters = {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex ("#C5C1C6") },
                    new Setter { Property = Grid.RowSpacingProperty, Value = 0d },
                } };
                this.Add ("ListViewHeaderGridStyle", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = (double) new FontSizeConverter ().ConvertFromInvariantString ("Medium") },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (0) },
                } };
                this.Add ("ListViewHeaderLabelStyle", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = (double) new FontSizeConverter ().ConvertFromInvariantString ("Medium") },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (0) },
                } };
                this.Add ("ListViewRowLabelStyle", style);
            }

            {
                var style = new Style (typeof (Frame)) { Setters = {
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness (0) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                } };
                this.Add ("ListViewRowFrameStyle", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = (double) new FontSizeConverter ().ConvertFromInvariantString ("Large") },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                } };
                this.Add ("LargeInfoLabelStyle", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = (double) new FontSizeConverter ().ConvertFromInvariantString ("Medium") },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                } };
                this.Add ("MediumInfoLabelStyle", style);
            }

            {
                var style = new Style (typeof (ActivityIndicator)) { Setters = {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = ActivityIndicator.ColorProperty, Value = this["Primary"] },
                } };
                this.Add ("GreenActivityIndicatorStyle", style);
            }

            {
                var grid = new Grid {
                    Padding = new Thickness (0, 0, 0, 0),
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength (0) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = Device.RuntimePlatform == Device.iOS ? new GridLength (120) : Device.RuntimePlatform == Device.Android ? new GridLength (65) : GridLength.Star },
                    },
                };
                var layout = new StackLayout { Style = (Style) this["HeaderStackLayout"] };
                Grid.SetRow (layout, 0);
                Grid.SetColumn (layout, 1);
                layout.Children.Add (new Label { Text = (string) this["AppTitle"], Style = (Style) this["HeaderLabel"] });
                layout.Children.Add (new Image { Source = ImageSource.FromFile ("valvoto_training_app.png"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Style = (Style) this["HeaderImage"] });
                grid.Children.Add (layout);
                this.Add ("HeaderTitleViewGrid", new ContentView { Content = grid });
            }

            {
                var grid = new Grid {
                    Padding = new Thickness (0, 0, 0, 0),
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength (0) },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = Device.RuntimePlatform == Device.iOS ? new GridLength (120) : Device.RuntimePlatform == Device.Android ? new GridLength (65) : GridLength.Star },
                    },
                };
                var layout = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Padding = Device.RuntimePlatform == Device.iOS ? new Thickness (0, 0, 0, 10) : new Thickness (0, 0, 0, 0),
                    Style = (Style) this["HeaderStackLayout"],
                };
                Grid.SetRow (layout, 0);
                Grid.SetColumn (layout, 1);
                layout.Children.Add (new Label { Text = (string) this["AppTitle"], Style = (Style) this["HeaderLabel"] });
                layout.Children.Add (new Image { Source = ImageSource.FromFile ("valvoto_training_app_offline.png"), HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center, Style = (Style) this["HeaderImage"] });
                grid.Children.Add (layout);
                this.Add ("HeaderTitleViewGridOffline", new ContentView { Content = grid });
            }

            this.Add ("hexToColor", new HexStringToColorConverter ());

            {
                var style = new Style (typeof (Frame)) { Setters = {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 15f },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness (0) },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness (0, 3, 3, 0) },
                } };
                this.Add ("QuestionStatusFrameStyle", style);
            }

            {
                var style = new Style (typeof (Label)) { Setters = {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18, Tablet = 25 } },
                    new Setter { Property = Label.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = ((Font) this["PrimaryFont"]).FontFamily },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                } };
                this.Add ("ControlHeaderLabelStyle", style);
            }
        }
    }
}
