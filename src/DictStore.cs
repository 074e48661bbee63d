/*
 * Implements IStoreDict over a ListDictionary, which keeps entries in a linked list and finds keys
 * by linear search, so each lookup costs more as entries grow. StoreType only decides the element
 * type of the arrays GetItemList returns.
 */
using System;
using System.Collections.Specialized;


namespace FIX.Common
{
    class DictStore : IStoreDict
    {
        System.Collections.Specialized.ListDictionary m_StoreItemList;

        protected System.Collections.Specialized.ListDictionary StoreItemList
        {
            get { return m_StoreItemList; }
        }

        Type StoreType;

        public DictStore(string name)
        {
            SetName(name);
            m_StoreItemList = new System.Collections.Specialized.ListDictionary();
            StoreType = typeof(object);
        }

        public DictStore(string name, Type type)
        {
            if (type == null)
            {
                StoreType = typeof(object);
            }
            else
            {
                // Value types become object because an array of a value type, e.g. int[], cannot
                // be cast to object[] in GetItemList.
                StoreType = type.IsValueType ? typeof(object) : type;
            }
            SetName(name);
            m_StoreItemList = new System.Collections.Specialized.ListDictionary();
        }

        public string Name
        {
            get
            {
                // Reports only the count, e.g. "3 items"; ToString returns the same text.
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
            // Throws on a key that is already present; the indexer setter replaces the value
            // instead.
            m_StoreItemList.Add(key, storeItem);
        }

        public virtual object[] GetItemList()
        {
            // Values are copied in list order, and each must be assignable to StoreType or the
            // copy throws.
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
                // A null key yields null here instead of reaching ListDictionary, which rejects
                // null keys.
                if (key != null)
                    return m_StoreItemList[key];
                else
                    return null;
                
            }
            
           
            set
            {
                m_StoreItemList[key] = value;
            }
        }

        public virtual int Count()
        {
            return m_StoreItemList.Count;
        }

        public bool Contains(object key)
        {
            return m_StoreItemList.Contains(key);
        }

        public void Remove(object key)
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
