using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using SafetyInspection.Helpers;
using SafetyInspection.Models;
using SafetyInspection.ViewModels;
using Sri.Xamarin.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Views
{
    public partial class InspectSubCatPage : ContentPage
    {
        public InspectSubCatPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole page in code. BindingContext is set first so every binding below
        /// resolves against the view model.
        /// </summary>
        private void InitializeComponent()
        {
            BindingContext = new InspectSubCatViewModel();

            Shell.SetTitleView(this, new ContentView { Content = GetResource<View>("HeaderTitleGridForSubPages") });

            var backButtonBehavior = new BackButtonBehavior { CommandParameter = BackNavigationSource.ShellNavigation };
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackButtonCommand");
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            Behaviors.Add(CreateCommandBehavior("Appearing", "PageAppearingCommand"));
            Behaviors.Add(CreateCommandBehavior("Disappearing", "PageDisappearingCommand"));

            var waitLayout = new Sri.Xamarin.Controls.WaitIndicatingLayout
            {
                MessageColor = GetResource<Color>("Primary"),
                ActivityIndicatorColor = GetResource<Color>("Primary")
            };
            waitLayout.SetBinding(Sri.Xamarin.Controls.WaitIndicatingLayout.IsBusyProperty, "IsBusy");
            waitLayout.SetBinding(Sri.Xamarin.Controls.WaitIndicatingLayout.BusyMessageProperty, Translate("PleaseWait"));

            var mainGrid = new Grid
            {
                BackgroundColor = Color.White,
                Padding = new Thickness(0)
            };
            AbsoluteLayout.SetLayoutBounds(mainGrid, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(mainGrid, AbsoluteLayoutFlags.All);
            for (int row = 0; row < 5; row++)
            {
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var titleLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Black,
                TextDecorations = TextDecorations.None,
                Style = GetResource<Style>("Standard_Label"),
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label))
            };
            titleLabel.SetBinding(Label.TextProperty, "Name");
            Grid.SetRow(titleLabel, 0);
            mainGrid.Children.Add(titleLabel);

            var uncheckedLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = Color.Red,
                TextDecorations = TextDecorations.None,
                Style = GetResource<Style>("Standard_Label"),
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label))
            };
            uncheckedLabel.SetBinding(Label.TextProperty, Translate("LblUncheckedItems"));
            Grid.SetRow(uncheckedLabel, 1);
            mainGrid.Children.Add(uncheckedLabel);

            var headerGrid = new Grid
            {
                Style = GetResource<Style>("ListViewHeaderGridStyle"),
                RowSpacing = 0
            };
            Grid.SetRow(headerGrid, 2);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });

            var separator = new Line
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(separator, 0);
            Grid.SetColumnSpan(separator, 3);
            headerGrid.Children.Add(separator);

            var yesLabel = new Label
            {
                Margin = new Thickness(12, 0, 0, 0),
                Style = GetResource<Style>("ListViewHeaderLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start
            };
            yesLabel.SetBinding(Label.TextProperty, Translate("LblYes"));
            Grid.SetRow(yesLabel, 1);
            Grid.SetColumn(yesLabel, 0);
            var yesTap = new TapGestureRecognizer();
            yesTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.YesAllCommand", source: this));
            yesLabel.GestureRecognizers.Add(yesTap);
            headerGrid.Children.Add(yesLabel);

            var itemLabel = new Label
            {
                Style = GetResource<Style>("ListViewHeaderLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.Center
            };
            itemLabel.SetBinding(Label.TextProperty, Translate("LblInspectionItem"));
            Grid.SetRow(itemLabel, 1);
            Grid.SetColumn(itemLabel, 1);
            headerGrid.Children.Add(itemLabel);

            var noLabel = new Label
            {
                Margin = new Thickness(0, 0, 12, 0),
                Style = GetResource<Style>("ListViewHeaderLabelStyle"),
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalOptions = LayoutOptions.End
            };
            noLabel.SetBinding(Label.TextProperty, Translate("LblNo"));
            Grid.SetRow(noLabel, 1);
            Grid.SetColumn(noLabel, 2);
            var noTap = new TapGestureRecognizer();
            noTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.NoAllCommand", source: this));
            noLabel.GestureRecognizers.Add(noTap);
            headerGrid.Children.Add(noLabel);

            mainGrid.Children.Add(headerGrid);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Orientation = ScrollOrientation.Vertical,
                Padding = new Thickness(5)
            };
            Grid.SetRow(scrollView, 3);

            var contentGrid = new Grid { Margin = new Thickness(0) };
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var subCategoriesLayout = new StackLayout
            {
                Margin = new Thickness(0),
                Orientation = StackOrientation.Vertical
            };
            Grid.SetRow(subCategoriesLayout, 0);
            subCategoriesLayout.SetBinding(BindableLayout.ItemsSourceProperty, "SubCategories");
            BindableLayout.SetItemTemplate(subCategoriesLayout, new DataTemplate(LoadSubCategoryTemplate));
            contentGrid.Children.Add(subCategoriesLayout);

            var commentBox = new Sri.Xamarin.Controls.TextBox();
            Grid.SetRow(commentBox, 1);
            commentBox.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Comment", BindingMode.TwoWay);
            commentBox.SetValue(Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
            commentBox.SetBinding(Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblCategoryComments"));
            commentBox.SetValue(Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
            commentBox.SetValue(Sri.Xamarin.Controls.TextBox.KeyboardLayoutProperty, Keyboard.Text);
            contentGrid.Children.Add(commentBox);

            scrollView.Content = contentGrid;
            mainGrid.Children.Add(scrollView);

            var buttonGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 10),
                Margin = new Thickness(0, 0, 0, 10)
            };
            Grid.SetRow(buttonGrid, 4);
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Star) });

            var updateButton = new Button { Style = GetResource<Style>("Btn_Green_Submit") };
            Grid.SetRow(updateButton, 0);
            Grid.SetColumn(updateButton, 0);
            updateButton.SetBinding(Button.CommandProperty, "UpdatCommand");
            updateButton.SetBinding(Button.TextProperty, Translate("BtnUpdate"));
            buttonGrid.Children.Add(updateButton);

            var cancelButton = new Button { Style = GetResource<Style>("Btn_White_Submit") };
            Grid.SetRow(cancelButton, 0);
            Grid.SetColumn(cancelButton, 1);
            cancelButton.SetBinding(Button.CommandProperty, "CancelInspectionCommand");
            cancelButton.SetBinding(Button.TextProperty, Translate("BtnCancel"));
            buttonGrid.Children.Add(cancelButton);

            mainGrid.Children.Add(buttonGrid);

            waitLayout.Children.Add(mainGrid);
            Content = waitLayout;
        }

        /// <summary>
        /// Runs the bound view-model command whenever the named page event fires.
        /// </summary>
        private static EventHandlerBehavior CreateCommandBehavior(string eventName, string commandPath)
        {
            var behavior = new EventHandlerBehavior();
            behavior.SetValue(EventHandlerBehavior.EventNameProperty, eventName);
            var action = new InvokeCommandAction();
            action.SetBinding(InvokeCommandAction.CommandProperty, commandPath);
            ((Collection<IAction>)behavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(action);
            return behavior;
        }

        private static BindingBase Translate(string key)
        {
            // Calls ProvideValue with no service provider, so the extension must build its binding
            // from Text alone; the result is a binding, not a string.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }

        private static T GetResource<T>(string key)
        {
            // Throws if the key is missing from the application resources, or if the stored value
            // is not a T.
            return (T)Application.Current.Resources[key];
        }
    }
}
