/*
 * A Hashtable-keyed store guarded by a reader-writer lock, with a small fixed-size array of recent
 * key/item pairs that Get checks before the Hashtable. Get fills that array in round-robin order
 * on a Hashtable hit. The indexer setter, Remove and Clear each empty it, so it never holds a
 * replaced or removed item. QuickItemHolder is the pair type, and its Equals compares its key with
 * the argument, which is how the array is searched by key.
 */
using System;
using System.Collections;
using System.Threading;

namespace FIX.Common
{
    [Serializable]
    internal class QuickItemHolder : IDisposable
    {
        public object Key;
        public object Item;

        public QuickItemHolder(object key, object item)
        {
            this.Key = key;
            this.Item = item;
        }

        public static QuickItemHolder New(object key, object item)
        {
            return (new QuickItemHolder(key, item));
        }

        public void Dispose()
        {
            this.Key = null;
            this.Item = null;
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return (false);
            // Compares Key with the argument, not with another holder, so holder.Equals(key) means
            // "holds this key".
            return (this.Key.Equals(obj));
        }
        public override int GetHashCode()
        {
            // Hashing stays by reference; holders are only searched linearly and are never hashed
            // by key.
            return base.GetHashCode();
        }
    }
    [Serializable]
    internal class QuickHashSyncStore : IStoreDict
    {
        private Hashtable m_StoreItemList;
        private Type StoreType;
        private CustomRWLock rwlStore;

        private object[] quickList;
        private int quickListCapacity;
        private int currentQuickPos = -1;

        public QuickHashSyncStore(string name, Type type, int quickListSize)
        {
            if (type == null) StoreType = typeof(Object);
            else StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            this.m_StoreItemList = new Hashtable();

            this.quickListCapacity = quickListSize;
            // Slots start null. Filled slots form an unbroken run from index 0 until the array
            // wraps, and SearchQuickList relies on that.
            quickList = Array.CreateInstance(typeof(QuickItemHolder), quickListCapacity) as object[];
            rwlStore = new CustomRWLock();
        }

        private int GetPositionToAdd()
        {
            currentQuickPos++;
            // Round-robin: with capacity 3, slots 0, 1 and 2 fill in turn and the fourth item
            // overwrites slot 0.
            if (currentQuickPos >= quickListCapacity || currentQuickPos < 0) currentQuickPos = 0;

            return (currentQuickPos);
        }

        private void ClearQuickList()
        {
            Array.Clear(quickList, 0, quickList.Length);
            // Set to -1 so the next add lands in slot 0.
            currentQuickPos = -1;
        }

        private void AddInQuickList(object key, object item)
        {
            try
            {
                for (int idx = 0; idx < quickList.Length; idx++)
                {
                    QuickItemHolder qHolder = quickList[idx] as QuickItemHolder;
                    if (qHolder == null)
                    {
                        // Position is empty, add here
                        int nPos = GetPositionToAdd();
                        qHolder = QuickItemHolder.New(key, item);
                        quickList[nPos] = qHolder;
                        return;
                    }
                    else if (qHolder.Equals(key))
                    {
                        // key already present, return
                        return;
                    }
                }

                // No where on the quickList, add at new
                int nPosToAdd = GetPositionToAdd();
                QuickItemHolder qholder = QuickItemHolder.New(key, item);
                quickList[nPosToAdd] = qholder;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        private object SearchQuickList(object key)
        {
            for (int idx = 0; idx < quickList.Length; idx++)
            {
                QuickItemHolder qHolder = quickList[idx] as QuickItemHolder;
                // The first empty slot ends the search, because no filled slot follows an empty
                // one.
                if (qHolder == null) return (null);
                else if (qHolder.Equals(key)) return (qHolder.Item);
            }

            return (null);
        }

        #region IStoreDict Members
        public string Name
        {
            get
            {
                return (Count().ToString() + " items");
            }
        }
        private void SetName(string name)
        {

        }

        public  object[] ItemList
        {
            get { return (GetItemList()); }
        }

        public  object this[object key]
        {
            get
            {
                // A null key returns null without taking the lock.
                if (key == null) return (null);

                this.rwlStore.AcquireReaderLock(Timeout.Infinite);
                try
                {
                    // Reads the Hashtable directly; the quick list is neither searched nor filled
                    // here.
                    return (this.m_StoreItemList[key]);
                }
                finally
                {
                    this.rwlStore.ReleaseReaderLock();
                }
            }
            set
            {
                this.rwlStore.AcquireWriterLock(Timeout.Infinite);
                try
                {
                    this.StoreItemList[key] = value;
                    // The key's item may have changed, so the cache is emptied.
                    ClearQuickList();
                }
                finally
                {
                    this.rwlStore.ReleaseWriterLock();
                }
            }
        }

        protected Hashtable StoreItemList
        {
            get
            {
                return this.m_StoreItemList;
            }
        }

        public virtual object Get(object key)
        {
            object obj;
            this.rwlStore.AcquireReaderLock(Timeout.Infinite);
            try
            {
                obj = SearchQuickList(key);
                // A key stored with a null item also misses here, so it is looked up in the
                // Hashtable every time.
                if (obj == null)
                {
                    obj = this.m_StoreItemList[key];
                    if (obj != null)
                    {
                        // Readers share the reader lock, so the quick list takes its own.
                        lock (quickList)
                        {
                            AddInQuickList(key, obj);
                        }
                    }
                }
            }
            finally
            {
                this.rwlStore.ReleaseReaderLock();
            }
            return obj;
        }

        public virtual void  Add(object key, object storeItem)
        {
            this.rwlStore.AcquireWriterLock(Timeout.Infinite);
            try
            {
                // Hashtable.Add throws on an existing key, so Add never changes a cached item and
                // need not clear the quick list.
                this.StoreItemList.Add(key, storeItem);
            }
            finally
            {
                this.rwlStore.ReleaseWriterLock();
            }
        }

        public virtual object[] GetItemList()
        {
            object[] objs;
            this.rwlStore.AcquireReaderLock(Timeout.Infinite);
            try
            {
                // The result is a StoreType array, filled in the Hashtable's own enumeration
                // order.
                objs = (object[])Array.CreateInstance(StoreType, this.m_StoreItemList.Count);
                this.m_StoreItemList.Values.CopyTo(objs, 0);
            }
            finally
            {
                this.rwlStore.ReleaseReaderLock();
            }
            return objs;
        }

        public virtual int Count()
        {
            this.rwlStore.AcquireReaderLock(Timeout.Infinite);
            try
            {
                return (this.m_StoreItemList.Count);
            }
            finally
            {
                this.rwlStore.ReleaseReaderLock();
            }
        }

        public virtual bool Contains(object key)
        {
            this.rwlStore.AcquireReaderLock(Timeout.Infinite);
            try
            {
                return (this.m_StoreItemList.Contains(key));
            }
            finally
            {
                this.rwlStore.ReleaseReaderLock();
            }
        }

        public virtual void Remove(object key)
        {
            this.rwlStore.AcquireWriterLock(Timeout.Infinite);
            try
            {
                this.m_StoreItemList.Remove(key);
                // Clearing everything, not just the removed key, keeps the filled slots an
                // unbroken run from index 0.
                ClearQuickList();
            }
            finally
            {
                this.rwlStore.ReleaseWriterLock();
            }
        }

        public void Clear()
        {
            this.rwlStore.AcquireWriterLock(Timeout.Infinite);
            try
            {
                this.m_StoreItemList.Clear();
                ClearQuickList();
            }
            finally
            {
                this.rwlStore.ReleaseWriterLock();
            }
        }
        #endregion

        public override String ToString()
        {
            // The name reports the item count.
            return (this.Name);
        }
    }
}
