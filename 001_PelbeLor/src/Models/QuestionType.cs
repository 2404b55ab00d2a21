namespace PelbeLor.Models
{
    /// <summary>
    /// Codes are explicit and start at 1, so stored values map to fixed members and zero matches
    /// none.
    /// </summary>
    public enum QuestionType
    {
        YesNoNA = 1,
        Numeric = 2,
        Text = 3,
        Date = 4,
        MultipleChoice = 5,
        Signature = 6,
        CheckboxList = 7,
        RadioButtonList = 8,
        DropDownList = 9,
        ScaleRating = 10,
        MultipleTextBox = 11,
        Label = 12,
    }
}
