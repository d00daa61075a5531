/*
 * List wrapper in which each operation locks one shared object, and Add skips items already in the
 * list. Each item is therefore held at most once, going by the list's equality check.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace evritra.mivenor.service.evrirex.vibeflash
{
    /// <summary> 
    /// threadsafe link list 
    /// </summary> 
    public class ThreadSafeList<T> where T : class
    {

        /// <summary>
        /// Protected so subclasses can add operations; any they add must lock syncObj to keep
        /// access serialized.
        /// </summary>
        protected readonly object syncObj;
        protected List<T> values;

        public ThreadSafeList()
        {
            this.syncObj = new object();
            this.values = new List<T>();
        }
        /// <summary> 
        /// Add item to list, if item is presented in the list, then only keep one item.
        /// </summary> 
        public void Add(T value)
        {
            lock (syncObj)
            {
                if (!values.Contains(value))
                {
                    values.Add(value);
                }
            }
        }

        /// <summary>
        /// Returns false when the item is not in the list.
        /// </summary>
        public bool Remove(T value)
        {
            lock (syncObj)
            {
                if (values.Contains(value))
                {
                    return values.Remove(value);
                }
            }
            return false;
        }

        public bool Contains(T value)
        {
            lock (syncObj)
            {
                return values.Contains(value);
            }
        }

        public void Clear()
        {
            lock (syncObj)
            {
                values.Clear();
            }
        }
    }
}
