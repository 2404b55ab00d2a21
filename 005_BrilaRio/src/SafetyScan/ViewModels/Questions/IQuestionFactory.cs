/*
 * Declares the Scan question-factory contract, which has no members.
 */
namespace SafetyScan.ViewModels.Questions
{
    public interface IQuestionFactory
    {
    }
}
