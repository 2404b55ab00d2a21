/*
 * Shows one follow-up question for editing and reports back whether it was saved. The caller sets
 * the static PassedSelectedItem before the page appears. On appearing, DialogResult is reset to
 * false and the question is built from that item. Save sets DialogResult to true and tears the
 * question down. Cancel and the back button restore the previous value and leave DialogResult
 * false. Both values are static, so the caller can read DialogResult after navigation returns.
 */
using System.Threading.Tasks;
using PelbeLor.Models;
using PelbeLor.Services.Routing;
using PelbeLor.ViewModels.Questions;
using Xamarin.Forms;

namespace PelbeLor.ViewModels
{
    public class EditFollowupQuestionViewModel : BaseViewModel
    {
        #region Public Properties
        /// <summary>
        /// This must be set before the page appears, because LoadQuestion reads its members
        /// directly.
        /// </summary>
        public static FormItem PassedSelectedItem { get; set; }

        public static bool DialogResult { get; set; }
        string _CurrentQuestionText;
        public string CurrentQuestionText { get => _CurrentQuestionText; set => SetProperty(ref _CurrentQuestionText, value); }

        string _CurrentQuestionInstructions;
        public string CurrentQuestionInstructions { get => _CurrentQuestionInstructions; set => SetProperty(ref _CurrentQuestionInstructions, value); }

        QuestionBase _CurrentQuestion;
        public QuestionBase CurrentQuestion { get => _CurrentQuestion; set => SetProperty(ref _CurrentQuestion, value); }

        #endregion

        #region Commands

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }

        #endregion

        #region Constructors

        public EditFollowupQuestionViewModel(IRoutingService routing) : base(routing)
        {
            SaveCommand = new Command(async () => await Save());
            CancelCommand = new Command(async () => await Cancel());
        }

        public EditFollowupQuestionViewModel() : this(null) { }

        #endregion

        #region Event Methods

        protected override Task OnPageAppearing()
        {
            DialogResult = false;
            LoadQuestion();
            return base.OnPageAppearing();
        }

        /// <summary>
        /// Back navigation goes through Cancel, so leaving this way also restores the previous
        /// answer.
        /// </summary>
        protected override Task OnBackButton(object source) { return Cancel(); }

        #endregion

        #region Command Methods

        private async Task Save()
        {
            DialogResult = true;
            CurrentQuestion?.TearDown();
            await Routing.GoBack();
        }

        private async Task Cancel()
        {
            DialogResult = false;
            // The value is reset before TearDown, while the question is still set up.
            CurrentQuestion?.ResetToPreviousValue();
            CurrentQuestion?.TearDown();
            await Routing.GoBack();
        }

        #endregion

        #region Private Methods

        private void LoadQuestion()
        {
            CurrentQuestionText = PassedSelectedItem.Question;
            CurrentQuestionInstructions = PassedSelectedItem.QuestionInfo;
            CurrentQuestion = QuestionFactory.Create(PassedSelectedItem);
        }

        #endregion
    }
}
