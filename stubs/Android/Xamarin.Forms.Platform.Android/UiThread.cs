// Stand-in for Android's main (UI) thread and its looper (not the real library): one dedicated
// thread runs a dispatcher queue. Device.BeginInvokeOnMainThread, timers, the animation ticker and
// await continuations (through the SynchronizationContext installed on it) all run there.
// Run/Invoke let the other stand-ins, the device and the tests do work on it and wait for it.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class UiThread
    {
        private static readonly object gate = new object();
        private static readonly Queue<Action> queue = new Queue<Action>();
        private static Thread thread;
        private static bool busy;

        /// <summary>Raised on the UI thread when work posted to it throws (the app would crash on Android).</summary>
        public static event EventHandler<UnhandledExceptionEventArgs> UnhandledException;

        /// <summary>True on the UI thread.</summary>
        public static bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Runs the action on the UI thread and returns when it is done (inline when called on it).</summary>
        public static void Run(Action action)
        {
            Run<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>Runs the function on the UI thread and returns its result (inline when called on it).</summary>
        public static T Run<T>(Func<T> function)
        {
            if (IsCurrent)
            {
                return function();
            }
            return Invoke(() => Task.FromResult(function()));
        }

        /// <summary>Starts the asynchronous work on the UI thread and blocks until it has finished.</summary>
        public static void Invoke(Func<Task> function)
        {
            Invoke<object>(async () =>
            {
                await function();
                return null;
            });
        }

        /// <summary>Starts the asynchronous work on the UI thread and blocks until its result is there.</summary>
        public static T Invoke<T>(Func<Task<T>> function)
        {
            if (IsCurrent)
            {
                throw new InvalidOperationException("UiThread.Invoke blocks until the work is done, so it cannot be called on the UI thread.");
            }
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(async () =>
            {
                try
                {
                    done.SetResult(await function());
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until the dispatcher queue is empty and no work item runs. Work that waits on
        /// something else (a delay, a request) is not in the queue meanwhile.
        /// </summary>
        public static bool WaitUntilIdle(TimeSpan timeout)
        {
            if (IsCurrent)
            {
                throw new InvalidOperationException("WaitUntilIdle cannot be called on the UI thread.");
            }
            var deadline = DateTime.UtcNow + timeout;
            lock (gate)
            {
                while (busy || queue.Count > 0)
                {
                    var left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !Monitor.Wait(gate, left))
                    {
                        return !busy && queue.Count == 0;
                    }
                }
                return true;
            }
        }

        internal static void Post(Action action)
        {
            lock (gate)
            {
                EnsureStarted();
                queue.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        internal static void Start()
        {
            lock (gate)
            {
                EnsureStarted();
            }
        }

        private static void EnsureStarted()
        {
            if (thread != null)
            {
                return;
            }
            thread = new Thread(Loop)
            {
                IsBackground = true,
                Name = "UI thread"
            };
            thread.Start();
        }

        private static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiSynchronizationContext());
            while (true)
            {
                Action next;
                lock (gate)
                {
                    busy = false;
                    Monitor.PulseAll(gate);
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(gate);
                    }
                    next = queue.Dequeue();
                    busy = true;
                }
                try
                {
                    next();
                }
                catch (Exception ex)
                {
                    Report(ex);
                }
            }
        }

        private static void Report(Exception exception)
        {
            Console.Error.WriteLine($"[Android] unhandled exception on the UI thread: {exception}");
            try
            {
                UnhandledException?.Invoke(null, new UnhandledExceptionEventArgs(exception, false));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[Android] the UnhandledException handler threw: {ex}");
            }
        }
    }
}
