/*
 * A sorted list over an ArrayList that uses the same insertion algorithm as BinarySortedSyncList
 * but takes no locks, so concurrent use needs outside locking. Add finds the spot with a binary
 * search using SortedListComparer and inserts there. The list stays ordered as long as only Add,
 * the removal methods and Clear change it.
 */
using System;
using System.Collections;

namespace FIX.Common
{
	public class BinarySortedList : ISortedList
	{

		private ArrayList m_StoreItemList;
		private Type StoreType;
		SortedListComparer comparer = new SortedListComparer();
		
		/// <summary>
		/// Name of the queue. This name would be very useful in Monitoring
		/// </summary>
		public String Name
		{
			get { return Count() + " items"; }
		}
		private void SetName(String name)
		{

		}
		
		protected ArrayList StoreItemList
		{
			get
			{
				return m_StoreItemList;
			}
		}
		
		public Object this[int index]
		{
			get
			{
				// An out-of-range index returns null here, while Get throws.
				if (index >= 0 && index < Count())
				{
					return m_StoreItemList[index];
				}
				return null;
			}
		}

		public BinarySortedList(String name)
		{
			SetName(name);
			m_StoreItemList = new ArrayList();
			StoreType = typeof(Object);
		}
		internal BinarySortedList()
		{
			
		}
		internal BinarySortedList(String name, int capacity)
		{
			SetName(name);
			m_StoreItemList = new ArrayList(capacity);
			StoreType = typeof(Object);
		
		}
		internal BinarySortedList(String name, Type type)
		{
			if (type == null)
			{
				StoreType = typeof(Object);
			}
			else
			{
				StoreType = type.IsValueType ? typeof(object) : type;
			}
			
			SetName(name);
			m_StoreItemList = new ArrayList();
		}
		internal BinarySortedList(String name, int capacity, Type type)
		{
			if (type == null)
			{
				StoreType = typeof(Object);
			}
			else
			{
				StoreType = type.IsValueType ? typeof(object) : type;
			}
			
			SetName(name);
			m_StoreItemList = new ArrayList(capacity);
			
		}
		
		public virtual Object Get(int pos)
		{
			return m_StoreItemList[pos];
		}
		
		public virtual int Add(Object storeItem)
		{
			int pos;
			int AddedPos = 0;

			if (m_StoreItemList.Count == 0)
			{
				AddedPos = m_StoreItemList.Add(storeItem);						
				return AddedPos;
			}

			// Example: adding 20 to [10, 20, 30] finds index 1 and inserts the new 20 before the
			// existing one.
			pos = this.BinarySearch(storeItem);

			if (pos >= 0)
			{
				AddedPos = pos;
				m_StoreItemList.Insert(AddedPos, storeItem);
			}
			else
			{
				// The complement is the index of the first larger item, or Count when none is
				// larger, in which case the item is appended. Example: adding 25 to [10, 20, 30]
				// gives 2, so 25 goes before 30.
				int IndexOfLargest = ~pos;

				if (IndexOfLargest < StoreItemList.Count)
				{
					// A second check with the item's own CompareTo moves the insert one place
					// right when the item at that index is still smaller.
					IComparable CompareTo = (IComparable) StoreItemList[IndexOfLargest];
					int result = CompareTo.CompareTo(storeItem);
					if (result < 0)
					{
						AddedPos = IndexOfLargest+1;
					}
					else
					{
						AddedPos = IndexOfLargest;
					}
					m_StoreItemList.Insert(AddedPos, storeItem);
				}
				else
				{
					AddedPos = m_StoreItemList.Add(storeItem);
				}
			}

			return AddedPos;
		}

		public virtual Object[] GetItemList()
		{
			// Returns a snapshot array typed by StoreType.
			Object[] TempArray = (Object[]) Array.CreateInstance(StoreType, m_StoreItemList.Count);
			
			m_StoreItemList.CopyTo(TempArray, 0);

			return TempArray;
		}

		public virtual void OverwriteIndexedRange(ArrayList srcList, int srcStart, int srcCount)
		{
			// Appends the range at the end without re-sorting.
			StoreItemList.AddRange(srcList.GetRange(srcStart, srcCount));
		}
		
		public virtual int Count()
		{
			return m_StoreItemList.Count;
		}

		public virtual bool Contains(Object storeItem)
		{
			return m_StoreItemList.Contains(storeItem);
		}

		public virtual void Remove(Object storeItem)
		{
			m_StoreItemList.Remove(storeItem);
		}
		
		public virtual void RemoveRange(int start, int count)
		{
			StoreItemList.RemoveRange(start, count);
		}
		
		public void Clear()
		{
			m_StoreItemList.Clear();
		}
		
	
		public int BinarySearch(Object value)
		{
			// A miss returns the complement of the insertion point that Add uses.
			return m_StoreItemList.BinarySearch(value, comparer);
		}
		
		public int IndexOf(Object value)
		{
			// The IndexOf overloads scan linearly with Equals.
			return m_StoreItemList.IndexOf(value);
		}
		
		public int IndexOf(Object value, int startIndex)
		{
			return m_StoreItemList.IndexOf(value, startIndex);
		}
		
		public int IndexOf(Object value, int startIndex, int count)
		{
			return m_StoreItemList.IndexOf(value, startIndex, count);
		}
		
		public void RemoveAt(int index)
		{
			m_StoreItemList.RemoveAt(index);
		}
		
		public void TrimToSize()
		{
			m_StoreItemList.TrimToSize();
		}
		
		public override string ToString()
		{
			return Name;
		}
	}

}
