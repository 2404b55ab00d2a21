using System;
using System.Collections.Generic;
using System.Linq;

namespace SafetyJSA.Services
{
    /// <summary>
    /// This class is for the purpose of plug-and-play, it basically allows the app
    /// to subscribe to the interface without knowing the type of data provider that
    /// will be plugged in.
    /// </summary>
    public class DataProviderObservable : IDataProviderObservable, IObservable<IDataProvider>
    {
        /// <summary>
        /// Synchronized so subscribing and notifying can run from different threads.
        /// </summary>
        private SynchronizedCollection<IObserver<IDataProvider>> _Observers = new SynchronizedCollection<IObserver<IDataProvider>>();
        public IDataProvider CurrentDataProvider { get; private set; }

        public void SetNewProvider(IDataProvider dataProvider)
        {
            // A null provider is rejected before any observer is told.
            CurrentDataProvider = dataProvider ?? throw new ArgumentNullException("dataProvider");
            // Iterates a snapshot so an observer may subscribe or unsubscribe during notification.
            foreach (var observer in _Observers.ToArray())
                observer.OnNext(dataProvider);
        }

        public IDisposable Subscribe(IObserver<IDataProvider> observer)
        {
            // Check whether observer is already registered. If not, add it
            // first remove old versions
            var oldVersions = _Observers.Where(x => x.GetType() == observer.GetType()).ToArray();
            if (oldVersions.Length > 0)
            {
                for (int i = 0; i < oldVersions.Length; i++)
                {
                    _Observers.Remove(oldVersions[i]);
                }
            }

            if (!_Observers.Contains(observer))
            {
                _Observers.Add(observer);
                // Provide observer with existing data.
                observer.OnNext(CurrentDataProvider);
            }
            // Disposing the returned object removes this observer from the shared list.
            return new Unsubscriber<IDataProvider>(_Observers, observer);
        }
    }

    /// <summary>
    /// The type parameter named IDataProvider here is a generic placeholder, not the interface.
    /// </summary>
    internal class Unsubscriber<IDataProvider> : IDisposable
    {
        private SynchronizedCollection<IObserver<IDataProvider>> _Observers;
        private IObserver<IDataProvider> _Observer;

        internal Unsubscriber(SynchronizedCollection<IObserver<IDataProvider>> observers,
            IObserver<IDataProvider> observer)
        {
            this._Observers = observers;
            this._Observer = observer;
        }

        public void Dispose()
        {
            if (_Observers.Contains(_Observer))
                _Observers.Remove(_Observer);
        }
    }
}
