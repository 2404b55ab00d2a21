/*
 * Turns a resource key written in XAML into a one-way binding on the shared localization manager's
 * indexer, so the text is read again whenever that manager raises PropertyChanged after a language
 * change.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SafetyIncidents.Helpers
{
    /// <summary>
    /// XAML markup for a localized string that updates when the language changes.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension<BindingBase>
    {
        public string Text { get; set; }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) =>
            ProvideValue(serviceProvider);

        public BindingBase ProvideValue(IServiceProvider serviceProvider)
        {
            // The path "[Text]" reaches the indexer; a key with no resource gives null text.
            return new Binding
            {
                Mode = BindingMode.OneWay,
                Path = $"[{Text}]",
                Source = LocalizationResourceManager.Instance
            };
        }
    }
}
