/*
 * Wraps one MonkeyCache file-store barrel, shared by every CacheService instance, behind
 * ICacheService for keyed, time-limited storage.
 */
using System;

using MonkeyCache;
using MonkeyCache.FileStore;

namespace TalveVio.Mobile.Services
{
    public class CacheService : ICacheService
    {
        private static readonly IBarrel barrel;

        /// <summary>
        /// Runs once per process, assigning the application id before the barrel is created in the
        /// folder taken from GlobalSetting.
        /// </summary>
        static CacheService()
        {
            Barrel.ApplicationId = GlobalSetting.ApplicationCacheId;
            barrel = Barrel.Create(GlobalSetting.Instance.LocalGenericCacheFolder);
        }

        public void Add<TSource>(string key, TSource source, TimeSpan cacheDuration)
        {
            // A null value is dropped without any error, so nothing is stored under that key.
            if (source != null)
            {
                barrel.Add<TSource>(key, source, cacheDuration);
            }
        }

        public void ClearAll()
        {
            barrel.EmptyAll();
        }

        public void ClearAllExpired()
        {
            barrel.EmptyExpired();
        }

        public void ClearCache(string key)
        {
            barrel.Empty(key);
        }

        public TSource Get<TSource>(string key)
        {
            return barrel.Get<TSource>(key);
        }

        public bool IsExpired(string key)
        {
            return barrel.IsExpired(key);
        }
    }
}
