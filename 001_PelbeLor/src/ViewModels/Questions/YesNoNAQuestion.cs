/*
 * Presents a Yes / No / N/A choice as three radio items and mirrors the chosen item's code into
 * the form item. The answers are built once, and the current ItemOptionValue is preselected by
 * matching its code. Every change of SelectedAnswer writes the code back and raises
 * OnQuestionValueChanged. A reset works through the same selection path, so it also writes the
 * value back and raises the change.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using PelbeLor.LocalizationResources;
using PelbeLor.Models;
using Sri.Xamarin.Models;
using Sri.Xamarin.Models.Enums;

namespace PelbeLor.ViewModels.Questions
{
    public class YesNoNAQuestion : QuestionBase
    {
        private RadioButtonListItem _SelectedAnswer;
        private string _InitialValue;

        /// <summary>
        /// Filled once by LoadAnswers in the fixed order Yes, No, N/A.
        /// </summary>
        public ObservableCollection<RadioButtonListItem> Answers { get; }

        public RadioButtonListItem SelectedAnswer
        {
            get => _SelectedAnswer;
            set => SetProperty(ref _SelectedAnswer, value);
        }

        

        public YesNoNAQuestion(FormItem item) : base(item)
        {
            Answers = new ObservableCollection<RadioButtonListItem>();
            // Stored before LoadAnswers, whose preselection also writes back to ItemOptionValue.
            _InitialValue = Item.ItemOptionValue;
            LoadAnswers();
        }

 
        public override void ResetToPreviousValue()
        {
            // Goes through SelectedAnswer, so the restored code is written back and the change
            // event fires again. An initial value of "F" reselects No.
            SetSelectedValue(_InitialValue);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(SelectedAnswer):
                    // Clearing the selection, or a value with no matching answer, stores an empty
                    // string rather than null.
                    Item.ItemOptionValue = SelectedAnswer?.Value ?? string.Empty;

                    OnQuestionValueChanged(Item.ItemOptionValue);
                    break;
            }
        }

        private void LoadAnswers()
        {
            // Guards against adding the three answers a second time.
            if (Answers.Count > 0)
                return;

            Answers.Add(new RadioButtonListItem
            {
                Label = AppResources.LblYes,
                Value = "P",
                Color = RadioButtonColor.Green
            });

            Answers.Add(new RadioButtonListItem
            {
                Label = AppResources.LblNo,
                Value = "F",
                Color = RadioButtonColor.Red
            });

            // N/A sets no Color, so it keeps the default for RadioButtonListItem.
            Answers.Add(new RadioButtonListItem
            {
                Label = "N/A",
                Value = "/",
            });

            // A blank stored value leaves nothing selected and writes nothing back during
            // construction.
            if (string.IsNullOrWhiteSpace(Item?.ItemOptionValue)) 
                return;

            SetSelectedValue(Item.ItemOptionValue);
        }

        private void SetSelectedValue(string value)
        {
            // The match is exact and case-sensitive, so "p" or an unknown code selects nothing
            // and, through OnPropertyChanged, stores an empty string.
            SelectedAnswer = Answers.FirstOrDefault(x => x.Value == value);
        }
    }
}
