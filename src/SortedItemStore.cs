/*
 * Keeps items ordered by separate sort keys. ItemHolder pairs an item with an IComparable key and
 * compares holders by that key. SortedItemStore adds holders to an ISortedList from StoreFactory,
 * which inserts each one at its sorted position. Reads go straight to that list.
 */
using System;

namespace FIX.Common
{
	/// <summary>
	/// ItemHolder Will be used in SortedItemStore to store item with its comparer object.
	/// </summary>
	public class ItemHolder : IComparable
	{
		private object m_Item;
		private IComparable m_ComparerObject;

		public object Item
		{
			get
			{
				return m_Item;
			}
		}

		public IComparable ComparerObject
		{
			get
			{
				return m_ComparerObject;
			}
		}

		internal ItemHolder()
		{
		}

		internal ItemHolder(object item, IComparable comparerObject)
		{
			m_Item = item;
			m_ComparerObject = comparerObject;
		}

		public int CompareTo(object obj)
		{
			// Throws InvalidCastException for null or any other type, so only holders can be
			// compared. A null ComparerObject on this holder also throws.
			if (obj == null || !(obj is ItemHolder))
			{
				throw (new InvalidCastException("object is not a ItemHolder/Null."));
			}
			ItemHolder itemHolder = (ItemHolder) obj;
			return ComparerObject.CompareTo(itemHolder.ComparerObject);
		}
	}

	/// <summary>
	/// Store using a Sorted Array as the store. Uses the binary search to store the objects.
	/// </summary>
	public class SortedItemStore
	{
		private ISortedList m_Store;
		public String Name
		{
			get
			{
				return Store.Name;
			}
		}

		public ISortedList Store
		{
			get
			{
				return m_Store;
			}
		}

		public object this[int index]
		{
			get
			{
				if (index >= 0 && index < Count())
				{
					// The range is checked here and again by the list's indexer; an out-of-range
					// index returns null.
					return Store[index];
				}

				return null;
			}
		}

		internal SortedItemStore()
		{
			
		}
		internal SortedItemStore(String name)
		{
			// Passes false where the other constructors pass the synchronized flag.
			m_Store = StoreFactory.CreateBinarySortedList(name, false);
		}

		internal SortedItemStore(String name, bool synchronized, int capacity)
		{
			m_Store = StoreFactory.CreateBinarySortedList(name, synchronized, capacity);
		}
		internal SortedItemStore(String name, bool synchronized, Type type)
		{
			m_Store = StoreFactory.CreateBinarySortedList(name, synchronized, type);
		}

		internal SortedItemStore(String name, bool synchronized, int capacity, Type type)
		{
			m_Store = StoreFactory.CreateBinarySortedList(name, synchronized, capacity, type);
		}

		public int Add(ItemHolder itemHolder)
		{
			return Store.Add(itemHolder);
		}

		/// <summary>
		/// Returns the index where the new holder was inserted.
		/// </summary>
		public int Add(object item, IComparable comparerObject)
		{
			ItemHolder itemHolder = new ItemHolder(item, comparerObject);
			return Store.Add(itemHolder);
		}

		public object[] GetItemList()
		{
			return Store.GetItemList();
		}

		public int Count()
		{
			return Store.Count();
		}
	}

}
