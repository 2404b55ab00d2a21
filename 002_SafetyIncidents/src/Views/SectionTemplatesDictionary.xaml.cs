/*
 * Builds the input sections of an incident report form as Xamarin.Forms views and registers one
 * DataTemplate per section key in this ResourceDictionary. Each template's delegate calls a
 * factory that typically returns a StackLayout with a "Title" header label and an inset content
 * stack whose controls bind to view-model property paths, with header texts supplied as
 * TranslateExtension bindings. Two sections come from the embedded XAML resource through
 * CreateXamlSection, which loads that resource once per instance. The rest are built in code by
 * methods here or by nested classes, each exposing LoadDataTemplate. Nested classes t, w, aa and
 * ah get this dictionary in parentValues, so their lookups search it, and can find the two
 * converters added in InitializeComponent, before Application.Current.Resources.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Converters;
using Sri.Xamarin.Models.Enums;
using SafetyIncidents.Controls;
using SafetyIncidents.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;
using Point = Xamarin.Forms.Point;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        /// <summary>
        /// Created once, when the type's static state is first initialized, and every read returns
        /// that same instance. It is not the only instance: the public constructor stays open and
        /// CreateXamlSection builds a second one to load XAML into.
        /// </summary>
        public static SectionTemplatesDictionary SharedInstance { get; } = new SectionTemplatesDictionary();
        
        /// <summary>
        /// Every instance, SharedInstance included, fills its own set of entries here, so templates
        /// taken from different instances are separate objects.
        /// </summary>
        public SectionTemplatesDictionary ()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Adds two converter entries, then one DataTemplate per section key. A DataTemplate built
        /// from a Func&lt;object&gt; only stores the delegate; no view exists until CreateContent
        /// runs it. The method groups capture this instance, so a template from SharedInstance
        /// builds through SharedInstance. Keys have to stay distinct, because Add on a key that is
        /// already present fails.
        /// </summary>
        private void InitializeComponent ()
        {
            // Resolved by key from t.FindResource, which reaches this dictionary through
            // parentValues, to set the visibility of each user-defined field box.
            Add("HideIfEmptyConverter", new NonEmptyStringToVisibilityConverter());
            // Resolved the same way by t to turn AreGLFieldsShown around for the what-led-up box.
            Add("InvertBoolConverter", new InverseBoolConverter());
            // The section key and the key inside the XAML dictionary differ: TimeLocationSection
            // is read from the XAML entry "Basic".
            Add("TimeLocationSection", new DataTemplate(CreateTimeLocationSection));
            Add("ActivityEffectsSection", new DataTemplate(CreateActivityEffectsSection));
            Add("InjuriesIllnessSection", new DataTemplate(CreateInjuriesIllnessSection));
            // FrontBodySection reads the XAML entry "DataTemplateImageSection". The back-body
            // section, by contrast, is built in code by w.
            Add("FrontBodySection", new DataTemplate(CreateFrontBodySection));
            Add("BackBodySection", new DataTemplate(CreateBackBodySection));
            Add("TreatmentSection", new DataTemplate(CreateTreatmentSection));
            Add("VehicleSection", new DataTemplate(CreateVehicleSection));
            Add("OtherDamageSection", new DataTemplate(CreateOtherDamageSection));
            Add("VehicleConditionsSection", new DataTemplate(CreateVehicleConditionsSection));
            Add("ConditionsSection", new DataTemplate(CreateConditionsSection));
            Add("AccidentDiagramSection", new DataTemplate(CreateAccidentDiagramSection));
            Add("BehaviorsSection", new DataTemplate(CreateBehaviorsSection));
            Add("PhotosSection", new DataTemplate(CreatePhotosSection));
            Add("PersonsSection", new DataTemplate(CreatePersonsSection));
            Add("WitnessesSection", new DataTemplate(CreateWitnessesSection));
            Add("IncidentSummaryRedirectSection", new DataTemplate(CreateIncidentSummaryRedirectSection));
        }

        /// <summary>
        /// The templates written in XAML (Views/SectionTemplatesDictionary.xaml), loaded on first use.
        /// </summary>
        ResourceDictionary xamlTemplates;

        /// <summary>
        /// Returns a new view for one XAML-defined section. The key must name an entry in the
        /// loaded XAML that is a DataTemplate; otherwise the indexer or the cast throws. Each call
        /// runs CreateContent again, so callers never share view objects even though the parsed
        /// templates are cached.
        /// </summary>
        private object CreateXamlSection(string key)
        {
            // Only the first call pays for finding, reading and parsing the resource; later calls
            // go straight to the lookup below.
            if (xamlTemplates == null)
            {
                // Loaded into a dictionary of this assembly, so the XAML's clr-namespace prefixes
                // without assembly= resolve here.
                var assembly = typeof(SectionTemplatesDictionary).GetTypeInfo().Assembly;
                // Matching on the name's ending finds the resource whatever namespace prefix the
                // build gave it. First throws InvalidOperationException when no embedded resource
                // name ends that way.
                var resource = assembly.GetManifestResourceNames().First(name => name.EndsWith("Views.SectionTemplatesDictionary.xaml"));
                // The whole resource text is read into one string and the reader is disposed
                // before LoadFromXaml parses it. The target is a fresh SectionTemplatesDictionary,
                // so its constructor has already added this class's own entries before the XAML
                // entries are loaded on top.
                using (var reader = new StreamReader(assembly.GetManifestResourceStream(resource)))
                    xamlTemplates = new SectionTemplatesDictionary().LoadFromXaml(reader.ReadToEnd());
            }
            // The stored value is a template, not a view. Casting to DataTemplate and calling
            // CreateContent produces the view tree for this use.
            return ((DataTemplate)xamlTemplates[key]).CreateContent();
        }

        /// <summary>
        /// Each of these delegates runs once per CreateContent on the registered template and
        /// returns a new view tree, so two sections never share controls.
        /// </summary>
        private object CreateTimeLocationSection() => CreateXamlSection("Basic");
        /// <summary>
        /// t receives this dictionary as its only parent value. Its resource lookups therefore
        /// check this dictionary first, which is where the two converters live, and only then check
        /// application resources.
        /// </summary>
        private object CreateActivityEffectsSection() => new t { parentValues = new object[] { this } }.LoadDataTemplate();
        /// <summary>
        /// u needs no parent values: its style uses SetDynamicResource and every other setting is a
        /// binding or a constant.
        /// </summary>
        private object CreateInjuriesIllnessSection() => new u().LoadDataTemplate();
        private object CreateFrontBodySection() => CreateXamlSection("DataTemplateImageSection");
        /// <summary>
        /// w's style lookup walks parentValues before the application resources, so the array must
        /// be set here; w reads it without checking it for null.
        /// </summary>
        private object CreateBackBodySection() => new w { parentValues = new object[] { this } }.LoadDataTemplate();
        /// <summary>
        /// A new DataTemplate is built on every call and used once, immediately; the template
        /// object itself is not kept.
        /// </summary>
        private object CreateTreatmentSection() => CreateSectionDataTemplate().CreateContent();
        /// <summary>
        /// VehicleSectionTemplate looks up resources only in the application dictionary, so it
        /// takes no parent values.
        /// </summary>
        private object CreateVehicleSection() => new VehicleSectionTemplate().LoadDataTemplate();
        /// <summary>
        /// aa joins parentValues onto the element chain of every service provider it creates, so
        /// the array has to be non-null before LoadDataTemplate runs.
        /// </summary>
        private object CreateOtherDamageSection() => new aa { parentValues = new object[] { this } }.LoadDataTemplate();
        private object CreateVehicleConditionsSection() => CreateAccidentConditionsTemplate().CreateContent();
        /// <summary>
        /// These three factories return a finished view directly instead of going through a
        /// DataTemplate.
        /// </summary>
        private object CreateConditionsSection() => CreateContributingFactorsView();
        private object CreateAccidentDiagramSection() => CreateAccidentDiagramView();
        private object CreateBehaviorsSection() => LoadUnsafeBehaviorTemplate();
        private object CreatePhotosSection() => PHOTO_SECTION_TEMPLATE().CreateContent();
        /// <summary>
        /// The persons section is built by the public LoadDataTemplate_2, so other code can call it
        /// directly as well.
        /// </summary>
        private object CreatePersonsSection() => LoadDataTemplate_2();
        /// <summary>
        /// ah checks parentValues for null before using it, then falls back to application
        /// resources for its two keys.
        /// </summary>
        private object CreateWitnessesSection() => new ah { parentValues = new object[] { this } }.LoadDataTemplate();
        /// <summary>
        /// The summary-redirect section shows nothing but the title header.
        /// </summary>
        private object CreateIncidentSummaryRedirectSection() => CreatePageHeaderTemplate().CreateContent();

        /// <summary>
        /// Turns a translation key into a BindingBase by asking TranslateExtension directly. A null
        /// service provider is passed, so this path only works for as long as the extension does
        /// not need any services to build the binding.
        /// </summary>
        private static BindingBase TranslateBinding(string key)
        {
            return ((IMarkupExtension<BindingBase>)new Helpers.TranslateExtension { Text = key }).ProvideValue(null);
        }

        /// <summary>
        /// Builds the treatment section: a title header, a checklist of treatment types, a details
        /// box, and a group of facility fields that all share one visibility flag. The outer lambda
        /// runs once per CreateContent.
        /// </summary>
        private DataTemplate CreateSectionDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // Root of DataTemplate is a StackLayout control
                var rootLayout = new StackLayout();
                // The style is read from Application.Current.Resources each time a view is built,
                // and assigned once. That needs a current application that holds the key; later
                // changes to that resource do not reach this label, unlike the SetDynamicResource
                // header in CreateAccidentConditionsTemplate.
                var titleLabel = new Label { Style = (Style)Application.Current.Resources["PageHeaderLabelStyle"] };
                titleLabel.SetBinding(Label.TextProperty, "Title");

                rootLayout.Children.Add(titleLabel);

                var mainLayout = new StackLayout();
                mainLayout.Margin = new Thickness(10, 0, 10, 0);
                mainLayout.Padding = new Thickness(0, 0, 0, 5);

                // Prepare label text
                var labelText = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black, FontAttributes = FontAttributes.Bold };
                // The text comes from a translation binding, not a fixed string.
                labelText.SetBinding(Label.TextProperty, TranslateBinding("LblTextTreatmentGiven"));

                mainLayout.Children.Add(labelText);

                // Offers the items from Types. No mode is given for either binding, so each
                // property's default binding mode decides whether the user's ticks flow back to
                // SelectedTypes.
                var chkboxList = new Sri.Xamarin.Controls.CheckboxList();
                chkboxList.SetBinding(Sri.Xamarin.Controls.CheckboxList.ItemsSourceProperty, "Types");
                chkboxList.SetBinding(Sri.Xamarin.Controls.CheckboxList.SelectedItemsProperty, "SelectedTypes");
                mainLayout.Children.Add(chkboxList);

                // A multiline box capped at 5000 characters. It is shown only while IsDetailsShown
                // is true.
                var multiLineCtrl = new Sri.Xamarin.Controls.TextBox() { IsMultiline = true };
                multiLineCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Details", mode: BindingMode.TwoWay);
                multiLineCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblTextTreatmentDetail"));
                multiLineCtrl.MaxLength = 5000;
                multiLineCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsDetailsShown");

                mainLayout.Children.Add(multiLineCtrl);

                {
                    // child info
                    var innerLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black, FontAttributes = FontAttributes.Bold };
                    innerLabel.SetBinding(Label.TextProperty, TranslateBinding("LblTextWhereTreatmentGiven"));
                    innerLabel.SetBinding(Label.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(innerLabel);

                    // facility
                    var textCtrl = new Sri.Xamarin.Controls.TextBox();
                    // Facility name: a persistent header, a 50-character limit, and a Next return
                    // key that moves toward the following field.
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Facility", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblFacility"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 50;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    // The same variable is reused for each new TextBox; each control has already
                    // been added before the name is pointed at the next one.
                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Address", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblAddress"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 50;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "City", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("TxtHeaderTextCity"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 50;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    // The state picker binds its choices to States and writes the choice back
                    // two-way to SelectedState, with a persistent translated header.
                    var dropdown = new Sri.Xamarin.Controls.DropDownList();
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.ItemsSourceProperty, "States");
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.SelectedItemProperty, "SelectedState", mode: BindingMode.TwoWay);
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.HeaderTextProperty, TranslateBinding("TxtHeaderTextState"));
                    dropdown.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    dropdown.SetBinding(Sri.Xamarin.Controls.DropDownList.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(dropdown);

                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    // Zip code: at most 10 characters, entered with a numeric keyboard.
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "Zip", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("TxtHeaderTextZipCode"));
                    textCtrl.HeaderDisplay = Sri.Xamarin.Models.Enums.HeaderDisplayOption.Persistent;
                    textCtrl.MaxLength = 10;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Next;
                    textCtrl.KeyboardLayout = Keyboard.Numeric;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);

                    textCtrl = new Sri.Xamarin.Controls.TextBox();
                    // The last field in the group sets ReturnType.Done instead of Next, and keeps
                    // the default header display instead of Persistent.
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.TextProperty, "NameOfProvider", mode: BindingMode.TwoWay);
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.HeaderTextProperty, TranslateBinding("LblNameOfProvider"));
                    textCtrl.MaxLength = 50;
                    textCtrl.ReturnType = Xamarin.Forms.ReturnType.Done;
                    textCtrl.SetBinding(Sri.Xamarin.Controls.TextBox.IsVisibleProperty, "IsFacilityInfoShown");
                    mainLayout.Children.Add(textCtrl);
                }

                rootLayout.Children.Add(mainLayout);

                return rootLayout;
            });
        }

		/// <summary>
		/// Builds the accident-conditions section. It is static because it touches no instance
		/// state: each dropdown comes from CreateDropDownList, and the header style is attached
		/// with SetDynamicResource, so the label follows the resource if it is replaced later.
		/// </summary>
		private static DataTemplate CreateAccidentConditionsTemplate()
		{
			return new DataTemplate(() =>
			{
				var root = new StackLayout();

				var header = new Label();
				header.SetBinding(Label.TextProperty, "Title");
				header.SetDynamicResource(VisualElement.StyleProperty, "PageHeaderLabelStyle");
				root.Children.Add(header);

				var content = new StackLayout
				{
					Margin = new Thickness(10, 0, 10, 0),
					Padding = new Thickness(0, 0, 0, 5)
				};

				// Eight dropdowns appear in this fixed top-to-bottom order. Each one pairs a list
				// path with the matching Selected path and a translated header.
				content.Children.Add(CreateDropDownList("OccurredInPlaces", "SelectedOccurredInPlace", "LblAccidentOccurredIn"));
				content.Children.Add(CreateDropDownList("WeatherConditions", "SelectedWeatherCondition", "LblWeatherConditions"));
				content.Children.Add(CreateDropDownList("RoadwayTypes", "SelectedRoadwayType", "LblRoadwayType"));
				content.Children.Add(CreateDropDownList("RoadSurfaces", "SelectedRoadSurface", "LblRoadSurface"));
				content.Children.Add(CreateDropDownList("RoadConditions", "SelectedRoadCondition", "LblRoadCondition"));
				content.Children.Add(CreateDropDownList("RoadCharacters", "SelectedRoadCharacter", "LblRoadCharacter"));
				content.Children.Add(CreateDropDownList("LightConditions", "SelectedLightCondition", "LblLightConditions"));
				content.Children.Add(CreateDropDownList("TrafficControls", "SelectedTrafficControl", "LblTrafficControl"));

				// A free-text box for any other conditions, multiline and capped at 5000
				// characters, with its text bound two-way.
				var otherConditions = new TextBox();
				otherConditions.SetBinding(TextBox.TextProperty, "OtherConditions", BindingMode.TwoWay);
				otherConditions.SetValue(TextBox.IsMultilineProperty, true);
				otherConditions.SetValue(TextBox.MaxLengthProperty, 5000);
				otherConditions.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblOtherConditionsOptional"));
				content.Children.Add(otherConditions);

				root.Children.Add(content);
				return root;
			});
		}

		/// <summary>
		/// Shared dropdown builder. The item list binds with the property's default mode, the
		/// selection binds two-way so the chosen item reaches the view model, and the header is
		/// translated. For example, ("WeatherConditions", "SelectedWeatherCondition",
		/// "LblWeatherConditions") yields a picker over WeatherConditions whose choice is written
		/// to SelectedWeatherCondition.
		/// </summary>
		private static DropDownList CreateDropDownList(string itemsSourcePath, string selectedItemPath, string headerTextKey)
		{
			var dropDownList = new DropDownList();
			dropDownList.SetBinding(DropDownList.ItemsSourceProperty, itemsSourcePath);
			dropDownList.SetBinding(DropDownList.SelectedItemProperty, selectedItemPath, BindingMode.TwoWay);
			dropDownList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate(headerTextKey));
			return dropDownList;
		}

		/// <summary>
		/// Does the same thing as TranslateBinding, with a null service provider as well. The
		/// static builders and the instance methods here call it under this name.
		/// </summary>
		private static BindingBase Translate(string key)
		{
			var extension = new TranslateExtension { Text = key };
			return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
		}

        /// <summary>
        /// Contributing-factors section: a translated checklist over Conditions, a bold prompt, and
        /// a multiline details box whose header is shown at the top. Every call builds a new view.
        /// </summary>
        private static object CreateContributingFactorsView()
        {
            var root = new StackLayout();
            root.Children.Add(CreateHeaderLabel());

            var content = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(0, 0, 0, 5)
            };

            var conditions = new CheckboxList();
            // Only ItemsSource is bound here. Unlike the treatment checklist, no selected-items
            // property is bound.
            conditions.SetBinding(CheckboxList.ItemsSourceProperty, "Conditions");
            conditions.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblTextContributed"));
            content.Children.Add(conditions);

            var detailLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold
            };
            detailLabel.SetBinding(Label.TextProperty, Translate("LblProvideDetail"));
            content.Children.Add(detailLabel);

            var details = new TextBox();
            details.SetBinding(TextBox.TextProperty, new Binding("Details", BindingMode.TwoWay));
            details.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblUnsafeConditions"));
            details.SetValue(TextBox.IsMultilineProperty, true);
            details.SetValue(TextBox.MaxLengthProperty, 5000);
            // Top puts the header above the box, where the behaviors section uses Placeholder for
            // its similar box.
            details.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Top);
            content.Children.Add(details);

            root.Children.Add(content);
            return root;
        }

        /// <summary>
        /// Accident-diagram section: the header, plus a diagram web view that fills the remaining
        /// space. The page it shows comes from the view model's Url.
        /// </summary>
        private static object CreateAccidentDiagramView()
        {
            var root = new StackLayout();
            root.Children.Add(CreateHeaderLabel());

            var diagram = new AccidentDiagramWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            diagram.SetBinding(WebView.SourceProperty, "Url");
            root.Children.Add(diagram);

            return root;
        }

        /// <summary>
        /// Shared by the contributing-factors and accident-diagram sections. The style is a dynamic
        /// resource reference, so nothing is looked up yet when this runs.
        /// </summary>
        private static Label CreateHeaderLabel()
        {
            var header = new Label();
            header.SetBinding(Label.TextProperty, "Title");
            header.SetDynamicResource(VisualElement.StyleProperty, "PageHeaderLabelStyle");
            return header;
        }

        /// <summary>
        /// Behaviors section. It is an instance method because FindStyle searches this dictionary
        /// before the application resources.
        /// </summary>
        private object LoadUnsafeBehaviorTemplate()
        {
            var root = new StackLayout();

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            // FindStyle returns null when the key is missing or holds something other than a
            // Style; the label then keeps the default look.
            titleLabel.Style = FindStyle("PageHeaderLabelStyle");
            root.Children.Add(titleLabel);

            var content = new StackLayout
            {
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(0, 0, 0, 5)
            };

            var behaviorList = new CheckboxList();
            behaviorList.SetBinding(CheckboxList.ItemsSourceProperty, new Binding("Behaviors"));
            behaviorList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblUnsafeBehavior"));
            content.Children.Add(behaviorList);

            var detailLabel = new Label();
            detailLabel.SetBinding(Label.TextProperty, Translate("LblProvideDetail"));
            detailLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            detailLabel.TextColor = Color.Black;
            detailLabel.FontAttributes = FontAttributes.Bold;
            content.Children.Add(detailLabel);

            var detailsBox = new TextBox();
            detailsBox.SetBinding(TextBox.TextProperty, new Binding("Details", BindingMode.TwoWay));
            detailsBox.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblUnsafeActs"));
            detailsBox.SetValue(TextBox.IsMultilineProperty, true);
            // Placeholder shows the header inside the empty box instead of above it.
            detailsBox.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Placeholder);
            detailsBox.SetValue(TextBox.MaxLengthProperty, 5000);
            content.Children.Add(detailsBox);

            root.Children.Add(content);
            return root;
        }

		/// <summary>
		/// Photos section, built as a template and used once by CreatePhotosSection. The title
		/// style is resolved through StaticResourceExtension, which takes the parent chain from a
		/// ParentValueProvider, and the header text from TranslateExtension given the same kind of
		/// provider.
		/// </summary>
		private DataTemplate PHOTO_SECTION_TEMPLATE()
		{
			return new DataTemplate(() =>
			{
				StackLayout sl_outer = new StackLayout();
				// A fresh name scope is attached to the root and handed to each value provider
				// below.
				NameScope nameScopeFor_0 = new NameScope();
				NameScope.SetNameScope(sl_outer, nameScopeFor_0);
		
				{
					Label l_outer = new Label();
					// StaticResourceExtension gets its parent objects from the provider's
					// IProvideValueTarget. The array lists the target label first, then its
					// layout, then this dictionary, so those objects are offered from the
					// innermost outward.
					l_outer.Style = (Style) new StaticResourceExtension
						{
							Key = "PageHeaderLabelStyle",
						}.ProvideValue(new
						ParentValueProvider(new object[] { l_outer, sl_outer, this }, VisualElement.StyleProperty, nameScopeFor_0));
					var yOutput = new Binding() {
						Path = "Title"
					};
					l_outer.SetBinding(Label.TextProperty, yOutput);
					sl_outer.Children.Add(l_outer);
				}
				StackLayout sl_inner = new StackLayout();
				// Same inset as the other sections: 10 left and right, 5 below.
				sl_inner.SetValue(View.MarginProperty, new Thickness((global::System.Double) 10, (global::System.Double) 0, (global::System.Double) 10, (global::System.Double) 0));
				sl_inner.SetValue(Layout.PaddingProperty, new Thickness((global::System.Double) 0, (global::System.Double) 0, (global::System.Double) 0, (global::System.Double) 5));
				PhotoPicker pp_1 = new PhotoPicker();
				// Camera shots are not copied to the gallery, and several photos may be picked at
				// a time.
				pp_1.SetValue(PhotoPicker.SaveCameraImagesToGalleryProperty, false);
				pp_1.SetValue(PhotoPicker.UseMultiplePhotosProperty, true);
				var yOutput2 = new Binding() {
					Mode = BindingMode.TwoWay,
					Path = "Photos"
				};
				// The image bytes bind two-way to Photos, so photos added or removed in the picker
				// reach the view model.
				pp_1.SetBinding(PhotoPicker.ImagesBytesProperty, yOutput2);
				pp_1.SetBinding(PrimaryControlBase.HeaderTextProperty, (BindingBase) new SafetyIncidents.Helpers.TranslateExtension
				{
					Text = "LblPhotoList"
				}.ProvideValue(new
				ParentValueProvider(new object[] { pp_1, sl_inner, sl_outer, this }, PrimaryControlBase.HeaderTextProperty, nameScopeFor_0)));
				// HeaderOnly is used here; the vehicle section hides its picker header and the
				// other-damage section puts it AboveItem.
				pp_1.SetValue(PrimaryControlBase.HeaderDisplayProperty, Sri.Xamarin.Models.Enums.HeaderDisplayOption.HeaderOnly);
				var yOutput3 = new Binding() {
					Path = "ConfirmPhotoDeleteFunc"
				};
				// The view model provides ConfirmPhotoDeleteFunc, which the picker receives
				// through this binding.
				pp_1.SetBinding(PhotoPicker.ConfirmDeletePhotoFuncProperty, yOutput3);
				// A limit of 50 images, the same as the vehicle and other-damage pickers.
				pp_1.SetValue(PhotoPicker.MaxImageCountProperty, 50);
				// "Center" is parsed by FlexJustifyTypeConverter, which gives the same value that
				// VehicleSectionTemplate sets directly as FlexJustify.Center.
				pp_1.SetValue(PhotoPicker.JustifyButtonsProperty, (FlexJustify) new global::Xamarin.Forms.FlexJustifyTypeConverter().ConvertFromInvariantString("Center"));
				pp_1.SetValue(PhotoPicker.ShowDescriptionInEditorProperty, true);
				// Photo descriptions are editable in the picker's editor and capped at 500
				// characters.
				pp_1.SetValue(PhotoPicker.DescriptionMaxLengthProperty, 500);
				var yOutput4 = new Binding() {
					Mode = BindingMode.TwoWay,
					Path = "CurrentPhotoDescription"
				};
				// Two-way, so the description being edited and the index of the selected photo
				// stay in step with the view model in both directions.
				pp_1.SetBinding(PhotoPicker.DescriptionFromEditorProperty, yOutput4);
				var yOutput5 = new Binding() {
					Mode = BindingMode.TwoWay,
					Path = "CurrentPhotoIndex"
				};
				pp_1.SetBinding(PhotoPicker.SelectedPhotoIndexProperty, yOutput5);
				sl_inner.Children.Add(pp_1);
				sl_outer.Children.Add(sl_inner);
				return sl_outer;
			});
		}

		/// <summary>
		/// A minimal IServiceProvider for the markup extensions called in PHOTO_SECTION_TEMPLATE.
		/// It answers only IProvideValueTarget and IReferenceProvider, both with the same
		/// SimpleValueTargetProvider; any other service request gets null.
		/// </summary>
		private sealed class ParentValueProvider : IServiceProvider
		{
			private readonly SimpleValueTargetProvider valueTargetProvider;

			public ParentValueProvider(object[] objectAndParents, object targetProperty, INameScope nameScope)
			{
				// The array order, target first and outermost parent last, is kept as given, and
				// it sets the order in which parents are offered to the extension.
				valueTargetProvider = new SimpleValueTargetProvider(objectAndParents, targetProperty, nameScope);
			}

			public object GetService(Type serviceType)
			{
				if (serviceType == typeof(IProvideValueTarget) || serviceType == typeof(IReferenceProvider))
					return valueTargetProvider;
				return null;
			}
		}

        /// <summary>
        /// Persons section: a title, an add-person button, a bold list caption, and a PersonList of
        /// People. The style values are read from Application.Current.Resources with the indexer,
        /// so both keys must be present there when the view is built.
        /// </summary>
        public object LoadDataTemplate_2()
        {
            var layout = new StackLayout();
            var header = new Label { Style = (Style)Application.Current.Resources["PageHeaderLabelStyle"] };
            header.SetBinding(Label.TextProperty, new Binding("Title"));
            layout.Children.Add(header);

            var spacer = new StackLayout { Margin = new Thickness(10, 0, 10, 0), Padding = new Thickness(0, 0, 0, 5) };

            var addPersonBtn = new Button { Style = (Style)Application.Current.Resources["Btn_Green_Submit"] };
            // The translation binding is built inline here, the same way TranslateBinding builds
            // it.
            addPersonBtn.SetBinding(Button.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "BtnTextAddPerson" }).ProvideValue(null));
            // Tapping runs AddPersonCommand from the view model. Picking an entry in the list runs
            // SelectPersonCommand through the PersonList binding below.
            addPersonBtn.SetBinding(Button.CommandProperty, new Binding("AddPersonCommand"));
            spacer.Children.Add(addPersonBtn);

            var lblPersonClaimantList = new Label { FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)), TextColor = Color.Black };
            lblPersonClaimantList.SetBinding(Label.TextProperty, ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = "LblPersonClaimantList" }).ProvideValue(null));
            lblPersonClaimantList.SetValue(Label.FontAttributesProperty, FontAttributes.Bold);
            spacer.Children.Add(lblPersonClaimantList);

            var personList = new PersonList();
            personList.SetBinding(PersonList.PeopleProperty, new Binding("People"));
            personList.SetBinding(PersonList.SelectPersonCommandProperty, new Binding("SelectPersonCommand"));
            spacer.Children.Add(personList);

            layout.Children.Add(spacer);

            return layout;
        }

        /// <summary>
        /// A template with a single header label bound to Title. Its style goes through FindStyle,
        /// so an entry in this dictionary would take precedence over the application's.
        /// </summary>
        private DataTemplate CreatePageHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label();
                headerLabel.SetBinding(Label.TextProperty, "Title");
                headerLabel.Style = FindStyle("PageHeaderLabelStyle");

                var layout = new StackLayout();
                layout.Children.Add(headerLabel);
                return layout;
            });
        }

        /// <summary>
        /// Looks in this dictionary first, then in the application's resources. It returns null
        /// when neither has the key, when Application.Current is null, or when the value found is
        /// not a Style. InitializeComponent adds nothing under PageHeaderLabelStyle, so that style
        /// is normally supplied by the application lookup.
        /// </summary>
        private Style FindStyle(string key)
        {
            if (TryGetValue(key, out object value))
                return value as Style;

            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as Style;

            return null;
        }

        private sealed partial class VehicleSectionTemplate {

            /// <summary>
            /// Vehicle section: a title, the vehicle details (type, direction, intention, speed,
            /// damage, description, estimate), a photo hint, then a second header with a Primary
            /// background above a photo picker. Resources come only from application resources,
            /// through FindResource.
            /// </summary>
            internal object LoadDataTemplate() {
                StackLayout Root = new StackLayout();

                Label PageHeaderLabel = new Label();
                PageHeaderLabel.SetBinding(Label.TextProperty, new Binding("Title"));
                // FindResource returns null when the key is missing, and the Style cast lets null
                // through, so the header just falls back to the default look.
                PageHeaderLabel.Style = (Style)FindResource("PageHeaderLabelStyle");
                Root.Children.Add(PageHeaderLabel);

                StackLayout PageHeaderSection = new StackLayout();
                PageHeaderSection.SetValue(View.MarginProperty, new Thickness(10, 0, 10, 0));
                PageHeaderSection.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 0, 5));

                DropDownList VehicleTypeList = new DropDownList();
                VehicleTypeList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("VehicleTypes"));
                // Each vehicle dropdown binds its selection two-way to the matching Selected
                // property, the same pattern CreateDropDownList uses.
                VehicleTypeList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedVehicleType", BindingMode.TwoWay));
                VehicleTypeList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblYourVehicleType"));
                PageHeaderSection.Children.Add(VehicleTypeList);

                DropDownList VehicleDirectionList = new DropDownList();
                VehicleDirectionList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("Directions"));
                VehicleDirectionList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedDirection", BindingMode.TwoWay));
                VehicleDirectionList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblYouWereHeaded"));
                PageHeaderSection.Children.Add(VehicleDirectionList);

                DropDownList VehicleIntentionsList = new DropDownList();
                VehicleIntentionsList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("Intentions"));
                VehicleIntentionsList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedIntention", BindingMode.TwoWay));
                VehicleIntentionsList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblYouIntendedTo"));
                PageHeaderSection.Children.Add(VehicleIntentionsList);

                TextBox VehicleSpeedEntry = new TextBox();
                VehicleSpeedEntry.SetBinding(TextBox.TextProperty, new Binding("Speed", BindingMode.TwoWay));
                VehicleSpeedEntry.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblVehicleSpeed"));
                // Speed: a numeric keyboard and at most 4 characters.
                VehicleSpeedEntry.SetValue(TextBox.KeyboardLayoutProperty, Keyboard.Numeric);
                VehicleSpeedEntry.SetValue(TextBox.MaxLengthProperty, 4);
                PageHeaderSection.Children.Add(VehicleSpeedEntry);

                DropDownList VehicleDamageList = new DropDownList();
                VehicleDamageList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("VehicleDamages"));
                VehicleDamageList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedVehicleDamage", BindingMode.TwoWay));
                VehicleDamageList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblDamageYourVehicle"));
                PageHeaderSection.Children.Add(VehicleDamageList);

                TextBox VehicleDamageDescription = new TextBox();
                VehicleDamageDescription.SetBinding(TextBox.TextProperty, new Binding("DamageDescription", BindingMode.TwoWay));
                VehicleDamageDescription.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblDescVehicleDamage"));
                // The damage description allows up to 8000 characters, more than the 5000 used by
                // most other free-text boxes here.
                VehicleDamageDescription.SetValue(TextBox.MaxLengthProperty, 8000);
                PageHeaderSection.Children.Add(VehicleDamageDescription);

                DropDownList VehicleEstimatedDamageList = new DropDownList();
                VehicleEstimatedDamageList.SetBinding(DropDownList.ItemsSourceProperty, new Binding("DamageEstimates"));
                VehicleEstimatedDamageList.SetBinding(DropDownList.SelectedItemProperty, new Binding("SelectedDamageEstimate", BindingMode.TwoWay));
                VehicleEstimatedDamageList.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblDamageEstimate"));
                PageHeaderSection.Children.Add(VehicleEstimatedDamageList);

                // A small black hint line closes the details block, just above the photos header.
                Label EmptyTemplateMessage = new Label();
                EmptyTemplateMessage.SetBinding(Label.TextProperty, Translate("LblDamageAddingPhoto"));
                EmptyTemplateMessage.SetValue(Label.TextColorProperty, Color.Black);
                EmptyTemplateMessage.SetValue(Label.FontSizeProperty, Device.GetNamedSize(NamedSize.Small, typeof(Label)));
                PageHeaderSection.Children.Add(EmptyTemplateMessage);

                Root.Children.Add(PageHeaderSection);

                Label FooterText = new Label();
                FooterText.SetBinding(Label.TextProperty, Translate("LblYourVehiclePhotos"));
                FooterText.Style = (Style)FindResource("PageHeaderLabelStyle");
                // Unboxing to Color needs "Primary" to be present in application resources as a
                // Color; a missing key gives null, and unboxing null throws.
                FooterText.BackgroundColor = (Color)FindResource("Primary");
                Root.Children.Add(FooterText);

                StackLayout FooterSection = new StackLayout();
                FooterSection.SetValue(View.MarginProperty, new Thickness(10, 0, 10, 0));
                FooterSection.SetValue(Layout.PaddingProperty, new Thickness(0, 0, 0, 5));

                PhotoPicker SectionPhotoPicker = new PhotoPicker();
                SectionPhotoPicker.SetValue(PhotoPicker.SaveCameraImagesToGalleryProperty, false);
                SectionPhotoPicker.SetValue(PhotoPicker.UseMultiplePhotosProperty, true);
                SectionPhotoPicker.SetBinding(PhotoPicker.ImagesBytesProperty, new Binding("Photos", BindingMode.TwoWay));
                SectionPhotoPicker.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblVehiclePhotos"));
                // Hidden, because the label added just above already acts as the photos header.
                SectionPhotoPicker.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Hidden);
                SectionPhotoPicker.SetBinding(PhotoPicker.ConfirmDeletePhotoFuncProperty, new Binding("ConfirmPhotoDeleteFunc"));
                SectionPhotoPicker.SetValue(PhotoPicker.MaxImageCountProperty, 50);
                // Centered horizontally, with the picker buttons also justified to the center.
                SectionPhotoPicker.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                SectionPhotoPicker.SetValue(PhotoPicker.JustifyButtonsProperty, FlexJustify.Center);
                SectionPhotoPicker.SetValue(PhotoPicker.ShowDescriptionInEditorProperty, true);
                SectionPhotoPicker.SetValue(PhotoPicker.DescriptionMaxLengthProperty, 500);
                SectionPhotoPicker.SetBinding(PhotoPicker.DescriptionFromEditorProperty, new Binding("CurrentPhotoDescription", BindingMode.TwoWay));
                // As in the photos section, the description being edited and the selected index
                // bind two-way.
                SectionPhotoPicker.SetBinding(PhotoPicker.SelectedPhotoIndexProperty, new Binding("CurrentPhotoIndex", BindingMode.TwoWay));
                FooterSection.Children.Add(SectionPhotoPicker);

                Root.Children.Add(FooterSection);
                return Root;
            }

            /// <summary>
            /// The same translation approach as the outer class, repeated here so the nested class
            /// can call it without qualification.
            /// </summary>
            private static BindingBase Translate(string text) {
                TranslateExtension extension = new TranslateExtension { Text = text };
                return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
            }

            /// <summary>
            /// Checks only Application.Current.Resources and returns null when there is no current
            /// application or no such key.
            /// </summary>
            private static object FindResource(string key) {
                object value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                return null;
            }
        }

		private sealed partial class t {
			/// <summary>
			/// Set by CreateActivityEffectsSection to an array that holds the owning dictionary.
			/// FindResource searches it in order before the application resources.
			/// </summary>
			internal object[] parentValues;

			/// <summary>
			/// Activity and effects section. Status, type and extent-of-damage are shown while
			/// AreGLFieldsShown is true, and the what-led-up box is shown while it is false. The
			/// description box is always visible, and 20 user-defined fields are appended at the
			/// end.
			/// </summary>
			internal object LoadDataTemplate() {
				var view = new StackLayout { Spacing = 5d };

				var titleLabel = new Label();
				titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
				titleLabel.Style = (Style)FindResource("PageHeaderLabelStyle");
				view.Children.Add(titleLabel);

				var inner = new StackLayout {
					Margin = new Thickness(10d, 0d, 10d, 0d),
					Padding = new Thickness(0d, 0d, 0d, 5d)
				};

				var statusList = new global::Sri.Xamarin.Controls.DropDownList();
				statusList.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblTextStatus"));
				statusList.SetBinding(global::Sri.Xamarin.Controls.DropDownList.ItemsSourceProperty, new Binding("Statuses"));
				statusList.SetBinding(global::Sri.Xamarin.Controls.DropDownList.SelectedItemProperty, new Binding("SelectedStatus", BindingMode.TwoWay));
				// Visible only while AreGLFieldsShown is true; the type list and the
				// extent-of-damage box use the same flag.
				statusList.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown"));
				inner.Children.Add(statusList);

				var typeList = new global::Sri.Xamarin.Controls.CheckboxList();
				typeList.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblType"));
				typeList.SetBinding(global::Sri.Xamarin.Controls.CheckboxList.ItemsSourceProperty, new Binding("Types"));
				// Unlike the treatment checklist, the selection here is bound two-way explicitly.
				typeList.SetBinding(global::Sri.Xamarin.Controls.CheckboxList.SelectedItemsProperty, new Binding("SelectedTypes", BindingMode.TwoWay));
				typeList.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown"));
				inner.Children.Add(typeList);

				var whatLedUpBox = new global::Sri.Xamarin.Controls.TextBox();
				whatLedUpBox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblWhatLedUp"));
				whatLedUpBox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
				whatLedUpBox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
				whatLedUpBox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("WhatLedUpTo", BindingMode.TwoWay));
				// The inverted flag makes this box the counterpart of the GL fields: with
				// AreGLFieldsShown true it is hidden, with false it is shown. The converter is
				// fetched from the dictionary in parentValues; if the lookup fails, the binding is
				// created without a converter.
				whatLedUpBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown", converter: (IValueConverter)FindResource("InvertBoolConverter")));
				inner.Children.Add(whatLedUpBox);

				var descriptionBox = new global::Sri.Xamarin.Controls.TextBox();
				descriptionBox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblDescWhatHappened"));
				descriptionBox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
				descriptionBox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
				descriptionBox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("Description", BindingMode.TwoWay));
				inner.Children.Add(descriptionBox);

				var damageBox = new global::Sri.Xamarin.Controls.TextBox();
				damageBox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, Translate("LblDescExtentOfDamage"));
				damageBox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
				// The extent-of-damage box allows 8000 characters, against 5000 for the two boxes
				// above it.
				damageBox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 8000);
				damageBox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("GLExtentOfDamage", BindingMode.TwoWay));
				damageBox.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreGLFieldsShown"));
				inner.Children.Add(damageBox);

				// Appends boxes for numbers 1 through 20, in that order, below the fixed fields.
				for (int i = 1; i <= 20; i++) {
					inner.Children.Add(CreateUserFieldBox(i));
				}

				view.Children.Add(inner);
				return view;
			}

			/// <summary>
			/// Builds the box for one numbered user field. For number 7 the header binds to
			/// "UDF7Label" and the text to "UDF7Value" (two-way), and visibility is derived from
			/// "UDF7Label" through the converter registered as HideIfEmptyConverter. Each box
			/// allows 50 characters and uses a Done return key.
			/// </summary>
			private global::Sri.Xamarin.Controls.TextBox CreateUserFieldBox(int number) {
				string labelPath = "UDF" + number + "Label";
				var box = new global::Sri.Xamarin.Controls.TextBox();
				box.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, new Binding(labelPath));
				box.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 50);
				box.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, new Binding("UDF" + number + "Value", BindingMode.TwoWay));
				box.SetBinding(VisualElement.IsVisibleProperty, new Binding(labelPath, converter: (IValueConverter)FindResource("HideIfEmptyConverter")));
				box.SetValue(global::Sri.Xamarin.Controls.TextBox.ReturnTypeProperty, ReturnType.Done);
				return box;
			}

			private static BindingBase Translate(string key) {
				var extension = new TranslateExtension { Text = key };
				return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
			}

			/// <summary>
			/// Walks parentValues in order. For each one it tries the object as a
			/// ResourceDictionary, then as a VisualElement with resources, and returns the first
			/// hit; it then tries the application's resources. It returns null when nothing
			/// matches, including when parentValues is null.
			/// </summary>
			private object FindResource(string key) {
				if (parentValues != null) {
					foreach (object parent in parentValues) {
						object value;
						if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
							return value;
						if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
							return value;
					}
				}
				object appValue;
				if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out appValue))
					return appValue;
				return null;
			}
		}

		private sealed partial class u {

			/// <summary>
			/// Injuries and illness section: a types checklist whose header text comes from the
			/// view model, a causes checklist shown only when IsIllnessCauseShown is true, and two
			/// labelled multiline boxes for the injury description and what was harmed.
			/// </summary>
			internal object LoadDataTemplate () {
				var dataTemplate_6 = new StackLayout ();

				var label_1 = new Label ();
				label_1.SetBinding (Label.TextProperty, new Binding ("Title"));
				// A dynamic resource reference, so the style resolves once the label is in a tree
				// that can see the key, and no parent values are needed here.
				label_1.SetDynamicResource (VisualElement.StyleProperty, "PageHeaderLabelStyle");
				dataTemplate_6.Children.Add (label_1);

				var stackLayout_2 = new StackLayout { Margin = new Thickness (10d, 0d, 10d, 0d), Padding = new Thickness (0d, 0d, 0d, 5d) };

				var checkboxList_1 = new CheckboxList ();
				checkboxList_1.SetBinding (CheckboxList.ItemsSourceProperty, new Binding ("Types"));
				// This header is bound to IncidentTypeLabel on the view model, not to a
				// translation key, so the view model chooses its text.
				checkboxList_1.SetBinding (PrimaryControlBase.HeaderTextProperty, new Binding ("IncidentTypeLabel"));
				stackLayout_2.Children.Add (checkboxList_1);

				var checkboxList_2 = new CheckboxList ();
				checkboxList_2.SetBinding (CheckboxList.ItemsSourceProperty, new Binding ("Causes"));
				checkboxList_2.SetBinding (PrimaryControlBase.HeaderTextProperty, TranslationBinding ("LblTextWhatCause"));
				checkboxList_2.SetBinding (VisualElement.IsVisibleProperty, new Binding ("IsIllnessCauseShown"));
				stackLayout_2.Children.Add (checkboxList_2);

				// Spacing 0 keeps the bold caption tight against its text box; the second pair
				// below is grouped the same way.
				var stackLayout_3 = new StackLayout { Spacing = 0d };
				var label_2 = new Label {
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
					FontAttributes = FontAttributes.Bold
				};
				label_2.SetBinding (Label.TextProperty, TranslationBinding ("LblTextBodyPartAffected"));
				stackLayout_3.Children.Add (label_2);
				var textBox_1 = new TextBox ();
				textBox_1.SetBinding (TextBox.TextProperty, new Binding ("InjuryTypeDescription", BindingMode.TwoWay));
				textBox_1.SetBinding (PrimaryControlBase.HeaderTextProperty, TranslationBinding ("LblTextDescInjuryType"));
				// ContainerArea is the header placement used by both boxes in this section.
				textBox_1.SetValue (PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.ContainerArea);
				textBox_1.SetValue (TextBox.IsMultilineProperty, true);
				textBox_1.SetValue (TextBox.MaxLengthProperty, 5000);
				stackLayout_3.Children.Add (textBox_1);
				stackLayout_2.Children.Add (stackLayout_3);

				var stackLayout_4 = new StackLayout { Spacing = 0d };
				var label_3 = new Label {
					TextColor = Color.Black,
					FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
					FontAttributes = FontAttributes.Bold
				};
				label_3.SetBinding (Label.TextProperty, TranslationBinding ("LblTextDirectlyHarmedPerson"));
				stackLayout_4.Children.Add (label_3);
				var textBox_2 = new TextBox ();
				textBox_2.SetBinding (TextBox.TextProperty, new Binding ("WhatWasHarmed", BindingMode.TwoWay));
				textBox_2.SetBinding (PrimaryControlBase.HeaderTextProperty, TranslationBinding ("LblTextWhatWasHarmed"));
				textBox_2.SetValue (PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.ContainerArea);
				textBox_2.SetValue (TextBox.IsMultilineProperty, true);
				textBox_2.SetValue (TextBox.MaxLengthProperty, 5000);
				stackLayout_4.Children.Add (textBox_2);
				stackLayout_2.Children.Add (stackLayout_4);

				dataTemplate_6.Children.Add (stackLayout_2);
				return dataTemplate_6;
			}

			/// <summary>
			/// The same null-provider translation helper as the outer class, under a different
			/// name.
			/// </summary>
			private static BindingBase TranslationBinding (string key) {
				return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue (null);
			}
		}

        private sealed partial class w
        {
            /// <summary>
            /// Must be non-null when LoadDataTemplate runs, because FindStyle iterates it without a
            /// check. CreateBackBodySection sets it to the owning dictionary.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Back-of-body section: a title, three centred captions, a BodyImage bound to
            /// Locations and BodyPartSelectedCommand, and a description box the user cannot edit.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new StackLayout();

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.Style = FindStyle("PageHeaderLabelStyle");
                root.Children.Add(titleLabel);

                var content = new StackLayout
                {
                    Margin = new Thickness(10, 0, 10, 0),
                    Padding = new Thickness(0, 0, 0, 5)
                };

                var injuryLocatedLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                injuryLocatedLabel.SetBinding(Label.TextProperty, Translate("LblTextInjuryLocated"));
                content.Children.Add(injuryLocatedLabel);

                var bodyAffectedLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                bodyAffectedLabel.SetBinding(Label.TextProperty, Translate("LblTextBodyAffected"));
                content.Children.Add(bodyAffectedLabel);

                var backLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    TextColor = Color.Black,
                    FontAttributes = FontAttributes.Bold,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                backLabel.SetBinding(Label.TextProperty, Translate("LblTextBACK"));
                content.Children.Add(backLabel);

                var bodyImage = new BodyImage();
                // Selection on the image is passed to the view model through
                // BodyPartSelectedCommand; the marked parts come from Locations.
                bodyImage.SetBinding(BodyImage.LocationsProperty, "Locations");
                bodyImage.SetBinding(BodyImage.BodyPartSelectedCommandProperty, "BodyPartSelectedCommand");
                content.Children.Add(bodyImage);

                var descriptionBox = new TextBox();
                descriptionBox.SetValue(TextBox.IsMultilineProperty, true);
                // The header text comes straight from DescriptionTitle on the view model, not from
                // a translation key.
                descriptionBox.SetBinding(PrimaryControlBase.HeaderTextProperty, "DescriptionTitle");
                descriptionBox.SetBinding(TextBox.TextProperty, new Binding("Description", BindingMode.TwoWay));
                descriptionBox.SetValue(TextBox.MaxLengthProperty, 5000);
                // With IsEnabled false the box only displays Description; the user cannot type
                // into it, despite the two-way binding.
                descriptionBox.SetValue(VisualElement.IsEnabledProperty, false);
                content.Children.Add(descriptionBox);

                root.Children.Add(content);
                return root;
            }

            private static BindingBase Translate(string text)
            {
                return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
            }

            /// <summary>
            /// Searches parentValues as ResourceDictionary or VisualElement resources, then falls
            /// back to the Application indexer. The fallback needs Application.Current set and the
            /// key present, since the indexer throws on a missing key. Every found value is cast to
            /// Style.
            /// </summary>
            private Style FindStyle(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
                        return (Style)value;
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
                        return (Style)elementValue;
                }
                return (Style)Application.Current.Resources[key];
            }
        }

        private sealed partial class aa {
            /// <summary>
            /// Set by CreateOtherDamageSection to an array that holds the owning dictionary.
            /// CreateServiceProvider appends it after each element chain.
            /// </summary>
            internal object[] parentValues;

            
            /// <summary>
            /// Other-damage section: a title header with a Primary background, a property-damage
            /// caption, a description box and a photo hint, then a photos header over a photo
            /// picker. Each object created is registered with a source position in the XAML file.
            /// </summary>
            internal object LoadDataTemplate() {
                void RegisterSourceInfo(object target, int line, int column) {
                    global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(target, new global::System.Uri("Views/SectionTemplatesDictionary.xaml;assembly=SafetyIncidents", global::System.UriKind.RelativeOrAbsolute), line, column);
                }

                var __visual = new global::Xamarin.Forms.StackLayout();
                RegisterSourceInfo(__visual, 372, 10);
                // The name scope is attached to the root and shared with every service provider
                // this method creates.
                global::Xamarin.Forms.Internals.NameScope nameScope = new global::Xamarin.Forms.Internals.NameScope();
                global::Xamarin.Forms.Internals.NameScope.SetNameScope(__visual, nameScope);

                // Builds the provider handed to each markup extension and type converter. The
                // element chain comes first, innermost first, followed by parentValues. For
                // example, elements [label, layout] plus parentValues [dictionary] give [label,
                // layout, dictionary], which lets static resource lookups reach this dictionary.
                // It also registers a type resolver for the prefixes below and the line info for
                // error reporting.
                global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider CreateServiceProvider(object[] elements, global::Xamarin.Forms.BindableProperty property, int line, int column) {
                    object[] values = new object[elements.Length + parentValues.Length];
                    global::System.Array.Copy(elements, 0, values, 0, elements.Length);
                    global::System.Array.Copy(parentValues, 0, values, elements.Length, parentValues.Length);
                    var valueTarget = new global::Xamarin.Forms.Xaml.Internals.SimpleValueTargetProvider(values, property, nameScope);
                    var serviceProvider = new global::Xamarin.Forms.Xaml.Internals.XamlServiceProvider();
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IProvideValueTarget), valueTarget);
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IReferenceProvider), valueTarget);
                    var namespaceResolver = new global::Xamarin.Forms.Xaml.Internals.XmlNamespaceResolver();
                    // The prefix map for the type resolver. The ictrls and helpers entries carry
                    // no assembly=, so they resolve in the assembly passed to XamlTypeResolver,
                    // the one that holds SectionTemplatesDictionary.
                    namespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                    namespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                    namespaceResolver.Add("ctrls", "clr-namespace:Sri.Xamarin.Controls;assembly=Sri.Xamarin");
                    namespaceResolver.Add("conv", "clr-namespace:Sri.Xamarin.Converters;assembly=Sri.Xamarin");
                    namespaceResolver.Add("ictrls", "clr-namespace:SafetyIncidents.Controls");
                    namespaceResolver.Add("helpers", "clr-namespace:SafetyIncidents.Helpers");
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXamlTypeResolver), new global::Xamarin.Forms.Xaml.Internals.XamlTypeResolver(namespaceResolver, typeof(SectionTemplatesDictionary).GetTypeInfo().Assembly));
                    serviceProvider.Add(typeof(global::Xamarin.Forms.Xaml.IXmlLineInfoProvider), new global::Xamarin.Forms.Xaml.Internals.XmlLineInfoProvider(new global::Xamarin.Forms.Xaml.XmlLineInfo(line, column)));
                    return serviceProvider;
                }

                global::Xamarin.Forms.Label __valLabel = new global::Xamarin.Forms.Label();
                RegisterSourceInfo(__valLabel, 373, 14);
                {
                    global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                    RegisterSourceInfo(__binding, 373, 20);
                    __binding.Path = "Title";
                    // Binding extensions need no services, so null is passed where extensions that
                    // search resources get a provider.
                    global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                    __valLabel.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                }
                {
                    global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                    RegisterSourceInfo(__valStaticResource, 373, 43);
                    __valStaticResource.Key = "PageHeaderLabelStyle";
                    // Resolves PageHeaderLabelStyle through the provider chain [label, root,
                    // dictionary], then casts the result to Style.
                    object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                __valLabel, __visual}, global::Xamarin.Forms.VisualElement.StyleProperty, 373, 43));
                    __valLabel.Style = ((global::Xamarin.Forms.Style)(__valStaticResourceResult));
                }
                {
                    global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                    RegisterSourceInfo(__valStaticResource, 373, 89);
                    __valStaticResource.Key = "Primary";
                    // Same lookup for "Primary". The cast to Color needs the resolved value to be
                    // a Color.
                    object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                __valLabel, __visual}, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, 373, 89));
                    __valLabel.BackgroundColor = ((global::Xamarin.Forms.Color)(__valStaticResourceResult));
                }
                __visual.Children.Add(__valLabel);
                {
                    global::Xamarin.Forms.StackLayout __valStackLayout = new global::Xamarin.Forms.StackLayout();
                    RegisterSourceInfo(__valStackLayout, 374, 14);
                    __valStackLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10, 0, 10, 0));
                    __valStackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 5));
                    {
                        global::Xamarin.Forms.Label __valLabel1 = new global::Xamarin.Forms.Label();
                        RegisterSourceInfo(__valLabel1, 375, 18);
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 375, 24);
                            __translate.Text = "LblDescPropertyDamage";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.TextProperty, 375, 24));
                            __valLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                        }
                        // FontSizeConverter is an extended converter, so it receives a provider in
                        // order to turn the named size "Medium" into a number.
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("Medium", CreateServiceProvider(new object[] {
                                    __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.FontSizeProperty, 376, 24)));
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.FontAttributesProperty, new global::Xamarin.Forms.FontAttributesConverter().ConvertFromInvariantString("Bold"));
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
                        __valStackLayout.Children.Add(__valLabel1);
                    }
                    {
                        global::Sri.Xamarin.Controls.TextBox __ctrlsTextbox = new global::Sri.Xamarin.Controls.TextBox();
                        RegisterSourceInfo(__ctrlsTextbox, 380, 18);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 380, 32);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            // Two-way, so typed text is written back to PropertyDamageDescription.
                            __binding.Path = "PropertyDamageDescription";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsTextbox.SetBinding(global::Sri.Xamarin.Controls.TextBox.TextProperty, __bindingBase);
                        }
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 381, 32);
                            __translate.Text = "LblHeaderTextDescPropertyDamage";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __ctrlsTextbox, __valStackLayout, __visual}, global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, 381, 32));
                            __ctrlsTextbox.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, __bindingBase);
                        }
                        // AboveItem places the header above the box; the same setting is used for
                        // the picker below.
                        __ctrlsTextbox.SetValue(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderDisplayProperty, global::Sri.Xamarin.Models.Enums.HeaderDisplayOption.AboveItem);
                        __ctrlsTextbox.SetValue(global::Sri.Xamarin.Controls.TextBox.IsMultilineProperty, true);
                        __ctrlsTextbox.SetValue(global::Sri.Xamarin.Controls.TextBox.MaxLengthProperty, 5000);
                        __valStackLayout.Children.Add(__ctrlsTextbox);
                    }
                    {
                        global::Xamarin.Forms.Label __valLabel1 = new global::Xamarin.Forms.Label();
                        RegisterSourceInfo(__valLabel1, 386, 18);
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 386, 24);
                            __translate.Text = "LblIndicateDamageAddingPhoto";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.TextProperty, 386, 24));
                            __valLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                        }
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.TextColorProperty, global::Xamarin.Forms.Color.Black);
                        // "Small" is converted the same way as "Medium" above, which gives the
                        // hint a smaller size than the caption.
                        __valLabel1.SetValue(global::Xamarin.Forms.Label.FontSizeProperty, ((global::Xamarin.Forms.IExtendedTypeConverter)new global::Xamarin.Forms.FontSizeConverter()).ConvertFromInvariantString("Small", CreateServiceProvider(new object[] {
                                    __valLabel1, __valStackLayout, __visual}, global::Xamarin.Forms.Label.FontSizeProperty, 388, 24)));
                        __valStackLayout.Children.Add(__valLabel1);
                    }
                    __visual.Children.Add(__valStackLayout);
                }
                {
                    global::Xamarin.Forms.Label __valLabel1 = new global::Xamarin.Forms.Label();
                    RegisterSourceInfo(__valLabel1, 390, 14);
                    {
                        global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                        RegisterSourceInfo(__translate, 390, 20);
                        __translate.Text = "LblOtherDamagePhotos";
                        // This header sits directly in the root, so its provider chain has only
                        // two elements before the dictionary.
                        global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                    __valLabel1, __visual}, global::Xamarin.Forms.Label.TextProperty, 390, 20));
                        __valLabel1.SetBinding(global::Xamarin.Forms.Label.TextProperty, __bindingBase);
                    }
                    {
                        global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                        RegisterSourceInfo(__valStaticResource, 391, 20);
                        __valStaticResource.Key = "PageHeaderLabelStyle";
                        object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                    __valLabel1, __visual}, global::Xamarin.Forms.VisualElement.StyleProperty, 391, 20));
                        __valLabel1.Style = ((global::Xamarin.Forms.Style)(__valStaticResourceResult));
                    }
                    {
                        global::Xamarin.Forms.Xaml.StaticResourceExtension __valStaticResource = new global::Xamarin.Forms.Xaml.StaticResourceExtension();
                        RegisterSourceInfo(__valStaticResource, 392, 20);
                        __valStaticResource.Key = "Primary";
                        object __valStaticResourceResult = ((global::Xamarin.Forms.Xaml.IMarkupExtension)__valStaticResource).ProvideValue(CreateServiceProvider(new object[] {
                                    __valLabel1, __visual}, global::Xamarin.Forms.VisualElement.BackgroundColorProperty, 392, 20));
                        __valLabel1.BackgroundColor = ((global::Xamarin.Forms.Color)(__valStaticResourceResult));
                    }
                    __visual.Children.Add(__valLabel1);
                }
                {
                    global::Xamarin.Forms.StackLayout __valStackLayout = new global::Xamarin.Forms.StackLayout();
                    RegisterSourceInfo(__valStackLayout, 394, 14);
                    __valStackLayout.SetValue(global::Xamarin.Forms.View.MarginProperty, new global::Xamarin.Forms.Thickness(10, 0, 10, 0));
                    __valStackLayout.SetValue(global::Xamarin.Forms.Layout.PaddingProperty, new global::Xamarin.Forms.Thickness(0, 0, 0, 5));
                    {
                        global::Sri.Xamarin.Controls.PhotoPicker __ctrlsPhotopicker = new global::Sri.Xamarin.Controls.PhotoPicker();
                        RegisterSourceInfo(__ctrlsPhotopicker, 395, 18);
                        // Same photo settings as the other pickers: no gallery copy, multiple
                        // selection, two-way bytes.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.SaveCameraImagesToGalleryProperty, false);
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.UseMultiplePhotosProperty, true);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 398, 21);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            __binding.Path = "Photos";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.ImagesBytesProperty, __bindingBase);
                        }
                        {
                            global::SafetyIncidents.Helpers.TranslateExtension __translate = new global::SafetyIncidents.Helpers.TranslateExtension();
                            RegisterSourceInfo(__translate, 399, 21);
                            __translate.Text = "LblDamagePhotos";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__translate).ProvideValue(CreateServiceProvider(new object[] {
                                        __ctrlsPhotopicker, __valStackLayout, __visual}, global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, 399, 21));
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderTextProperty, __bindingBase);
                        }
                        // Here the picker header shows AboveItem, even though a separate
                        // Primary-coloured photos label has just been added above it.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PrimaryControlBase.HeaderDisplayProperty, global::Sri.Xamarin.Models.Enums.HeaderDisplayOption.AboveItem);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 401, 21);
                            __binding.Path = "ConfirmPhotoDeleteFunc";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.ConfirmDeletePhotoFuncProperty, __bindingBase);
                        }
                        // The same 50-image limit and centered placement as the vehicle picker.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.MaxImageCountProperty, 50);
                        __ctrlsPhotopicker.SetValue(global::Xamarin.Forms.View.HorizontalOptionsProperty, global::Xamarin.Forms.LayoutOptions.Center);
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.JustifyButtonsProperty, new global::Xamarin.Forms.FlexJustifyTypeConverter().ConvertFromInvariantString("Center"));
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.ShowDescriptionInEditorProperty, true);
                        // Descriptions are capped at 500 characters; the edited description and
                        // the selected index bind two-way below.
                        __ctrlsPhotopicker.SetValue(global::Sri.Xamarin.Controls.PhotoPicker.DescriptionMaxLengthProperty, 500);
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 407, 21);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            __binding.Path = "CurrentPhotoDescription";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.DescriptionFromEditorProperty, __bindingBase);
                        }
                        {
                            global::Xamarin.Forms.Xaml.BindingExtension __binding = new global::Xamarin.Forms.Xaml.BindingExtension();
                            RegisterSourceInfo(__binding, 408, 21);
                            __binding.Mode = global::Xamarin.Forms.BindingMode.TwoWay;
                            __binding.Path = "CurrentPhotoIndex";
                            global::Xamarin.Forms.BindingBase __bindingBase = ((global::Xamarin.Forms.Xaml.IMarkupExtension<global::Xamarin.Forms.BindingBase>)__binding).ProvideValue(null);
                            __ctrlsPhotopicker.SetBinding(global::Sri.Xamarin.Controls.PhotoPicker.SelectedPhotoIndexProperty, __bindingBase);
                        }
                        __valStackLayout.Children.Add(__ctrlsPhotopicker);
                    }
                    __visual.Children.Add(__valStackLayout);
                }
                return __visual;
            }
        }

        private sealed partial class ah {
            /// <summary>
            /// Set by CreateWitnessesSection. FindResource also copes with null and falls back to
            /// the application's resources.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Witnesses section: a title, a centred bold instruction, an add-person button, and a
            /// captioned PersonList of People with a select command. It has the same shape as
            /// LoadDataTemplate_2, plus the instruction line.
            /// </summary>
            internal object LoadDataTemplate() {
                var root = new StackLayout();

                var titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "Title");
                // A missing key makes FindResource return null, and the Style cast lets null
                // through, so the title is left unstyled.
                titleLabel.Style = (Style)FindResource("PageHeaderLabelStyle");
                root.Children.Add(titleLabel);

                var content = new StackLayout {
                    Margin = new Thickness(10, 0, 10, 0),
                    Padding = new Thickness(0, 0, 0, 5)
                };

                var detailedEntryLabel = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black
                };
                detailedEntryLabel.SetBinding(Label.TextProperty, Translate("LblWitnessesDetailedEntry"));
                detailedEntryLabel.FontAttributes = FontAttributes.Bold;
                detailedEntryLabel.HorizontalOptions = LayoutOptions.Center;
                detailedEntryLabel.HorizontalTextAlignment = TextAlignment.Center;
                content.Children.Add(detailedEntryLabel);

                var addPersonButton = new Button();
                // InitializeComponent adds nothing under Btn_Green_Submit, so the value normally
                // comes from the application resources fallback in FindResource.
                addPersonButton.Style = (Style)FindResource("Btn_Green_Submit");
                addPersonButton.SetBinding(Button.TextProperty, Translate("BtnTextAddPerson"));
                // Bound to AddPersonCommand by path, the same command name the persons section
                // uses.
                addPersonButton.SetBinding(Button.CommandProperty, "AddPersonCommand");
                content.Children.Add(addPersonButton);

                var witnessListLabel = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black
                };
                witnessListLabel.SetBinding(Label.TextProperty, Translate("LblTextWitnessList"));
                witnessListLabel.FontAttributes = FontAttributes.Bold;
                content.Children.Add(witnessListLabel);

                var personList = new PersonList();
                personList.SetBinding(PersonList.PeopleProperty, "People");
                personList.SetBinding(PersonList.SelectPersonCommandProperty, "SelectPersonCommand");
                content.Children.Add(personList);

                root.Children.Add(content);
                return root;
            }

            /// <summary>
            /// Walks parentValues in order, trying each as a VisualElement with resources and then
            /// as a ResourceDictionary. A ResourceDictionary is not a VisualElement, so for the
            /// owning dictionary only the second test can match. It falls back to the application's
            /// resources and returns null when no source has the key.
            /// </summary>
            private object FindResource(string key) {
                if (parentValues != null) {
                    foreach (var parent in parentValues) {
                        object value;
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out value))
                            return value;
                        if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out value))
                            return value;
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;
                return null;
            }

            /// <summary>
            /// The same null-provider translation helper as in the other classes.
            /// </summary>
            private static BindingBase Translate(string key) {
                var translation = new TranslateExtension { Text = key };
                return ((IMarkupExtension<BindingBase>)translation).ProvideValue(null);
            }
        }
    }
}
