// Stand-in for Android.App.Activity (Mono.Android; not the real library): the members the app's
// activity uses and overrides. ActivityHost (Xamarin.Forms.Platform.Android) drives its
// lifecycle as Android would.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;

namespace Android.App
{
    public class Activity : Context
    {
        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public string LocalClassName => GetType().Name;

        public ScreenOrientation RequestedOrientation { get; set; }

        public Window Window { get; } = new Window();

        public void Finish()
        {
            // Only sets the flag here, unlike Android, where finishing also closes the activity
            // and later runs its pause, stop and destroy callbacks.
            IsFinishing = true;
        }

        public Java.Lang.Object GetSystemService(string name)
        {
            // Every name but the notification service gives null here, unlike Android, which
            // returns the other system services too.
            return name == NotificationService ? new NotificationManager() : null;
        }

        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        public virtual void OnTrimMemory(TrimMemory level)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformPause() => OnPause();

        internal void PerformResume() => OnResume();

        internal void PerformStart() => OnStart();

        internal void PerformStop() => OnStop();

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }
    }
}
