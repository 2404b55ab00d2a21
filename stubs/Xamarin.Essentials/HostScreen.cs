// Stand-in for the phone itself: the bridge between the phone's services (mail, browser, launcher,
// share, pickers) and the text screen of stubs/PhoneHost, which sets both members at its start.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class HostScreen
    {
        /// <summary>Shows what the phone shows outside the app (a mail draft, a web page, a shared file).</summary>
        public static Action<string> Show = text => Console.WriteLine(text);

        /// <summary>Asks the host's user for a value (a file path, a location); null when none is given.</summary>
        public static Func<string, Task<string>> Ask = prompt => Task.FromResult<string>(null);
    }
}
