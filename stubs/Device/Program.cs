// The stand-in for the phone's renderer and touch screen: sets the phone up (data folder, endpoint
// settings), starts the app's MainLauncher activity as Android does, and then shows the screen on
// stdout and takes touches from stdin. The device log (what the app and the stand-ins print) stays
// on stderr.
using System;
using System.IO;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace TalveVio.Device
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var stdout = new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true, NewLine = "\n" };
            // Anything the app writes to the console belongs to the device log, not the screen.
            Console.SetOut(Console.Error);

            DeviceOptions options;
            try
            {
                options = DeviceOptions.Parse(args);
            }
            catch (ArgumentException ex)
            {
                Console.Error.WriteLine(ex.Message);
                return 2;
            }
            if (options.DataFolder != null)
            {
                AppSettings.UseDataFolder(options.DataFolder);
            }
            if (options.Api != null)
            {
                AppSettings.PointEndpointsAt(options.Api);
            }

            var otherApps = new OtherApps();
            var reader = new ScreenReader(otherApps);
            var screen = new ScreenOutput(stdout, reader);
            try
            {
                Forms.Init(null, null);
                var activity = ActivityHost.FindMainLauncher(AppAssembly.Load());
                var intent = options.Link == null
                    ? new Intent(Intent.ActionMain)
                    : new Intent(Intent.ActionView).SetData(Android.Net.Uri.Parse(options.Link));
                ActivityHost.Launch(activity, intent);
                screen.Settle();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"[Device] the app could not start: {ex}");
                stdout.WriteLine($"! the app could not start: {ex.Message}");
                return 1;
            }

            screen.StartWatching();
            new Commands(Console.In, screen, new TouchScreen(reader, otherApps)).Run();
            // Switched off: the app's own threads (timers, the player) end with it.
            Environment.Exit(0);
            return 0;
        }
    }
}
