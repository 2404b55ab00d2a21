// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): a Picker of the safety documents its
// provider returns; the picked one is SelectedDocument.
using System.Collections.Generic;
using Sri.Xamarin.Models;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class SafetyDocsPicker : ContentView
    {
        public static readonly BindableProperty SafetyDocProviderProperty = BindableProperty.Create(
            nameof(SafetyDocProvider), typeof(ISafetyDocItemProvider), typeof(SafetyDocsPicker), null,
            propertyChanged: async (b, o, n) => await ((SafetyDocsPicker)b).LoadDocuments());

        public static readonly BindableProperty SelectedDocumentProperty = BindableProperty.Create(
            nameof(SelectedDocument), typeof(SafetyDocItem), typeof(SafetyDocsPicker), null, BindingMode.TwoWay);

        private readonly Picker _Picker = new Picker();

        public SafetyDocsPicker()
        {
            _Picker.SetBinding(Picker.SelectedItemProperty, new Binding(nameof(SelectedDocument), BindingMode.TwoWay, source: this));
            Content = _Picker;
        }

        public ISafetyDocItemProvider SafetyDocProvider
        {
            get => (ISafetyDocItemProvider)GetValue(SafetyDocProviderProperty);
            set => SetValue(SafetyDocProviderProperty, value);
        }

        public SafetyDocItem SelectedDocument
        {
            get => (SafetyDocItem)GetValue(SelectedDocumentProperty);
            set => SetValue(SelectedDocumentProperty, value);
        }

        private async System.Threading.Tasks.Task LoadDocuments()
        {
            List<SafetyDocItem> documents = null;
            try
            {
                documents = SafetyDocProvider == null ? null : await SafetyDocProvider.GetAll();
            }
            catch (System.Net.Http.HttpRequestException)
            {
            }
            _Picker.ItemsSource = documents ?? new List<SafetyDocItem>();
        }
    }
}
