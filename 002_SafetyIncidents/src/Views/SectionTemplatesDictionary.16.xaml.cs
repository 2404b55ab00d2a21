using SafetyIncidents.Controls;
using SafetyIncidents.Helpers;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        /// <summary>
        /// Templates are created in code and stored under string keys, so XAML that looks them up
        /// by "ContributingFactorsTemplate" or "AccidentDiagramTemplate" must use these exact
        /// names.
        /// </summary>
        public SectionTemplatesDictionary()
        {
            InitializeComponent();
            // DataTemplate takes a factory, so each use of the template builds a fresh view tree
            // instead of sharing one instance.
            this["ContributingFactorsTemplate"] = new DataTemplate(CreateContributingFactorsView);
            this["AccidentDiagramTemplate"] = new DataTemplate(CreateAccidentDiagramView);
        }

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
            // TwoWay so typed details write back to the bound item's Details property.
            details.SetBinding(TextBox.TextProperty, new Binding("Details", BindingMode.TwoWay));
            details.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblUnsafeConditions"));
            details.SetValue(TextBox.IsMultilineProperty, true);
            // Entered detail text is capped at 5000 characters.
            details.SetValue(TextBox.MaxLengthProperty, 5000);
            details.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Top);
            content.Children.Add(details);

            root.Children.Add(content);
            return root;
        }

        private static object CreateAccidentDiagramView()
        {
            var root = new StackLayout();
            root.Children.Add(CreateHeaderLabel());

            // Both fill options let the diagram take all space left below the header inside the
            // StackLayout.
            var diagram = new AccidentDiagramWebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            diagram.SetBinding(WebView.SourceProperty, "Url");
            root.Children.Add(diagram);

            return root;
        }

        private static Label CreateHeaderLabel()
        {
            var header = new Label();
            header.SetBinding(Label.TextProperty, "Title");
            // Dynamic rather than static lookup, so the style is resolved when the view is in the
            // tree and follows later changes to the resource.
            header.SetDynamicResource(VisualElement.StyleProperty, "PageHeaderLabelStyle");
            return header;
        }

        private static BindingBase Translate(string key)
        {
            // ProvideValue is called with a null service provider, so this relies on
            // TranslateExtension not reading any services from it.
            return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
