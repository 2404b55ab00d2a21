/*
 * Shows a searchable list of jobs bound to Locator.Home. Search text is pushed into the view
 * model's SearchFilter before the list is refreshed, and initial data is requested each time the
 * page appears. Job rows are built in code as two DataTemplates handed to a selector on JobsList:
 * a compact two-level grid for phones and a four-column row for tablets. Both bind the same item
 * properties (DueDate, DueDateColor, jobname, comp, StatusImage, planNameValMsg, IsSitePlan) and
 * tint the row grid with its cell's alternating color.
 */
using SafetyInspection.Services;
using SafetyInspection.ViewModels;

using Xamarin.Forms;
using Newtonsoft.Json;
using Xamarin.Forms.Xaml;
using SafetyInspection.Helpers;
using SafetyInspection.Models;
using Sri.Xamarin.Controls;
using System;
using System.Linq;
using System.Reactive.Linq;

namespace SafetyInspection.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            // InitializeComponent must run before the next lines because it creates the named
            // elements MemoInsDueNotification and JobsList, which are null until then.
            InitializeComponent();
            this.BindingContext = Locator.Home;
            // The notification starts hidden whatever its XAML declares.
            MemoInsDueNotification.IsVisible = false;
            // The job rows are the code-built templates below: LoadDataTemplate on phones,
            // CreateOpenCellTemplate on tablets.
            JobsList.ItemTemplate = new SafetyInspection.Templates.JobStatusDataTemplateSelector { PhoneTemplate = LoadDataTemplate(), TabletTemplate = CreateOpenCellTemplate() };
        }

        /// <summary>
        /// Parses this page's XAML at runtime and applies it to this instance, as an alternative to
        /// the InitializeComponent path.
        /// </summary>
        private void __InitComponentRuntime()
        {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::SafetyInspection.Views.HomePage));
        }

     


        /// <summary>
        /// Runs on every text change. The text is stored as the filter first so that RefreshList,
        /// awaited next, filters by the new value; a cleared bar passes its empty Text straight
        /// through.
        /// </summary>
        private async void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            Locator.Home.SearchFilter = ((SearchBar)sender).Text;
            await Locator.Home.RefreshList();
        }

        protected override void OnAppearing()
        {
            // This stops home page from handling back key, which it normally
            // does and prevents user from closing app by pressing back button
            // Only a page placed straight in a ShellContent has one; as a tab its parent is the
            // BottomTabsPage.
            if (this.Parent is ShellContent shellContent)
                shellContent.ShellBackKeyBehavior = ShellBackKeyBehavior.None;

            // Shell.Current is null when the app is not hosted in a Shell, so the flyout is closed
            // only when a Shell exists.
            if (Shell.Current != null)
            {
                Shell.Current.FlyoutIsPresented = false;
            }



            // The load is posted to the main thread rather than awaited here, so OnAppearing and
            // base.OnAppearing finish without waiting for it; it is requested again on every
            // appearance.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Locator.Home.LoadInitialData();
            });

            

            base.OnAppearing();
        }

        /// <summary>
        /// Builds the tablet row: a four-column grid with due date, job name, company and status
        /// image, plus a red site-plan message below. The factory runs once per cell the list
        /// creates, so each cell gets its own controls.
        /// </summary>
        private DataTemplate CreateOpenCellTemplate()
        {
            return new DataTemplate(() =>
            {
                var openCell = new AlternateRowColorViewCell
                {
                    StyleId = "OpenCell",
                    EvenColor = Color.White,
                    UnevenColor = Color.LightGray
                };

                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(5)
                };
                // The grid's background follows the cell's own BackgroundColor, so the Even/Uneven
                // color the cell picks for its row shows across the whole row.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: openCell));
                // Star widths 20:40:30:10 split the width proportionally; on a 1000-unit row
                // (ignoring padding) the columns come to 200, 400, 300 and 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // The due date never wraps, and its color comes from the item's DueDateColor, so
                // each row can color its own date.
                var dueDateLabel = CreateRowLabel("DueDate", LineBreakMode.NoWrap);
                dueDateLabel.SetBinding(Label.TextColorProperty, "DueDateColor");
                Grid.SetColumn(dueDateLabel, 0);
                grid.Children.Add(dueDateLabel);

                var jobNameLabel = CreateRowLabel("jobname", LineBreakMode.WordWrap);
                Grid.SetColumn(jobNameLabel, 1);
                grid.Children.Add(jobNameLabel);

                var companyLabel = CreateRowLabel("comp", LineBreakMode.WordWrap);
                Grid.SetColumn(companyLabel, 2);
                grid.Children.Add(companyLabel);

                var statusImage = new Image
                {
                    Margin = new Thickness(20, 0, 20, 0)
                };
                statusImage.SetBinding(Image.SourceProperty, "StatusImage");
                Grid.SetColumn(statusImage, 3);
                grid.Children.Add(statusImage);

                // The site-plan message is red and visible only when the item's IsSitePlan is
                // true; it spans the three text columns and leaves the image column free.
                var planNameLabel = CreateRowLabel("planNameValMsg", LineBreakMode.WordWrap);
                planNameLabel.TextColor = Color.Red;
                planNameLabel.SetBinding(VisualElement.IsVisibleProperty, "IsSitePlan");
                Grid.SetRow(planNameLabel, 2);
                Grid.SetColumnSpan(planNameLabel, 3);
                grid.Children.Add(planNameLabel);

                openCell.View = grid;
                return openCell;
            });
        }

        /// <summary>
        /// Makes a label bound to textPath on the row item, using the shared row style. The large
        /// named font size and the given line-break mode are set locally, so they override any
        /// matching setters in that style.
        /// </summary>
        private Label CreateRowLabel(string textPath, LineBreakMode lineBreakMode)
        {
            var label = new Label
            {
                Style = FindStyle("ListViewRowLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                LineBreakMode = lineBreakMode
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        /// <summary>
        /// Looks in the page's own Resources first, then falls back to the application's. The
        /// Application indexer throws if the key is in neither, and the cast fails if the value is
        /// not a Style.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources.TryGetValue(key, out object value))
            {
                return (Style)value;
            }

            return (Style)Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds the phone row: an outer grid with a wide text block and a narrow 24x24 status
        /// image. The text block is an inner grid holding "due - job name" on the first line, the
        /// company below, and the red site-plan message under that.
        /// </summary>
        DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                AlternateRowColorViewCell OpenCell = new AlternateRowColorViewCell
                {
                    EvenColor = Color.White,
                    UnevenColor = Color.LightGray
                };

                Grid cm = new Grid { Padding = 5, VerticalOptions = LayoutOptions.CenterAndExpand };

                cm.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: OpenCell));

                // A 9*:1* split gives the text block nine tenths of the row and the image one
                // tenth; a 300-unit row gives 270 and 30.
                cm.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("9*") });
                cm.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("1*") });

                // expirationInfo gets no row or column, so it sits at row 0, column 0 of cm, the
                // wide column.
                Grid expirationInfo = new Grid();

                cm.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                expirationInfo.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
                
                expirationInfo.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });

                // Inner columns 18:2:70 total 90 stars; inside a 270-unit column they come to 54,
                // 6 and 210, for the due date, the separator and the job name.
                expirationInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("18*") });

                expirationInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("2*") });

                expirationInfo.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70*") });

                Label due = new Label { LineBreakMode = LineBreakMode.NoWrap, FontSize = 12 };

                Grid.SetRow(due, 0);

                Grid.SetColumn(due, 0);

                due.SetBinding(Label.TextProperty, new Binding("DueDate"));

                due.SetBinding(Label.TextColorProperty, new Binding("DueDateColor"));

                // Styles here are read straight from Application.Current.Resources rather than
                // through FindStyle, so a page-level ListViewRowLabelStyle is not consulted and a
                // missing app key throws.
                due.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                // FontSize is set again after Style; a locally set value takes precedence over any
                // FontSize setter the style carries.
                due.FontSize = Convert.ToDouble("12");

                due.LineBreakMode = LineBreakMode.NoWrap;

                expirationInfo.Children.Add(due);

                // A fixed "-" in the narrow middle column separates the due date from the job
                // name.
                Label colon = new Label { LineBreakMode = LineBreakMode.NoWrap, FontSize = 12, Text = "-" };

                Grid.SetRow(colon, 0);

                Grid.SetColumn(colon, 1);

                colon.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                colon.FontSize = Convert.ToDouble("12");

                colon.LineBreakMode = LineBreakMode.NoWrap;

                expirationInfo.Children.Add(colon);

                Label jobName = new Label { LineBreakMode = LineBreakMode.NoWrap, FontSize = 12 };

                Grid.SetRow(jobName, 0);

                Grid.SetColumn(jobName, 2);

                jobName.SetBinding(Label.TextProperty, new Binding("jobname"));

                jobName.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                jobName.FontSize = Convert.ToDouble("12");

                jobName.LineBreakMode = LineBreakMode.NoWrap;

                expirationInfo.Children.Add(jobName);

                // The company sits on the second inner row across all three columns. With no
                // LineBreakMode set it uses the Label default of word wrapping, so long names grow
                // the row instead of being cut.
                Label comp = new Label { FontSize = 12 };

                Grid.SetRow(comp, 1);

                Grid.SetColumnSpan(comp, 3);

                comp.SetBinding(Label.TextProperty, new Binding("comp"));

                comp.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                comp.FontSize = Convert.ToDouble("12");

                expirationInfo.Children.Add(comp);

                Label planNameLabel = new Label { FontSize = 12 };

                Grid.SetRow(planNameLabel, 2);

                Grid.SetColumnSpan(planNameLabel, 3);

                planNameLabel.SetBinding(Label.TextProperty, new Binding("planNameValMsg"));

                planNameLabel.Style = (Style)Application.Current.Resources["ListViewRowLabelStyle"];

                planNameLabel.FontSize = Convert.ToDouble("12");

                planNameLabel.TextColor = Color.Red;

                planNameLabel.SetBinding(Label.IsVisibleProperty, new Binding("IsSitePlan"));

                expirationInfo.Children.Add(planNameLabel);

                cm.Children.Add(expirationInfo);

                // The image goes in column 1, row 0 of the outer grid at a fixed 24x24 request,
                // whatever size the StatusImage source has.
                Image img = new Image();

                img.SetBinding(Image.SourceProperty, new Binding("StatusImage"));

                Grid.SetColumn(img, 1);

                img.WidthRequest = 24;

                img.HeightRequest = 24;

                cm.Children.Add(img);

                OpenCell.View = cm;

                return OpenCell;
            });
        }
    }
}
