// Stand-in for Xamarin.Essentials (not the real package): the file behind Preferences and
// SecureStorage, a JSON object of strings under the app's data folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    internal class SettingsFile
    {
        private readonly object gate = new object();
        private readonly string fileName;

        public SettingsFile(string fileName)
        {
            this.fileName = fileName;
        }

        private string FilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), fileName);

        public string Get(string key)
        {
            lock (gate)
            {
                return Read().TryGetValue(key, out var value) ? value : null;
            }
        }

        public void Set(string key, string value)
        {
            lock (gate)
            {
                var values = Read();
                // A null value removes the key here, which suits Preferences; Xamarin.Essentials'
                // SecureStorage.SetAsync instead throws ArgumentNullException for a null value.
                if (value == null)
                {
                    values.Remove(key);
                }
                else
                {
                    values[key] = value;
                }
                Write(values);
            }
        }

        public void Clear()
        {
            lock (gate)
            {
                Write(new Dictionary<string, string>());
            }
        }

        private Dictionary<string, string> Read()
        {
            var path = FilePath;
            return File.Exists(path)
                ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                : new Dictionary<string, string>();
        }

        private void Write(Dictionary<string, string> values)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
    }
}
