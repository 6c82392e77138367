// The stand-in for the phone's renderer and touch screen: reads one command a line from stdin and
// runs it on the UI thread - tap NAME, type NAME TEXT, pick N, scroll [NAME], web CALLBACK [DATA],
// back, answer TEXT, link URI, network on|off, show, quit.
using System;
using System.IO;
using Xamarin.Forms.Platform.Android;

namespace TalveVio.Device
{
    internal sealed class Commands
    {
        private const string Help = "tap NAME, type NAME TEXT, pick N, scroll [NAME], web CALLBACK [DATA], back, answer TEXT, link URI, network on|off, show, quit";

        private readonly TextReader input;
        private readonly ScreenOutput screen;
        private readonly TouchScreen touch;

        public Commands(TextReader input, ScreenOutput screen, TouchScreen touch)
        {
            this.input = input;
            this.screen = screen;
            this.touch = touch;
        }

        /// <summary>Runs commands until quit or the end of input; returns when the app has closed too.</summary>
        public void Run()
        {
            string line;
            while ((line = this.input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                this.screen.WriteLine("> " + line);
                var space = line.IndexOf(' ');
                var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
                var rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
                if (verb == "quit")
                {
                    return;
                }
                lock (this.screen.TouchGate)
                {
                    var error = Execute(verb, rest);
                    if (error != null)
                    {
                        this.screen.WriteLine(error);
                    }
                    this.screen.Settle();
                    if (verb == "show")
                    {
                        this.screen.WriteScriptCalls();
                    }
                }
                if (ActivityHost.Current?.IsFinishing == true)
                {
                    this.screen.WriteLine("(the app has closed)");
                    return;
                }
            }
        }

        private string Execute(string verb, string rest)
        {
            try
            {
                switch (verb)
                {
                    case "tap":
                        return UiThread.Run(() => this.touch.Tap(rest));
                    case "type":
                        return UiThread.Run(() => this.touch.Type(rest));
                    case "pick":
                        return UiThread.Run(() => this.touch.Pick(rest));
                    case "scroll":
                        return UiThread.Run(() => this.touch.Scroll(rest));
                    case "web":
                        return UiThread.Run(() => this.touch.Web(rest));
                    case "back":
                        return UiThread.Run(this.touch.Back);
                    case "answer":
                        return UiThread.Run(() => this.touch.Answer(rest));
                    case "link":
                        return UiThread.Run(() => this.touch.Link(rest));
                    case "network":
                        return UiThread.Run(() => this.touch.Network(rest));
                    case "show":
                        return null;
                    default:
                        return $"! unknown command '{verb}' ({Help})";
                }
            }
            catch (Exception ex)
            {
                // On a phone the app would crash here; the device goes on and says so.
                Console.Error.WriteLine($"[Device] the app threw on '{verb} {rest}': {ex}");
                return $"! the app threw {ex.GetType().Name}: {ex.Message}";
            }
        }
    }
}
