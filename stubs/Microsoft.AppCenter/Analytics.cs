// Stand-in for Microsoft.AppCenter.Analytics (not the real SDK): events go to the device log.
using System.Collections.Generic;

namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            AppCenter.Log($"event {name}", properties);
        }
    }
}
