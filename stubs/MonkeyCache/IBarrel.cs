// Stand-in for MonkeyCache (not the real package): the members of a barrel that the app calls.
using System;

namespace MonkeyCache
{
    public interface IBarrel
    {
        void Add<T>(string key, T data, TimeSpan expireIn);

        void Empty(params string[] key);

        void EmptyAll();

        void EmptyExpired();

        T Get<T>(string key);

        bool IsExpired(string key);
    }
}
