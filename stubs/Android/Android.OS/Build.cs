// Stand-in for Android.OS.Build (Mono.Android; not the real library): the device stand-in runs
// Android 13 (API 33).
namespace Android.OS
{
    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        Tiramisu = 33
    }
}
