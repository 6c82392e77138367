// Stand-in for Xamarin.Essentials (not the real package): secure storage kept in
// securestorage.json under the app's data folder; this machine has no key store.
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly SettingsFile file = new SettingsFile("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(file.Get(key));

        public static Task SetAsync(string key, string value)
        {
            file.Set(key, value);
            return Task.CompletedTask;
        }

        public static void RemoveAll() => file.Clear();
    }
}
