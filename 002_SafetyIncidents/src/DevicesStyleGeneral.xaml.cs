/*
 * Fills a shared resource dictionary in code with app colors, a font family, a converter and named
 * control styles, many sized per phone or tablet.
 */
using Sri.Xamarin.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DevicesStyleGeneral : ResourceDictionary
    {
        static public DevicesStyleGeneral SharedInstance { get; } = new DevicesStyleGeneral();
        public DevicesStyleGeneral()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Color and font keys are added first because later styles read them back through
        /// this[...], which needs those keys already present.
        /// </summary>
        private void InitializeComponent()
        {
            Add("Primary", new Color(0.03921568766236305, 0.6117647290229797, 0.29019609093666077, 1d));
            Add("EntryDefaultColor", new Color(0.29019609093666077, 0.29019609093666077, 0.29019609093666077, 1d));
            Add("PrimaryFont", ((Font)new FontTypeConverter().ConvertFromInvariantString("Arial")).FontFamily);

            Add("Btn_Green_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] },
                }
            });

            Add("Btn_Black_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black },
                }
            });

            Add("Btn_Red_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red },
                }
            });

            Add("Btn_Green_Small_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120d, Tablet = 240d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["Primary"] },
                }
            });

            Add("Btn_Black_Small_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120d, Tablet = 240d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.White },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black },
                }
            });

            Add("Btn_White_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                }
            });

            Add("Btn_Yellow_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 250d, Tablet = 420d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Yellow },
                }
            });

            Add("Btn_White_Small_Submit", new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 55d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 125d, Tablet = 240d } },
                    new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } },
                    new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } },
                    new Setter { Property = Button.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Button.BorderWidthProperty, Value = 2d },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) },
                    new Setter { Property = Button.CornerRadiusProperty, Value = 20 },
                    new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White },
                }
            });

            Add("Label_White_Center", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                }
            });

            Add("Standard_Entry", new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                }
            });

            Add("Search_Entry", new Style(typeof(Entry))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 220d, Tablet = 400d } },
                    new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } },
                    new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None },
                    new Setter { Property = Entry.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = Entry.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                }
            });

            Add("Standard_Label", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } },
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start },
                }
            });

            Add("Label_Link", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } },
                }
            });

            Add("ListViewHeaderGridStyle", new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Color(0.772549033164978, 0.7568627595901489, 0.7764706015586853, 1d) },
                    new Setter { Property = Grid.RowSpacingProperty, Value = 0d },
                }
            });

            Add("ListViewHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0d) },
                }
            });

            Add("ListViewRowLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0d) },
                }
            });

            Add("ListViewRowFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d) },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                }
            });

            Add("LargeInfoLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            });

            Add("MediumInfoLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                }
            });

            Add("GreenActivityIndicatorStyle", new Style(typeof(ActivityIndicator))
            {
                Setters =
                {
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = ActivityIndicator.ColorProperty, Value = this["Primary"] },
                }
            });

            Add("hexToColor", new HexStringToColorConverter());

            Add("QuestionStatusFrameStyle", new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 15f },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d) },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End },
                    new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                    new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 3d, 3d, 0d) },
                }
            });

            Add("ControlHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } },
                    new Setter { Property = Label.TextColorProperty, Value = this["EntryDefaultColor"] },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                    new Setter { Property = Label.FontFamilyProperty, Value = this["PrimaryFont"] },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                }
            });

            Add("NameLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            });

            Add("ValueLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                }
            });

            Add("ListHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray },
                    new Setter { Property = Label.TextColorProperty, Value = Color.Black },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                }
            });

            Add("PageHeaderLabelStyle", new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new Color(0.062745101749897, 0.6274510025978088, 0.2980392277240753, 1d) },
                    new Setter { Property = Label.TextColorProperty, Value = Color.White },
                    new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) },
                    new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center },
                    new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                    new Setter { Property = Label.PaddingProperty, Value = new Thickness(0d, 5d, 0d, 5d) },
                    new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold },
                }
            });

            Add("SectionNavigationButtonStyle", new Style(typeof(ImageButton))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } },
                }
            });
        }
    }
}
