using SafetyTraining.Converters;
using Xamarin.Forms;

namespace SafetyTraining
{
    public partial class App : Xamarin.Forms.Application
    {
        /// <summary>
        /// Order matters: HeaderStackLayout, HeaderLabel, HeaderImage and AppTitle must be added
        /// before any CreateHeaderTitleGrid call, which reads them from Resources, and the grids
        /// must exist before the converters look them up.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Application.EnableAccessibilityScalingForNamedFontSizesProperty, false);

            Resources.Add("AppTitle", "Training App");
            Resources.Add("LeftMenuBgColor", Color.FromHex("#4a4a4a"));

            var headerPadding = new OnPlatform<Thickness>
            {
                Platforms =
                {
                    new On { Platform = new[] { Device.iOS }, Value = new Thickness(0, 0, 0, 10) },
                    new On { Platform = new[] { Device.Android }, Value = new Thickness(0, 0, 0, 0) }
                }
            };
            var headerStackLayout = new Style(typeof(StackLayout));
            headerStackLayout.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#4a4a4a") });
            headerStackLayout.Setters.Add(new Setter { Property = StackLayout.SpacingProperty, Value = 0d });
            headerStackLayout.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = (Thickness)headerPadding });
            Resources.Add("HeaderStackLayout", headerStackLayout);

            var headerLabel = new Style(typeof(Label));
            headerLabel.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 20d });
            headerLabel.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerLabel.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.White });
            headerLabel.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            Resources.Add("HeaderLabel", headerLabel);

            var headerImage = new Style(typeof(Image));
            headerImage.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = (double)new OnIdiom<double> { Phone = 17d, Tablet = 25d } });
            headerImage.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            headerImage.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            Resources.Add("HeaderImage", headerImage);

            var starFour = new GridLength(4, GridUnitType.Star);
            var subPageSpacing = new OnIdiom<double> { Phone = 6d, Tablet = 0d };
            var subPagePhoneWidth = new OnPlatform<GridLength>
            {
                Platforms =
                {
                    new On { Platform = new[] { Device.Android }, Value = new GridLength(4, GridUnitType.Star) },
                    new On { Platform = new[] { Device.iOS }, Value = new GridLength(14, GridUnitType.Star) }
                }
            };

            Resources.Add("HeaderTitleGrid", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridOffline", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo_red.png"));
            Resources.Add("HeaderTitleGridForSubPages", CreateHeaderTitleGrid((double)subPageSpacing, (GridLength)subPagePhoneWidth, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridForSubPagesOffline", CreateHeaderTitleGrid((double)subPageSpacing, (GridLength)subPagePhoneWidth, "safety_reports_logo_red.png"));
            Resources.Add("HeaderTitleGridMeeting", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridSetting", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridManageUsersPage", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridTrainingTrackingPage", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));
            Resources.Add("HeaderTitleGridSafetyDocs", CreateHeaderTitleGrid(0d, starFour, "safety_reports_logo.png"));

            Resources.Add("BoolToHeaderConv", new BoolToHeaderViewConverter
            {
                OnlineView = (View)Resources["HeaderTitleGrid"],
                OfflineView = (View)Resources["HeaderTitleGridOffline"]
            });
            Resources.Add("BoolToHeaderForPopupsConv", new BoolToHeaderViewConverter
            {
                OnlineView = (View)Resources["HeaderTitleGridForSubPages"],
                OfflineView = (View)Resources["HeaderTitleGridForSubPagesOffline"]
            });
        }

        private Grid CreateHeaderTitleGrid(double columnSpacing, GridLength phoneTitleWidth, string logoSource)
        {
            // Phone title column width varies by caller; tablets always get 14 star against 1
            // star, roughly 93% width.
            var grid = new Grid { ColumnSpacing = columnSpacing };
            grid.ColumnDefinitions.Add(new ColumnDefinition
            {
                Width = new OnIdiom<GridLength> { Phone = phoneTitleWidth, Tablet = new GridLength(14, GridUnitType.Star) }
            });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var stack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Style = (Style)Resources["HeaderStackLayout"]
            };
            stack.Children.Add(new Label
            {
                Text = (string)Resources["AppTitle"],
                Style = (Style)Resources["HeaderLabel"]
            });
            stack.Children.Add(new Image
            {
                Source = logoSource,
                Style = (Style)Resources["HeaderImage"]
            });
            // Stack sits in column 0; column 1 stays empty as spacing.
            grid.Children.Add(stack);
            return grid;
        }
    }
}
