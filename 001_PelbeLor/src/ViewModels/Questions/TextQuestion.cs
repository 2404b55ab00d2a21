/*
 * Binds a free-text answer to its form item by writing every change of TextValue straight into
 * ItemOptionValue.
 */
using System.Runtime.CompilerServices;
using PelbeLor.Models;

namespace PelbeLor.ViewModels.Questions
{
    public class TextQuestion : QuestionBase
    {
        private string _TextValue;
        private string _InitialValue;

        // question value
        public string TextValue
        {
            get => _TextValue;
            set => SetProperty(ref _TextValue, value);
        }
 
        public TextQuestion(FormItem item) : base(item)
        {
            _InitialValue = Item.ItemOptionValue;
            // Setting TextValue here can run the OnPropertyChanged hook, which only writes the
            // same value back into the item.
            TextValue = Item.ItemOptionValue;
        }

 
        /// <summary>
        /// This restores the item's value only, so TextValue keeps the edited text until it is set
        /// again.
        /// </summary>
        public override void ResetToPreviousValue()
        {
            Item.ItemOptionValue = _InitialValue;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(TextValue):
                    // Because the value is copied on every change, the item always holds the
                    // latest text, null included.
                    Item.ItemOptionValue = TextValue;
                    break;
            }
        }
    }
}
