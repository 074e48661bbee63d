/*
 * Keeps items in an ArrayList and finds them by a linear scan, where an item matches a key when
 * its KeyEquals returns 0. Add replaces the first match or else appends, Get and Contains use the
 * first match, and Remove deletes the first match. Every stored item must implement IArrayItem.
 */
using System;
using System.Linq;
using System.Collections;

namespace FIX.Common
{
    /// <summary>
    /// Currently this class exists as a gateway between IStore and existing OMS stores, DONOT write upon this.
    /// </summary>
    internal class ArrayDictStore : IStoreDict
    {
        public string Name
        {
            get
            {
                // Reports the item count rather than a stored name, for example "3 items".
                return (Count().ToString() + " items");
            }
        }
        private void SetName(string name)
        {

        }
        public object[] ItemList
        {
            get
            {
                return (GetItemList());
            }
        }
        protected ArrayList StoreItemList
        {
            get
            {
                return this.m_StoreItemList;
            }
        }
        public object this[object key]
        {
            get
            {
                // A null key gives null without a scan.
                if (key == null) return (null);
                return (Get(key));
            }
            set
            {
                // These checks run before Add, which repeats them.
                if (value == null) throw new NullReferenceException("Null object while adding to the store.");

                if (!(value is IArrayItem)) throw new InvalidCastException("Type should be IArrayItem");
                this.Add(key, value);
            }
        }

        private ArrayList m_StoreItemList;
        private Type StoreType;

        public ArrayDictStore(string name, int capacity)
        {
            m_StoreItemList = new ArrayList(capacity);
            SetName(name);
            StoreType = typeof(object);
        }

        public ArrayDictStore(string name, int capacity, Type type)
        {
            m_StoreItemList = new ArrayList(capacity);
            // Value types map to object so that ToArray produces an array that can be cast to
            // object[]; an array of a value type is not an object[].
            StoreType = type.IsValueType ? typeof(object) : type;
        }

        public void Add(object key, object obj)
        {
            if (obj == null)
                throw new NullReferenceException("Cannot add null object to the store.");

            if (!(obj is IArrayItem)) throw new InvalidCastException("obj parameter should be of IArrayItem type.");

            bool bReplaced = false;
            IArrayItem arrItem;
            for (int idx = 0; idx < m_StoreItemList.Count; idx++)
            {
                // Example: with items keyed 1 and 2, adding another item with key 2 overwrites
                // index 1 and the count stays 2.
                arrItem = (IArrayItem)m_StoreItemList[idx];
                if (arrItem.KeyEquals(key) == 0)
                {
                    bReplaced = true;
                    m_StoreItemList[idx] = obj;
                    break;
                }
            }

            if (!bReplaced) m_StoreItemList.Add(obj);
        }

        public object Get(object key)
        {
            IArrayItem arrItem;
            for (int idx = 0; idx < m_StoreItemList.Count; idx++)
            {
                arrItem = (IArrayItem)m_StoreItemList[idx];

                if (arrItem.KeyEquals(key) == 0) return (arrItem);
            }
            return (null);
        }
        public object[] GetItemList()
        {
            // The array's element type is StoreType, which is object when the first constructor
            // was used.
            return ((object[])m_StoreItemList.ToArray(StoreType));
        }

        public int Count()
        {
            return m_StoreItemList.Count;
        }

        public virtual bool Contains(object key)
        {
            // Null from Get means no item matched.
            return (Get(key) == null ? false : true);
        }

        public void Remove(object key)
        {
            IArrayItem arrItem;
            for (int idx = 0; idx < m_StoreItemList.Count; idx++)
            {
                arrItem = (IArrayItem)m_StoreItemList[idx];
                if (arrItem.KeyEquals(key) == 0)
                {
                    // Stops at the first match; because Add replaces on a match, one item per key
                    // is expected.
                    m_StoreItemList.RemoveAt(idx);
                    break;
                }
            }
        }

        public void Clear()
        {
            m_StoreItemList.Clear();
        }
    }
}
