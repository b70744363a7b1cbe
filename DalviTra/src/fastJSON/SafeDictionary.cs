/*
 * A dictionary wrapper in which every read and write takes the same private lock, so threads never
 * touch the inner Dictionary at once. Each member passes straight through to the inner Dictionary
 * while holding that lock.
 */
using System.Collections.Generic;

namespace fastJSON
{
    public sealed class SafeDictionary<TKey, TValue>
    {
        private readonly object _Padlock = new object();
        private readonly Dictionary<TKey, TValue> _Dictionary;

        public SafeDictionary(int capacity)
        {
            _Dictionary = new Dictionary<TKey, TValue>(capacity);
        }

        public SafeDictionary()
        {
            _Dictionary = new Dictionary<TKey, TValue>();
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            lock (_Padlock)
            {
                return _Dictionary.TryGetValue(key, out value);
            }
        }

        public int Count
        {
            get
            {
                lock (_Padlock)
                {
                    return _Dictionary.Count;
                }
            }
        }

        /// <summary>
        /// Reading a missing key throws KeyNotFoundException from the inner Dictionary, so use
        /// TryGetValue when the key may be absent.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                lock (_Padlock)
                {
                    return _Dictionary[key];
                }
            }
            set
            {
                lock (_Padlock)
                {
                    _Dictionary[key] = value;
                }
            }
        }

        /// <summary>
        /// Unlike the indexer setter, a duplicate key is ignored here, so the first value stays and
        /// no exception is thrown.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (_Padlock)
            {
                if (_Dictionary.ContainsKey(key) == false)
                    _Dictionary.Add(key, value);
            }
        }
    }
}
