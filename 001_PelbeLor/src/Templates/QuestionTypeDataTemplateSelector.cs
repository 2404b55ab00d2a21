/*
 * Chooses the row template for each question in a list by mapping its QuestionTypeId to one of
 * eleven template properties. The templates are assigned from outside, typically in XAML, and any
 * property left unset is returned as null. Items that are not QuestionBase instances, and question
 * types with no matching case, also get null. That makes the list show nothing usable for those
 * rows rather than throwing.
 */
using PelbeLor.Models;
using PelbeLor.ViewModels.Questions;
using Xamarin.Forms;

namespace PelbeLor.Templates
{
    public class QuestionTypeDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate YesNoNATemplate { get; set; }
        public DataTemplate NumericTemplate { get; set; }
        public DataTemplate TextTemplate { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate MultipleChoiceTemplate { get; set; }
        public DataTemplate SignatureTemplate { get; set; }
        public DataTemplate CheckboxListTemplate { get; set; }
        public DataTemplate RadioButtonListTemplate { get; set; }
        public DataTemplate DropDownListTemplate { get; set; }
        public DataTemplate ScaleRatingTemplate { get; set; }
        public DataTemplate MultipleTextBoxTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A soft cast is used, so a foreign item type or a null item gives no template instead
            // of an exception.
            var row = item as QuestionBase;
            if (row == null)
                return null;

            switch (row.QuestionTypeId)
            {
                case QuestionType.YesNoNA: return YesNoNATemplate;
                case QuestionType.Numeric: return NumericTemplate;
                case QuestionType.Text: return TextTemplate;
                case QuestionType.Date: return DateTemplate;
                case QuestionType.MultipleChoice: return MultipleChoiceTemplate;
                case QuestionType.Signature: return SignatureTemplate;
                case QuestionType.CheckboxList: return CheckboxListTemplate;
                case QuestionType.RadioButtonList: return RadioButtonListTemplate;
                case QuestionType.DropDownList: return DropDownListTemplate;
                case QuestionType.ScaleRating: return ScaleRatingTemplate;
                case QuestionType.MultipleTextBox: return MultipleTextBoxTemplate;
                // A QuestionType value with no case here, such as one added later, falls through
                // to null.
                default: return null;
            }
        }
    }
}
