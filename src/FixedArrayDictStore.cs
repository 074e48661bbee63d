/*
 * Keeps IArrayItem objects in a fixed-size array and finds them by key with linear scans, so it
 * acts like a small ordered dictionary whose capacity is set once at construction. Add, Get,
 * Contains and Remove all walk the array and treat KeyEquals returning 0 as a match. The indexer
 * routes reads to Get and writes to Add. Empty slots hold null. Remove shifts later items down to
 * close the gap. Add throws once no slot is free and no key matches.
 */
using System;

namespace FIX.Common
{
	/// <summary>
	/// Every entry must implement IArrayItem; both Add and the indexer setter reject anything else
	/// and reject null.
	/// </summary>
	[Obsolete]
	internal class FixedArrayDictStore : IStoreDict
	{
		/// <summary>
		/// Backing slots, where a null slot is free. The array's element type is StoreType, so
		/// storing an object not assignable to that type fails at run time.
		/// </summary>
		private Object[] m_StoreItemList;
		private Type StoreType;
		
		/// <summary>
		/// This is a dictionary store, but it is orderd and fixed capacity like array.
		/// Use this special characteristics for algorimth which require such store.
		/// Use this store only when you know max objects to be stored in this store.
		/// The objects to be stored in this store should implement IArrayItem interface.
		/// </summary>
		public String Name
		{
			// Reports Count(), the number of filled slots, so an empty store of capacity 4 reads
			// "0 items".
			get { return Count() + " items"; }
		}
		private void SetName(String name)
		{
		}
		
		public Object[] ItemList
		{
			get { return GetItemList(); }
		}
		
		protected Object[] StoreItemList
		{
			get
			{
				return m_StoreItemList;
			}
		}
		
		public Object this[Object key]
		{
			get
			{
				// A null key returns null without scanning.
				if (key == null)
				{
					return null;
				}
				return Get(key);
			}

			set
			{
				if (value == null)
				{
					throw (new NullReferenceException("Null object while adding to the store."));
				}
				
				if (!(value is IArrayItem))
				{
					throw (new InvalidCastException("Type should be IArrayItem"));
				}

				// Add repeats these checks, then either replaces the entry with a matching key or
				// fills a free slot.
				Add(key, value);
			}
		}
		
		//CONSCIOUS DECISION TO MAKE IT ONLY COMPATIBLE WITH POSITIVE INTEGER FROM UPPER END.
		public FixedArrayDictStore(String name, int capacity)
		{
			StoreType = typeof(Object);
			// Array.CreateInstance throws for a negative capacity. A capacity of zero gives a
			// store where every Add of a new key throws.
			m_StoreItemList = (Object[]) Array.CreateInstance(StoreType, capacity);
			SetName(name);
		}
		
		//CONSCIOUS DECISION TO MAKE IT ONLY COMPATIBLE WITH POSITIVE INTEGER
		public FixedArrayDictStore(String name, int capacity, Type type)
		{
			StoreType = type.IsValueType ? typeof(object) : type;
			m_StoreItemList = (Object[]) Array.CreateInstance(StoreType, capacity);
			SetName(name);
		}
		
		public void Add(Object key, Object obj)
		{
			if (obj == null)
			{
				throw (new NullReferenceException("Cannot add null object to the store."));
			}
			if(!(obj is IArrayItem))
			{
				throw (new InvalidCastException("obj parameter should be of IArrayItem type."));
			}

			bool found = false;
			// The scan stops at a match, so freeSlotPos matters only when no key matched, and then
			// it is the first null slot seen. Example: capacity 3 holding [A, null, null] ends with
			// freeSlotPos 1, so items stay in the order they were added.
			int freeSlotPos = -1;

			for (int i = 0; i < m_StoreItemList.Length; i++)
			{
				if(m_StoreItemList[i] != null)
				{
					IArrayItem element = (IArrayItem)m_StoreItemList[i];
				
					// A match replaces the object in place, so updating an existing key never
					// moves it.
					if (element.KeyEquals(key) == 0 && found == false)
					{
						found = true;
						m_StoreItemList[i] = obj;
						break;
					}
				}
				else if (freeSlotPos == -1)
				{
					freeSlotPos = i;
				}
			}
			if (found == false)
			{
				//No valid slot has been found. But a free slot is available. Usse it.
				if (freeSlotPos >= 0)
				{
					m_StoreItemList[freeSlotPos] = obj;
					return;
				}
				//No valid slot or Free slot has been found. Must be overflow condition. Through exception.
				else
				{
					// Reached only when every slot is filled and no key matched.
					throw (new IndexOutOfRangeException("Too many items added to the store"));
				}
			}
		}

		public Object Get(Object key)
		{
			//Linear Search Implementation
			for (int i = 0; i < m_StoreItemList.Length; i++)
			{
				if (m_StoreItemList[i] != null)
				{
					IArrayItem element = (IArrayItem)m_StoreItemList[i];
				
					// The first match wins; KeyEquals returning 0 means equal here, as with
					// CompareTo.
					if (element.KeyEquals(key) == 0)
					{
						return element;
					}
				}
			}

			return null;
		}
		
		public Object[] GetItemList()
		{				
			// Copies every slot, nulls included, so the result always has the capacity's length.
			Object[] TempArray = (Object[]) Array.CreateInstance(StoreType, m_StoreItemList.Length);
			
			m_StoreItemList.CopyTo(TempArray, 0);

			return TempArray;
		}
		
		public int Count()
		{
			int count = 0;
			foreach (Object item in m_StoreItemList)
			{
				if (item != null)
				{
					count++;
				}
			}
			return count;
		}

		
		public virtual bool Contains(Object key)
		{
			if (Get(key) == null)
			{
				return false;
			}
			else
			{
				return (true);
			}
		}
				
		public void Remove(Object key)
		{
			for (int i = 0; i < m_StoreItemList.Length; i++)
			{
				// Casting a null slot yields null, which the next test skips.
				IArrayItem element = (IArrayItem)m_StoreItemList[i];
				if (element != null && element.KeyEquals(key) == 0)
				{
					// With a single slot there is nothing to shift.
					if (m_StoreItemList.Length == 1)
					{
						m_StoreItemList[0] = null;
						return;
					}
					
					int StartPos = i+1;
					int Len = m_StoreItemList.Length - i - 1;

					// Shifts the tail one place left over the removed item, then clears the last
					// slot. Example: removing A from [A, B, C] copies 2 items from index 1 to
					// index 0, giving [B, C, C] and then [B, C, null]. Only the first match is
					// removed.
					Array.Copy(m_StoreItemList, StartPos, m_StoreItemList, i, Len);
					m_StoreItemList[m_StoreItemList.Length-1] = null;
					return;
				}
			}
		}
		
		public void Clear()
		{
			// Sets every slot to null; the capacity is kept.
			Array.Clear(m_StoreItemList, 0, m_StoreItemList.Length);
		}	
	}
}
