// Stand-in for Xamarin.Essentials.Launcher (not the real package): nothing can be opened here, so
// each URI is recorded in OpenedUris (the device stand-in shows them) and printed to the device
// log (stderr).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        private static readonly List<Uri> opened = new List<Uri>();

        /// <summary>The URIs the app asked to open, oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get
            {
                lock (opened)
                {
                    return opened.ToArray();
                }
            }
        }

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException(nameof(uri));
            }
            lock (opened)
            {
                opened.Add(uri);
            }
            Console.Error.WriteLine($"[Essentials] open {uri}");
            return Task.CompletedTask;
        }
    }
}
