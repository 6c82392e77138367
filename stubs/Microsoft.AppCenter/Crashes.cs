// Stand-in for Microsoft.AppCenter.Crashes (not the real SDK): errors go to the device log.
using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            AppCenter.Log($"error {exception}", properties);
        }
    }
}
