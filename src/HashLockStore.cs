/*
 * Keeps a Hashtable of keyed items behind a Monitor lock so that several threads can read and
 * change it. Every member locks the table itself, does one table operation, and releases the lock
 * in a finally block only when lockTaken shows the lock was acquired. Item lists are copied into a
 * new array whose element type is fixed at construction, so callers can cast the result to a typed
 * array. No lock is held between calls, so a Contains followed by an Add runs as two separate
 * steps.
 */
using System;
using System.Collections;
using System.Threading;

namespace FIX.Common
{
	[Serializable]
	internal class HashLockStore : IStoreDict
	{

		/// <summary>
		/// To store the Hash of the stores
		/// </summary>
		private Hashtable m_StoreItemList = null;
		/// <summary>
		/// Element type of the array that GetItemList builds. Every constructor sets it and falls
		/// back to object when no type is given. It must be a reference type, because the created
		/// array is cast to object[].
		/// </summary>
		private Type StoreType;

		public string Name
		{
			get
			{
				return this.Count().ToString() + " items";
			}
		}

		private void SetName(string name)
		{

		}

		public object[] ItemList
		{
			get
			{
				return GetItemList();
			}
		}

		public object this[object key]
		{
			get
			{
				// A null key returns null without locking, because Hashtable rejects null keys.
				if (key != null)
				{
					bool lockTaken = false;
					object val;
					try
					{
						Monitor.Enter(m_StoreItemList, ref lockTaken);

						val = m_StoreItemList[key];
					}
					finally
					{
						if (lockTaken)
						{
							Monitor.Exit(m_StoreItemList);
						}
					}
					return val;

				}
				return null;
			}
			set
			{
				bool lockTaken = false;
				try
				{
					Monitor.Enter(m_StoreItemList, ref lockTaken);
					// Unlike Add, assignment replaces the value of an existing key instead of
					// throwing. A null key throws ArgumentNullException from Hashtable.
					m_StoreItemList[key] = value;
				}
				finally
				{
					if (lockTaken)
					{
						Monitor.Exit(m_StoreItemList);
					}
				}
			}
		}
		protected Hashtable StoreItemList
		{
			get
			{
				return m_StoreItemList;
			}
		}

		public HashLockStore(string name) : base()
		{
			SetName(name);
			m_StoreItemList = new Hashtable();
			StoreType = typeof(System.Object);
		}

		public HashLockStore(string name, int capacity) : base()
		{
			SetName(name);
			m_StoreItemList = new Hashtable(capacity);
			StoreType = typeof(System.Object);
		}
		public HashLockStore(string name, Type type) : base()
		{
			if (type == null)
			{
				StoreType = typeof(System.Object);
			}
			else
			{
				StoreType = type.IsValueType ? typeof(object) : type;
			}
			SetName(name);
			m_StoreItemList = new Hashtable();
		}

		public HashLockStore(string name, int capacity, Type type) : base()
		{
			if (type == null)
			{
				StoreType = typeof(System.Object);
			}
			else
			{
				StoreType = type.IsValueType ? typeof(object) : type;
			}
			SetName(name);
			m_StoreItemList = new Hashtable(capacity);
		}

		/// <summary>
		/// Does the same lookup as the indexer, but a null key is not screened and reaches
		/// Hashtable, which throws. A missing key returns null.
		/// </summary>
		public virtual object Get(object key)
		{
			bool lockTaken = false;
			object val;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);

				val = m_StoreItemList[key];
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}
			return val;

		}
		public virtual void Add(object key, object storeItem)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);

				// Hashtable.Add throws ArgumentException when the key is already present, and the
				// existing item stays in place.
				m_StoreItemList.Add(key, storeItem);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}
		}

		public virtual object[] GetItemList()
		{
			object[] val;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);
				// Example: with StoreType AutoQueue and two entries this makes an AutoQueue[2].
				// CopyTo then throws InvalidCastException if any stored value is not of that type.
				// Item order follows the hash table, not the order of insertion.
				val = (object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
				m_StoreItemList.Values.CopyTo(val, 0);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}
			return val;
		}

		public virtual int Count()
		{
			int val;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);
				val = m_StoreItemList.Count;
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}
			return val;
		}

		public virtual bool Contains(object key)
		{
			bool val;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);
				val = m_StoreItemList.Contains(key);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}
			return val;
		}

		public virtual void Remove(object key)
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);
				// Removing a key that is not present does nothing.
				m_StoreItemList.Remove(key);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}

		}
		public void Clear()
		{
			bool lockTaken = false;
			try
			{
				Monitor.Enter(m_StoreItemList, ref lockTaken);
				m_StoreItemList.Clear();
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(m_StoreItemList);
				}
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
