/*
 * Chooses a pager dot template from a boolean item: true gets SelectedTemplate, false gets
 * UnselectedTemplate, and a non-boolean item gets null.
 */
using System;
using Xamarin.Forms;

namespace SafetyIncidents.Templates
{
    public class PagerDotsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate UnselectedTemplate { get; set; }
        public DataTemplate SelectedTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is Boolean b))
                return null;

            return b ? SelectedTemplate : UnselectedTemplate;
        }
    }
}
