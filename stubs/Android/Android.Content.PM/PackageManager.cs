// Stand-in for Android.Content.PM.PackageManager (Mono.Android; not the real library). No other
// app is installed on the device stand-in, so every package lookup fails.
using System;

namespace Android.Content.PM
{
    public class PackageManager
    {
        public object GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            throw new NameNotFoundException(packageName);
        }

        public Intent GetLaunchIntentForPackage(string packageName)
        {
            return null;
        }

        public class NameNotFoundException : Java.Lang.Throwable
        {
            public NameNotFoundException(string name) : base(name)
            {
            }
        }
    }
}
