// Stand-in for the Android system's part in running an app (not the real library): it finds the
// activity marked MainLauncher, makes it and takes it through OnCreate, OnStart and OnResume on
// the UI thread, and later hands it new intents, the back button, and pause and resume.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;

namespace Xamarin.Forms.Platform.Android
{
    public static class ActivityHost
    {
        // True while the activity is stopped behind another app.
        private static bool isStopped;

        public static Activity Current { get; private set; }

        public static Type FindMainLauncher(Assembly assembly)
        {
            return assembly.GetTypes().FirstOrDefault(x => x.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException($"{assembly.GetName().Name} has no activity marked MainLauncher.");
        }

        public static Activity Launch(Type activityType, Intent intent = null)
        {
            return UiThread.Run(() =>
            {
                var activity = (Activity)Activator.CreateInstance(activityType);
                activity.Intent = intent ?? new Intent(Intent.ActionMain);
                Current = activity;
                activity.PerformCreate(null);
                activity.PerformStart();
                activity.PerformResume();
                return activity;
            });
        }

        public static void Back()
        {
            UiThread.Run(() => Current.OnBackPressed());
        }

        /// <summary>
        /// A single-top activity that is running gets a new intent instead of a new instance; one
        /// stopped behind another app starts again first.
        /// </summary>
        public static void NewIntent(Intent intent)
        {
            UiThread.Run(() =>
            {
                if (isStopped)
                {
                    isStopped = false;
                    Current.PerformStart();
                }
                else
                {
                    Current.PerformPause();
                }
                Current.Intent = intent;
                Current.PerformNewIntent(intent);
                Current.PerformResume();
            });
        }

        public static void Pause()
        {
            UiThread.Run(() =>
            {
                Current.PerformPause();
                Current.PerformStop();
                isStopped = true;
            });
        }

        public static void Resume()
        {
            UiThread.Run(() =>
            {
                isStopped = false;
                Current.PerformStart();
                Current.PerformResume();
            });
        }
    }
}
