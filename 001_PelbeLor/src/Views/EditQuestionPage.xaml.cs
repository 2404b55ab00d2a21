/*
 * Builds a screen for editing one question entirely in code: a scrolling column with the section
 * name, a "question X of Y" counter, the question text and instructions, an answer area chosen by
 * template, corrective-action and notes boxes, a photo picker, a follow-up question list, a busy
 * spinner and a grid of previous, save, next and cancel buttons. Every control is wired by binding
 * to an EditQuestionViewModel set as BindingContext, so the page keeps no editing state apart from
 * the two navigation buttons. The constructor runs the XAML loader, then the in-code builder, then
 * SetImage, which picks arrow images by language through IVariables. Static resources are looked
 * up in the page's resources first, which include the merged QuestionTemplatesDictionary, and then
 * in the application's. The page's Appearing and Disappearing events are forwarded to view-model
 * commands through behaviors.
 */
using PelbeLor.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Splat;
using System;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using PelbeLor.LocalizationResources;
using Sri.Xamarin.Behaviors;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Converters;
using Sri.Xamarin.Models.Enums;
using iOSSpecific = Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace PelbeLor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditQuestionPage : ContentPage
    {
        /// <summary>
        /// Resolved from Splat's service locator when the page is constructed, so an IVariables
        /// registration must already exist before any EditQuestionPage is created.
        /// </summary>
        private readonly IVariables _Variables = Locator.Current.GetService<IVariables>();
        /// <summary>
        /// The question navigation buttons, made in InitializeComponentInCode.
        /// </summary>
        private ImageButton PrevButton;
        /// <summary>
        /// Both buttons are fields rather than locals because SetImage changes their images after
        /// the layout is built.
        /// </summary>
        private ImageButton NextButton;

        public EditQuestionPage()
        {
            InitializeComponent();
            InitializeComponentInCode();
            // Must run after InitializeComponentInCode, which creates PrevButton and NextButton; called
            // earlier, the assignments below would hit null fields.
            SetImage();
        }

        /// <summary>
        /// English gets the plain arrow files and any other language gets the _es files. Only the
        /// image sources change; commands and visibility bindings stay as they are. Because it is
        /// public, it can be run again after construction, but not before, since the buttons would
        /// still be null.
        /// </summary>
        public void SetImage()
        {
            if (_Variables.IsEnglish())
            {
                PrevButton.Source = "PreviousArrow.png";
                NextButton.Source = "NextArrow.png";
            }
            else
            {
                PrevButton.Source = "PreviousArrow_es.png";
                NextButton.Source = "NextArrow_es.png";
            }
        }

        /// <summary>
        /// Builds the whole visual tree and assigns it to Content only at the very end. The
        /// resource dictionary is merged early on so that the FindStaticResource calls further down
        /// can find the keys it defines.
        /// </summary>
        private void InitializeComponentInCode()
        {
            var rootLayout = new StackLayout();
            var scrollView = new ScrollView();
            var contentLayout = new StackLayout { Padding = new Thickness(5) };
            var questionLayout = new StackLayout();
            var followupLayout = new StackLayout { Spacing = 0 };
            var followupList = new StackLayout();

            PrevButton = new ImageButton { StyleId = "PrevButton" };
            NextButton = new ImageButton { StyleId = "NextButton" };
            @this = this;

            // Reuses the name scope that InitializeComponent may already have set, or creates a
            // new one. Registering the buttons lets FindByName resolve them. Registering the same
            // name twice in one scope throws, so this method must run only once per page.
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            // Only fills in StyleId when nothing has set it yet, so an existing value is kept.
            if (StyleId == null)
                StyleId = "this";
            nameScope.RegisterName("PrevButton", PrevButton);
            nameScope.RegisterName("NextButton", NextButton);

            var pageResources = new ResourceDictionary();
            // The dictionary is added to MergedDictionaries before its source is loaded.
            // Resources.TryGetValue also searches merged dictionaries, so FindStaticResource will
            // see these keys.
            Resources.MergedDictionaries.Add(pageResources);
            pageResources.SetAndLoadSource(
                new Uri("QuestionTemplatesDictionary.xaml;assembly=PelbeLor", UriKind.RelativeOrAbsolute),
                "src/Views/QuestionTemplatesDictionary.xaml",
                typeof(EditQuestionPage).Assembly,
                null);

            // Casting OnIdiom to double picks a value for the current device once, when the page
            // is built. A phone gets 120 by 50 and a tablet 240 by 60. Any other idiom gets 0,
            // because no default is set.
            var navigationButtonStyle = new Style(typeof(ImageButton));
            navigationButtonStyle.Setters.Add(new Setter
            {
                Property = VisualElement.WidthRequestProperty,
                Value = (double)new OnIdiom<double> { Tablet = 240, Phone = 120 }
            });
            navigationButtonStyle.Setters.Add(new Setter
            {
                Property = VisualElement.HeightRequestProperty,
                Value = (double)new OnIdiom<double> { Tablet = 60, Phone = 50 }
            });
            navigationButtonStyle.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = Color.Transparent
            });

            var invertBool = new InverseBoolConverter();
            // These keys live on contentLayout, not on the page, so FindStaticResource, which
            // reads only page and application resources, never finds them. The code below uses the
            // local style and converter objects directly instead.
            var contentResources = new ResourceDictionary
            {
                { "QuestionNavigationImageButtonStyle", navigationButtonStyle },
                { "InvertBool", invertBool }
            };
            contentLayout.Resources = contentResources;

            // Only takes effect on iOS when the page is shown modally; it lets the content
            // underneath stay visible behind the page.
            SetValue(iOSSpecific.Page.ModalPresentationStyleProperty, iOSSpecific.UIModalPresentationStyle.OverFullScreen);
            SetValue(Shell.TitleViewProperty, FindStaticResource("HeaderTitleViewForPopups"));
            // Set on the page, this context flows to every child once Content is assigned, so all
            // the string-path bindings below resolve against this view model. questionContent is
            // the one exception, because it overrides its own context.
            BindingContext = new EditQuestionViewModel();

            // Passes ShellNavigation as the command parameter, so BackButtonCommand can tell a
            // Shell back press apart from other ways of leaving the page.
            var backButtonBehavior = new BackButtonBehavior { CommandParameter = BackNavigationSource.ShellNavigation };
            backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackButtonCommand");
            Shell.SetBackButtonBehavior(this, backButtonBehavior);

            // Each lifecycle event goes through an EventHandlerBehavior to an InvokeCommandAction
            // whose Command is bound to a view-model command. This keeps the page free of handler
            // code.
            var appearingAction = new InvokeCommandAction();
            appearingAction.SetBinding(InvokeCommandAction.CommandProperty, "PageAppearingCommand");
            var appearingBehavior = new EventHandlerBehavior();
            appearingBehavior.SetValue(EventHandlerBehavior.EventNameProperty, "Appearing");
            ((Collection<IAction>)appearingBehavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(appearingAction);
            Behaviors.Add(appearingBehavior);

            var disappearingAction = new InvokeCommandAction();
            disappearingAction.SetBinding(InvokeCommandAction.CommandProperty, "PageDisappearingCommand");
            var disappearingBehavior = new EventHandlerBehavior();
            disappearingBehavior.SetValue(EventHandlerBehavior.EventNameProperty, "Disappearing");
            ((Collection<IAction>)disappearingBehavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(disappearingAction);
            Behaviors.Add(disappearingBehavior);

            var largeLabelStyle = (Style)FindStaticResource("LargeInfoLabelStyle");
            var mediumLabelStyle = (Style)FindStaticResource("MediumInfoLabelStyle");

            // Hides the whole question while IsBusy is true. The activity indicator further down
            // binds IsBusy without inversion, so exactly one of the two is shown at a time.
            questionLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsBusy", converter: invertBool));

            var sectionLabel = new Label { Style = largeLabelStyle, HorizontalOptions = LayoutOptions.Center };
            sectionLabel.SetBinding(Label.TextProperty, "SectionName");
            questionLayout.Children.Add(sectionLabel);

            var numberLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0,
                HorizontalOptions = LayoutOptions.Center
            };

            var questionWordLabel = new Label { Style = mediumLabelStyle };
            questionWordLabel.SetBinding(Label.TextProperty, Translate("LblQuestion"));
            numberLayout.Children.Add(questionWordLabel);

            var currentNumberLabel = new Label { Style = mediumLabelStyle };
            currentNumberLabel.SetBinding(Label.TextProperty, "CurrentQuestionNumber");
            numberLayout.Children.Add(currentNumberLabel);

            var ofLabel = new Label { Style = mediumLabelStyle };
            ofLabel.SetBinding(Label.TextProperty, Translate("LblOf"));
            numberLayout.Children.Add(ofLabel);

            var totalLabel = new Label { Style = mediumLabelStyle };
            totalLabel.SetBinding(Label.TextProperty, "TotalQuestions");
            numberLayout.Children.Add(totalLabel);

            questionLayout.Children.Add(numberLayout);

            questionLayout.Children.Add(new BoxView { Color = Color.Black, HeightRequest = 1 });

            var questionTextLabel = new Label { Style = largeLabelStyle };
            questionTextLabel.SetBinding(Label.TextProperty, "CurrentQuestionText");
            questionLayout.Children.Add(questionTextLabel);

            var instructionsLabel = new Label { Style = mediumLabelStyle };
            // AppResources.LblQuestionInfo is read once, when the page is built, and used as a
            // String.Format pattern with the instructions as {0}.
            instructionsLabel.SetBinding(Label.TextProperty, new Binding("CurrentQuestionInstructions", stringFormat: AppResources.LblQuestionInfo));
            questionLayout.Children.Add(instructionsLabel);

            // The control's BindingContext is bound to CurrentQuestion, so the template selector
            // receives the question object and the chosen template binds to that question's own
            // properties.
            var questionContent = new ContentControl
            {
                ContentTemplateSelector = (DataTemplateSelector)FindStaticResource("QuestionTemplateSelector"),
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            questionContent.SetBinding(BindableObject.BindingContextProperty, "CurrentQuestion");
            questionLayout.Children.Add(questionContent);

            // The TwoWay binding writes RequiresCorrectiveAction back to the view model. The same
            // property also controls whether the corrective-action notes box below is shown.
            var correctiveActionCheckbox = new ColoredCheckbox { Margin = new Thickness(0, 10, 0, 0) };
            correctiveActionCheckbox.SetBinding(ColoredCheckbox.IsCheckedProperty, "RequiresCorrectiveAction", BindingMode.TwoWay);
            correctiveActionCheckbox.SetBinding(VisualElement.IsVisibleProperty, "ShowCorrectiveAction");
            correctiveActionCheckbox.SetBinding(ColoredCheckbox.LabelProperty, Translate("LblRequiresAction"));
            correctiveActionCheckbox.SetValue(ColoredCheckbox.CheckedColorProperty, CheckboxColor.Green);
            questionLayout.Children.Add(correctiveActionCheckbox);

            var correctiveActionNotes = new TextBox();
            correctiveActionNotes.SetBinding(TextBox.TextProperty, "CorrectiveActionNotes", BindingMode.TwoWay);
            // Input is capped at 1500 characters. The general notes box below uses the same limit.
            correctiveActionNotes.SetValue(TextBox.MaxLengthProperty, 1500);
            correctiveActionNotes.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblActNeeded"));
            correctiveActionNotes.SetValue(TextBox.IsMultilineProperty, true);
            correctiveActionNotes.SetBinding(VisualElement.IsVisibleProperty, "RequiresCorrectiveAction");
            questionLayout.Children.Add(correctiveActionNotes);

            var notes = new TextBox();
            notes.SetBinding(TextBox.TextProperty, "Notes", BindingMode.TwoWay);
            notes.SetValue(TextBox.MaxLengthProperty, 1500);
            notes.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblNotes"));
            notes.SetValue(TextBox.IsMultilineProperty, true);
            notes.SetBinding(VisualElement.IsVisibleProperty, "ShowNotes");
            questionLayout.Children.Add(notes);

            // Camera photos are kept out of the device gallery. Up to 50 images are allowed, and
            // their bytes flow TwoWay to Photos. Deleting a photo first asks the view model's
            // ConfirmPhotoDeleteFunc.
            var photoPicker = new PhotoPicker();
            photoPicker.SetValue(PhotoPicker.SaveCameraImagesToGalleryProperty, false);
            photoPicker.SetValue(PhotoPicker.UseMultiplePhotosProperty, true);
            photoPicker.SetBinding(PhotoPicker.ImagesBytesProperty, "Photos", BindingMode.TwoWay);
            photoPicker.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblPhotos"));
            photoPicker.SetBinding(PhotoPicker.ConfirmDeletePhotoFuncProperty, "ConfirmPhotoDeleteFunc");
            photoPicker.SetValue(PhotoPicker.MaxImageCountProperty, 50);
            questionLayout.Children.Add(photoPicker);

            followupLayout.SetBinding(VisualElement.IsVisibleProperty, "ShowFollowupQuestions");

            var followupHeader = new Label
            {
                BackgroundColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };
            followupHeader.SetBinding(Label.TextProperty, Translate("LblAddntQsts"));
            followupLayout.Children.Add(followupHeader);

            // BindableLayout creates one row for each item in FollowupQuestions. Rows are built
            // through followupTemplate, whose LoadTemplate is pointed at the loader, so every row
            // comes from the page resource FollowupQuestionTemplate.
            followupList.SetBinding(BindableLayout.ItemsSourceProperty, "FollowupQuestions");
            var followupTemplate = new DataTemplate();
            var followupTemplateLoader = new FollowupQuestionTemplateLoader
            {
                parentValues = new object[] { followupTemplate, followupList, followupLayout, questionLayout, contentLayout, scrollView, rootLayout, this },
                root = this
            };
            ((IDataTemplate)followupTemplate).LoadTemplate = followupTemplateLoader.LoadDataTemplate;
            BindableLayout.SetItemTemplate(followupList, followupTemplate);
            followupLayout.Children.Add(followupList);

            questionLayout.Children.Add(followupLayout);
            contentLayout.Children.Add(questionLayout);

            var busyIndicator = new ActivityIndicator
            {
                Style = (Style)FindStaticResource("GreenActivityIndicatorStyle"),
                Color = (Color)FindStaticResource("Primary")
            };
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Grid.SetRow(busyIndicator, 0);
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            contentLayout.Children.Add(busyIndicator);

            // The grid has two rows and three star columns weighted 30:40:30; on a 300-unit width
            // that gives 90, 120 and 90. Previous, Save and Next share row 0, and Cancel sits
            // under Save in row 1.
            var buttonGrid = new Grid();
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.RowDefinitions.Add(new RowDefinition());
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
            buttonGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30, GridUnitType.Star) });

            PrevButton.HorizontalOptions = LayoutOptions.Start;
            PrevButton.SetBinding(ImageButton.CommandProperty, "PreviousCommand");
            PrevButton.Style = navigationButtonStyle;
            // The button's visibility follows its own IsEnabled, which the bound command's
            // CanExecute drives. When there is no previous question, the button disappears instead
            // of showing greyed out.
            PrevButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: PrevButton));
            buttonGrid.Children.Add(PrevButton);

            var saveButton = new Button { HorizontalOptions = LayoutOptions.Center };
            saveButton.SetBinding(Button.TextProperty, Translate("Btn_Save"));
            Grid.SetColumn(saveButton, 1);
            saveButton.SetBinding(Button.CommandProperty, "SaveCommand");
            saveButton.Style = (Style)FindStaticResource("Btn_Green_Small_Submit");
            buttonGrid.Children.Add(saveButton);

            // Column 2 with End alignment mirrors PrevButton, which sits in column 0 with Start
            // alignment.
            Grid.SetColumn(NextButton, 2);
            NextButton.HorizontalOptions = LayoutOptions.End;
            NextButton.SetBinding(ImageButton.CommandProperty, "NextCommand");
            NextButton.Style = navigationButtonStyle;
            NextButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEnabled", source: NextButton));
            buttonGrid.Children.Add(NextButton);

            var cancelButton = new Button { HorizontalOptions = LayoutOptions.Center };
            cancelButton.SetBinding(Button.TextProperty, Translate("Btn_Cancel"));
            Grid.SetColumn(cancelButton, 1);
            Grid.SetRow(cancelButton, 1);
            cancelButton.SetBinding(Button.CommandProperty, "CancelCommand");
            cancelButton.Style = (Style)FindStaticResource("Btn_White_Small_Submit");
            buttonGrid.Children.Add(cancelButton);

            contentLayout.Children.Add(buttonGrid);
            scrollView.Content = contentLayout;
            rootLayout.Children.Add(scrollView);
            // Assigned last, so the whole tree attaches at once and inherits the view model set
            // earlier as BindingContext.
            Content = rootLayout;
        }

        /// <summary>
        /// Checks the page's own and merged resources first, then falls back to the application's
        /// dictionary. The application indexer throws when the key is found in neither place.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Gets from code the same localized binding that the XAML translate extension would
        /// produce for a resource key. ProvideValue is called without a service provider.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<BindingBase>)new PelbeLor.Helpers.TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Builds a follow-up question's row from the XAML's FollowupQuestionTemplate.
        /// </summary>
        private sealed class FollowupQuestionTemplateLoader
        {
            internal object[] parentValues;
            internal EditQuestionPage root;

            /// <summary>
            /// Runs once for every follow-up row the bindable layout creates, and each call returns
            /// fresh content. The resource indexer throws if FollowupQuestionTemplate is missing.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return ((DataTemplate)root.Resources["FollowupQuestionTemplate"]).CreateContent();
            }
        }
    }
}
