// Part of the stand-in device (plays Android's main looper): one UI thread that runs posted work, timers and await
// continuations (it is the thread's SynchronizationContext), and tells when it has gone idle.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.StandIn
{
    /// <summary>The device's main thread.</summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly BlockingCollection<(Action work, bool timer)> queue = new BlockingCollection<(Action, bool)>();
        readonly Thread thread;
        readonly Action<Exception> onCrash;
        readonly Action onDrained;
        int queued;
        long lastWork = Stopwatch.GetTimestamp();
        static int httpInFlight;

        static UiThread()
        {
            DiagnosticListener.AllListeners.Subscribe(new HttpObserver());
        }

        internal UiThread(Action<Exception> onCrash, Action onDrained)
        {
            this.onCrash = onCrash;
            this.onDrained = onDrained;
            thread = new Thread(Loop) { Name = "main", IsBackground = true };
            thread.Start();
        }

        /// <summary>True on the UI thread.</summary>
        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Queues <paramref name="work"/>; timer work does not count against being idle.</summary>
        public void Post(Action work, bool timer = false)
        {
            // Once Stop has run, posted work is silently discarded; Android's Handler.post instead
            // returns false when its looper is quitting.
            if (queue.IsAddingCompleted)
                return;
            Interlocked.Increment(ref queued);
            try
            {
                queue.Add((work, timer));
            }
            catch (InvalidOperationException)
            {
                Interlocked.Decrement(ref queued);
            }
        }

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs <paramref name="func"/> on the UI thread and returns its result.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() =>
            {
                try
                {
                    result = func();
                }
                catch (Exception e)
                {
                    error = e;
                }
                finally
                {
                    done.Set();
                }
            });
            if (!done.Wait(TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The UI thread did not answer");
            if (error != null)
                throw new InvalidOperationException(error.Message, error);
            return result;
        }

        public void Invoke(Action action) => Invoke(() =>
        {
            action();
            return true;
        });

        /// <summary>Runs <paramref name="callback"/> on the UI thread every <paramref name="interval"/> while it returns true.</summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Post(() =>
            {
                if (!callback())
                    timer.Dispose();
                else if (!queue.IsAddingCompleted)
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
            }, timer: true), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// Waits until nothing is queued, no HTTP request is under way and no work other than timers has run for
        /// <paramref name="quiet"/>; false when <paramref name="timeout"/> passes first.
        /// </summary>
        public bool WaitIdle(TimeSpan quiet, TimeSpan timeout)
        {
            var until = Stopwatch.GetTimestamp() + (long)(timeout.TotalSeconds * Stopwatch.Frequency);
            while (Stopwatch.GetTimestamp() < until)
            {
                var since = (Stopwatch.GetTimestamp() - Interlocked.Read(ref lastWork)) / (double)Stopwatch.Frequency;
                if (Volatile.Read(ref queued) == 0 && Volatile.Read(ref httpInFlight) == 0 && since >= quiet.TotalSeconds)
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }

        internal void Stop()
        {
            queue.CompleteAdding();
            if (!IsCurrent)
                thread.Join(TimeSpan.FromSeconds(5));
        }

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var (work, timer) in queue.GetConsumingEnumerable())
            {
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    onCrash(e);
                }
                if (!timer)
                    Interlocked.Exchange(ref lastWork, Stopwatch.GetTimestamp());
                if (Interlocked.Decrement(ref queued) == 0 && !queue.IsAddingCompleted)
                {
                    try
                    {
                        onDrained();
                    }
                    catch (Exception e)
                    {
                        onCrash(e);
                    }
                }
            }
        }

        /// <summary>Counts HTTP requests under way (System.Net.Http's diagnostics).</summary>
        sealed class HttpObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    listener.Subscribe(this, (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                    Interlocked.Increment(ref httpInFlight);
                else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                    Interlocked.Decrement(ref httpInFlight);
            }

            public void OnCompleted()
            {
            }

            public void OnError(Exception error)
            {
            }
        }
    }
}
