/*
 * Picks a section's template by looking up its runtime class name in the shared
 * SectionTemplatesDictionary, so each concrete subclass needs its own key; items that are not
 * SectionBase, or that have no entry, get null.
 */
using Xamarin.Forms;
using SafetyIncidents.ViewModels.Sections;
using SafetyIncidents.Views;

namespace SafetyIncidents.Templates
{
    public class SectionTemplateSelector : DataTemplateSelector
    {
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is SectionBase section))
                return null;

            var sectionType = section.GetType().Name;
            if (!SectionTemplatesDictionary.SharedInstance.ContainsKey(sectionType))
                return null;

            return (DataTemplate)SectionTemplatesDictionary.SharedInstance[sectionType];
        }
    }
}
