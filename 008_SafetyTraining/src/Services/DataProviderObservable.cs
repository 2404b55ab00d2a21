using System;
using System.Collections.Generic;

namespace SafetyTraining.Services
{
    /// <summary>
    /// This class is for the purpose of plug-and-play, it basically allows the app
    /// to subscribe to the interface without knowing the type of data provider that
    /// will be plugged in.
    /// </summary>
    public class DataProviderObservable : IDataProviderObservable
    {
        /// <summary>
        /// Locked so subscribing and notifying can run from different threads.
        /// </summary>
        private readonly List<IObserver<IDataProvider>> _Observers = new List<IObserver<IDataProvider>>();
        public IDataProvider CurrentDataProvider { get; private set; }

        public void SetNewProvider(IDataProvider dataProvider)
        {
            // A null provider is rejected before any observer is told.
            CurrentDataProvider = dataProvider ?? throw new ArgumentNullException("dataProvider");
            // Iterates a snapshot so an observer may subscribe or unsubscribe during notification.
            IObserver<IDataProvider>[] observers;
            lock (_Observers)
                observers = _Observers.ToArray();
            foreach (var observer in observers)
                observer.OnNext(dataProvider);
        }

        public IDisposable Subscribe(IObserver<IDataProvider> observer)
        {
            lock (_Observers)
            {
                if (_Observers.Contains(observer))
                    return new Unsubscriber(_Observers, observer);
                _Observers.Add(observer);
            }
            // Provide observer with existing data.
            observer.OnNext(CurrentDataProvider);
            // Disposing the returned object removes this observer from the shared list.
            return new Unsubscriber(_Observers, observer);
        }

        private class Unsubscriber : IDisposable
        {
            private readonly List<IObserver<IDataProvider>> _Observers;
            private readonly IObserver<IDataProvider> _Observer;

            internal Unsubscriber(List<IObserver<IDataProvider>> observers, IObserver<IDataProvider> observer)
            {
                _Observers = observers;
                _Observer = observer;
            }

            public void Dispose()
            {
                lock (_Observers)
                    _Observers.Remove(_Observer);
            }
        }
    }
}
