// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): one tappable choice of the radio, rating and
// checkbox lists, a Label reading "(x) text" or "( ) text".
using System;
using Xamarin.Forms;

namespace Sri.Xamarin.Controls
{
    internal class ChoiceRow : Label
    {
        private readonly string _Text;
        private bool _IsChosen;

        public ChoiceRow(string text, bool isChosen, Action onTapped)
        {
            _Text = text;
            IsChosen = isChosen;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(onTapped) });
        }

        public bool IsChosen
        {
            get => _IsChosen;
            set
            {
                _IsChosen = value;
                Text = (value ? "(x) " : "( ) ") + _Text;
            }
        }
    }
}
