// The stand-in for the phone's renderer and touch screen: finds the app package to start, the
// assembly of the app's Android part, which the device references.
using System.Reflection;

namespace TalveVio.Device
{
    internal static class AppAssembly
    {
        /// <summary>The assembly of 002_TalveVio, which holds the activity marked MainLauncher.</summary>
        public const string Name = "TalveVio.Droid";

        public static Assembly Load()
        {
            return Assembly.Load(new AssemblyName(Name));
        }
    }
}
