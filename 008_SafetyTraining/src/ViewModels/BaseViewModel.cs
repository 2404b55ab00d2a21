/*
 * Base for the app's view models: SetProperty raises PropertyChanged, and the page appearing,
 * disappearing and back-button commands call overridable hooks. The constructor subscribes the
 * instance to the data provider observable found through Splat's Locator. Each provider pushed to
 * OnNext replaces DataProvider, calls OnDataProviderChanged from the second push on, and
 * recomputes IsOnline from Variables. Dispose ends that subscription, and ShowBusyWhileExecuting
 * sets IsBusy through SetIsBusy around a using block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SafetyTraining.Services;
using Splat;
using Xamarin.Forms;

using DataProvider = SafetyTraining.Services.IDataProvider;

namespace SafetyTraining.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged, IObserver<DataProvider>, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _IsBusy;
        private string _Title = string.Empty;
        private IVariables _Variables;
        private bool _IsOnline;
        private IDisposable _DataProviderSubscription;

        public bool IsBusy
        {
            get { return _IsBusy; }
            set { SetProperty(ref _IsBusy, value); }
        }

        public string Title
        {
            get { return _Title; }
            set { SetProperty(ref _Title, value); }
        }

        public IVariables Variables
        {
            get { return _Variables; }
            set { SetProperty(ref _Variables, value); }
        }

        public bool IsOnline
        {
            get { return _IsOnline; }
            protected set { SetProperty(ref _IsOnline, value); }
        }

        public Command PageAppearingCommand { get; }
        public Command PageDisappearingCommand { get; }
        public Command BackButtonCommand { get; }

        protected IRoutingService Routing { get; }
        protected DataProvider DataProvider { get; private set; }

        public BaseViewModel(IRoutingService routing, IVariables variables)
        {
            PageAppearingCommand = new Command(async () => await OnPageAppearing());
            PageDisappearingCommand = new Command(async () => await OnPageDisappearing());
            // The command parameter reaches OnBackButton as source. In this base class only a
            // BackNavigationSource value leads to Routing.GoBack, and any other parameter,
            // including null, does nothing.
            BackButtonCommand = new Command(async (source) => { await OnBackButton(source); });

            // A null argument falls back to the service registered with Splat's Locator.
            Routing = routing ?? Locator.Current.GetService<IRoutingService>();
            Variables = variables ?? Locator.Current.GetService<IVariables>();

            // This stays after Variables is assigned because OnNext reads Variables.OnlineStatus,
            // so a provider pushed during Subscribe needs Variables in place.
            _DataProviderSubscription = Locator.Current.GetService<IDataProviderObservable>().Subscribe(this);
        }

        protected virtual Task OnPageAppearing()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnPageDisappearing()
        {
            return Task.CompletedTask;
        }

        protected virtual async Task OnBackButton(object source)
        {
            if (source is BackNavigationSource)
            {
                await Routing.GoBack();
            }
        }

        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            // Setting a value equal to the stored one returns false and raises nothing, so
            // assigning Title its current text fires no PropertyChanged. onChanged runs before the
            // event, so handlers already see its side effects.
            if (EqualityComparer<T>.Default.Equals(backingStore, value)) return false;

            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region IObserver

        public void OnCompleted() { }
        public void OnError(Exception error) { }

        public void OnNext(DataProvider value)
        {
            // The first provider counts as setup and skips OnDataProviderChanged. For example, the
            // first push finds DataProvider null and the second push finds the first provider, so
            // only the second calls the hook.
            var firstTime = DataProvider == null;

            DataProvider = value;

            if (!firstTime)
                OnDataProviderChanged();

            // This is an exact, case-sensitive match with "online", so any other status, including
            // null, gives false.
            IsOnline = Variables.OnlineStatus == "online";
        }

        protected virtual void OnDataProviderChanged()
        {
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Meant for a using block. IsBusy turns on now and off on dispose, even when the block
        /// throws.
        /// </summary>
        protected IDisposable ShowBusyWhileExecuting()
        {
            // Nested calls share one flag: the inner block's dispose sets IsBusy to false while
            // the outer block is still running.
            return new IsBusyDisposable((busy) => SetIsBusy(busy));
        }

        /// <summary>
        /// Virtual so a subclass can choose what busy means, since both IsBusyDisposable and
        /// ShowBusyWhileExecuting go through here.
        /// </summary>
        protected virtual void SetIsBusy(bool newValue)
        {
            IsBusy = newValue;
        }

        /// <summary>
        /// Only the data provider subscription ends here. Handlers of PropertyChanged and the
        /// commands stay in place.
        /// </summary>
        public void Dispose()
        {
            _DataProviderSubscription?.Dispose();
        }

        #endregion
    }

    /// <summary>
    /// Calls its setter with true on construction and with false on each Dispose. A second Dispose
    /// sets false again.
    /// </summary>
    public class IsBusyDisposable : IDisposable
    {
        private readonly Action<bool> _BusySetter;

        public IsBusyDisposable(Action<bool> busySetter)
        {
            _BusySetter = busySetter;

            // Turn IsBusy on
            _BusySetter(true);
        }

        public void Dispose()
        {
            // Turn IsBusy off
            _BusySetter(false);
        }
    }
}
