/*
 * Chooses a list template for an Incident: status "O" gets OpenTemplate, and any other status,
 * including null, gets CompleteTemplate, while non-Incident items get no template.
 */
using Xamarin.Forms;
using SafetyIncidents.Models;

namespace SafetyIncidents.Templates
{
    public class IncidentStatusTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OpenTemplate { get; set; }
        public DataTemplate CompleteTemplate { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!(item is Incident inc))
                return null;

            return inc.Status == "O" ? OpenTemplate : CompleteTemplate;
        }
    }
}
