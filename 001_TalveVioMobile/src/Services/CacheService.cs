using System;

using MonkeyCache.FileStore;

namespace TalveVio.Mobile.Services
{
    public class CacheService : ICacheService
    {

        /// <summary>
        /// Runs once before first use; ApplicationId must be set before Create, which roots the
        /// barrel in the configured cache folder.
        /// </summary>
        static CacheService()
        {
            Barrel.ApplicationId = "{4B24F12D-A175-40C2-8E86-7CEF47B49C14}";
            Barrel.Create(GlobalSetting.Instance.LocalGenericCacheFolder);
        }

        public void Add<TSource>(string key, TSource source, TimeSpan cacheDuration)
        {
            // Null values are ignored, leaving any existing entry for the key unchanged.
            if (source != null)
            {
                Barrel.Current.Add<TSource>(key, source, cacheDuration);
            }
        }

        public void ClearAll()
        {
            Barrel.Current.EmptyAll();
        }

        public void ClearAllExpired()
        {
            Barrel.Current.EmptyExpired();
        }

        public void ClearCache(string key)
        {
            Barrel.Current.Empty(key);
        }

        public TSource Get<TSource>(string key)
        {
            return Barrel.Current.Get<TSource>(key);
        }

        public bool IsExpired(string key)
        {
            return Barrel.Current.IsExpired(key);
        }
    }
}
