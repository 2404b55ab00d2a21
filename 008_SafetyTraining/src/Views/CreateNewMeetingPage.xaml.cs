/*
 * Builds the new-meeting page entirely in code and binds it to a CreateNewMeetingViewModel. The
 * page takes the user through five full-size overlay panels: choose a source, a category and a
 * toolbox talk, preview its PDF, then confirm the meeting details. All five panels sit inside one
 * busy-indicating layout, and each is shown or hidden by its own boolean on the view model, so the
 * view model drives the steps by changing those flags. Static helpers build the repeated pieces
 * (headers, selection lists, entry boxes, buttons), each wired by binding path. Visible text comes
 * from translation bindings and colours and styles from application resources.
 */
using SafetyTraining.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using System.Linq;
using SafetyTraining.Templates;
using SafetyTraining.Helpers;
using Sri.Xamarin.Behaviors;
using Sri.Xamarin.Models.Enums;
using CheckboxList = Sri.Xamarin.Controls.CheckboxList;
using Line = Xamarin.Forms.Shapes.Line;
using PdfWebView = Sri.Xamarin.Controls.PdfWebView;
using PrimaryControlBase = Sri.Xamarin.Controls.PrimaryControlBase;
using SegmentList = Sri.Xamarin.Controls.SegmentList;
using SriDatePicker = Sri.Xamarin.Controls.DatePicker;
using TextBox = Sri.Xamarin.Controls.TextBox;
using WaitIndicatingLayout = Sri.Xamarin.Controls.WaitIndicatingLayout;

namespace SafetyTraining.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateNewMeetingPage : ContentPage
    {
        /// <summary>
        /// Layout and bindings are built in code by InitializeComponent below; the page has no XAML.
        /// </summary>
        public CreateNewMeetingPage()
        {
            // Must run first; the page's children do not exist until it has built the tree.
            InitializeComponent();
        }

		void InitializeComponent ()
		{
			var titleView = new ContentView();
			// The title view's content is bound to IsOnline through a converter resource, so the
			// header changes with the online state; it resolves once BindingContext is set just
			// below.
			titleView.SetBinding(ContentView.ContentProperty, new Binding("IsOnline", converter: (IValueConverter)AppResource("BoolToHeaderForPopupsConv")));
			Shell.SetTitleView(this, titleView);

			BindingContext = new CreateNewMeetingViewModel();

			// The parameter tells the bound back command that the back press came from shell
			// navigation rather than from a button on the page.
			var backButtonBehavior = new BackButtonBehavior { CommandParameter = BackNavigationSource.ShellNavigation };
			backButtonBehavior.SetBinding(BackButtonBehavior.CommandProperty, "BackButtonCommand");
			Shell.SetBackButtonBehavior(this, backButtonBehavior);

			// Appearing and Disappearing are forwarded to view-model commands rather than handled
			// in the page's code.
			Behaviors.Add(CreateEventCommandBehavior("Appearing", "PageAppearingCommand"));
			Behaviors.Add(CreateEventCommandBehavior("Disappearing", "PageDisappearingCommand"));

			var waitLayout = new WaitIndicatingLayout();
			waitLayout.SetBinding(WaitIndicatingLayout.IsBusyProperty, "IsBusy");
			// The busy message is a translation binding rather than a fixed string, so it follows
			// the translation key.
			waitLayout.SetBinding(WaitIndicatingLayout.BusyMessageProperty, Translate("BusyMessagePleaseWait"));
			waitLayout.ActivityIndicatorColor = (Color)AppResource("Primary");
			waitLayout.MessageColor = (Color)AppResource("Primary");

			// Children are added in step order; which panel is actually seen depends only on the
			// visibility flag each one is bound to.
			waitLayout.Children.Add(CreateSourcesPanel());
			waitLayout.Children.Add(CreateCategoriesPanel());
			waitLayout.Children.Add(CreateToolBoxTalksPanel());
			waitLayout.Children.Add(CreatePreviewPanel());
			waitLayout.Children.Add(CreateConfirmationPanel());

			Content = waitLayout;
		}

		StackLayout CreateSourcesPanel ()
		{
			var panel = CreateOverlayPanel("IsSourcesShown");
			// The selector is passed to the list as its ItemTemplate and chooses the even or
			// uneven row template per row, so rows alternate in background.
			var templateSelector = new ListViewAlternatingTemplateSelector
			{
				UnevenTemplate = new DataTemplate(LoadSourcesUnevenTemplate),
				EvenTemplate = new DataTemplate(LoadSourcesEvenTemplate)
			};
			// The selector is also stored in this panel's own resources; each panel has its own
			// dictionary, so reusing a key in another panel causes no clash.
			panel.Resources.Add("SourcesTemplateSelector", templateSelector);

			panel.Children.Add(CreateHeaderLabel("LblSearchSource"));

			var searchLayout = new StackLayout { Margin = new Thickness(10, 5, 10, 5) };
			var searchBox = new TextBox();
			// With the header shown as a placeholder, the translated text appears inside the empty
			// box instead of above it.
			searchBox.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Placeholder);
			searchBox.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("TxtKeywordSearch"));
			// The keyboard shows a Search key, and pressing it runs SearchCommand; SearchTerms is
			// updated two-way as the user types.
			searchBox.SetValue(TextBox.ReturnTypeProperty, ReturnType.Search);
			searchBox.SetBinding(TextBox.TextProperty, "SearchTerms", BindingMode.TwoWay);
			searchBox.SetBinding(TextBox.ReturnCommandProperty, "SearchCommand");
			searchLayout.Children.Add(searchBox);

			var exampleLabel = new Label
			{
				FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
				TextColor = Color.Black
			};
			exampleLabel.SetBinding(Label.TextProperty, Translate("LblExampleKeywordSearch"));
			searchLayout.Children.Add(exampleLabel);
			panel.Children.Add(searchLayout);

			panel.Children.Add(CreateSeparatorLine());
			panel.Children.Add(CreateSelectionList("Sources", "SelectedSource", templateSelector, "LblSelectSource"));
			panel.Children.Add(CreateSeparatorLine());

			var customTalksLabel = new Label
			{
				TextColor = Color.Black,
				HorizontalTextAlignment = TextAlignment.Center,
				LineBreakMode = LineBreakMode.WordWrap,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
			};
			customTalksLabel.SetBinding(Label.TextProperty, Translate("LblCustomToolboxTalks"));
			panel.Children.Add(customTalksLabel);

			// Users whose talk is not listed can tap here to contact support through
			// EmailSupportCommand.
			panel.Children.Add(CreateSubmitButton("BtnClickHere", "EmailSupportCommand"));
			return panel;
		}

		StackLayout CreateCategoriesPanel ()
		{
			var panel = CreateOverlayPanel("IsCategoriesShown");
			var templateSelector = new ListViewAlternatingTemplateSelector
			{
				UnevenTemplate = new DataTemplate(LoadCategoriesUnevenTemplate),
				EvenTemplate = new DataTemplate(LoadCategoriesEvenTemplate)
			};
			panel.Resources.Add("CategoriesTemplateSelector", templateSelector);

			panel.Children.Add(CreateHeaderLabel("LblSelectCategory"));
			// A null header key means the list gets no header label of its own; the panel's header
			// above serves instead.
			panel.Children.Add(CreateSelectionList("Categories", "SelectedCategory", templateSelector, null));
			return panel;
		}

		StackLayout CreateToolBoxTalksPanel ()
		{
			var panel = CreateOverlayPanel("IsToolboxTalksShown");
			var templateSelector = new ListViewAlternatingTemplateSelector
			{
				UnevenTemplate = new DataTemplate(LoadToolBoxTalksUnevenTemplate),
				EvenTemplate = new DataTemplate(LoadToolBoxTalksEvenTemplate)
			};
			panel.Resources.Add("CategoriesTemplateSelector", templateSelector);

			panel.Children.Add(CreateHeaderLabel("LblToolBoxTalk"));
			panel.Children.Add(CreateSelectionList("ToolBoxTalks", "SelectedToolBoxTalk", templateSelector, null));
			return panel;
		}

		StackLayout CreatePreviewPanel ()
		{
			var panel = CreateOverlayPanel("IsPreviewShown");

			var headerGrid = new Grid { BackgroundColor = Color.LightGray };
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
			// Column 0 takes all remaining width for the title; column 1 is fixed at 100 units for
			// the language selector.
			headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(100) });
			headerGrid.Children.Add(CreateHeaderLabel("LblToolBoxTalk"));

			var languageList = new SegmentList { Margin = new Thickness(5) };
			languageList.SetBinding(SegmentList.ListColorProperty, "LanguageColor");
			Grid.SetColumn(languageList, 1);
			// The language selector is only visible when the view model says a choice of language
			// exists.
			languageList.SetBinding(VisualElement.IsVisibleProperty, "CanChooseLanguage");
			languageList.SetBinding(SegmentList.ItemsSourceProperty, "Languages");
			languageList.SetBinding(SegmentList.SelectedItemProperty, "SelectedLanguage");
			headerGrid.Children.Add(languageList);
			panel.Children.Add(headerGrid);

			var pdfView = new PdfWebView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			// The viewer shows whatever PDF the view model puts in PdfFileToShow, for example
			// after the selected language changes.
			pdfView.SetBinding(PdfWebView.UriProperty, "PdfFileToShow");
			panel.Children.Add(pdfView);

			panel.Children.Add(CreateSubmitButton("BtnCreateMeeting", "CreateMeetingCommand"));
			return panel;
		}

		StackLayout CreateConfirmationPanel ()
		{
			var panel = CreateOverlayPanel("IsConfirmationShown");
			panel.Children.Add(CreateHeaderLabel("LblConfirmMeeting"));

			var formLayout = new StackLayout { Margin = new Thickness(5) };
			// Maximum lengths: 150 for the title, 250 for the description, 50 for each short field
			// below, and 500 for the notes.
			formLayout.Children.Add(CreateEntryBox(150, "NewTitle", "TxtTitle"));
			formLayout.Children.Add(CreateEntryBox(250, "NewDescription", "TxtDescription"));

			var datePicker = new SriDatePicker();
			// Only a date is picked, and clearing is disabled, so NewDate is never emptied through
			// this control.
			datePicker.SetValue(SriDatePicker.IncludeTimeProperty, false);
			datePicker.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("DtPkrMeetingDate"));
			datePicker.SetBinding(SriDatePicker.DateProperty, "NewDate", BindingMode.TwoWay);
			datePicker.SetValue(SriDatePicker.AllowValueToBeClearedProperty, false);
			formLayout.Children.Add(datePicker);

			formLayout.Children.Add(CreateEntryBox(50, "NewLocation", "TxtLocationDescription"));
			formLayout.Children.Add(CreateEntryBox(50, "NewProject", "TxtProject"));
			formLayout.Children.Add(CreateEntryBox(50, "NewDivision", "TxtDivision"));
			formLayout.Children.Add(CreateEntryBox(50, "NewCommunity", "TxtCommunity"));

			var notesBox = new TextBox();
			notesBox.SetValue(TextBox.MaxLengthProperty, 500);
			notesBox.SetBinding(TextBox.TextProperty, "NewNotes", BindingMode.TwoWay);
			notesBox.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("TxtNotes"));
			notesBox.SetValue(TextBox.IsMultilineProperty, true);
			formLayout.Children.Add(notesBox);

			var employeeGroupsList = new CheckboxList();
			employeeGroupsList.SetBinding(CheckboxList.ItemsSourceProperty, "EmployeeGroups");
			employeeGroupsList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("ChkEmployeeGroups"));
			formLayout.Children.Add(employeeGroupsList);

			formLayout.Children.Add(CreateSubmitButton("BtnConfirmMeeting", "ConfirmMeetingCommand"));

			// Only the form scrolls; the header label stays fixed above it.
			panel.Children.Add(new ScrollView { Content = formLayout });
			return panel;
		}

		/// <summary>
		/// Builds an empty panel that fills its parent and is shown only while the bool at
		/// visibilityPath is true.
		/// </summary>
		static StackLayout CreateOverlayPanel (string visibilityPath)
		{
			var panel = new StackLayout { Margin = new Thickness(0, 0, 0, 5) };
			// These attached values are read by an AbsoluteLayout parent; with flag All, the
			// bounds (0, 0, 1, 1) are proportional, meaning position 0,0 and size 100% by 100%, so
			// the panel covers the whole area.
			AbsoluteLayout.SetLayoutBounds(panel, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(panel, AbsoluteLayoutFlags.All);
			panel.SetBinding(VisualElement.IsVisibleProperty, visibilityPath);
			return panel;
		}

		/// <summary>
		/// Grey, centred, large header text whose content comes from the translation key.
		/// </summary>
		static Label CreateHeaderLabel (string textKey)
		{
			var label = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HorizontalTextAlignment = TextAlignment.Center,
				BackgroundColor = Color.LightGray,
				TextColor = Color.Black,
				FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
			};
			label.SetBinding(Label.TextProperty, Translate(textKey));
			return label;
		}

		static Line CreateSeparatorLine ()
		{
			// A thin horizontal rule: the 2-unit height request and black background give the
			// visible line, stretched to full width.
			return new Line
			{
				X1 = 0,
				X2 = 100,
				Y1 = 0,
				Y2 = 1,
				HeightRequest = 2,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				BackgroundColor = Color.Black
			};
		}

		/// <summary>
		/// Builds a list whose items and selection are bound by path; the selection is two-way, so
		/// a tap writes the chosen item into the view model and the view model can also set or
		/// clear it.
		/// </summary>
		static ListView CreateSelectionList (string itemsPath, string selectedItemPath, DataTemplate itemTemplate, string headerKey)
		{
			var list = new ListView
			{
				HasUnevenRows = true,
				Margin = new Thickness(5, 0, 5, 0),
				SeparatorColor = Color.Gray,
				ItemTemplate = itemTemplate
			};
			list.SetBinding(ListView.ItemsSourceProperty, itemsPath);
			list.SetBinding(ListView.SelectedItemProperty, selectedItemPath, BindingMode.TwoWay);
			if (headerKey != null)
				list.Header = CreateHeaderLabel(headerKey);
			return list;
		}

		/// <summary>
		/// Single-line text box with a length cap, a two-way text binding and a translated header;
		/// the Next return key moves on to the next field.
		/// </summary>
		static TextBox CreateEntryBox (int maxLength, string textPath, string headerKey)
		{
			var textBox = new TextBox();
			textBox.SetValue(TextBox.MaxLengthProperty, maxLength);
			textBox.SetBinding(TextBox.TextProperty, textPath, BindingMode.TwoWay);
			textBox.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate(headerKey));
			textBox.SetValue(TextBox.ReturnTypeProperty, ReturnType.Next);
			return textBox;
		}

		static Button CreateSubmitButton (string textKey, string commandPath)
		{
			// The style is cast from an application resource, so a missing key or a non-Style
			// value fails when the button is built.
			var button = new Button { Style = (Style)AppResource("Btn_Green_Submit") };
			button.SetBinding(Button.TextProperty, Translate(textKey));
			button.SetBinding(Button.CommandProperty, commandPath);
			return button;
		}

		/// <summary>
		/// Wraps a command in a behavior that listens for the named event on the element it is
		/// attached to and runs the command bound at commandPath.
		/// </summary>
		static EventHandlerBehavior CreateEventCommandBehavior (string eventName, string commandPath)
		{
			var action = new InvokeCommandAction();
			action.SetBinding(InvokeCommandAction.CommandProperty, commandPath);

			// The action goes into the behavior's own Actions collection, read through its
			// bindable property, so the event handler has something to invoke.
			var behavior = new EventHandlerBehavior();
			behavior.SetValue(EventHandlerBehavior.EventNameProperty, eventName);
			((Collection<IAction>)behavior.GetValue(BehaviorPropertiesBase.ActionsProperty)).Add(action);
			return behavior;
		}

		/// <summary>
		/// Calls the translation markup extension directly, as XAML would, with no service
		/// provider, and returns the binding it produces for use with SetBinding.
		/// </summary>
		static BindingBase Translate (string key)
		{
			return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
		}

		/// <summary>
		/// Looks the key up in the running application's resources; Application.Current must
		/// already be set, and a missing key throws from the dictionary indexer.
		/// </summary>
		static object AppResource (string key)
		{
			return Application.Current.Resources[key];
		}

		// Row template for the selection lists, on a lightly shaded background.
		private static DataTemplate ShadedSelectionItemTemplate
		{
			// Each read builds a new DataTemplate, so each row request produces a separate cell.
			get { return CreateSelectionItemTemplate(Color.WhiteSmoke); }
		}

		// Row template for the selection lists, on a white background.
		private static DataTemplate PlainSelectionItemTemplate
		{
			get { return CreateSelectionItemTemplate(Color.White); }
		}

		/// <summary>
		/// Builds a row: item name on the left in a star column, a faded arrow image in an
		/// auto-sized column on the right, over the given background.
		/// </summary>
		private static DataTemplate CreateSelectionItemTemplate(Color backgroundColor)
		{
			return new DataTemplate(() =>
			{
				var grid = new Grid { BackgroundColor = backgroundColor };
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

				var nameLabel = new Label
				{
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				nameLabel.SetBinding(Label.TextProperty, "Name");
				grid.Children.Add(nameLabel);

				var arrowImage = new Image
				{
					Source = "ItemSelectArrow.png",
					HeightRequest = 30d,
					Opacity = 0.5,
					Margin = new Thickness(0d, 0d, 10d, 0d)
				};
				Grid.SetColumn(arrowImage, 1);
				grid.Children.Add(arrowImage);

				// Wrapping the grid in a ViewCell makes it usable as a ListView row.
				return new ViewCell { View = grid };
			});
		}

		// Row templates for the alternating selection lists: Name rows for sources and
		// categories, Title rows for toolbox talks; even rows white, uneven rows shaded.
		object LoadSourcesEvenTemplate () => PlainSelectionItemTemplate.CreateContent();

		/// <summary>
		/// Each call creates a fresh template and immediately creates its content, so every row
		/// gets its own ViewCell.
		/// </summary>
		object LoadSourcesUnevenTemplate () => ShadedSelectionItemTemplate.CreateContent();

		object LoadCategoriesEvenTemplate () => PlainSelectionItemTemplate.CreateContent();

		object LoadCategoriesUnevenTemplate () => ShadedSelectionItemTemplate.CreateContent();

		/// <summary>
		/// A new instance is created for every row requested, and its LoadDataTemplate result
		/// becomes that row's content.
		/// </summary>
		object LoadToolBoxTalksEvenTemplate () => new m().LoadDataTemplate();

		object LoadToolBoxTalksUnevenTemplate () => new l().LoadDataTemplate();
    }
}
