using System;
using System.Collections;

namespace FIX.Common
{
	[Serializable]
	/// <summary>
	/// Summary description for HashSyncStore.
	/// </summary>
	internal class HashSyncStore : IStoreDict
	{
		private Hashtable m_StoreItemList;
		private Type StoreType;
		CustomRWLock rwlStore;
		#region Properties
		/// <summary>
		/// The Name of the Store
		/// </summary>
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
		/// Copies all the Items into an Array
		/// </summary>
		public object[] ItemList
		{
			get
			{
				return GetItemList(); 
			}
		}

		/// <summary>
		/// Gets or Sets Item by Key
		/// </summary>
		public object this[object key]
		{
			get
			{
				if(key!=null)
				{
					rwlStore.AcquireReaderLock(-1);
					try
					{
						return m_StoreItemList[key];
					}
					finally
					{
						rwlStore.ReleaseReaderLock();
					}
				}
				return null;
			}
			set
			{
				rwlStore.AcquireWriterLock(-1);
				try
				{
                    m_StoreItemList[key] = value;
				}
				finally
				{
					rwlStore.ReleaseWriterLock();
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
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes Hashtable with name and object type
		/// </summary>
		public HashSyncStore(string name)
		{
			SetName(name);
			m_StoreItemList = new Hashtable();
			StoreType = typeof(Object);
			rwlStore = new CustomRWLock();
		}

		/// <summary>
		/// Initializes a Hashtable with name, capacity and object type
		/// </summary>
		public HashSyncStore(string name,int capacity)
		{
			SetName(name);
			m_StoreItemList = new Hashtable(capacity);
			StoreType = typeof(Object);
			rwlStore = new CustomRWLock();
		}


		/// <summary>
		/// Initializes a Hashtable with name and type
		/// </summary>
		public HashSyncStore(string name,Type type)
		{
			if(type==null)
			{
				StoreType = typeof(Object);
			}
			else
			{
				StoreType = type.IsValueType ? typeof(object) : type;
			}

			SetName(name);
			m_StoreItemList = new Hashtable();
 			rwlStore = new CustomRWLock();
		}

		/// <summary>
		/// Initializes a Hashtable with name, capacity and type
		/// </summary>
		public HashSyncStore(string name,int capacity,Type type)
		{
			if(type==null)
			{
				StoreType = typeof(Object);
			}
			else
			{
				StoreType = type.IsValueType ? typeof(object) : type;
			}

			SetName(name);
			m_StoreItemList = new Hashtable(capacity);
			rwlStore = new CustomRWLock();
		}
		#endregion

		#region Methods
		/// <summary>
		/// Gets the instance of the Object with the given Key
		/// </summary>
		/// <param name="key">Key of the element to get</param>
		public virtual object Get(object key)
		{
			rwlStore.AcquireReaderLock(-1);
			try
			{
				return m_StoreItemList[key];
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Adds an element to the the Store
		/// </summary>
		/// <param name="key">Key of the Object</param>
		/// <param name="storeItem">Object to be added</param>
		public virtual void Add(object key, object storeItem)
		{
			rwlStore.AcquireWriterLock(-1);
			try
			{
				m_StoreItemList.Add(key,storeItem);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}

		/// <summary>
		/// Gets the List of Objects Stored
		/// </summary>
		/// <returns>Array containing Objects</returns>
		public virtual object[] GetItemList()
		{
			rwlStore.AcquireReaderLock(-1);
			object[] arrObjects;
			try
			{
				arrObjects = (object[])Array.CreateInstance(StoreType,m_StoreItemList.Count);
				m_StoreItemList.Values.CopyTo(arrObjects,0);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
			return arrObjects;
		}

		/// <summary>
		/// Gets the count of the Objects in Store
		/// </summary>
		/// <returns></returns>
		public virtual int Count()
		{
			rwlStore.AcquireReaderLock(-1);
			try
			{
				return m_StoreItemList.Count;
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Checks whether the Store has an item with the given key
		/// </summary>
		/// <param name="key">Key that need to be checked</param>
		public virtual bool Contains(object key)
		{
			rwlStore.AcquireReaderLock(-1);
			try
			{
				return m_StoreItemList.Contains(key);
			}
			finally
			{
				rwlStore.ReleaseReaderLock();
			}
		}

		/// <summary>
		/// Removes the item with the give key from the Hashtable
		/// </summary>
		/// <param name="key">Key of the object to be removed</param>
		public virtual void Remove(object key)
		{
			rwlStore.AcquireWriterLock(-1);
			try
			{
				m_StoreItemList.Remove(key);
			}
			finally
			{
				rwlStore.ReleaseWriterLock();
			}
		}

		public void Clear()
		{
			rwlStore.AcquireWriterLock(-1);
			try
			{
				m_StoreItemList.Clear();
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

		#endregion
	}
}
