/*
 * A Xamarin.Forms page that hides its navigation bar, gets a shared IVariables service from
 * Splat's locator, and resizes one XAML button for non-English phone layouts. It also builds a
 * list row in code as a four-column grid. Each row shows yes/no images when the item's IsCheckMark
 * is true, or minus/count/plus steppers for two counters when IsNumeric is true. Between them sits
 * a text label, and a one-unit rule sits underneath. Tap gestures call commands on the page's
 * BindingContext and pass the row item, so that context must expose YesCommand, NoCommand and the
 * four Safe/UnSafe Minus/Plus commands.
 */
using Xamarin.Forms;
using SafetyInspection.ViewModels;
using Xamarin.Forms.Shapes;
using Sri.Xamarin.Controls;

namespace SafetyInspection.Views
{
    public partial class PhotoDetailPage : ContentPage
    {
        /// <summary>
        /// Resolved once in the constructor and read by SetElementSize, so an IVariables
        /// implementation must be registered with Splat before this page is created, or the lookup
        /// yields null and the size check throws.
        /// </summary>
        private readonly IVariables _Variables;
        public PhotoDetailPage()
        {
            // Attached property on the page itself; it takes effect when the page is shown inside
            // a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            _Variables = Splat.Locator.Current.GetService<IVariables>();
            // Creates the XAML-named elements such as BtnAddNewParties, so SetElementSize has to
            // run after this call.
            InitializeComponent();

            SetElementSize();
        }
        private void SetElementSize()
        {
            // Applies only on a phone with a non-English setting. For example, a non-English iOS
            // phone gets width 300 with its height left alone, while an English phone or any
            // tablet keeps the XAML sizes.
            if (!_Variables.IsEnglish() && !_Variables.IsTablet())
            {
                BtnAddNewParties.WidthRequest = 300;
                if (_Variables.IsAndroid())
                {
                    BtnAddNewParties.HeightRequest = 60;
                }
            }
        }

        /// <summary>
        /// Returns object so it can act as a DataTemplate factory. Each call builds a fresh grid
        /// whose plain-path bindings resolve against the row item set as its BindingContext.
        /// </summary>
        private object LoadDataTemplate()
        {
            Grid grid = new Grid()
            {
                Margin = new Thickness(0, 0, 0, 0),
            };
            // Column 0 holds the yes image or the safe stepper and column 1 holds the label.
            // Column 3 holds the no image or the unsafe stepper, and nothing is placed in column
            // 2. Column 1 is the only star column, so it takes all the remaining width; the weight
            // 50 would only matter against other star columns.
            grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollection
                                {
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) },
                                    new ColumnDefinition { Width = GridLength.Auto },
                                    new ColumnDefinition { Width = GridLength.Auto }
                                });
            // Row 1 is a fixed one-unit row that holds the separator line.
            grid.SetValue(Grid.RowDefinitionsProperty, new RowDefinitionCollection
                                {
                                    new RowDefinition { Height = GridLength.Auto },
                                    new RowDefinition { Height = new GridLength(1) }
                                });
            //YesImage
            var yesImg = new Image()
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 45,
                HeightRequest = 45
            };
            yesImg.SetBinding(Image.SourceProperty, "YesSatusImg");
            // Shares cell (0,0) with the safe stepper. Which one appears depends on IsCheckMark
            // versus IsNumeric on the item, and the two overlap if both are true.
            yesImg.SetBinding(IsVisibleProperty, "IsCheckMark");
            var yesimgGesturReg = new TapGestureRecognizer();
            // The source is the page, because the row's own context is the item and the commands
            // live on the page's BindingContext. The "." parameter then hands the tapped item to
            // the command.
            yesimgGesturReg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.YesCommand", source: this));
            yesimgGesturReg.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            yesImg.GestureRecognizers.Add(yesimgGesturReg);
            yesImg.SetValue(Grid.RowProperty, 0);
            yesImg.SetValue(Grid.ColumnProperty, 0);
            grid.Children.Add(yesImg);
            //SafeMInus Image and SafePlus Image and Text
            var safeMinusPlus = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
            };
            safeMinusPlus.SetValue(Grid.RowProperty, 0);
            safeMinusPlus.SetValue(Grid.ColumnProperty, 0);
            safeMinusPlus.SetBinding(StackLayout.IsVisibleProperty, "IsNumeric");

            //SafeMinusPlusImage
            var safeMinusImg = new Image()
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 45,
                HeightRequest = 45
            };
            safeMinusImg.SetBinding(Image.SourceProperty, "SafeMinusImg");
            var safeMinusGesturReg = new TapGestureRecognizer();
            safeMinusGesturReg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SafeMinusCommand", source: this));
            safeMinusGesturReg.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            safeMinusImg.GestureRecognizers.Add(safeMinusGesturReg);
            safeMinusPlus.Children.Add(safeMinusImg);
            var safePlusMinusTxt = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // Shows the item's "p" value between the minus and plus images, coloured by
            // SafeFontColor.
            safePlusMinusTxt.SetBinding(Label.TextProperty, "p");
            safePlusMinusTxt.SetBinding(Label.TextColorProperty, "SafeFontColor");
            safeMinusPlus.Children.Add(safePlusMinusTxt);
            var safeMinusPlusImg = new Image()
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 45,
                HeightRequest = 45
            };
            safeMinusPlusImg.SetBinding(Image.SourceProperty, "SafePlusImg");
            var safePlusGesturReg = new TapGestureRecognizer();
            safePlusGesturReg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SafePlusCommand", source: this));
            safePlusGesturReg.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            safeMinusPlusImg.GestureRecognizers.Add(safePlusGesturReg);
            safeMinusPlus.Children.Add(safeMinusPlusImg);
            grid.Children.Add(safeMinusPlus);

            object rowLabelStyle;
            // Looks in the page's resources first, then in the application's. If neither has the
            // key, or the value is not a Style, the "as Style" cast leaves the label with no
            // style.
            if (!Resources.TryGetValue("ListViewRowLabelStyle", out rowLabelStyle) && Application.Current != null)
                Application.Current.Resources.TryGetValue("ListViewRowLabelStyle", out rowLabelStyle);

            // The explicit FontSize (11 on phone, 20 on tablet) is a local value and so overrides
            // any font size in the looked-up style.
            var stKey = new Label()
            {
                MinimumWidthRequest = 100,
                Style = rowLabelStyle as Style,
                HorizontalOptions = LayoutOptions.Start,
                FontSize = new OnIdiom<double> { Phone = 11, Tablet = 20 }
            };
            stKey.SetBinding(Label.TextProperty, "n");
            // Row background comes from the item's "backgroundColor" property, so each row can be
            // tinted on its own.
            stKey.SetBinding(BackgroundColorProperty, "backgroundColor");
            stKey.SetValue(Grid.RowProperty, 0);
            stKey.SetValue(Grid.ColumnProperty, 1);
            grid.Children.Add(stKey);

            // Mirrors the yes image at the far end of the row. It shares cell (0,3) with the
            // unsafe stepper under the same IsCheckMark/IsNumeric split.
            var noImg = new Image()
            {
                HorizontalOptions = LayoutOptions.End,
                WidthRequest = 45,
                HeightRequest = 45
            };
            noImg.SetBinding(Image.SourceProperty, "NoSatusImg");
            noImg.SetBinding(IsVisibleProperty, "IsCheckMark");
            var noGesturReg = new TapGestureRecognizer();
            noGesturReg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NoCommand", source: this));
            noGesturReg.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            noImg.GestureRecognizers.Add(noGesturReg);
            noImg.SetValue(Grid.RowProperty, 0);
            noImg.SetValue(Grid.ColumnProperty, 3);
            grid.Children.Add(noImg);
            // EndAndExpand pushes the unsafe stepper to the trailing edge of its auto-sized column
            // 3.
            var unsafeMinusPlus = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            unsafeMinusPlus.SetValue(Grid.RowProperty, 0);
            unsafeMinusPlus.SetValue(Grid.ColumnProperty, 3);
            unsafeMinusPlus.SetBinding(StackLayout.IsVisibleProperty, "IsNumeric");

            //UnsafeMinusPlusImage
            var unSafeMinusImg = new Image()
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 45,
                HeightRequest = 45
            };
            unSafeMinusImg.SetBinding(Image.SourceProperty, "UnSafeMinusImg");
            var unSafeMinusGesturReg = new TapGestureRecognizer();
            unSafeMinusGesturReg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UnSafeMinusCommand", source: this));
            unSafeMinusGesturReg.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");

            unSafeMinusImg.GestureRecognizers.Add(unSafeMinusGesturReg);
            unsafeMinusPlus.Children.Add(unSafeMinusImg);
            var unSafePlusMinusTxt = new Label()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            // Shows the item's "f" value, coloured by UnSafeFontColor, between the unsafe minus
            // and plus images.
            unSafePlusMinusTxt.SetBinding(Label.TextProperty, "f");
            unSafePlusMinusTxt.SetBinding(Label.TextColorProperty, "UnSafeFontColor");
            unsafeMinusPlus.Children.Add(unSafePlusMinusTxt);
            var unSafeMinusPlusImg = new Image()
            {
                HorizontalOptions = LayoutOptions.Start,
                WidthRequest = 45,
                HeightRequest = 45
            };
            unSafeMinusPlusImg.SetBinding(Image.SourceProperty, "UnSafePlusImg");
            var unSafePlusGesturReg = new TapGestureRecognizer();
            unSafePlusGesturReg.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.UnSafePlusCommand", source: this));
            unSafePlusGesturReg.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
            unSafeMinusPlusImg.GestureRecognizers.Add(unSafePlusGesturReg);
            unsafeMinusPlus.Children.Add(unSafeMinusPlusImg);
            grid.Children.Add(unsafeMinusPlus);


            // Used as a horizontal rule. No stroke or end points are set, so the visible line
            // comes from the black background over a height of 1.
            var hrBoxView = new Line();

            hrBoxView.SetValue(Grid.RowProperty, 1);
            // Spans all four columns so the rule runs the full row width under row 0.
            hrBoxView.SetValue(Grid.ColumnSpanProperty, 4);
            hrBoxView.SetValue(HeightRequestProperty, 1.0);
            hrBoxView.SetValue(BackgroundColorProperty, Color.Black);
            hrBoxView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.FillAndExpand);

            grid.Children.Add(hrBoxView);
            // The grid is the template's root view, and every image, stepper, label and line above
            // is a child of it.
            return grid;

        }
    }
}
