/*
 * Base for the view models. It provides change-notifying properties through SetProperty, a busy
 * flag and a title. It also exposes two commands a page binds to its appearing and disappearing
 * events, which call overridable hooks that do nothing by default.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace PelvoLor.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        private bool _IsBusy = false;
        public bool IsBusy { get => _IsBusy; set => SetProperty(ref _IsBusy, value); }

        private string _Title = string.Empty;
        public string Title { get => _Title; set => SetProperty(ref _Title, value); }

        public Command PageAppearingCommand { get; }
        public Command PageDisappearingCommand { get; }

        public BaseViewModel()
        {
            // The commands await the virtual hooks, so a subclass runs code on show or hide just
            // by overriding OnPageAppearing or OnPageDisappearing.
            PageAppearingCommand = new Command(async () => await OnPageAppearing());
            PageDisappearingCommand = new Command(async () => await OnPageDisappearing());
        }

        protected virtual Task OnPageAppearing() => Task.Run(() => { });
        protected virtual Task OnPageDisappearing() => Task.Run(() => { });


        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one. Otherwise it
        /// stores the value, runs onChanged, then raises PropertyChanged with the caller's property
        /// name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName]string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // null check and the call cannot leave a null.
            var changed = PropertyChanged;
            if (changed == null)
                return;

            changed.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
