using SafetyInspection.Helpers;
using SafetyInspection.Models;
using Sri.Xamarin.Controls;
using System;
using System.Linq;
using System.Reactive.Linq;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace SafetyInspection.Views
{
    public partial class HomePage : ContentPage
    {
     

        public HomePage()
        {
            InitializeComponent();
            // Binds to the shared Locator.Home instance, the same one the search handler and
            // OnAppearing update.
            this.BindingContext = Locator.Home;
            MemoInsDueNotification.IsVisible = false;
        }

        private async void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The filter must be set before RefreshList, which reads it. Every keystroke triggers
            // a refresh.
            Locator.Home.SearchFilter = ((SearchBar)sender).Text;
            await Locator.Home.RefreshList();
        }

        protected override void OnAppearing()
        {
            // This stops home page from handling back key, which it normally
            // does and prevents user from closing app by pressing back button
            ((ShellContent)this.Parent).ShellBackKeyBehavior = ShellBackKeyBehavior.None;

            // Shell.Current can be null, so the flyout is closed only when a shell exists.
            if (Shell.Current != null)
            {
                Shell.Current.FlyoutIsPresented = false;
            }



            // Queued on the main thread so OnAppearing returns without waiting for the load; the
            // load runs again every time the page appears.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Locator.Home.LoadInitialData();
            });

            

            base.OnAppearing();
        }

        private DataTemplate CreateOpenCellTemplate()
        {
            // The factory runs for each cell it creates, so every row gets its own grid and
            // bindings.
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
                // The grid covers the cell, so it copies the cell's BackgroundColor; without this
                // binding the alternating white/light-gray rows would not show.
                grid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BackgroundColor", source: openCell));
                // Star widths split the row 20:40:30:10, e.g. 400 units wide gives 80, 160, 120
                // and 40.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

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
        /// Explicit FontSize and LineBreakMode take precedence over the same properties set by the
        /// style.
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

        private Style FindStyle(string key)
        {
            // Page resources are checked before application resources, so a page-level style with
            // the same key wins.
            if (Resources.TryGetValue(key, out object value))
            {
                return (Style)value;
            }

            // Falls back to application-wide resources; this indexer throws if the key exists in
            // neither dictionary.
            return (Style)Application.Current.Resources[key];
        }
    }

}
