/*
 * Implements the empty question-factory contract and adds nothing to it.
 */
namespace SafetyScan.ViewModels.Questions
{
    public class QuestionFactory : IQuestionFactory
    {
    }
}
