/*
 * Shared base for the launcher's view models. It keeps the navigation service handed in, exposes
 * the data store, and raises PropertyChanged through SetProperty so bound pages see IsBusy, Title
 * and subclass properties change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BrilaRio.Services;
using Xamarin.Forms;

namespace BrilaRio.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        protected readonly IAppNavigation AppNavigation;

        /// <summary>
        /// Looked up from DependencyService on each read rather than stored.
        /// </summary>
        public MockDataStore DataStore => DependencyService.Get<MockDataStore>();

        public BaseViewModel(IAppNavigation appNavigation)
        {
            AppNavigation = appNavigation;
        }

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            // An equal value returns false with no callback and no event, so setting Title to its
            // current text raises nothing.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            // onChanged runs before PropertyChanged, so listeners already see its side effects.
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
