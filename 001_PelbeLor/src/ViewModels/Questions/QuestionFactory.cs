/*
 * Maps a form item's QuestionTypeId to the matching question view model, each built directly from
 * the item. Label items and any type not listed in the switch produce null, so callers must allow
 * for a missing question.
 */
using PelbeLor.Models;

namespace PelbeLor.ViewModels.Questions
{
	public static class QuestionFactory
	{
		public static QuestionBase Create(FormItem item)
		{
			// Each constructor reads the item's fields at once, and several rewrite its answer
			// fields while loading, so the item should be fully populated before Create is called.
			switch (item.QuestionTypeId)
			{
				// Each case maps one type to one helper, and each helper only calls the matching
				// constructor.
				case QuestionType.YesNoNA:
					return CreateYesNoNA(item);
				case QuestionType.Numeric:
					return CreateNumeric(item);
				case QuestionType.Text:
					return CreateText(item);
				case QuestionType.Date:
					return CreateDate(item);
				case QuestionType.MultipleChoice:
					return CreateMultipleChoice(item);
				case QuestionType.Signature:
					return CreateSignature(item);
				case QuestionType.Label:
					return null;
				case QuestionType.CheckboxList:
					return CreateCheckboxList(item);
				case QuestionType.RadioButtonList:
					return CreateRadioButtonList(item);
				case QuestionType.DropDownList:
					return CreateDropDownList(item);
				case QuestionType.ScaleRating:
					return CreateScaleRating(item);
				case QuestionType.MultipleTextBox:
					return CreateMultipleTextbox(item);
			}
			// Reached for any QuestionTypeId without a case above.
			return null;
		}

		private static TextQuestion CreateText(FormItem item)
		{
			return new TextQuestion(item);
		}

		private static SignatureQuestion CreateSignature(FormItem item)
		{
			return new SignatureQuestion(item);
		}

		private static ScaleRatingQuestion CreateScaleRating(FormItem item)
		{
			return new ScaleRatingQuestion(item);
		}

		private static MultipleTextboxQuestion CreateMultipleTextbox(FormItem item)
		{
			return new MultipleTextboxQuestion(item);
		}

		private static DropDownListQuestion CreateDropDownList(FormItem item)
		{
			return new DropDownListQuestion(item);
		}

		private static RadioButtonListQuestion CreateRadioButtonList(FormItem item)
		{
			return new RadioButtonListQuestion(item);
		}

		private static YesNoNAQuestion CreateYesNoNA(FormItem item)
		{
			return new YesNoNAQuestion(item);
		}

		private static NumericQuestion CreateNumeric(FormItem item)
		{
			return new NumericQuestion(item);
		}

		private static DateQuestion CreateDate(FormItem item)
		{
			return new DateQuestion(item);
		}

		private static MultipleChoiceQuestion CreateMultipleChoice(FormItem item)
		{
			return new MultipleChoiceQuestion(item);
		}

		private static CheckboxListQuestion CreateCheckboxList(FormItem item)
		{
			return new CheckboxListQuestion(item);
		}

	}
}
