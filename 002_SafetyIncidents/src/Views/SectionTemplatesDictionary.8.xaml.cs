using Newtonsoft.Json;
using SafetyIncidents.Controls;
using SafetyIncidents.Helpers;
using Sri.Xamarin.Controls;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        private sealed partial class w
        {
            /// <summary>
            /// Builds the section view once per template instantiation; the title sits outside the
            /// margined content stack so it spans the full width.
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
                // Body parts are picked through the image's command; the view holds no selection
                // state of its own.
                bodyImage.SetBinding(BodyImage.LocationsProperty, "Locations");
                bodyImage.SetBinding(BodyImage.BodyPartSelectedCommandProperty, "BodyPartSelectedCommand");
                content.Children.Add(bodyImage);

                var descriptionBox = new TextBox();
                descriptionBox.SetValue(TextBox.IsMultilineProperty, true);
                descriptionBox.SetBinding(PrimaryControlBase.HeaderTextProperty, "DescriptionTitle");
                descriptionBox.SetBinding(TextBox.TextProperty, new Binding("Description", BindingMode.TwoWay));
                // Caps stored text at 5000 characters.
                descriptionBox.SetValue(TextBox.MaxLengthProperty, 5000);
                // The description stays disabled, so the TwoWay binding above only pushes source
                // values in; the box cannot edit Description from here.
                descriptionBox.SetValue(VisualElement.IsEnabledProperty, false);
                content.Children.Add(descriptionBox);

                root.Children.Add(content);
                return root;
            }

            private static BindingBase Translate(string text)
            {
                // ProvideValue is called with a null service provider, so the extension must not
                // depend on one; the result is a binding rather than a fixed string, letting
                // labels follow the current translation.
                return ((IMarkupExtension<BindingBase>)new TranslateExtension { Text = text }).ProvideValue(null);
            }

            private Style FindStyle(string key)
            {
                foreach (var parent in parentValues)
                {
                    // Parents are searched in the order parentValues yields them, so a nearer
                    // definition of the same key wins over application-wide styles.
                    if (parent is ResourceDictionary dictionary && dictionary.TryGetValue(key, out var value))
                        return (Style)value;
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var elementValue))
                        return (Style)elementValue;
                }
                // Falls back to application resources only when no parent dictionary or element
                // holds the key; the indexer throws if the key is absent there too.
                return (Style)Application.Current.Resources[key];
            }
        }
    }
}
