/*
 * Implements IStoreList over an ArrayList: items keep insertion order, may repeat, and are reached
 * by position. Besides the interface members, it forwards the ArrayList search, insert and trim
 * operations. Indexer reads are bounds-checked to return null, while Get and the setter pass
 * positions straight to ArrayList. StoreType sets the element type of GetItemList arrays, with
 * value types and null mapped to object.
 */
using System;
using System.Collections.Generic;

namespace FIX.Common
{
    [Serializable]
    class ListStore : IStoreList
    {
        System.Collections.ArrayList m_StoreItemList;

        protected System.Collections.ArrayList StoreItemList
        {
            get { return m_StoreItemList; }
        }

        Type StoreType;

        public object this[int index]
        {
            get
            {
                // Out-of-range reads, e.g. index 3 on a three-item list or -1, return null; a
                // stored null looks the same as a miss.
                if (index >= 0 && index < this.Count())
                {
                    return m_StoreItemList[index];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                // Not checked: an index outside 0 to Count-1 throws from ArrayList, so this cannot
                // append.
                m_StoreItemList[index] = value;
            }
        }

        public ListStore(string name)
        {
            SetName(name);
            m_StoreItemList = new System.Collections.ArrayList();
            StoreType = typeof(object);
        }

        public ListStore(string name, int capacity)
        {
            SetName(name);
            m_StoreItemList = new System.Collections.ArrayList(capacity);
            StoreType = typeof(object);
        }

        public ListStore(string name, Type type)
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
            m_StoreItemList = new System.Collections.ArrayList();
        }

        public ListStore(string name, int capacity, Type type)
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
            m_StoreItemList = new System.Collections.ArrayList(capacity);
        }

        public string Name
        {
            get
            {
                return Count().ToString() + " items";
            }
        }

        private void SetName(string name)
        {

        }

        /// <summary>
        /// Unlike the indexer, a bad position throws ArgumentOutOfRangeException.
        /// </summary>
        public virtual object Get(int pos)
        {
            return m_StoreItemList[pos];
        }

        public virtual int Add(object storeItem)
        {
            // Returns the new item's index, which equals the count before the add.
            return m_StoreItemList.Add(storeItem);
        }
        
        public virtual object[] GetItemList()
        {
            object[] values = (object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
            m_StoreItemList.CopyTo(values);
            return values;
        }
        
        /// <summary>
        /// Copies from startPosition to the end. With 5 items, start 2 returns the items at 2 to 4,
        /// start 5 returns an empty array, and start 6 makes newLength -1 and throws.
        /// </summary>
        public object[] GetItemList(int startPosition)
        {
            object[] values;
            int newLength = 0;

            newLength = m_StoreItemList.Count - startPosition;

            if (newLength < 0)
            {
                throw new IndexOutOfRangeException("startPosition higher or equal to the item counts.");
            }

            values = (object[])Array.CreateInstance(StoreType, newLength);
            if (newLength > 0)
            {
                m_StoreItemList.CopyTo(startPosition, values, 0, values.Length);
            }

            return values;
        }

        public virtual int Count()
        {
            return m_StoreItemList.Count;
        }

        public virtual bool Contains(object storeItem)
        {
            return m_StoreItemList.Contains(storeItem);
        }

        public virtual void Remove(object storeItem)
        {
            // Removes only the first item that Equals matches; nothing happens if none matches.
            m_StoreItemList.Remove(storeItem);
        }

        public void Clear()
        {
            m_StoreItemList.Clear();
        }

        #region ArrayList Only methods

        /// <summary>
        /// Valid only on a list already sorted by the same ordering. When the value is absent, it
        /// returns the bitwise complement of the insertion point: -3 means insert at 2.
        /// </summary>
        public int BinarySearch(object value)
        {
            return m_StoreItemList.BinarySearch(value);
        }

        public int BinarySearch(object value, System.Collections.IComparer comparer)
        {
            return m_StoreItemList.BinarySearch(value, comparer);
        }

        public int BinarySearch(int index, int count, object value, System.Collections.IComparer comparer)
        {
            return m_StoreItemList.BinarySearch(index, count, value, comparer);
        }

        /// <summary>
        /// Uses Equals and returns -1 when absent.
        /// </summary>
        public int IndexOf(object value)
        {
            return m_StoreItemList.IndexOf(value);
        }

        public int IndexOf(object value, int startIndex)
        {
            return m_StoreItemList.IndexOf(value, startIndex);
        }

        public int IndexOf(object value, int startIndex, int count)
        {
            return m_StoreItemList.IndexOf(value, startIndex, count);
        }

        /// <summary>
        /// Moves the item at index and all later items up one place; an index equal to Count
        /// appends.
        /// </summary>
        public void Insert(int index, object value)
        {
            m_StoreItemList.Insert(index, value);
        }

        public void RemoveAt(int index)
        {
            m_StoreItemList.RemoveAt(index);
        }

        public void TrimToSize()
        {
            // Shrinks capacity to the current count; a later Add grows it again.
            m_StoreItemList.TrimToSize();
        }

        #endregion
        public override string ToString()
        {
            return this.Name;
        }
    }

}
