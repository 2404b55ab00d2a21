/*
 * Builds the inspection screen in code: a busy overlay wraps a four-row grid holding header
 * labels, a toolbar of buttons and tappable icons, observation statistics, and then either an
 * observation list or a category list. InitializeComponent creates the row templates first, stores
 * them in the page resources, and then assigns an InspectViewModel as binding context, so every
 * later path-based binding resolves against it. The category ListView is kept in CatView and
 * exposed through IHasListView. OnBindingContextChanged hands the page to a view model that
 * implements IHasListViewModel. Styles and colours are looked up by key in the application
 * resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SafetyReports.Services;
using System.Collections.Generic;
using System.Security.Authentication;
using System.Linq;
using Newtonsoft.Json;
using Sri.Xamarin.Behaviors;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Converters;
using SafetyInspection.Helpers;
using SafetyInspection.Templates;
using SafetyInspection.ViewModels;
using SafetyReports.Models;
using Splat;
using Xamarin.Essentials;

namespace SafetyInspection.Views
{
    public partial class InspectPage : ContentPage, IHasListView
    {
	    /// <summary>
	    /// Returns null until InitializeComponent has built the category list.
	    /// </summary>
	    ListView IHasListView.LView => CatView;

		/// <summary>
		/// This also runs from the constructor when InitializeComponent assigns the view model,
		/// before CatView exists, so the view model must read LView later rather than during the
		/// assignment.
		/// </summary>
		protected override void OnBindingContextChanged() {
	        if (BindingContext is IHasListViewModel hasViewModel)
		        hasViewModel.View = this;
	        base.OnBindingContextChanged();
	    }
		public InspectPage()
        {
	        // Hides the navigation bar before any content is built.
	        NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        private bool _isUiVisible;
        private bool _isAlreadyAdded;
        /// <summary>
        /// The category list, built in InitializeComponent and returned through IHasListView.LView.
        /// </summary>
        private ListView CatView;


        /// <summary>
        /// Templates are created before the ResourceDictionary so the same instances are stored as
        /// resources and used directly by the selector and lists. Grid row 3 holds both the ad-hoc
        /// and the category layout; their visibility is bound to IsAdHocInspection and
        /// IsNormalInspection. Toolbar star widths add up to 99, so the edit button gets 25/99 of
        /// the width and each icon gets 11/99.
        /// </summary>
        private void InitializeComponent()
        {
            var phoneTemplate = CreateCategoryTemplate();
            var tabletTemplate = CreateLargeCategoryTemplate();
            var obsTemplate = new DataTemplate(new bc().LoadDataTemplate);
            var templateSelector = new CategoryStatusTemplateSelector
            {
                PhoneTemplate = phoneTemplate,
                TabletTemplate = tabletTemplate
            };

            Resources = new ResourceDictionary
            {
                { "Accent", Color.LightGreen },
                { "InvertBool", new InverseBoolConverter() },
                { "PhoneTemplate", phoneTemplate },
                { "TabletTemplate", tabletTemplate },
                { "ObsTemplate", obsTemplate },
                { "CategoryStatusTemplateSelector", templateSelector }
            };

            BindingContext = new InspectViewModel();

            Behaviors.Add(CreateCommandBehavior("Appearing", "PageAppearingCommand"));
            Behaviors.Add(CreateCommandBehavior("Disappearing", "PageDisappearingCommand"));

            var busyLayout = new WaitIndicatingLayout();
            busyLayout.SetBinding(WaitIndicatingLayout.IsBusyProperty, new Binding("IsBusy"));
            busyLayout.MessageColor = AppResource<Color>("Primary");
            busyLayout.SetBinding(WaitIndicatingLayout.BusyMessageProperty, Translate("PleaseWait"));
            busyLayout.ActivityIndicatorColor = AppResource<Color>("Primary");

            var mainGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);

            // Inspection header
            var headerLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Margin = new Thickness(0, 5, 0, 5)
            };
            headerLayout.Children.Add(CreateHeaderLabel("Company", TextAlignment.Start));
            headerLayout.Children.Add(CreateHeaderLabel("Inspection", TextAlignment.Start));
            var dateScoreLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            dateScoreLayout.Children.Add(CreateHeaderLabel("InspectionDate", TextAlignment.Start));
            dateScoreLayout.Children.Add(CreateHeaderLabel("SafetyScore", TextAlignment.End));
            headerLayout.Children.Add(dateScoreLayout);
            headerLayout.Children.Add(CreateHeaderLabel("Location", TextAlignment.Start));
            mainGrid.Children.Add(headerLayout, 0, 0);

            // Toolbar with buttons and icons
            var toolbarGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(25, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(11, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(11, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(11, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(11, GridUnitType.Star) }
                }
            };

            var editButton = CreateSmallButton("EditCommand", "BtnEdit", "Btn_White_Small_Submit");
            toolbarGrid.Children.Add(new StackLayout { Children = { editButton } }, 0, 0);

            var submitButton = CreateSmallButton("SubmitCommand", "BtnSubmit", "Btn_Green_Small_Submit");
            toolbarGrid.Children.Add(new StackLayout { Children = { submitButton } }, 1, 0);

            var searchImage = CreateToolbarImage(ByIdiom(55, 70), "BindingContext.SearchCommand");
            searchImage.Source = "search.png";
            var searchLayout = new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Children = { searchImage } };
            searchLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNormalInspectionAndOnline"));
            toolbarGrid.Children.Add(searchLayout, 2, 0);

            var locationImage = CreateToolbarImage(ByIdiom(55, 70), "BindingContext.GeoCommand");
            locationImage.SetBinding(Image.SourceProperty, new Binding("LocationPinImg"));
            locationImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOnlineMode"));
            toolbarGrid.Children.Add(new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Children = { locationImage } }, 3, 0);

            var weatherImage = CreateToolbarImage(ByIdiom(55, 70), "BindingContext.WxCommand");
            weatherImage.SetBinding(Image.SourceProperty, new Binding("WXImg"));
            weatherImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsOnlineMode"));
            toolbarGrid.Children.Add(new StackLayout { VerticalOptions = LayoutOptions.CenterAndExpand, Children = { weatherImage } }, 4, 0);

            var signatureImage = CreateToolbarImage(ByIdiom(60, 80), "BindingContext.SigCommand");
            signatureImage.SetBinding(Image.SourceProperty, new Binding("SigImg"));
            toolbarGrid.Children.Add(new StackLayout { VerticalOptions = LayoutOptions.End, Children = { signatureImage } }, 5, 0);

            var toolbarLayout = new StackLayout
            {
                Margin = new Thickness(0, -10, 0, -15),
                Children = { toolbarGrid }
            };
            mainGrid.Children.Add(toolbarLayout, 0, 1);

            // Observation statistics
            var statsLayout = new StackLayout
            {
                Children = { CreateObservationLabel("ShowObservationStats", "ObservationStats", new Thickness(10, 24, 0, 0)) }
            };
            statsLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowObservationStats"));
            mainGrid.Children.Add(statsLayout, 0, 2);

            // Ad-hoc inspection: observations
            var countLayout = new StackLayout
            {
                Children = { CreateObservationLabel("IsAdHocInspection", "ObservationsCount", new Thickness(10, 5, 0, 0)) }
            };

            var newObsButton = new Button
            {
                Margin = new Thickness(10, 0, 5, 5),
                Padding = new Thickness(0),
                Style = AppResource<Style>("Btn_Green_Submit"),
                HorizontalOptions = LayoutOptions.Start,
                HeightRequest = ByIdiom(44, 60),
                WidthRequest = ByIdiom(200, 300),
                FontSize = ByIdiom(11, 20)
            };
            newObsButton.SetBinding(Button.CommandProperty, new Binding("NewObsCommand"));
            newObsButton.SetBinding(Button.TextProperty, Translate("BtnStartNewObservation"));
            newObsButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAdHocInspection"));

            var obsHeader = new Grid
            {
                Style = AppResource<Style>("ListViewHeaderGridStyle"),
                RowSpacing = 0,
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(100) } },
                RowDefinitions = { new RowDefinition { Height = new GridLength(1) } }
            };
            obsHeader.Children.Add(CreateSeparatorLine());

            var obsList = new ListView
            {
                Margin = new Thickness(0),
                HasUnevenRows = true,
                ItemTemplate = obsTemplate,
                Header = obsHeader
            };
            obsList.SetBinding(ListView.ItemsSourceProperty, new Binding("Observations"));
            obsList.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedObservation", BindingMode.TwoWay));

            var obsListLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Padding = new Thickness(0, 5, 0, 5),
                Children = { obsList }
            };

            var adHocLayout = new StackLayout
            {
                Children = { countLayout, newObsButton, obsListLayout }
            };
            adHocLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAdHocInspection"));
            mainGrid.Children.Add(adHocLayout, 0, 3);

            // Normal inspection: categories
            var categoryHeader = new Grid
            {
                Style = AppResource<Style>("ListViewHeaderGridStyle"),
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(47, GridUnitType.Star) }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1) },
                    new RowDefinition { Height = new GridLength(30) }
                }
            };
            categoryHeader.Children.Add(CreateSeparatorLine());

            var categoryLabel = CreateListHeaderLabel();
            categoryLabel.SetBinding(Label.TextProperty, Translate("LblCategory"));
            categoryHeader.Children.Add(categoryLabel, 0, 1);

            var ratingLabel = CreateListHeaderLabel();
            ratingLabel.SetBinding(Label.TextProperty, new Binding("NAPoorFairGood"));
            ratingLabel.HorizontalOptions = LayoutOptions.End;
            categoryHeader.Children.Add(ratingLabel, 1, 1);

            CatView = new ListView
            {
                HeightRequest = 1000,
                Margin = new Thickness(0),
                HasUnevenRows = true,
                ItemTemplate = templateSelector
            };
            CatView.SetBinding(ListView.ItemsSourceProperty, new Binding("Categories"));
            CatView.SetBinding(ListView.SelectedItemProperty, new Binding("SelectedCategory", BindingMode.TwoWay));

            var categoryListLayout = new StackLayout { Children = { CatView } };
            AbsoluteLayout.SetLayoutBounds(categoryListLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(categoryListLayout, AbsoluteLayoutFlags.All);

            var categoryLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                Padding = new Thickness(0, 5, 0, 5),
                Children = { categoryHeader, categoryListLayout }
            };
            categoryLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNormalInspection"));
            AbsoluteLayout.SetLayoutBounds(categoryLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(categoryLayout, AbsoluteLayoutFlags.All);
            mainGrid.Children.Add(categoryLayout, 0, 3);

            busyLayout.Children.Add(mainGrid);
            Content = busyLayout;
        }

        /// <summary>
        /// Links a page event to a view-model command by name, e.g. ("Appearing",
        /// "PageAppearingCommand"). The action's command is a binding on commandPath, and the
        /// action is added to the collection read from ActionsProperty, which is cast to
        /// ICollection&lt;IAction&gt;.
        /// </summary>
        private static EventHandlerBehavior CreateCommandBehavior(string eventName, string commandPath)
        {
            var action = new InvokeCommandAction();
            action.SetBinding(InvokeCommandAction.CommandProperty, new Binding(commandPath));

            var behavior = new EventHandlerBehavior();
            behavior.SetValue(EventHandlerBehavior.EventNameProperty, eventName);
            ((ICollection<IAction>)behavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(action);
            return behavior;
        }

        /// <summary>
        /// Bold black header text bound to textPath, with its size taken from FontSizeToUse;
        /// "SafetyScore" uses End alignment so it sits at the right of the date row.
        /// </summary>
        private static Label CreateHeaderLabel(string textPath, TextAlignment alignment)
        {
            var label = new Label
            {
                Margin = new Thickness(5, 5, 5, 0),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = alignment
            };
            label.SetBinding(Label.FontSizeProperty, new Binding("FontSizeToUse"));
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            return label;
        }

        /// <summary>
        /// The label binds its own visibility to visiblePath, in addition to any binding on its
        /// container.
        /// </summary>
        private static Label CreateObservationLabel(string visiblePath, string textPath, Thickness margin)
        {
            var label = new Label
            {
                Margin = margin,
                TextColor = Color.Red,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                HorizontalTextAlignment = TextAlignment.Start
            };
            label.SetBinding(VisualElement.IsVisibleProperty, new Binding(visiblePath));
            label.SetBinding(Label.FontSizeProperty, new Binding("FontSizeToUse"));
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            return label;
        }

        /// <summary>
        /// Sets only style and font size; callers bind the text afterwards.
        /// </summary>
        private static Label CreateListHeaderLabel()
        {
            var label = new Label { Style = AppResource<Style>("ListViewHeaderLabelStyle") };
            label.SetBinding(Label.FontSizeProperty, new Binding("FontSizeToUse"));
            return label;
        }

        /// <summary>
        /// Builds a toolbar button whose text comes from Translate(textKey) and whose style comes
        /// from the application resources; e.g. it is 44 high on a phone and 60 on a tablet.
        /// </summary>
        private static Button CreateSmallButton(string commandPath, string textKey, string styleKey)
        {
            var button = new Button
            {
                Style = AppResource<Style>(styleKey),
                HeightRequest = ByIdiom(44, 60),
                FontSize = ByIdiom(11, 20)
            };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            button.SetBinding(Button.TextProperty, Translate(textKey));
            return button;
        }

        /// <summary>
        /// This is an instance method because the tap binding uses this page as its source. A path
        /// such as "BindingContext.GeoCommand" therefore follows whichever view model the page
        /// currently holds. The size is applied to both height and width, so each icon is square.
        /// </summary>
        private Image CreateToolbarImage(double size, string commandPath)
        {
            var image = new Image
            {
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(0),
                HeightRequest = size,
                WidthRequest = size
            };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandPath, source: this));
            image.GestureRecognizers.Add(tap);
            return image;
        }

        /// <summary>
        /// Draws as a black bar through its background colour, placed in row 0 of the header grid;
        /// that row is 1 unit high in both headers that use it.
        /// </summary>
        private static Xamarin.Forms.Shapes.Line CreateSeparatorLine()
        {
            var line = new Xamarin.Forms.Shapes.Line
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(line, 0);
            Grid.SetColumnSpan(line, 2);
            return line;
        }

        /// <summary>
        /// Picks the value for the current device idiom, e.g. ByIdiom(55, 70) gives 55 on a phone
        /// and 70 on a tablet.
        /// </summary>
        private static double ByIdiom(double phone, double tablet)
        {
            return new OnIdiom<double> { Phone = phone, Tablet = tablet };
        }

        /// <summary>
        /// Builds the translation binding in code by calling the markup extension directly, so the
        /// result can be passed to SetBinding.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Reads from the application resource dictionary and casts the result, so a missing key or
        /// a value of another type makes the call fail.
        /// </summary>
        private static T AppResource<T>(string key)
        {
            return (T)Application.Current.Resources[key];
        }

        /// <summary>
        /// Phone row: the 53/47 split matches the category header's columns, so the item name in
        /// "n" lines up under the category label and the status image lines up under the rating
        /// label.
        /// </summary>
        private DataTemplate CreateCategoryTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(53, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(47, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                // Each row's background follows the item's BackgroundColor, because the cell's
                // even and uneven colours are both white.
                grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var nameLabel = new Label
                {
                    Style = FindStyle("ListViewRowLabelStyle"),
                    FontSize = 12
                };
                nameLabel.SetBinding(Label.TextProperty, "n");
                grid.Children.Add(nameLabel, 0, 0);

                var statusImage = new Image
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand
                };
                statusImage.SetBinding(Image.SourceProperty, "CatSatusImg");
                grid.Children.Add(statusImage, 1, 0);

                return new AlternateRowColorViewCell
                {
                    StyleId = "OpenCell",
                    EvenColor = Color.White,
                    UnevenColor = Color.White,
                    View = grid
                };
            });
        }

        /// <summary>
        /// Tablet row: a 60/40 split, a large named font size and a status image 150 wide.
        /// </summary>
        private DataTemplate CreateLargeCategoryTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(5),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };
                grid.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

                var nameLabel = new Label
                {
                    Style = FindStyle("ListViewRowLabelStyle"),
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                nameLabel.SetBinding(Label.TextProperty, "n");
                grid.Children.Add(nameLabel, 0, 0);

                var statusImage = new Image
                {
                    HorizontalOptions = LayoutOptions.EndAndExpand,
                    WidthRequest = 150
                };
                statusImage.SetBinding(Image.SourceProperty, "CatSatusImg");
                grid.Children.Add(statusImage, 1, 0);

                return new AlternateRowColorViewCell
                {
                    StyleId = "OpenCell",
                    EvenColor = Color.White,
                    UnevenColor = Color.White,
                    View = grid
                };
            });
        }

        /// <summary>
        /// The template lambdas run when cells are created, which is after Resources has been
        /// assigned. The page dictionary holds no row styles, so these lookups fall through to the
        /// application resources. Returns null if the key is absent or the value is not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as Style;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;
            return null;
        }

        private sealed partial class bc
        {
            // No parent chain is handed in, so FindResource looks in the application resources.
            private object[] parentValues;

            /// <summary>
            /// Observation row: an 80-star text column bound to "obsd" beside a 40-unit status
            /// column. The status column holds a 25×25 framed dot, rounded by a corner radius of
            /// 11, whose colour is bound to StatusColor. Both styles come from FindResource, which
            /// throws when a key is absent.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new AlternateRowColorViewCell
                {
                    EvenColor = Color.White,
                    UnevenColor = Color.White
                };

                var rowGrid = new Grid
                {
                    Style = (Style)FindResource("ListViewHeaderGridStyle"),
                    BackgroundColor = Color.White,
                    RowSpacing = 0d
                };
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                rowGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(45) });

                var label = new Label();
                label.SetBinding(Label.TextProperty, "obsd");
                Grid.SetRow(label, 0);
                Grid.SetColumn(label, 0);
                label.Style = (Style)FindResource("ListViewRowLabelStyle");
                label.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                label.Margin = new Thickness(5d, 5d, 5d, 5d);
                rowGrid.Children.Add(label);

                var statusGrid = new Grid
                {
                    Padding = new Thickness(0d, 2d, 0d, 2d)
                };
                Grid.SetRow(statusGrid, 0);
                Grid.SetColumn(statusGrid, 1);
                statusGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                statusGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(35) });

                var statusFrame = new Frame
                {
                    HasShadow = false,
                    BorderColor = Color.Black,
                    WidthRequest = 25d,
                    HeightRequest = 25d,
                    CornerRadius = 11f,
                    Margin = new Thickness(1d, 2d, 4d, 2d)
                };
                Grid.SetRow(statusFrame, 0);
                Grid.SetColumn(statusFrame, 0);
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, "StatusColor");
                statusGrid.Children.Add(statusFrame);

                rowGrid.Children.Add(statusGrid);
                cell.View = rowGrid;
                return cell;
            }

            /// <summary>
            /// Checks parents in order and returns the first match, then falls back to the
            /// application resources. If neither has the key it throws KeyNotFoundException naming
            /// that key, which stops the row from being created.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Only parents that are VisualElements with a resource dictionary are
                        // searched; other entries are skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                throw new KeyNotFoundException("StaticResource not found for key " + key);
            }
        }
    }
}
