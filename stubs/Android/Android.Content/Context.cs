// Stand-in for Android.Content.Context (Mono.Android; not the real library). Activities started
// through it are recorded for the device screen and printed to the device log.
using System;
using System.Collections.Generic;
using Android.Content.PM;

namespace Android.Content
{
    public abstract class Context
    {
        public const string NotificationService = "notification";

        private static readonly List<Intent> startedActivities = new List<Intent>();

        /// <summary>
        /// The intents of the other apps' activities started so far (a browser, the store), for
        /// the device screen.
        /// </summary>
        public static IReadOnlyList<Intent> StartedActivities
        {
            get
            {
                lock (startedActivities)
                {
                    return startedActivities.ToArray();
                }
            }
        }

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        public PackageManager PackageManager { get; } = new PackageManager();

        public void StartActivity(Intent intent)
        {
            lock (startedActivities)
            {
                startedActivities.Add(intent);
            }
            Console.Error.WriteLine($"[Android] start activity {intent.Action} {intent.Data}");
        }
    }
}
