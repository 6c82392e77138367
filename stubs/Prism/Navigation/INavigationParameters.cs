// Stand-in for Prism (not the real library).
using System.Collections.Generic;

namespace Prism.Navigation
{
    /// <summary>
    /// Unlike Prism's parameter interfaces, this one has no TryGetValue&lt;T&gt; or
    /// GetValues&lt;T&gt;.
    /// </summary>
    public interface INavigationParameters : IEnumerable<KeyValuePair<string, object>>
    {
        int Count { get; }

        IEnumerable<string> Keys { get; }

        object this[string key] { get; }

        void Add(string key, object value);

        bool ContainsKey(string key);

        T GetValue<T>(string key);
    }
}
