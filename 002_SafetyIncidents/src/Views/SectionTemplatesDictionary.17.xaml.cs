using SafetyIncidents.Helpers;
using Sri.Xamarin.Controls;
using Sri.Xamarin.Models.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Views
{
    public partial class SectionTemplatesDictionary : ResourceDictionary
    {
        /// <summary>
        /// Builds the visual tree for the unsafe-behaviour section; everything binds to the
        /// section's BindingContext, which must expose Title, Behaviors and Details.
        /// </summary>
        private object LoadUnsafeBehaviorTemplate()
        {
            var root = new StackLayout();

            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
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
            // TwoWay so typed details are written back to the section; the other bindings are
            // display-only.
            detailsBox.SetBinding(TextBox.TextProperty, new Binding("Details", BindingMode.TwoWay));
            detailsBox.SetBinding(PrimaryControlBase.HeaderTextProperty, Translate("LblUnsafeActs"));
            detailsBox.SetValue(TextBox.IsMultilineProperty, true);
            // The translated header shows as placeholder text inside the box rather than a
            // separate label above it.
            detailsBox.SetValue(PrimaryControlBase.HeaderDisplayProperty, HeaderDisplayOption.Placeholder);
            // Caps the free-text description at 5000 characters.
            detailsBox.SetValue(TextBox.MaxLengthProperty, 5000);
            content.Children.Add(detailsBox);

            root.Children.Add(content);
            return root;
        }

        private static BindingBase Translate(string key)
        {
            var extension = new TranslateExtension { Text = key };
            // The extension is invoked directly with a null service provider, so
            // TranslateExtension must not depend on the provider; the result is a binding, letting
            // the label follow language changes.
            return ((IMarkupExtension<BindingBase>)extension).ProvideValue(null);
        }

        private Style FindStyle(string key)
        {
            // A style in this dictionary takes precedence over the application-wide one; a key
            // present in neither throws from the application resource lookup.
            if (TryGetValue(key, out var value))
                return (Style)value;
            return (Style)Application.Current.Resources[key];
        }
    }
}
