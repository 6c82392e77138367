// Stand-in for MonkeyCache.FileStore (not the real package): one JSON file an entry in the cache
// folder, holding the key, the expiry (UTC) and the data. A missing entry counts as expired.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace MonkeyCache.FileStore
{
    public class Barrel : IBarrel
    {
        private readonly object gate = new object();
        private readonly string folder;

        private Barrel(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(folder);
        }

        public static string ApplicationId { get; set; }

        public static IBarrel Create(string cacheDirectory)
        {
            return new Barrel(cacheDirectory);
        }

        /// <summary>
        /// Takes no eTag or serializer-settings arguments, which the library's Add accepts as
        /// optional parameters.
        /// </summary>
        public void Add<T>(string key, T data, TimeSpan expireIn)
        {
            var entry = new Entry { Key = key, ExpiresUtc = DateTime.UtcNow.Add(expireIn), Data = JsonConvert.SerializeObject(data) };
            lock (gate)
            {
                File.WriteAllText(PathOf(key), JsonConvert.SerializeObject(entry));
            }
        }

        public void Empty(params string[] key)
        {
            lock (gate)
            {
                foreach (var k in key)
                {
                    File.Delete(PathOf(k));
                }
            }
        }

        public void EmptyAll()
        {
            lock (gate)
            {
                foreach (var file in Directory.GetFiles(folder, "*.json"))
                {
                    File.Delete(file);
                }
            }
        }

        public void EmptyExpired()
        {
            lock (gate)
            {
                foreach (var file in Directory.GetFiles(folder, "*.json"))
                {
                    if (JsonConvert.DeserializeObject<Entry>(File.ReadAllText(file)).ExpiresUtc < DateTime.UtcNow)
                    {
                        File.Delete(file);
                    }
                }
            }
        }

        public T Get<T>(string key)
        {
            var entry = Read(key);
            return entry == null ? default : JsonConvert.DeserializeObject<T>(entry.Data);
        }

        public bool IsExpired(string key)
        {
            var entry = Read(key);
            return entry == null || entry.ExpiresUtc < DateTime.UtcNow;
        }

        private Entry Read(string key)
        {
            lock (gate)
            {
                var path = PathOf(key);
                return File.Exists(path) ? JsonConvert.DeserializeObject<Entry>(File.ReadAllText(path)) : null;
            }
        }

        private string PathOf(string key)
        {
            using var sha = SHA256.Create();
            var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            return Path.Combine(folder, BitConverter.ToString(hash).Replace("-", string.Empty) + ".json");
        }

        private class Entry
        {
            public string Key { get; set; }

            public DateTime ExpiresUtc { get; set; }

            public string Data { get; set; }
        }
    }
}
