// Stand-in for Xamarin.Essentials (not the real package): preferences kept in
// preferences.json under the app's data folder.
using System.Globalization;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every value is kept as text in one JSON file, and there are no bool, double or DateTime
    /// overloads, unlike the Essentials Preferences class.
    /// </summary>
    public static class Preferences
    {
        private static readonly SettingsFile file = new SettingsFile("preferences.json");

        public static string Get(string key, string defaultValue) => file.Get(key) ?? defaultValue;

        public static int Get(string key, int defaultValue) =>
            int.TryParse(file.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static long Get(string key, long defaultValue) =>
            long.TryParse(file.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static float Get(string key, float defaultValue) =>
            float.TryParse(file.Get(key), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static void Set(string key, string value) => file.Set(key, value);

        public static void Set(string key, int value) => file.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, long value) => file.Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void Set(string key, float value) => file.Set(key, value.ToString("R", CultureInfo.InvariantCulture));

        public static void Clear() => file.Clear();
    }
}
