// Stand-in for the phone's UI thread (Android's main looper): one thread running posted work in order,
// as the SynchronizationContext that the app's awaits come back to.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace PhoneHost
{
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Work, object State, bool Counts)> _queue = new BlockingCollection<(SendOrPostCallback, object, bool)>();
        readonly Stopwatch _clock = Stopwatch.StartNew();
        int _pending;
        long _lastWork;

        public Thread Thread { get; }

        /// <summary>Runs on the UI thread whenever the queue has run dry (the host checks page changes there).</summary>
        public Action Idle;

        /// <summary>Receives what the app's code threw on the UI thread (on a phone: the app crashes).</summary>
        public Action<Exception> Crashed;

        public UiThread()
        {
            Thread = new Thread(Loop) { Name = "UI", IsBackground = true };
            Thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == Thread;

        public override void Post(SendOrPostCallback d, object state) => Post(d, state, true);

        /// <summary>Posts work; work that doesn't count (animation ticks) doesn't keep the queue from going quiet.</summary>
        public void Post(SendOrPostCallback d, object state, bool counts)
        {
            if (counts)
                Interlocked.Increment(ref _pending);
            if (!_queue.IsAddingCompleted)
                _queue.Add((d, state, counts));
        }

        public void Post(Action action) => Post(_ => action(), null, true);

        public override void Send(SendOrPostCallback d, object state) => Send(d, state, Timeout.Infinite);

        /// <summary>Runs work on the UI thread and waits for it; TimeoutException when the UI thread doesn't get to it in time.</summary>
        public void Send(SendOrPostCallback d, object state, int timeoutMs)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            var done = new ManualResetEventSlim();
            Post(_ =>
            {
                try { d(state); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            }, null);
            if (!done.Wait(timeoutMs))
                throw new TimeoutException($"the app is not responding: its UI thread has been busy for {timeoutMs / 1000} s");
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        public T Invoke<T>(Func<T> func, int timeoutMs = 30000)
        {
            T result = default;
            Send(_ => result = func(), null, timeoutMs);
            return result;
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Waits until nothing is queued and nothing has run for idleMs (at most maxMs).</summary>
        public void WaitQuiet(int idleMs = 400, int maxMs = 10000)
        {
            var start = _clock.ElapsedMilliseconds;
            while (_clock.ElapsedMilliseconds - start < maxMs)
            {
                if (Volatile.Read(ref _pending) == 0 && _clock.ElapsedMilliseconds - Interlocked.Read(ref _lastWork) >= idleMs)
                    return;
                Thread.Sleep(10);
            }
        }

        public void Stop() => _queue.CompleteAdding();

        void Loop()
        {
            SetSynchronizationContext(this);
            while (!_queue.IsCompleted)
            {
                if (!_queue.TryTake(out var item, 50))
                    continue;
                try { item.Work(item.State); }
                catch (Exception e) { Crashed?.Invoke(e); }
                if (_queue.Count == 0)
                {
                    try { Idle?.Invoke(); }
                    catch (Exception e) { Crashed?.Invoke(e); }
                }
                if (item.Counts)
                {
                    Interlocked.Exchange(ref _lastWork, _clock.ElapsedMilliseconds);
                    Interlocked.Decrement(ref _pending);
                }
            }
        }
    }
}
