// Stand-in for Prism (not the real library): the key and value store behind navigation and
// dialog parameters.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> entries = new List<KeyValuePair<string, object>>();

        public int Count => entries.Count;

        public IEnumerable<string> Keys => entries.ConvertAll(x => x.Key);

        public object this[string key]
        {
            get => entries.Find(x => x.Key == key).Value;
        }

        public void Add(string key, object value)
        {
            entries.Add(new KeyValuePair<string, object>(key, value));
        }

        public bool ContainsKey(string key)
        {
            return entries.Exists(x => x.Key == key);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return entries.GetEnumerator();
        }

        /// <summary>
        /// The value under the key as T: a missing key gives default(T); a value of another type
        /// is converted where it converts (IConvertible), else the cast fails.
        /// </summary>
        public T GetValue<T>(string key)
        {
            if (!ContainsKey(key) || this[key] == null)
            {
                return default;
            }
            var value = this[key];
            return value is T typed ? typed : (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
