// Stand-in for Android.Util.Log (Mono.Android; not the real library): the device log is stderr.
using System;

namespace Android.Util
{
    public static class Log
    {
        public static int Error(string tag, string msg)
        {
            Console.Error.WriteLine($"E/{tag}: {msg}");
            return 0;
        }
    }
}
