/*
 * Implements IStoreDict over a Hashtable, which finds keys by hash code and Equals instead of
 * scanning, and adds constructors that presize the table. The class is marked Serializable.
 * StoreType only sets the element type of GetItemList's result; value types and null both map to
 * object.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace FIX.Common
{
    [Serializable]
    class HashStore : IStoreDict
    {
        Hashtable m_StoreItemList;

        protected Hashtable StoreItemList
        {
            get { return m_StoreItemList; }
        }

        Type StoreType;

        public HashStore(string name)
        {
            SetName(name);
            StoreType = typeof(object);
            m_StoreItemList = new Hashtable();
        }

        /// <summary>
        /// capacity is the Hashtable's initial size; a negative value makes Hashtable throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public HashStore(string name, int capacity)
        {
            SetName(name);
            StoreType = typeof(object);
            m_StoreItemList = new Hashtable(capacity);
        }

        public HashStore(string name, Type type)
        {
            if (type == null)
            {
                StoreType = typeof(object);
            }
            else
            {
                StoreType = type.IsValueType ? typeof(object) : type;
            }
            SetName(name);
            m_StoreItemList = new Hashtable();
        }

        public HashStore(string name, int capacity, Type type)
        {
            if (type == null)
            {
                StoreType = typeof(object);
            }
            else
            {
                StoreType = type.IsValueType ? typeof(object) : type;
            }
            SetName(name);
            m_StoreItemList = new Hashtable(capacity);
        }

        public string Name
        {
            get
            {
                // E.g. "0 items" for an empty store; ToString returns the same text.
                return Count().ToString() + " items";
            }
        }

        private void SetName(string name)
        {
        }
        public virtual object Get(object key)
        {
            return m_StoreItemList[key];
        }

        public virtual void Add(object key, object storeItem)
        {
            // Throws ArgumentException on a duplicate key; use the indexer to insert or replace.
            m_StoreItemList.Add(key, storeItem);
        }

        public virtual object[] GetItemList()
        {
            // Order follows Hashtable enumeration, not insertion: after adding keys 1, 2 and 3,
            // the values may come back in any order. Each value must be assignable to StoreType.
            object[] values = (object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
            m_StoreItemList.Values.CopyTo(values, 0);
            return values;
        }

        public object[] ItemList
        {
            get
            {
                return this.GetItemList();
            }
        }

        public object this[object key]
        {
            get
            {
                // A null key returns null here instead of the ArgumentNullException that Hashtable
                // raises.
                if (key != null)
                {
                    return m_StoreItemList[key];
                }
                else
                {
                    return null;
                }

            }


            set
            {
                // Inserts when the key is new and replaces the value otherwise; a null key throws.
                m_StoreItemList[key] = value;
            }
        }

        public virtual int Count()
        {
            return m_StoreItemList.Count;
        }

        public virtual bool Contains(object key)
        {
            return m_StoreItemList.Contains(key);
        }

        public virtual void Remove(object key)
        {
            m_StoreItemList.Remove(key);
        }

        public void Clear()
        {
            m_StoreItemList.Clear();
        }


        public override string ToString()
        {
            return this.Name;
        }
    }
}
