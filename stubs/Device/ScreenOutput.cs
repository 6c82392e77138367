// The stand-in for the phone's renderer and touch screen: the screen itself. It prints the
// screen text to stdout after every command and whenever it changes, watching the UI thread
// every 200 ms once its dispatcher is idle. Lines of its own (a command echoed, an error, the web
// views' script calls on show) go between screens.
using System;
using System.IO;
using System.Threading;
using Xamarin.Forms.Platform.Android;

namespace TalveVio.Device
{
    internal sealed class ScreenOutput
    {
        private static readonly TimeSpan pollInterval = TimeSpan.FromMilliseconds(200);
        private static readonly TimeSpan quietTime = TimeSpan.FromMilliseconds(600);
        private static readonly TimeSpan settleLimit = TimeSpan.FromSeconds(10);

        private readonly object printGate = new object();
        private readonly object touchGate = new object();
        private readonly TextWriter output;
        private readonly ScreenReader reader;
        private string printed;

        public ScreenOutput(TextWriter output, ScreenReader reader)
        {
            this.output = output;
            this.reader = reader;
        }

        /// <summary>Taken while a command runs and settles, so the watch does not print halfway.</summary>
        public object TouchGate => this.touchGate;

        public void StartWatching()
        {
            var watcher = new Thread(Watch)
            {
                IsBackground = true,
                Name = "screen watcher"
            };
            watcher.Start();
        }

        public void WriteLine(string line)
        {
            lock (this.printGate)
            {
                this.output.WriteLine(line);
            }
        }

        /// <summary>The script calls the app sent to the web views on the screen, in order (for show).</summary>
        public void WriteScriptCalls()
        {
            foreach (var line in UiThread.Run(this.reader.ScriptCalls))
            {
                WriteLine(line);
            }
        }

        /// <summary>
        /// Waits until the app has settled (the UI thread idle, no loading indicator and the screen
        /// unchanged for a moment, or ten seconds at most), printing each change on the way, and
        /// prints the screen at the end if the wait printed nothing.
        /// </summary>
        public void Settle()
        {
            var start = DateTime.UtcNow;
            var changedAt = start;
            string last = null;
            var printedAny = false;
            while (true)
            {
                UiThread.WaitUntilIdle(TimeSpan.FromSeconds(1));
                var screen = UiThread.Run(this.reader.Read);
                printedAny |= Print(screen.Text, false);
                var now = DateTime.UtcNow;
                if (screen.Text != last)
                {
                    last = screen.Text;
                    changedAt = now;
                }
                else if (!screen.IsBusy && now - changedAt >= quietTime)
                {
                    break;
                }
                if (now - start >= settleLimit)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            if (!printedAny)
            {
                Print(last, true);
            }
        }

        private bool Print(string text, bool always)
        {
            lock (this.printGate)
            {
                if (!always && text == this.printed)
                {
                    return false;
                }
                this.printed = text;
                this.output.Write("----\n" + text);
                this.output.Flush();
                return true;
            }
        }

        private void Watch()
        {
            while (true)
            {
                Thread.Sleep(pollInterval);
                if (!Monitor.TryEnter(this.touchGate))
                {
                    continue;
                }
                try
                {
                    if (UiThread.WaitUntilIdle(pollInterval))
                    {
                        Print(UiThread.Run(this.reader.Read).Text, false);
                    }
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine($"[Device] the screen could not be read: {ex}");
                }
                finally
                {
                    Monitor.Exit(this.touchGate);
                }
            }
        }
    }
}
