// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): shows the view its template selector
// picks for its BindingContext.
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    public class ContentControl : ContentView
    {
        public static readonly BindableProperty ContentTemplateSelectorProperty = BindableProperty.Create(
            nameof(ContentTemplateSelector), typeof(DataTemplateSelector), typeof(ContentControl), null,
            propertyChanged: (b, o, n) => ((ContentControl)b).BuildContent());

        public DataTemplateSelector ContentTemplateSelector
        {
            get => (DataTemplateSelector)GetValue(ContentTemplateSelectorProperty);
            set => SetValue(ContentTemplateSelectorProperty, value);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BuildContent();
        }

        private void BuildContent()
        {
            var template = BindingContext == null ? null : ContentTemplateSelector?.SelectTemplate(BindingContext, this);
            var view = template?.CreateContent() as View;
            // Its own context, not the inherited one: the view it replaces keeps the old context
            // instead of being handed the new one (or none), which its two-way bindings would write back.
            if (view != null)
                view.BindingContext = BindingContext;
            Content = view;
        }
    }
}
