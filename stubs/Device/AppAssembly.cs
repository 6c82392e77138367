// The stand-in for the phone's renderer and touch screen: finds the app package to start, the
// assembly of the app's Android part (or, for trying the device out, an assembly named on the
// command line, whose own references are looked up beside it).
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace TalveVio.Device
{
    internal static class AppAssembly
    {
        /// <summary>The assembly of 002_TalveVio, which holds the activity marked MainLauncher.</summary>
        public const string Name = "TalveVio.Droid";

        public static Assembly Load(string path)
        {
            if (path == null)
            {
                try
                {
                    return Assembly.Load(new AssemblyName(Name));
                }
                catch (FileNotFoundException)
                {
                    throw new InvalidOperationException($"{Name} is not built into the device yet; name an app with --app-assembly PATH.");
                }
            }
            var fullPath = Path.GetFullPath(path);
            var folder = Path.GetDirectoryName(fullPath);
            AssemblyLoadContext.Default.Resolving += (context, name) =>
            {
                var candidate = Path.Combine(folder, name.Name + ".dll");
                return File.Exists(candidate) ? context.LoadFromAssemblyPath(candidate) : null;
            };
            return AssemblyLoadContext.Default.LoadFromAssemblyPath(fullPath);
        }
    }
}
