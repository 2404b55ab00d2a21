// Stand-in for the maker's shared Xamarin library (Sri.Xamarin): one button of a radio button list.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Sri.Xamarin.Models.Enums;

namespace Sri.Xamarin.Models
{
    public class RadioButtonListItem : INotifyPropertyChanged
    {
        private bool _isChecked;

        public string Label { get; set; }
        public string Value { get; set; }
        public RadioButtonColor Color { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set { if (_isChecked != value) { _isChecked = value; OnPropertyChanged(); } }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
