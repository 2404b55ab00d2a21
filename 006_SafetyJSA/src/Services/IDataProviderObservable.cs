/*
 * Pairs the current data provider and a setter with an observable stream of providers.
 */
using System;

namespace SafetyJSA.Services
{
    public interface IDataProviderObservable : IObservable<IDataProvider>
    {
        IDataProvider CurrentDataProvider { get; }
        void SetNewProvider(IDataProvider dataProvider);
    }
}
