/*
 * Keeps key/value items in a HybridDictionary and guards them with one CustomRWLock: lookups,
 * counts and snapshots take the reader lock, and adds, sets, removals and clears take the writer
 * lock, each released in a finally block. The Type given at construction fixes the element type of
 * the array that GetItemList and ItemList return, and value types or null fall back to object.
 * Name and ToString report the current item count.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;

namespace FIX.Common
{
    /// <summary>
    /// To make a class syncronized.
    /// </summary>
    [Serializable]
    class HybridDictSyncStore : IStoreDict
    {
        /// <summary>
        /// The backing dictionary; every member that touches it takes rwlStore first, except the
        /// protected StoreItemList getter, which hands it out as is.
        /// </summary>
        private HybridDictionary m_StoreItemList;

        /// <summary>
        /// Element type of the array GetItemList builds; set once by the constructor and always a
        /// reference type.
        /// </summary>
        private Type StoreType;

        private CustomRWLock rwlStore;

        #region properties
        public string Name
        {
            // Recomputed on each read through Count(), so three stored entries give "3 items".
            get { return Count().ToString() + " items"; }
        }

        private void SetName(string name)
        {
        }

        public Object[] ItemList
        {
            get { return GetItemList(); }
        }

        public object this[Object key]
        {
            get
            {
                // A null key returns null without taking the lock or reaching the dictionary.
                if (key != null)
                {
                    rwlStore.AcquireReaderLock(-1);
                    try
                    {
                        return m_StoreItemList[key];
                    }
                    finally
                    {
                        rwlStore.ReleaseReaderLock();
                    }
                }
                else
                    return null;
            }
            set
            {
                rwlStore.AcquireWriterLock(-1);
                try
                {
                    // Indexer assignment adds a new key or overwrites an existing one, so unlike
                    // Add it does not reject a key already present.
                    m_StoreItemList[key] = value;
                }
                finally
                {
                    rwlStore.ReleaseWriterLock();
                }
            }
        }

        protected HybridDictionary StoreItemList
        {
            get { return m_StoreItemList; }
        }
        #endregion

        #region Constructor
        public HybridDictSyncStore(string name)
        {
            SetName(name);
            m_StoreItemList = new HybridDictionary();
            // Without a type argument the snapshot array is object[].
            StoreType = typeof(Object);
            rwlStore = new CustomRWLock();
        }

        public HybridDictSyncStore(string name, int capacity)
        {
            SetName(name);
            m_StoreItemList = new HybridDictionary(capacity);
            StoreType = typeof(Object);
            rwlStore = new CustomRWLock();
        }

        public HybridDictSyncStore(string name, Type type)
        {
            // A value type is replaced by object because GetItemList casts the created array to
            // Object[], and an array of a value type such as int[] cannot be cast that way.
            if (type == null)
                StoreType = typeof(Object);
            else
                StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new HybridDictionary();
            rwlStore = new CustomRWLock();
        }

        public HybridDictSyncStore(string name, int capacity, Type type)
        {
            if (type == null)
                StoreType = typeof(Object);
            else
                StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new HybridDictionary(capacity);
            rwlStore = new CustomRWLock();
        }
        #endregion

        #region public methods

        public virtual object Get(object key) 
        {
            rwlStore.AcquireReaderLock(-1);
            try
            {
                // A key that is not present yields null, the same as a stored null value.
                return m_StoreItemList[key];
            }
            finally
            {
                rwlStore.ReleaseReaderLock();
            }
        }

        public virtual void Add(object key, object storeItem)
        {
            rwlStore.AcquireWriterLock(-1);
            try
            {
                // HybridDictionary.Add throws ArgumentException when the key already exists; the
                // finally still releases the writer lock.
                m_StoreItemList.Add(key, storeItem);
            }
            finally
            {
                rwlStore.ReleaseWriterLock();
            }
        }

        public virtual Object[] GetItemList()
        {
            rwlStore.AcquireReaderLock(-1);
            Object[] noOfItems;
            try
            {
                // Reading Count and copying the values under the same reader lock keeps the array
                // length equal to the number of values copied; creating it as StoreType lets
                // callers cast the result to, say, string[].
                noOfItems = (Object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
                // Values come out in the dictionary's enumeration order, and a value that is not a
                // StoreType makes CopyTo throw.
                m_StoreItemList.Values.CopyTo(noOfItems, 0);
            }
            finally
            {
                rwlStore.ReleaseReaderLock();
            }
            return noOfItems;
        }

        public virtual int Count()
        {
            rwlStore.AcquireReaderLock(-1);
            try
            {
                return m_StoreItemList.Count;
            }
            finally
            {
                rwlStore.ReleaseReaderLock();
            }
        }

        public virtual bool Contains(object key)
        {
            rwlStore.AcquireReaderLock(-1);
            try
            {
                return m_StoreItemList.Contains(key);
            }
            finally
            {
                rwlStore.ReleaseReaderLock();
            }
        }


        public virtual void Remove(object key)
        {
            rwlStore.AcquireWriterLock(-1);
            try
            {
                // Removing a key that is absent leaves the dictionary unchanged.
                m_StoreItemList.Remove(key);
            }
            finally
            {
                rwlStore.ReleaseWriterLock();
            }
        }

        public void Clear()
        {
            rwlStore.AcquireWriterLock(-1);
            try
            {
                m_StoreItemList.Clear();
            }
            finally
            {
                rwlStore.ReleaseWriterLock();
            }
        }
        #endregion

        #region overide methods
        public override string ToString()
        {
            return Name;
        }
        #endregion
    }
}
