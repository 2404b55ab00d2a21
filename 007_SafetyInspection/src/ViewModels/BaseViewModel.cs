/*
 * Shared base for view models, giving property-change notification through SetProperty and
 * PropertyChanged and a routing service. It also provides commands for page lifecycle and
 * back-button events, each forwarding to a virtual async method, so subclasses override those
 * methods rather than replace the commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.ComponentModel;
using Splat;
using Xamarin.Forms;
using SafetyInspection.Services;
using SafetyInspection.Services.Routing;

namespace SafetyInspection.ViewModels
{
    internal class ArrayList : System.Collections.ArrayList
    {
        public ArrayList() : base()
        {
        }
    }

    public class BaseViewModel : INotifyPropertyChanged
    {
        private string _Title = string.Empty;

        /// <summary>
        /// A null routing argument falls back to the IRoutingService registered with the Splat
        /// locator. Each command wraps an async lambda, so the command does not wait for its
        /// handler to finish.
        /// </summary>
        public BaseViewModel(IRoutingService routing)
        {
            PageAppearingCommand = new Command(async () => await OnPageAppearing());
            PageDisappearingCommand = new Command(async () => await OnPageDisappearing());
            BackButtonCommand = new Command<object>(async (source) => await OnBackButton(source));
            Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            _restService = Locator.Current.GetService<IRestService>();
        }

        /// <summary>
        /// Default hooks that run an empty task, so a subclass can react to page events without
        /// rewiring the commands.
        /// </summary>
        protected virtual Task OnPageAppearing() => Task.Run(() => { });

        protected virtual Task OnPageDisappearing() => Task.Run(() => { });

        protected virtual async Task OnBackButton(object source)
        {
            // Only a BackNavigationSource triggers GoBack; any other source, including null, is
            // ignored.
            if (source is BackNavigationSource backNavigationSource)
            {
                await Routing.GoBack();
            }
        }

        private bool _IsBusy;

        private readonly IRestService _restService;

        public bool IsBusy
        {
            get => _IsBusy;
            set => SetProperty(ref _IsBusy, value);
        }

        public string Title
        {
            get => _Title;
            set => SetProperty(ref _Title, value);
        }

        public Command PageAppearingCommand { get; }
        public Command PageDisappearingCommand { get; }
        public Command BackButtonCommand { get; }
        protected IRoutingService Routing { get; } //dont use this for routing in pages

        /// <summary>
        /// Under the default comparer, an equal value (e.g. setting Title to its current text)
        /// returns false and raises nothing. Otherwise the value is stored, onChanged runs, then
        /// PropertyChanged fires with the caller's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "",
            Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a null dereference.
            var changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
