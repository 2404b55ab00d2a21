/*
 * Holds one text box's value and character limit for binding, raising PropertyChanged only when a
 * value actually differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PelbeLor.ViewModels.Questions
{
    public class TextboxValue : INotifyPropertyChanged
    {
        private string _TextValue;
        private int _MaxCharacters;

        public string TextValue
        {
            get => _TextValue;
            set => SetProperty(ref _TextValue, value);
        }

        public int MaxCharacters
        {
            get => _MaxCharacters;
            set => SetProperty(ref _MaxCharacters, value);
        }

        /// <summary>
        /// Returns whether the value changed, so callers can skip follow-up work when it did not.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            // Uses default equality, so setting the same string or number again raises no event;
            // for example, 50 followed by 50 raises nothing.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // The callback runs after the field is updated but before listeners hear of it.
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
