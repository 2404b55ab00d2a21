// Test harness: a fresh phone (its own app-data folder) running one App in the phone host, against a
// fresh server stand-in started in this process.
using System;
using System.IO;
using PhoneHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrilaRio.Tests
{
    public sealed class TestPhone : IDisposable
    {
        public Phone Phone { get; } = new Phone();
        public Server.ServerHandle Server { get; }
        public string Screen { get; private set; }

        public TestPhone(string appTypeName, bool withServer = true)
        {
            var root = Path.Combine(Path.GetTempPath(), "brilario-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "phone"));
            if (withServer)
                Server = global::Server.Program.Start(Path.Combine(root, "server"));
            Screen = Phone.Start(appTypeName);
            if (Phone.Crash != null)
                throw new Exception("the app crashed at its start", Phone.Crash);
        }

        /// <summary>Runs host commands in turn and returns the last screen.</summary>
        public string Do(params string[] commands)
        {
            foreach (var command in commands)
                Screen = Phone.Do(command);
            return Screen;
        }

        /// <summary>Shows the screen until it holds the text (the app's server calls run off the UI thread).</summary>
        public string Until(string text, int timeoutMs = 15000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (!(Screen = Phone.Do("show")).Contains(text) && DateTime.UtcNow < end)
                System.Threading.Thread.Sleep(200);
            Assert.Contains(text, Screen);
            return Screen;
        }

        public void Dispose()
        {
            Phone.Dispose();
            Server?.Dispose();
        }
    }
}
