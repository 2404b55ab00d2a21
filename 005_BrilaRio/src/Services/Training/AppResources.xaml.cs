/*
 * Builds a shared resource dictionary in code: a title string and colors, then styles for the
 * header stack, label and image, then header grids that use those styles, and finally two
 * converters that each pair an online and an offline header grid. Later entries read earlier keys
 * through the indexer, so the order of the Add calls matters.
 */
#pragma warning disable 1591
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BrilaRio.Services.Training {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppResources : ResourceDictionary {

        public static AppResources SharedInstance { get; } = new AppResources();

        public AppResources() {
            InitializeComponent();
        }
        
        /// <summary>
        /// Moving an Add below the code that reads its key would break that lookup.
        /// </summary>
        private void InitializeComponent() {
            Color leftMenuBgColor = new Color(0.29019609093666077, 0.29019609093666077, 0.29019609093666077, 1d);
            Color headerStackColor = new Color(0.29019609093666077, 0.29019609093666077, 0.29019609093666077, 1d);
            Add("AppTitle", "Training App");
            Add("LeftMenuBgColor", leftMenuBgColor);
            Add("HeaderStackColor", headerStackColor);

            Style headerStackLayout = new Style(typeof(StackLayout));
            headerStackLayout.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["HeaderStackColor"] });
            headerStackLayout.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            headerStackLayout.Setters.Add(new Setter {
                Property = Layout.PaddingProperty,
                Value = Device.RuntimePlatform == Device.iOS ? new Thickness(0, 0, 0, 10) : new Thickness(0)
            });
            Add("HeaderStackLayout", headerStackLayout);

            Style headerLabel = new Style(typeof(Label));
            headerLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            headerLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            headerLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            Add("HeaderLabel", headerLabel);

            Style headerImage = new Style(typeof(Image));
            headerImage.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = new OnIdiom<double> { Phone = 17d, Tablet = 25d } });
            headerImage.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerImage.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            Add("HeaderImage", headerImage);

            GridLength standardWidth = new OnIdiom<GridLength> { Phone = Star(4), Tablet = Star(14) };
            double subPageSpacing = new OnIdiom<double> { Phone = 6d, Tablet = 0d };
            GridLength subPageWidth = new OnIdiom<GridLength> { Phone = PlatformPhoneWidth(), Tablet = Star(14) };

            Add("HeaderTitleGrid", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo.png"));
            Add("HeaderTitleGridOffline", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo_red.png"));
            Add("HeaderTitleGridForSubPages", CreateHeaderGrid(subPageSpacing, subPageWidth, "safety_reports_logo.png"));
            Add("HeaderTitleGridForSubPagesOffline", CreateHeaderGrid(subPageSpacing, subPageWidth, "safety_reports_logo_red.png"));
            Add("HeaderTitleGridMeeting", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo.png"));
            Add("HeaderTitleGridSetting", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo.png"));
            Add("HeaderTitleGridManageUsersPage", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo.png"));
            Add("HeaderTitleGridTrainingTrackingPage", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo.png"));
            Add("HeaderTitleGridSafetyDocs", CreateHeaderGrid(0d, standardWidth, "safety_reports_logo.png"));

            SafetyTraining.Converters.BoolToHeaderViewConverter headerConverter = new SafetyTraining.Converters.BoolToHeaderViewConverter();
            headerConverter.OnlineView = (View)this["HeaderTitleGrid"];
            headerConverter.OfflineView = (View)this["HeaderTitleGridOffline"];
            Add("BoolToHeaderConv", headerConverter);

            SafetyTraining.Converters.BoolToHeaderViewConverter popupHeaderConverter = new SafetyTraining.Converters.BoolToHeaderViewConverter();
            popupHeaderConverter.OnlineView = (View)this["HeaderTitleGridForSubPages"];
            popupHeaderConverter.OfflineView = (View)this["HeaderTitleGridForSubPagesOffline"];
            Add("BoolToHeaderForPopupsConv", popupHeaderConverter);
        }

        /// <summary>
        /// Each call builds a new Grid, so every key gets its own view. The title-over-logo stack
        /// sits in the first column, and the second column stays empty.
        /// </summary>
        private Grid CreateHeaderGrid(double columnSpacing, GridLength firstColumnWidth, string logoFile) {
            Grid grid = new Grid();
            grid.ColumnSpacing = columnSpacing;
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = firstColumnWidth });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = Star(1) });

            StackLayout stack = new StackLayout();
            stack.Orientation = StackOrientation.Vertical;
            stack.Style = (Style)this["HeaderStackLayout"];

            Label title = new Label();
            title.Text = (string)this["AppTitle"];
            title.Style = (Style)this["HeaderLabel"];
            stack.Children.Add(title);

            Image logo = new Image();
            logo.Source = ImageSource.FromFile(logoFile);
            logo.Style = (Style)this["HeaderImage"];
            stack.Children.Add(logo);

            grid.Children.Add(stack);
            return grid;
        }

        /// <summary>
        /// Platforms other than iOS and Android get the default GridLength.
        /// </summary>
        private static GridLength PlatformPhoneWidth() {
            switch (Device.RuntimePlatform) {
                case Device.iOS:
                    return Star(14);
                case Device.Android:
                    return Star(4);
                default:
                    return default(GridLength);
            }
        }

        private static GridLength Star(double value) {
            return new GridLength(value, GridUnitType.Star);
        }
    }
}
#pragma warning restore 1591
