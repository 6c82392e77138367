// Stand-in for the Android animation ticker (not the real library): while animations run, a
// timer signals the ticker on the UI thread about 60 times a second with the elapsed milliseconds.
using System.Diagnostics;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidTicker : Ticker
    {
        private const int FrameMilliseconds = 16;

        private readonly object gate = new object();
        private readonly Stopwatch stopwatch = new Stopwatch();
        private Timer timer;
        private bool framePending;

        protected override void EnableTimer()
        {
            lock (gate)
            {
                if (timer != null)
                {
                    return;
                }
                stopwatch.Restart();
                timer = new Timer(_ => PostFrame(), null, FrameMilliseconds, FrameMilliseconds);
            }
        }

        protected override void DisableTimer()
        {
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
                stopwatch.Stop();
            }
        }

        private void PostFrame()
        {
            lock (gate)
            {
                if (timer == null || framePending)
                {
                    return;
                }
                framePending = true;
            }
            UiThread.Post(Frame);
        }

        private void Frame()
        {
            long elapsed;
            lock (gate)
            {
                framePending = false;
                if (timer == null)
                {
                    return;
                }
                elapsed = stopwatch.ElapsedMilliseconds;
                stopwatch.Restart();
            }
            SendSignals(elapsed);
        }
    }
}
