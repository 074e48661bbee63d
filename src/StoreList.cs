using System;
using System.Collections;
using System.Collections.Specialized;

namespace FIX.Common
{
	#region Class: ListLockStore - locked data object store

	[Serializable]
    class ListLockStore : IStoreList
	{
		#region Field

		private System.Collections.ArrayList m_StoreItemList;

        System.Type StoreType;

		#endregion

		// Method: constructors
		// param Name, the obj name

		#region Constructors

		public ListLockStore(string name)
		{
			SetName(name);
			m_StoreItemList = new System.Collections.ArrayList();
            StoreType = typeof(object);
		}

		public ListLockStore(string name, int capacity)
		{
			SetName(name);
			m_StoreItemList = new System.Collections.ArrayList(capacity);
            StoreType = typeof(object);
		}

        public ListLockStore(string name, System.Type type)
        {
            if (type == null)
                this.StoreType = typeof(object);
            else
                this.StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new System.Collections.ArrayList();
        }

        public ListLockStore(string name, int capacity, System.Type type)
        {
            if (type == null)
                this.StoreType = typeof(object);
            else
                this.StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new System.Collections.ArrayList(capacity);
        }

		#endregion

		// Method: implement IStoreList's methods
		// param Name, the obj name

		#region IStoreList Methods

		public string Name
		{
			get
			{
				return Count().ToString() + " items";
			}
		}

		protected ArrayList StoreItemList
		{
			get
			{
				return m_StoreItemList;
			}
		}

		private void SetName(string name)
		{
		}

		// Method:
		// param pos, the obj to set the indexer       

		public object this[int index]
		{
			get
			{
				lock (m_StoreItemList)
				{
					if (index >= 0 && index < m_StoreItemList.Count)
					{
						return m_StoreItemList[index];
					}
				}
				return null;
			}
			set
			{
				lock (m_StoreItemList)
				{
					m_StoreItemList[index] = value;
				}
			}
		}

		// Method:
		// param pos, the obj to set the indexer
		// return object, the obj store in the list        

		public virtual object Get(int pos)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList[pos];
			}
		}

		// Method:
		// param storeItem, the obj to add into ListLockStore
		// return int, the added storeItem's position number in ListLockStore        

		public virtual int Add(object storeItem)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.Add(storeItem);
			}
		}

		// Method:
		// return object[], new array which contains all the objects stored in ListLockStore and it's elements number is ListLockStore.Count

		public virtual object[] GetItemList()
		{
			lock (m_StoreItemList)
			{
				object[] arr = (object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
				m_StoreItemList.CopyTo(arr, 0);
				return arr;
			}
		}

        public object[] GetItemList(int startPosition)
        {
            object[] arr;
            int count = 0;

            lock (m_StoreItemList)
            {
                count = m_StoreItemList.Count - startPosition;
                if (count < 0)
                    throw new IndexOutOfRangeException("startPosition higher or equal to the item counts.");
                arr = (object[])Array.CreateInstance(StoreType, count);
                if (count > 0)
                    m_StoreItemList.CopyTo(startPosition, arr, 0, count);
            }

            return arr;
        }

		// Method: 
		//      After general these methodes should not be overrided, only used
		//      these in your subclass or the user of the subclass
		//      Test if contain the inited length, before starting to use the array

		public virtual int Count()
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.Count;
			}
		}

		public virtual bool Contains(object storeItem)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.Contains(storeItem);
			}
		}

		public virtual void Remove(object storeItem)
		{
			lock (m_StoreItemList)
			{
				m_StoreItemList.Remove(storeItem);
			}
		}

		public void Clear()
		{
			lock (m_StoreItemList)
			{
				m_StoreItemList.Clear();
			}
		}

		public int BinarySearch(object value)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.BinarySearch(value);
			}
		}

		public int BinarySearch(object value, IComparer comparer)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.BinarySearch(value, comparer);
			}
		}

		public int BinarySearch(int index, int count, object value, IComparer comparer) 
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.BinarySearch(index, count, value, comparer);
			}
		}

		public int IndexOf(object value) 
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.IndexOf(value);
			}
		}

		public int IndexOf(object value, int startIndex)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.IndexOf(value, startIndex);
			}
		}

		public int IndexOf(object value, int startIndex, int count)
		{
			lock (m_StoreItemList)
			{
				return m_StoreItemList.IndexOf(value, startIndex, count);
			}
		}

		public void Insert(int index, object value)
		{
			lock (m_StoreItemList)
			{
				m_StoreItemList.Insert(index, value);
			}
		}

		public void RemoveAt(int index) 
		{
			lock (m_StoreItemList)
			{
				m_StoreItemList.RemoveAt(index);
			}
		}


		public void TrimToSize()
		{
			lock (m_StoreItemList)
			{
				m_StoreItemList.TrimToSize();
			}
		}

		public override string ToString()
		{
			return this.Name;
		}
		#endregion       
	}

	#endregion

	#region Class: HybridStore - thread own data object store

	[Serializable]
    class HybridDictStore : IStoreDict
	{
		#region Field

		private System.Collections.Specialized.HybridDictionary m_StoreItemList;

        System.Type StoreType;

		#endregion

		// Method: constructors
		// param Name, the obj name

		#region Constructors

		public HybridDictStore(string name)
		{
			SetName(name);
            this.StoreType = typeof(object);
			m_StoreItemList = new System.Collections.Specialized.HybridDictionary();
		}

		public HybridDictStore(string name, int capacity)
		{
			SetName(name);
            this.StoreType = typeof(object);
			m_StoreItemList = new System.Collections.Specialized.HybridDictionary(capacity);
		}

        public HybridDictStore(string name, System.Type type)
        {
            if (type == null)
                this.StoreType = typeof(object);
            else
                this.StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new System.Collections.Specialized.HybridDictionary();
        }

        public HybridDictStore(string name, int capacity, System.Type type)
        {
            if (type == null)
                this.StoreType = typeof(object);
            else
                this.StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new System.Collections.Specialized.HybridDictionary(capacity);
        }
		#endregion

		// Method: implement IStoreDict's methods
		// param Name, the obj name

		#region IStoreDict Methods

		public string Name
		{
			get
			{
				return Count().ToString() + " items";
			}
		}

		protected System.Collections.Specialized.HybridDictionary StoreItemList
		{
			get
			{
				return m_StoreItemList;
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
                if (key != null)
				    return m_StoreItemList[key];
                return null;
			}
			set
			{
				m_StoreItemList[key] = value;
			}
		}


		// Method:
		// param key, the obj key to the item
		// return object, the obj store in the hashtable        

		public virtual object Get(object key)
		{
			return m_StoreItemList[key];
		}

		// Method:
		// param key, the obj key to the item


		public virtual void Add(object key, object storeItem)
		{
            m_StoreItemList.Add(key, storeItem);
		}

		// Method:
		// return object[], new array which contains all the objects stored in HybridDictStore

		public virtual object[] GetItemList()
		{
			object[] arr = (object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
            m_StoreItemList.Values.CopyTo(arr, 0);
			return arr;
		}

		// Method: 
		//      After general these methodes should not be overrided, only used
		//      these in your subclass or the user of the subclass
		//      Test if contain the inited length, before starting to use the array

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

		#endregion

		public override string ToString()
		{
			return this.Name;
        }
    }

	#endregion

    #region Class: DictSyncStore - synchronized data object store

	[Serializable]
    class DictSyncStore : IStoreDict
	{
		#region Field

        private ListDictionary m_StoreItemList;

        System.Type StoreType;

        CustomRWLock rwlStore;

		#endregion

		// Method: constructors
		// param Name, the obj name

		#region Constructors

		public DictSyncStore(string name)
		{
			SetName(name);
            m_StoreItemList = new ListDictionary();
            this.StoreType = typeof(object);
            rwlStore = new CustomRWLock();
		}

        public DictSyncStore(string name, System.Type type)
        {
            if (type == null)
                this.StoreType = typeof(object);
            else
                this.StoreType = type.IsValueType ? typeof(object) : type;
            SetName(name);
            m_StoreItemList = new ListDictionary();
            rwlStore = new CustomRWLock();
        }

		#endregion

		// Method: implement IStoreDict's methods
		// param Name, the obj name

		#region IStoreDict Methods

		public string Name
		{
			get
			{
				return Count().ToString() + " items";
			}
		}

        protected ListDictionary StoreItemList
		{
			get
			{
				return m_StoreItemList;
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
                if (key != null)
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


		// Method:
		// param key, the obj key to the item
		// return object, the obj store in the hashtable        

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

		// Method:
		// param key, the obj key to the item


		public virtual void Add(object key, object storeItem)
		{
            rwlStore.AcquireWriterLock(-1);
            try
            {
                m_StoreItemList.Add(key, storeItem);
            }
            finally
            {
                rwlStore.ReleaseWriterLock();
            }
		}

		// Method:
		// return object[], new array which contains all the objects stored in DictSyncStore

		public virtual object[] GetItemList()
		{
            rwlStore.AcquireReaderLock(-1);
            object[] arr;
            try
            {
                arr = (object[])Array.CreateInstance(StoreType, m_StoreItemList.Count);
                m_StoreItemList.Values.CopyTo(arr, 0);
            }
            finally
            {
                rwlStore.ReleaseReaderLock();                
            }
			return arr;
		}

		// Method: 
		//      After general these methodes should not be overrided, only used
		//      these in your subclass or the user of the subclass
		//      Test if contain the inited length, before starting to use the array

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

		public bool Contains(object key)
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

		public void Remove(object key)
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

		#endregion

		public override string ToString()
		{
			return this.Name;
        }
    }

	#endregion
}
