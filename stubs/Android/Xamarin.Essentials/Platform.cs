// Stand-in for the Android half of Xamarin.Essentials (not the real package): Platform.Init (which
// gives AppInfo the package name from the manifest in the activity's assembly), CurrentActivity
// and OnRequestPermissionsResult. It lives here, not in stubs/Xamarin.Essentials,
// because it needs the Android types and the shared Essentials stand-in must not depend on
// Android. Nothing asks for permissions here, so forwarded results are only logged.
using System;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
            using (var manifest = activity.GetType().Assembly.GetManifestResourceStream("AndroidManifest.xml"))
            {
                if (manifest != null)
                {
                    AppInfo.PackageName = (string)XDocument.Load(manifest).Root.Attribute("package") ?? string.Empty;
                }
            }
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
            Console.Error.WriteLine($"[Essentials] permission results for request {requestCode}: {string.Join(", ", permissions ?? new string[0])} -> {string.Join(", ", grantResults ?? new Permission[0])}");
        }
    }
}
