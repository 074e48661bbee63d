/*
 * Fixed-capacity store of ItemKeyComparer items held in an array. Items match through their own
 * Equals, and every operation is a linear scan. Empty slots are null and can be reused after
 * Remove.
 */
using System;

namespace FIX.Common
{
    public class FixedDictStore
    {
        object[] m_StoreItemList;
        public FixedDictStore(string name, Type type, int size)
        {
            // Capacity never changes after this; a value type becomes object so the array can be
            // cast to object[].
            m_StoreItemList = (object[])Array.CreateInstance(type.IsValueType ? typeof(object) : type, size);
        }
        
        /// <summary>
        /// One pass both remembers the first null slot and replaces an equal item in place. E.g.
        /// with slots [A, null, B], adding B2 equal to B overwrites the third slot, and adding C
        /// then fills the second. A further new item finds no free slot and throws.
        /// </summary>
        public void add(ItemKeyComparer storeItem)
        {
            int freeCell = -1;
            for (int i = 0; i < m_StoreItemList.Length; i++)
            {
                if (m_StoreItemList[i] == null)
                {
                    if (freeCell != -1)
                        continue;
                    else
                    {
                        freeCell = i;
                    }
                }
                if (m_StoreItemList[i] != null && ((ItemKeyComparer)m_StoreItemList[i]).Equals(storeItem))
                {
                    m_StoreItemList[i] = storeItem;
                    return;
                }
            }
            if(freeCell!=-1)
            {
                m_StoreItemList[freeCell]=storeItem;
                return;
            }
            else
            {
                throw new Exception("Cannot Add");
            }
        }

        public object Get(ItemKeyComparer key)
        {
            for (int i = 0; i < m_StoreItemList.Length; i++)
            {
                if (m_StoreItemList[i] != null && ((ItemKeyComparer)m_StoreItemList[i]).Equals(key))
                {
                    return m_StoreItemList[i];
                }
            }
            return null;
        }

        public void Remove(ItemKeyComparer key)
        {
            for (int i = 0; i < m_StoreItemList.Length; i++)
            {
                if (m_StoreItemList[i] != null && ((ItemKeyComparer)m_StoreItemList[i]).Equals(key))
                {
                    m_StoreItemList[i] = null;
                    return;
                }
            }
        }
        
       
    }
}
