/*
 * Holds four Android implementations of shared service interfaces, each registered with a
 * Dependency attribute so that DependencyService can resolve it from shared code. One reads the
 * device's Android ID, one checks for and starts other apps through the PackageManager with a Play
 * store fallback, one switches the current activity in and out of full screen, and one colours the
 * system bars. They keep no state of their own and read the application context or current
 * activity on every call. The status bar service overwrites the same system UI visibility bits the
 * full-screen service sets, so whichever runs last decides them.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Provider;
using TalveVio.Mobile.Core;

using Android.Content.PM;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using System.Linq;

[assembly: Dependency(typeof(TalveVio.Mobile.Droid.AndroidDeviceInfo))]
[assembly: Dependency(typeof(TalveVio.Mobile.Droid.AndroidExternalAppService))]
[assembly: Dependency(typeof(TalveVio.Mobile.Droid.FullScreenUIAndroidImplementation))]
[assembly: Dependency(typeof(TalveVio.Mobile.Droid.AndroidStatusBarThemeChangeService))]

namespace TalveVio.Mobile.Droid
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class AndroidDeviceInfo : IDeviceInfoService
    {
        /// <summary>
        /// Read fresh from secure settings on every access, with no caching.
        /// </summary>
        public string DeviceID => Settings.Secure.GetString(Android.App.Application.Context.ContentResolver, Settings.Secure.AndroidId);
    }

    public class AndroidExternalAppService : IExternalAppService
    {
        public bool IsAppInstalled(string packageName)
        {
            // Stays false if there is no PackageManager, so the method then reports the app as
            // missing.
            bool isAppInstalled = false;

            try
            {
                var packageManager = global::Android.App.Application.Context.PackageManager;
                if (packageManager != null)
                {
                    // The returned info is discarded; only whether this call throws matters, as it
                    // throws NameNotFoundException for a package that is not installed.
                    packageManager.GetPackageInfo(packageName, global::Android.Content.PM.PackageInfoFlags.Activities);

                    isAppInstalled = true;
                }
            }
            catch (global::Android.Content.PM.PackageManager.NameNotFoundException nameNotFoundException)
            {
                return false;
            }
            catch (System.Exception ex)
            {
                // Any other failure is also reported as not installed rather than passed on.
                return false;
            }

            return isAppInstalled;
        }

        public Task<bool> LaunchApp(string launchUri, string extra, bool redirectToAppStoreIfMissing = true)
        {
            try
            {
                var intent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(launchUri);

                if (intent != null)
                {
                    // NewTask is needed because the activity is started from the application
                    // context, not from an activity.
                    intent.AddFlags(ActivityFlags.NewTask);
                    if (!string.IsNullOrWhiteSpace(extra))
                    {
                        // The single value is passed under the fixed key "extras".
                        intent.PutExtra("extras", extra);
                    }
                    global::Android.App.Application.Context.StartActivity(intent);
                }
                else if (redirectToAppStoreIfMissing)
                {
                    intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.SetData(global::Android.Net.Uri.Parse("market://details?id=" + launchUri));
                    global::Android.App.Application.Context.StartActivity(intent);
                }

                return Task.FromResult(true);
            }
            catch (System.Exception ex)
            {
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Each dictionary entry becomes a separate intent extra under its own key; a null or empty
        /// dictionary adds none.
        /// </summary>
        public Task<bool> LaunchApp(string launchUri, Dictionary<string, string> extras, bool redirectToAppStoreIfMissing = true)
        {
            try
            {
                var intent = global::Android.App.Application.Context.PackageManager.GetLaunchIntentForPackage(launchUri);

                if (intent != null)
                {
                    intent.AddFlags(ActivityFlags.NewTask);
                    if (extras != null && extras.Any())
                    {
                        foreach (var entry in extras)
                        {
                            intent.PutExtra(entry.Key, entry.Value);
                        }
                    }
                    global::Android.App.Application.Context.StartActivity(intent);
                }
                else if (redirectToAppStoreIfMissing)
                {
                    intent = new global::Android.Content.Intent(global::Android.Content.Intent.ActionView);
                    intent.AddFlags(ActivityFlags.NewTask);
                    intent.SetData(global::Android.Net.Uri.Parse("market://details?id=" + launchUri));
                    global::Android.App.Application.Context.StartActivity(intent);
                }

                return Task.FromResult(true);
            }
            catch (System.Exception ex)
            {
                return Task.FromResult(false);
            }
        }

        public string TargetUiReference()
        {
            // LocalClassName is the current activity's class name relative to the app's package.
            return global::Xamarin.Essentials.Platform.CurrentActivity.LocalClassName;
        }
    }

    public class FullScreenUIAndroidImplementation : IFullScreenUI
    {
        public void EnterFullScreenUI()
        {
            // Requires Forms.Context to be an Activity; otherwise the cast throws.
            var activity = (Android.App.Activity)Forms.Context;

            activity.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen | Android.Views.WindowManagerFlags.TurnScreenOn);

            // Starting from the current bits keeps any flags already set and adds the three below.
            var uiOptions = (int)activity.Window.DecorView.SystemUiVisibility;
            uiOptions |= (int)Android.Views.SystemUiFlags.LowProfile;
            uiOptions |= (int)Android.Views.SystemUiFlags.HideNavigation;
            // ImmersiveSticky lets the bars reappear briefly on a swipe and hide again.
            uiOptions |= (int)Android.Views.SystemUiFlags.ImmersiveSticky;

            activity.Window.DecorView.SystemUiVisibility = (Android.Views.StatusBarVisibility)uiOptions;
        }

        public void ExitFullScreenUI()
        {
            var activity = (Android.App.Activity)Forms.Context;

            // Clears the same window flags that EnterFullScreenUI adds.
            activity.Window.ClearFlags(Android.Views.WindowManagerFlags.Fullscreen | Android.Views.WindowManagerFlags.TurnScreenOn);

            // Visible resets every visibility bit, not just the three that EnterFullScreenUI
            // added.
            activity.Window.DecorView.SystemUiVisibility = Android.Views.StatusBarVisibility.Visible;
        }
    }

    public class AndroidStatusBarThemeChangeService : IStatusBarThemeChangeService
    {
        public void SetStatusBarColor(System.Drawing.Color color, bool darkStatusBarTint)
        {
            // Status bar colouring needs API 21, so older devices are left unchanged.
            if (global::Android.OS.Build.VERSION.SdkInt < global::Android.OS.BuildVersionCodes.Lollipop) return;

            var window = global::Xamarin.Essentials.Platform.CurrentActivity.Window;

            // DrawsSystemBarBackgrounds must be on and TranslucentStatus off for the colour below
            // to show.
            window.AddFlags(Android.Views.WindowManagerFlags.DrawsSystemBarBackgrounds);
            window.ClearFlags(Android.Views.WindowManagerFlags.TranslucentStatus);
            window.SetStatusBarColor(color.ToPlatformColor());
            // The navigation bar gets the same colour as the status bar.
            window.SetNavigationBarColor(color.ToPlatformColor());

            // LightStatusBar exists from API 23, where it turns the status bar icons dark.
            if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.M)
            {
                var visibilityFlags = (Android.Views.StatusBarVisibility)Android.Views.SystemUiFlags.LightStatusBar;
                // When darkStatusBarTint is false, 0 clears every visibility bit, including any
                // full-screen flags.
                window.DecorView.SystemUiVisibility = (darkStatusBarTint ? visibilityFlags : 0);
            }
        }
    }
}
