using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace TalveVio.Tests
{
    /// <summary>
    /// Gives the test run its own app data folder (settings, cache, database, downloads) before
    /// any app code reads it.
    /// </summary>
    internal static class TestEnvironment
    {
        public static string DataFolder { get; private set; }

        [ModuleInitializer]
        internal static void Initialize()
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "talvevio-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataFolder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", DataFolder);
        }
    }
}
