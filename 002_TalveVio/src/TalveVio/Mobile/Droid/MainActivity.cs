/*
 * Android entry activity that starts the Xamarin.Forms App under Prism and hooks platform events
 * into the plugin libraries it uses. OnCreate first zeroes a private status bar height field
 * through reflection, then runs the base setup. Next it initialises Popup, Essentials,
 * MediaManager, dialogs, Forms, cached images and Material, and finally builds and loads App. A
 * view link whose query is exactly refreshUserShelf sends a RefreshShelf message, both on a fresh
 * start and when the running single-top activity is reused. View models can switch the screen
 * between portrait and landscape by message. The xamarinFormsApp field is shared between OnCreate
 * and OnNewIntent.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.OS;
using System.Diagnostics;
using Xamarin.Forms.Platform.Android;
using System.Reflection;
using System.IO;
using MediaManager;
using Prism;
using Prism.Ioc;
using TalveVio.Mobile.ViewModels;
using Rg.Plugins.Popup;
using Xamarin.Forms;
using Xamarin.Essentials;
using Acr.UserDialogs;
using FFImageLoading.Forms.Platform;
using System.Threading.Tasks;
using System.IO.Compression;
using MediaManager.Playback;
using FFImageLoading;
using TalveVio.Mobile.Services;
using Sharpnado.Tabs;

namespace TalveVio.Mobile.Droid
{
    [Activity(Name = "com.jalteno.talveVio.MainActivity",
              Label = "TalveVio",
              Icon = "@mipmap/launcher_icon",
              RoundIcon = "@mipmap/launcher_icon_round",
              Theme = "@style/MainTheme",
              MainLauncher = true,
              LaunchMode = Android.Content.PM.LaunchMode.SingleTop,
              Exported = true,
              ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.UiMode,
              ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    [IntentFilter(new[] { Android.Content.Intent.ActionView },
        Categories = new[] { Android.Content.Intent.CategoryDefault },
        AutoVerify = true,
        DataScheme = "talvevioapp")]
    public class MainActivity : FormsAppCompatActivity
    {
        // Crash log name inside the MyDocuments folder; LogUnhandledException writes it and
        // DisplayCrashReport reads and deletes it.
        const string errorFilename = "Fatal.log";
        // Assigned in OnCreate and used as the message sender in OnNewIntent, so OnNewIntent
        // relies on OnCreate having run on this instance.
        private App xamarinFormsApp;
        public override void OnBackPressed()
        {
            // The popup library sees the back press first; base.OnBackPressed is handed over as
            // the fallback for when no popup takes it.
            Popup.SendBackPressed(base.OnBackPressed);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Xamarin.Essentials receives the results so its pending permission requests can
            // complete, and the base call still runs afterwards.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        public override void OnTrimMemory([GeneratedEnum] TrimMemory level)
        {
            // FFImageLoading's in-memory image cache is dropped and a forced full collection
            // follows, both before the base handler, for every trim level.
            ImageService.Instance.InvalidateMemoryCache();
            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

            base.OnTrimMemory(level);
        }

        // Conditional on DEBUG, so calls to this method are compiled out of other builds.
        [Conditional("DEBUG")]
        internal static void LogUnhandledException(Exception exception)
        {
            try
            {
                // Log error to external location
                var errorFilePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), errorFilename);
                // WriteAllText replaces the file, so only the most recent exception is kept; any
                // failure here is swallowed by the empty catch.
                string errorMessage = String.Format("Time: {0}\r\nStackTrace: \r\n {1}\r\nError: Unhandled Exception\r\n{2} ", DateTime.Now, exception.StackTrace, exception.ToString());
                System.IO.File.WriteAllText(errorFilePath, errorMessage);
                Android.Util.Log.Error("Crash Report", errorMessage);
            }
            catch
            {
                // just suppress any error logging exceptions
            }
        }



        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // On Lollipop and later, the private status bar height field of FormsAppCompatActivity
            // is looked up under two possible names and set to 0 on this instance. If neither name
            // exists, the null-conditional call skips the write. All of this happens before
            // base.OnCreate.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                var activityType = typeof(Xamarin.Forms.Platform.Android.FormsAppCompatActivity);
                var statusBarHeightField = activityType.GetField("statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                if (statusBarHeightField == null)
                {
                    statusBarHeightField = activityType.GetField("_statusBarHeight", BindingFlags.NonPublic | BindingFlags.Instance);
                }
                statusBarHeightField?.SetValue(this, 0);
            }
            base.OnCreate(savedInstanceState);

            Popup.Init(this);
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            CrossMediaManager.Current.Init();



            // These handlers are added on every OnCreate call, for domain, task-scheduler and
            // Android runtime exceptions.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainOnUnhandledException;
            TaskScheduler.UnobservedTaskException += TaskSchedulerOnUnobservedTaskException;

            // Catch Android exceptions
            AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironmentOnUnhandledException;

            //Dismiss Notification When Playback Stops
            CrossMediaManager.Current.StateChanged += (sender, e) =>
            {
                // Only the Stopped state matters here, and CancelAll removes every notification
                // this app has posted, not only the playback one.
                if (e.State == MediaManager.Player.MediaPlayerState.Stopped)
                {
                    var notificationManager = GetSystemService(NotificationService) as NotificationManager;
                    notificationManager.CancelAll();
                }
            };

            // The Activity attribute locks the screen to portrait; these two messages from any
            // ViewModelBase change RequestedOrientation while the app runs.
            MessagingCenter.Subscribe<ViewModelBase>(this, "SetLandscapeModeOn", (sender) =>
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Landscape;
            });

            MessagingCenter.Subscribe<ViewModelBase>(this, "SetLandscapeModeOff", (sender) =>
            {
                RequestedOrientation = Android.Content.PM.ScreenOrientation.Portrait;
            });




            // UserDialogs is given this activity before Forms starts, so dialogs have an activity
            // to attach to.
            UserDialogs.Init(this);

            // Forms.Init runs before App is constructed, as Xamarin.Forms requires; image and
            // Material setup follow it.
            Forms.Init(this, savedInstanceState);
            CachedImageRenderer.Init(enableFastRenderer: true);
            Xamarin.Forms.FormsMaterial.Init(this, savedInstanceState);
            Initializer.Initialize(false, false);

            // AndroidInitializer registers nothing, so App works only with the registrations it
            // makes itself.
            xamarinFormsApp = new App(new AndroidInitializer());

            // Only an exact match on the whole query string counts; a link that arrives later
            // reaches OnNewIntent. The message goes out after App is built, so subscribers
            // created in its constructor can receive it, and before LoadApplication.
            if (Intent?.Data?.EncodedQuery == "refreshUserShelf")
            {
                MessagingCenter.Send(xamarinFormsApp, "RefreshShelf");
            }

            LoadApplication(xamarinFormsApp);

        }

        /// <summary>
        /// The activity is single-top, so a link back from a checkout that arrives while the app
        /// runs comes here rather than to OnCreate.
        /// </summary>
        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // Same exact-match rule as OnCreate: a null intent, missing data or any other query
            // sends nothing.
            if (intent?.Data?.EncodedQuery == "refreshUserShelf")
            {
                MessagingCenter.Send(xamarinFormsApp, "RefreshShelf");
            }
        }

        private void AndroidEnvironmentOnUnhandledException(object sender,
            RaiseThrowableEventArgs exceptionEventArgs)
        {
            new Exception("AndroidEnvironmentOnUnhandledException", exceptionEventArgs.Exception);
        }

        void CurrentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs exceptionEventArgs)
        {
            new Exception("CurrentDomainOnUnhandledException", exceptionEventArgs.ExceptionObject as Exception);
        }

        [Conditional("DEBUG")]
        private void DisplayCrashReport()
        {
            string localAppDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            string errorFilePath = Path.Combine(localAppDataFolder, errorFilename);

            if (!File.Exists(errorFilePath))
            {
                return;
            }

            var errorMessage = File.ReadAllText(errorFilePath);
            new AlertDialog.Builder(this)
                .SetPositiveButton(text: "Clear", (sender, args) =>
                {
                    File.Delete(errorFilePath);
                })
                .SetNegativeButton(text: "Close", (sender, args) =>
                {
                    File.Delete(errorFilePath);
                })
                .SetMessage(errorMessage)
                .SetTitle("Crash Report")
                .Show();
        }

        void TaskSchedulerOnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs exceptionEventArgs)
        {
            new Exception("TaskSchedulerOnUnobservedTaskException", exceptionEventArgs.Exception);
        }

        // Prism platform initializer that adds no Android-specific services.
        private class AndroidInitializer : IPlatformInitializer
        {
            public void RegisterTypes(IContainerRegistry containerRegistry)
            {
            }
        }
    }
}
