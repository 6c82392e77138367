/*
 * Keyed cache of values that expire after a given duration, with clearing by key, of expired
 * entries, or of everything.
 */
using System;

namespace TalveVio.Mobile.Services
{
    public interface ICacheService
    {
        void Add<TSource>(string key, TSource source, TimeSpan cacheDuration);

        void ClearAll();

        void ClearAllExpired();

        void ClearCache(string key);

        TSource Get<TSource>(string key);

        bool IsExpired(string key);
    }
}
