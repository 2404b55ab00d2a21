// Stand-in for the app's back end: a server started in-process by Program.Start; disposing it stops it.
using System;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public class ServerHandle : IDisposable
    {
        readonly WebApplication _App;

        /// <summary>The server's store, for a test to read what was saved (Store.Query).</summary>
        public Store Store { get; }

        public ServerHandle(WebApplication app, Store store)
        {
            _App = app;
            Store = store;
        }

        public void Dispose()
        {
            _App.StopAsync().GetAwaiter().GetResult();
            _App.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
