// Stand-in for the phone's animation clock (Forms' Android ticker): every animation jumps to its end
// on the next turn of the UI thread, so awaited animations finish at once.
using System;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public sealed class InstantTicker : Ticker
    {
        readonly UiThread _ui;
        bool _running;

        public InstantTicker(UiThread ui) => _ui = ui;

        protected override void EnableTimer()
        {
            _running = true;
            _ui.Post(_ => Tick(), null, false);
        }

        protected override void DisableTimer() => _running = false;

        void Tick()
        {
            if (!_running)
                return;
            SendFinish();
            if (_running)
                new System.Threading.Timer(_ => _ui.Post(__ => Tick(), null, false), null, 16, System.Threading.Timeout.Infinite);
        }
    }
}
