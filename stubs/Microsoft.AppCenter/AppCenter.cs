// Stand-in for Microsoft.AppCenter (not the real SDK): App Center can't be reached here, so
// start, events and errors are written to the device log (stderr).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
            Log($"started with {string.Join(", ", services.Select(s => s.Name))}");
        }

        internal static void Log(string message, IDictionary<string, string> properties = null)
        {
            var details = properties == null ? string.Empty : " " + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value));
            Console.Error.WriteLine($"[AppCenter] {message}{details}");
        }
    }
}
