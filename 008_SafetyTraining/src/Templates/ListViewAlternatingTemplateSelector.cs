using System.Collections;
using Xamarin.Forms;

namespace SafetyTraining.Templates
{
    /// <summary>
    /// Alternates row templates by the item's position in the list: EvenTemplate for rows 0, 2,
    /// 4..., UnevenTemplate for the others.
    /// </summary>
    public class ListViewAlternatingTemplateSelector : DataTemplateSelector
    {
        public DataTemplate EvenTemplate { get; set; }
        public DataTemplate UnevenTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var items = (container as ListView)?.ItemsSource as IList;
            var index = items?.IndexOf(item) ?? 0;
            return index % 2 == 0 ? EvenTemplate : UnevenTemplate;
        }
    }
}
