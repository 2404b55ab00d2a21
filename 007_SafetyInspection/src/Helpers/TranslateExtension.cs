/*
 * A markup extension that turns the key in Text into a one-way Binding on
 * LocalizationResourceManager's indexer, with StringFormat applied to the looked-up string.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyInspection.Helpers
{
    /// <summary>
    /// Lets the key be given as the extension's positional argument without naming Text.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }
        public string StringFormat { get; set; }

        /// <summary>
        /// The non-generic entry point returns the same Binding.
        /// </summary>
        object IMarkupExtension.ProvideValue(global::System.IServiceProvider serviceProvider)
        {
            return ProvideValue(serviceProvider);
        }

        public BindingBase ProvideValue(global::System.IServiceProvider serviceProvider)
        {
            // The binding is OneWay to the shared Instance, so a language switch refreshes the text.
            return new Binding
            {
                Path = "[" + Text + "]",
                Mode = BindingMode.OneWay,
                Source = LocalizationResourceManager.Instance,
                StringFormat = StringFormat
            };
        }
    }
}
