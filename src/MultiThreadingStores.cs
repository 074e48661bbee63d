/*
 * Defines three stores. ListSyncStore wraps an ArrayList and guards every access with a
 * CustomRWLock: the reader lock for lookups, the writer lock for changes, and each lock released
 * in a finally block. HashContainer<K,V> gives typed access to an IStoreDict built by StoreFactory
 * and wraps raw keys in UniqueDescriptor<K>. BinarySortedSyncList keeps its ArrayList ordered by
 * inserting each item where a binary search places it, with the same reader/writer locking.
 */
using System;
using System.Collections;
using System.Threading;
using System.Runtime.CompilerServices;

namespace FIX.Common
{
	/// <summary>
	/// Items stay in insertion order unless Insert is used, and they may repeat because Add never
	/// checks for duplicates.
	/// </summary>
	[Serializable]
	internal class ListSyncStore : IStoreList
	{
		private ArrayList m_StoreItemList;
		/// <summary>
		/// Element type of the arrays GetItemList returns; it is Object when no type, or a null
		/// type, is given.
		/// </summary>
		private Type StoreType;
		/// <summary>
		/// Every public member takes this lock with an infinite wait.
		/// </summary>
		CustomRWLock rwlStore;
		
		/// <summary>
		/// Name of the queue. This name would be very useful in Monitoring
		/// </summary>
		public String Name
		{
			// Returns the item count, because SetName discards the name passed to the constructor.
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
				rwlStore.AcquireReaderLock(Timeout.Infinite);
				try
				{
					// An out-of-range index returns null instead of throwing.
					if (index >= 0 && index < m_StoreItemList.Count)
					{
						return m_StoreItemList[index];
					}
				}
				finally
				{
					rwlStore.ReleaseReaderLock();
				}
				return null;
			}
			set
			{
				rwlStore.AcquireWriterLock(Timeout.Infinite);
				try
				{
					// Replaces an existing slot. An index outside 0 to Count-1 makes ArrayList
					// throw, and the finally block still releases the writer lock.
					m_StoreItemList[index] = value;
				}
				finally
				{
					rwlStore.ReleaseWriterLock();
				}
			}
		}
		
		/// <summary>
		/// Creates an ArrayList backed store for objects implementing IPrioritized. Synchronized for multithreading.
		/// </summary>
		/// <param name="name">Name for the store</param>
		public ListSyncStore(String name)
		{
			SetName(name);
			m_StoreItemList = new ArrayList();
			StoreType = typeof(Object);
			rwlStore = new CustomRWLock();
		}
		/// <summary>
		/// Creates an ArrayList backed store for objects implementing IPrioritized. Synchronized for multithreading.
		/// </summary>
		/// <param name="name">Name for the store</param>
		/// <param name="capacity">Initial capacity of the store</param>
		public ListSyncStore(String name, int capacity)
		{
			SetName(name);
			// The capacity is only the initial ArrayList size; the list still grows past it.
			m_StoreItemList = new ArrayList(capacity);
			StoreType = typeof(Object);
			rwlStore = new CustomRWLock();
		}
		/// <summary>
		/// Creates an ArrayList backed store for objects implementing IPrioritized. Synchronized for multithreading.
		/// </summary>
		/// <param name="name">Name for the store</param>
		/// <param name="type">Type of the items stored</param>
		public ListSyncStore(String name, Type type)
		{
			// A null type falls back to Object.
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
			rwlStore = new CustomRWLock();
		}
		/// <summary>
		/// Creates an ArrayList backed store for objects implementing IPrioritized. Synchronized for multithreading.
		/// </summary>
		/// <param name="name">Name for the store</param>
		/// <param name="capacity">Initial capacity of the store</param>
		/// <param name="type"></param>
		public ListSyncStore(String name, int capacity, Type type)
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
			rwlStore = new CustomRWLock();	
		}
		
		public virtual Object Get(int pos)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// Unlike the indexer, an out-of-range pos throws ArgumentOutOfRangeException.
				return m_StoreItemList[pos];
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public virtual int Add(Object storeItem)
		{
			int pos = 0;
			rwlStore.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// ArrayList.Add returns the new item's index, which equals the count before the
				// add.
				pos = m_StoreItemList.Add(storeItem);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
			return pos;
		}
		
		
		public virtual Object[] GetItemList()
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// Returns a snapshot taken under the reader lock, so later changes do not affect
				// it. CopyTo throws if an item is not assignable to StoreType.
				Object[] TempArray = (Object[]) Array.CreateInstance(StoreType, m_StoreItemList.Count);
			
				m_StoreItemList.CopyTo(TempArray, 0);

				return TempArray;
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		/// <summary>
		/// Gets the item list from the initial position received
		/// </summary>
		/// <param name="startPosition"></param>
		/// <returns></returns>
		public  Object[] GetItemList(int startPosition)
		{
			//LIKE ALL OF IT ARE NOT OBJECTS SHOULD BE PROTECTED. SO
			//THREAD SAFE
			int len;
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			Object[] TempArray;
			try
			{
				// Example: with 5 items, startPosition 2 gives len 3 and returns items 2 to 4.
				// startPosition 5 returns an empty array, and 6 throws.
				len = m_StoreItemList.Count - startPosition;
				if (len < 0)
				{
					throw (new IndexOutOfRangeException("startPosition higher or equal to the item counts."));
				}
				TempArray = (Object[]) Array.CreateInstance(StoreType, len);		
				// CopyTo is skipped for a length of 0, so a start equal to the count returns an
				// empty array.
				if (len > 0)
				{
					m_StoreItemList.CopyTo(startPosition, TempArray, 0, len);
				}
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
			return TempArray;
		}
		
		public virtual int Count()
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				return m_StoreItemList.Count;
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public virtual bool Contains(Object storeItem)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// Contains, Remove and IndexOf match items by Equals in a linear scan.
				return m_StoreItemList.Contains(storeItem);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public virtual void Remove(Object storeItem)
		{
			rwlStore.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Removes only the first equal item; an absent item is ignored.
				m_StoreItemList.Remove(storeItem);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public void Clear()
		{
			rwlStore.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Removes every item; the capacity stays.
				m_StoreItemList.Clear();
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
	
		/// <summary>
		/// Its like the exposure of the the arrayList methods. So obviously the multithread safety is achieved. Not much to see here. But need to be practical
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>	
		public int BinarySearch(Object value)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// The result is meaningful only if the list is sorted in the order set by the
				// elements' IComparable. A miss returns the bitwise complement of the insertion
				// point.
				return m_StoreItemList.BinarySearch(value);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int BinarySearch(Object value, IComparer comparer)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// The comparer replaces the elements' own ordering; a null comparer falls back to
				// that ordering.
				return m_StoreItemList.BinarySearch(value, comparer);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int BinarySearch(int index, int count, Object value, IComparer comparer)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				return m_StoreItemList.BinarySearch(index, count, value, comparer);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int IndexOf(Object value)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				return m_StoreItemList.IndexOf(value);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int IndexOf(Object value, int startIndex)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				// The search runs from startIndex to the end of the list.
				return m_StoreItemList.IndexOf(value, startIndex);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int IndexOf(Object value, int startIndex, int count)
		{
			rwlStore.AcquireReaderLock(Timeout.Infinite);
			try
			{
				return m_StoreItemList.IndexOf(value, startIndex, count);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public void Insert(int index, Object value)
		{
			rwlStore.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Inserting at Count appends; a larger index throws.
				m_StoreItemList.Insert(index, value);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public void RemoveAt(int index)
		{
			rwlStore.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Later items shift down by one. An index out of range throws, and the lock is
				// still released.
				m_StoreItemList.RemoveAt(index);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public void TrimToSize()
		{
			rwlStore.AcquireWriterLock(Timeout.Infinite);
			try
			{
				// Shrinks the capacity to the current count.
				m_StoreItemList.TrimToSize();
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public override string ToString()
		{
			return Name;
		}

	}
	

	/// <summary>
	/// Typed wrapper over an IStoreDict. Values are cast to V on the way out, and every key is a
	/// UniqueDescriptor&lt;K&gt;.
	/// </summary>
	public class HashContainer<K,V> : IContainer<K,V>
	{
		private IStoreDict m_Hash;

		public static HashContainer<K,V> CreateHashContainer()
		{
            return new HashContainer<K, V>();
		}

		public IStoreDict Hash
		{
			get
			{
				return m_Hash;
			}
		}

		public Object[] ItemList
		{
			get
			{
				return m_Hash.ItemList;
			}
		}

        public HashContainer()
		{
			// Builds the store name from this instance's hash code and passes typeof(V) to
			// StoreFactory along with the name.
			String name = "HC" + (this.GetHashCode()).ToString();
			m_Hash = StoreFactory.CreateHashStore(name, true, typeof(V));
		}


		public virtual V Get(K key)
		{
			// Wraps the raw key in a new UniqueDescriptor, so both Get overloads look up the same
			// way.
			return Get(new UniqueDescriptor<K>(key));
		}

		public virtual V Get(UniqueDescriptor<K> uDesc)
		{
			return (V) m_Hash[uDesc];

		}

		public virtual V[] Get()
		{
			// The as cast yields null when the store's array is not a V[].
			return m_Hash.GetItemList() as V[];
		}

		public virtual bool Contains(UniqueDescriptor<K> uDesc)
		{
			return m_Hash.Contains(uDesc);
		}
		
		/// <summary>
		/// Returns false and changes nothing for a null value or a key already present.
		/// </summary>
		public virtual bool Add(UniqueDescriptor<K> key, V value)
		{
			bool successful = false;
			if (value != null)
			{
				if (!m_Hash.Contains(key))
				{
					m_Hash.Add(key, value);
					successful = true;
				}
			}

			return successful;
		}

		/// <summary>
		/// Only replaces an existing key. A missing key or a null value returns false and adds
		/// nothing.
		/// </summary>
		public virtual bool Update(UniqueDescriptor<K> key, V value)
		{
			bool successful = false;
			if (value != null)
			{
				if (m_Hash.Contains(key))
				{
					m_Hash[key] = value;
					successful = true;
				}
			}

			return successful;
		}

		/// <summary>
		/// Returns true only if the key was present before the removal.
		/// </summary>
		public virtual bool Remove(UniqueDescriptor<K> key)
		{
			bool successful = false;
			if(m_Hash.Contains(key))
			{
				m_Hash.Remove(key);
				successful = true;
			}
			return successful;
		}


		public virtual void AddUpdate(K key, V value)
		{
			AddUpdate(new UniqueDescriptor<K>(key), value);
		}

		/// <summary>
		/// A null value is ignored. Otherwise the current value is read first: a null current value
		/// takes the Add path, and anything else is overwritten through the indexer.
		/// </summary>
		public virtual void AddUpdate(UniqueDescriptor<K> key, V value)
		{
			if (value != null)
			{
				V val = (V) m_Hash[key];
				if (val == null)
				{
					m_Hash.Add(key, value);
				}
				else
				{
					m_Hash[key] = value;
				}
			}
		}

		public void Clear()
		{
			m_Hash.Clear();
		}
	}


	/// <summary>
	/// Multithreaded version of BinarySortedList. threadsafe.
	/// </summary>
	public class BinarySortedSyncList : ISortedList
	{
		/// <summary>
		/// Add keeps the list sorted, and Remove, RemoveAt and RemoveRange preserve that order.
		/// OverwriteIndexedRange appends without sorting.
		/// </summary>
		private ArrayList m_StoreItemList;
		private Type StoreType;
		/// <summary>
		/// Drives BinarySearch; Add also checks the neighbouring item with the items' own
		/// IComparable.
		/// </summary>
		SortedListComparer comparer = new SortedListComparer();
		CustomRWLock rwlStore = new CustomRWLock();
		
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
				rwlStore.AcquireReaderLock();
				try
				{
					if (index >= 0 && index < Count())
					{
						return m_StoreItemList[index];
					}
					else
					{
						return null;
					}
				}
				finally
				{

					rwlStore.ReleaseReaderLock();
				}
			}
		}
		
		public BinarySortedSyncList(String name)
		{
			SetName(name);
			m_StoreItemList = new ArrayList();
			StoreType = typeof(Object);
			
		}
		internal BinarySortedSyncList()
		{
			
		}
		internal BinarySortedSyncList(String name, int capacity)
		{
			SetName(name);
			m_StoreItemList = new ArrayList(capacity);
			StoreType = typeof(Object);
		
		}
		internal BinarySortedSyncList(String name, Type type)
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
		internal BinarySortedSyncList(String name, int capacity, Type type)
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
			rwlStore.AcquireReaderLock();
			try
			{
				return m_StoreItemList[pos];
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public virtual int Add(Object storeItem)
		{
			rwlStore.AcquireWriterLock();
			try
			{
					int pos;
					int AddedPos = 0;

					if (m_StoreItemList.Count == 0)
					{
						AddedPos = m_StoreItemList.Add(storeItem);						
						return AddedPos;
					}

					pos = this.BinarySearch(storeItem);

					// When an equal item is found at pos, the new item is inserted before it.
					if (pos >= 0)
					{
						AddedPos = pos;
						m_StoreItemList.Insert(AddedPos, storeItem);
					}
					else
					{
						// On a miss, the complement gives the index of the first larger item, or
						// Count when none is larger. Example: for [10, 20, 30], adding 25 gives
						// index 2, so 25 goes in before 30. Adding 40 gives 3, so it is appended.
						int IndexOfLargest = ~pos;

						if (IndexOfLargest < StoreItemList.Count)
						{
							// Checks the item at that index with its own CompareTo. If that item
							// is still smaller than the new one, the new item goes one place after
							// it.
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

					// Returns the index where the item now sits.
					return AddedPos;
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}

		public virtual Object[] GetItemList()
		{
			rwlStore.AcquireReaderLock();
			try
			{
					Object[] TempArray = (Object[]) Array.CreateInstance(StoreType, m_StoreItemList.Count);
				
					m_StoreItemList.CopyTo(TempArray, 0);

					return TempArray;
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		

		public virtual void OverwriteIndexedRange(ArrayList srcList, int srcStart, int srcCount)
		{
			rwlStore.AcquireWriterLock();
			try
			{
					// Appends srcCount items from srcList, starting at srcStart, to the end
					// without sorting. The order holds only if all of them sort at or after the
					// current last item. GetRange throws if the range runs past the end of
					// srcList.
					StoreItemList.AddRange(srcList.GetRange(srcStart, srcCount));
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public virtual int Count()
		{
			rwlStore.AcquireReaderLock();
			try
			{
				return m_StoreItemList.Count;
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}

		public virtual bool Contains(Object storeItem)
		{
			rwlStore.AcquireReaderLock();
			try
			{
				return m_StoreItemList.Contains(storeItem);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}

		public virtual void Remove(Object storeItem)
		{
			rwlStore.AcquireWriterLock();
			try
			{
					m_StoreItemList.Remove(storeItem);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public virtual void RemoveRange(int start, int count)
		{
			rwlStore.AcquireWriterLock();
			try
			{
					// Throws if start plus count runs past the end.
					StoreItemList.RemoveRange(start, count);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public void Clear()
		{
			rwlStore.AcquireWriterLock();
			try
			{
					m_StoreItemList.Clear();
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public int BinarySearch(Object value)
		{
			rwlStore.AcquireReaderLock();
			try
			{
					// SortedListComparer must give the same order the list was built in, or misses
					// report the wrong insertion point.
					return m_StoreItemList.BinarySearch(value, comparer);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}

		
		public int IndexOf(Object value)
		{
			rwlStore.AcquireReaderLock();
			try
			{
				// A linear Equals scan, not a binary search.
				return m_StoreItemList.IndexOf(value);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int IndexOf(Object value, int startIndex)
		{
			rwlStore.AcquireReaderLock();
			try
			{
				return m_StoreItemList.IndexOf(value, startIndex);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public int IndexOf(Object value, int startIndex, int count)
		{
			rwlStore.AcquireReaderLock();
			try
			{
					return m_StoreItemList.IndexOf(value, startIndex, count);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}
		
		public void RemoveAt(int index)
		{
			rwlStore.AcquireWriterLock();
			try
			{
					m_StoreItemList.RemoveAt(index);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}
		
		public void TrimToSize()
		{
			rwlStore.AcquireWriterLock();
			try
			{
					m_StoreItemList.TrimToSize();
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
