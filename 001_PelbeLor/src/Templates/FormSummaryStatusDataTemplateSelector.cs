/*
 * Chooses how a form summary row is drawn: a status of exactly "O" gets OpenTemplate, and any
 * other status gets CompleteTemplate.
 */
using PelbeLor.Models;
using Xamarin.Forms;

namespace PelbeLor.Templates
{
    public class FormSummaryStatusDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate OpenTemplate { get; set; }
        public DataTemplate CompleteTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast means every bound item must be a FormSummary, or selection throws.
            var row = (FormSummary) item;
            return row.Status == "O" ? OpenTemplate : CompleteTemplate;
        } 
    }
}
