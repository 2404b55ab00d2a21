/*
 * Builds a resource dictionary of colors, a font family, a hex-to-color converter and styles for
 * buttons, labels, entries, frames and other controls. Construction either loads paired XAML at
 * runtime or adds every resource in code.
 */
using System.Reflection;
using Sri.Xamarin.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[XamlFilePath("DevicesStyleGeneralValvoto.xaml")]
	public partial class DevicesStyleGeneralValvoto : ResourceDictionary
	{
		/// <summary>
		/// Created once when the type initializes, so every reader gets the same dictionary.
		/// </summary>
		public static DevicesStyleGeneralValvoto SharedInstance { get; } = new DevicesStyleGeneralValvoto();

		public DevicesStyleGeneralValvoto()
		{

			InitializeComponent();
		}

		/// <summary>
		/// Parses the paired XAML at runtime; used only when a resource loader supplies it.
		/// </summary>
		private void __InitComponentRuntime()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DevicesStyleGeneralValvoto));
		}

		/// <summary>
		/// If either runtime XAML check succeeds, the XAML is loaded and the code-built resources
		/// below are skipped.
		/// </summary>
		private void InitializeComponent()
		{
			if (global::Xamarin.Forms.Internals.ResourceLoader.IsEnabled && global::Xamarin.Forms.Internals.ResourceLoader.CanProvideContentFor(new global::Xamarin.Forms.Internals.ResourceLoader.ResourceLoadingQuery { AssemblyName = typeof(DevicesStyleGeneralValvoto).GetTypeInfo().Assembly.GetName(), ResourcePath = "DevicesStyleGeneralValvoto.xaml", Instance = this }))
			{
				__InitComponentRuntime();
				return;
			}
			if (global::Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider?.Invoke(GetType()) != null)
			{
				__InitComponentRuntime();
				return;
			}

			var primary = Color.FromHex("#4C84FC");
			var entryDefaultColor = Color.FromHex("#20333C");
			var primaryFont = ((Font)new FontTypeConverter().ConvertFromInvariantString("Arial")).FontFamily;
			this.Add("Primary", primary);
			this.Add("EntryDefaultColor", entryDefaultColor);
			this.Add("PrimaryFont", primaryFont);

			var greenSubmit = new Style(typeof(Button));
			greenSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			greenSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			greenSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			greenSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			greenSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			greenSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			greenSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			greenSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			greenSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			greenSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = primary });
			this.Add("Btn_Green_Submit", greenSubmit);

			var greenSubmitExtraWidth = new Style(typeof(Button));
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 70d, Tablet = 80d } });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 400d, Tablet = 580d } });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			greenSubmitExtraWidth.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = primary });
			this.Add("Btn_Green_Submit_ExraWidth", greenSubmitExtraWidth);

			var blackSubmit = new Style(typeof(Button));
			blackSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			blackSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			blackSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			blackSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			blackSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			blackSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			blackSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			blackSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			blackSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			blackSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black });
			this.Add("Btn_Black_Submit", blackSubmit);

			var redSubmit = new Style(typeof(Button));
			redSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			redSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			redSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			redSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			redSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			redSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			redSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			redSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			redSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			redSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red });
			this.Add("Btn_Red_Submit", redSubmit);

			var greenSmallSubmit = new Style(typeof(Button));
			greenSmallSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			greenSmallSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120d, Tablet = 240d } });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Black });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
			greenSmallSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			greenSmallSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			greenSmallSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			greenSmallSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = primary });
			this.Add("Btn_Green_Small_Submit", greenSmallSubmit);

			var blackSmallSubmit = new Style(typeof(Button));
			blackSmallSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			blackSmallSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120d, Tablet = 240d } });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Black });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
			blackSmallSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			blackSmallSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			blackSmallSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			blackSmallSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Black });
			this.Add("Btn_Black_Small_Submit", blackSmallSubmit);

			var whiteSubmit = new Style(typeof(Button));
			whiteSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			whiteSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			whiteSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			whiteSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			whiteSubmit.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Black });
			whiteSubmit.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
			whiteSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			whiteSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			whiteSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			whiteSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			whiteSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
			whiteSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
			this.Add("Btn_White_Submit", whiteSubmit);

			var yellowSubmit = new Style(typeof(Button));
			yellowSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			yellowSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			yellowSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			yellowSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			yellowSubmit.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Black });
			yellowSubmit.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
			yellowSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			yellowSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			yellowSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			yellowSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			yellowSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
			yellowSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Yellow });
			this.Add("Btn_Yellow_Submit", yellowSubmit);

			var whiteSmallSubmit = new Style(typeof(Button));
			whiteSmallSubmit.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			whiteSmallSubmit.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 120d, Tablet = 240d } });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = new OnIdiom<int> { Phone = 20, Tablet = 40 } });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = new OnIdiom<double> { Phone = 16d, Tablet = 24d } });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.Black });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 2d });
			whiteSmallSubmit.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(10d, 10d, 10d, 0d) });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
			whiteSmallSubmit.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			whiteSmallSubmit.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
			whiteSmallSubmit.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.White });
			this.Add("Btn_White_Small_Submit", whiteSmallSubmit);

			var labelWhiteCenter = new Style(typeof(Label));
			labelWhiteCenter.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } });
			labelWhiteCenter.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
			labelWhiteCenter.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			labelWhiteCenter.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			labelWhiteCenter.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = primaryFont });
			this.Add("Label_White_Center", labelWhiteCenter);

			var standardEntry = new Style(typeof(Entry));
			standardEntry.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			standardEntry.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			standardEntry.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } });
			standardEntry.Setters.Add(new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None });
			standardEntry.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = primaryFont });
			standardEntry.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = entryDefaultColor });
			standardEntry.Setters.Add(new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text });
			standardEntry.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			this.Add("Standard_Entry", standardEntry);

			var searchEntry = new Style(typeof(Entry));
			searchEntry.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			searchEntry.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 220d, Tablet = 400d } });
			searchEntry.Setters.Add(new Setter { Property = Entry.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } });
			searchEntry.Setters.Add(new Setter { Property = Entry.FontAttributesProperty, Value = FontAttributes.None });
			searchEntry.Setters.Add(new Setter { Property = Entry.FontFamilyProperty, Value = primaryFont });
			searchEntry.Setters.Add(new Setter { Property = Entry.TextColorProperty, Value = entryDefaultColor });
			searchEntry.Setters.Add(new Setter { Property = InputView.KeyboardProperty, Value = Keyboard.Text });
			searchEntry.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			this.Add("Search_Entry", searchEntry);

			var standardLabel = new Style(typeof(Label));
			standardLabel.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 240d, Tablet = 420d } });
			standardLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } });
			standardLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			standardLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			standardLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = primaryFont });
			standardLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			standardLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
			this.Add("Standard_Label", standardLabel);

			var labelLink = new Style(typeof(Label));
			labelLink.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } });
			this.Add("Label_Link", labelLink);

			var listViewHeaderGrid = new Style(typeof(Grid));
			listViewHeaderGrid.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#C5C1C6") });
			listViewHeaderGrid.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 0d });
			this.Add("ListViewHeaderGridStyle", listViewHeaderGrid);

			var listViewHeaderLabel = new Style(typeof(Label));
			listViewHeaderLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
			listViewHeaderLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			listViewHeaderLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			listViewHeaderLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			listViewHeaderLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
			this.Add("ListViewHeaderLabelStyle", listViewHeaderLabel);

			var listViewRowLabel = new Style(typeof(Label));
			listViewRowLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
			listViewRowLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			listViewRowLabel.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			listViewRowLabel.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
			this.Add("ListViewRowLabelStyle", listViewRowLabel);

			var listViewRowFrame = new Style(typeof(Frame));
			listViewRowFrame.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.Black });
			listViewRowFrame.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d) });
			listViewRowFrame.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d });
			listViewRowFrame.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
			listViewRowFrame.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			this.Add("ListViewRowFrameStyle", listViewRowFrame);

			var largeInfoLabel = new Style(typeof(Label));
			largeInfoLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
			largeInfoLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			largeInfoLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			this.Add("LargeInfoLabelStyle", largeInfoLabel);

			var mediumInfoLabel = new Style(typeof(Label));
			mediumInfoLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
			mediumInfoLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			this.Add("MediumInfoLabelStyle", mediumInfoLabel);

			var greenActivityIndicator = new Style(typeof(ActivityIndicator));
			greenActivityIndicator.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
			greenActivityIndicator.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			greenActivityIndicator.Setters.Add(new Setter { Property = ActivityIndicator.ColorProperty, Value = primary });
			this.Add("GreenActivityIndicatorStyle", greenActivityIndicator);

			this.Add("hexToColor", new HexStringToColorConverter());

			var questionStatusFrame = new Style(typeof(Frame));
			questionStatusFrame.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 30d });
			questionStatusFrame.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = 30d });
			questionStatusFrame.Setters.Add(new Setter { Property = Frame.CornerRadiusProperty, Value = 15f });
			questionStatusFrame.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d) });
			questionStatusFrame.Setters.Add(new Setter { Property = Frame.BorderColorProperty, Value = Color.Black });
			questionStatusFrame.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });
			questionStatusFrame.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
			questionStatusFrame.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d, 3d, 3d, 0d) });
			this.Add("QuestionStatusFrameStyle", questionStatusFrame);

			var controlHeaderLabel = new Style(typeof(Label));
			controlHeaderLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new OnIdiom<double> { Phone = 18d, Tablet = 25d } });
			controlHeaderLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = entryDefaultColor });
			controlHeaderLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			controlHeaderLabel.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = primaryFont });
			controlHeaderLabel.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
			this.Add("ControlHeaderLabelStyle", controlHeaderLabel);

			var nameLabel = new Style(typeof(Label));
			nameLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
			nameLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			nameLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			this.Add("NameLabelStyle", nameLabel);

			var valueLabel = new Style(typeof(Label));
			valueLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });
			valueLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			this.Add("ValueLabelStyle", valueLabel);

			var listHeaderLabel = new Style(typeof(Label));
			listHeaderLabel.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.LightGray });
			listHeaderLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
			listHeaderLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			listHeaderLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
			listHeaderLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
			this.Add("ListHeaderLabelStyle", listHeaderLabel);

			var pageHeaderLabel = new Style(typeof(Label));
			pageHeaderLabel.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#10a04c") });
			pageHeaderLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
			pageHeaderLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Medium, typeof(Label)) });
			pageHeaderLabel.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
			pageHeaderLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			pageHeaderLabel.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(0d, 5d, 0d, 5d) });
			pageHeaderLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
			this.Add("PageHeaderLabelStyle", pageHeaderLabel);

			var sectionNavigationButton = new Style(typeof(ImageButton));
			sectionNavigationButton.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
			sectionNavigationButton.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			sectionNavigationButton.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = new OnIdiom<double> { Phone = 50d, Tablet = 60d } });
			this.Add("SectionNavigationButtonStyle", sectionNavigationButton);
		}
	}
}
