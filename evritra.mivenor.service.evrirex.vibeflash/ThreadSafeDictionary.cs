/*
 * Wraps a Dictionary so that Add, Remove and Contains each run under one private lock. Add ignores
 * a key that is already present rather than throwing or replacing its value, and Remove returns
 * false for an absent key. Only keys can be queried, so as shown it acts as a thread-safe set of
 * keys.
 */
using System.Collections.Generic;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    public class ThreadSafeDictionary<TKey, TValue>
    {
        protected readonly object syncObj;
        protected Dictionary<TKey, TValue> values;

        public ThreadSafeDictionary()
        {
            this.syncObj = new object();
            this.values = new Dictionary<TKey, TValue>();
        }
        public void Add(TKey key, TValue value)
        {
            lock (this.syncObj)
            {
                if (!values.ContainsKey(key))
                {
                    this.values.Add(key, value);
                }
            }
        }

        public bool Remove(TKey key)
        {
            lock (this.syncObj)
            {
                if (values.ContainsKey(key))
                {
                    return values.Remove(key);
                }
            }
            return false;
        }
        public bool Contains(TKey key)
        {
            lock (this.syncObj)
            {
                return this.values.ContainsKey(key);
            }
        }
    }

}
