// The stand-in for the phone's renderer and touch screen: the apps the app opens (a browser, mail,
// the store) come to the front as on a phone, and the app's activity pauses and stops behind
// them; back returns to the app, which starts and resumes again, and so does a link for the app.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Xamarin.Essentials;
using Xamarin.Forms.Platform.Android;

namespace TalveVio.Device
{
    internal sealed class OtherApps
    {
        private readonly List<string> inFront = new List<string>();
        private int seenUris;
        private int seenActivities;

        /// <summary>Starts with what was opened before the device was switched on counted as seen.</summary>
        public OtherApps()
        {
            this.seenUris = Launcher.OpenedUris.Count;
            this.seenActivities = Context.StartedActivities.Count;
        }

        /// <summary>What is in front of the app, oldest first.</summary>
        public IReadOnlyList<string> InFront => this.inFront;

        /// <summary>Takes in the links and activities the app opened since the last look (on the UI thread).</summary>
        public void Update()
        {
            var opened = new List<string>();
            var uris = Launcher.OpenedUris;
            opened.AddRange(uris.Skip(this.seenUris).Select(x => Describe(x.ToString())));
            this.seenUris = uris.Count;
            var activities = Context.StartedActivities;
            opened.AddRange(activities.Skip(this.seenActivities).Select(x => x.Data != null ? Describe(x.Data.ToString()) : $"app: {x.Action}"));
            this.seenActivities = activities.Count;
            if (opened.Count == 0)
            {
                return;
            }
            if (this.inFront.Count == 0 && ActivityHost.Current != null)
            {
                ActivityHost.Pause();
            }
            this.inFront.AddRange(opened);
        }

        /// <summary>The back button in the app in front: it closes, and the app returns when none is left.</summary>
        public bool Back()
        {
            if (this.inFront.Count == 0)
            {
                return false;
            }
            this.inFront.RemoveAt(this.inFront.Count - 1);
            if (this.inFront.Count == 0 && ActivityHost.Current != null)
            {
                ActivityHost.Resume();
            }
            return true;
        }

        /// <summary>
        /// A link for the app, opened in the app in front: the app comes to the front with it (the
        /// other apps go behind it) and gets it as a new intent.
        /// </summary>
        public void ReturnWith(Intent intent)
        {
            this.inFront.Clear();
            ActivityHost.NewIntent(intent);
        }

        private static string Describe(string uri)
        {
            if (uri.StartsWith("http:", StringComparison.OrdinalIgnoreCase) || uri.StartsWith("https:", StringComparison.OrdinalIgnoreCase))
            {
                return "browser: " + uri;
            }
            if (uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
            {
                return "mail: " + uri;
            }
            if (uri.StartsWith("market:", StringComparison.OrdinalIgnoreCase))
            {
                return "store: " + uri;
            }
            return "opened: " + uri;
        }
    }
}
