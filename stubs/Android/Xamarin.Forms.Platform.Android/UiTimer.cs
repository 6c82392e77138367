// Stand-in for Device.StartTimer on Android (not the real library): the callback runs on the UI
// thread every interval for as long as it returns true.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class UiTimer
    {
        // Running timers are kept here so that they are not collected while they run.
        private static readonly HashSet<UiTimer> running = new HashSet<UiTimer>();

        private readonly TimeSpan interval;
        private readonly Func<bool> callback;
        private readonly Timer timer;

        private UiTimer(TimeSpan interval, Func<bool> callback)
        {
            this.interval = interval < TimeSpan.Zero ? TimeSpan.Zero : interval;
            this.callback = callback;
            this.timer = new Timer(_ => UiThread.Post(Tick), null, Timeout.Infinite, Timeout.Infinite);
        }

        public static void Start(TimeSpan interval, Func<bool> callback)
        {
            var uiTimer = new UiTimer(interval, callback);
            lock (running)
            {
                running.Add(uiTimer);
            }
            uiTimer.Schedule();
        }

        private void Schedule() => timer.Change(interval, Timeout.InfiniteTimeSpan);

        private void Tick()
        {
            var again = false;
            try
            {
                again = callback();
            }
            finally
            {
                if (again)
                {
                    Schedule();
                }
                else
                {
                    timer.Dispose();
                    lock (running)
                    {
                        running.Remove(this);
                    }
                }
            }
        }
    }
}
