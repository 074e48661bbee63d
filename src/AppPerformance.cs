/*
 * Publishes application metrics as Windows performance counters. Each AppPerformance owns one
 * counter category. If the category does not exist, it creates it with every named counter as a
 * 64-bit item count over multiple instances. It then registers itself in one of two static lists,
 * by technical or business type. Counter objects are opened lazily per counter and instance name,
 * cached per object, and written under a per-object lock that the wrappers from
 * GetAppPerformanceCounter also use. Update and Increment do nothing while the process-wide
 * Enabled switch is off. GetCounters walks the static lists and joins each category's current raw
 * values into one pipe-delimited string.
 */
using System;
using System.Diagnostics;
using System.Management;

namespace FIX.Common
{
	/// <summary>
	/// CounterInformation is expensive as it requires a double lookup.  1 on the hashtable and 1 on the Performance Counter.
	/// For high performance purposes, cache the PerformanceCounter in the calling code.   It is thread safe.
	/// </summary>
	public class AppPerformance
	{

		/// <summary>
		/// Registry of technical-type instances whose constructor got past category creation;
		/// GetCounters reads it. Nothing in this class removes entries, so each successful
		/// construction adds one more section to the report.
		/// </summary>
		private static IStoreList PerformanceStore = StoreFactory.CreateListStore("PerformanceStore", true, typeof(AppPerformance));

        /// <summary>
        /// Business-type instances registered by the three-argument constructor; read by
        /// GetCounters and by GetCounters(BUSINESS).
        /// </summary>
        private static IStoreList BusinessPerformanceStore = StoreFactory.CreateListStore("BusinessPerformanceStore", true, typeof(AppPerformance));
		
		/// <summary>
		/// Keyed by CounterKey, so one counter name used with two instance names gets two cached
		/// PerformanceCounter objects; read and filled by GetPerformanceCounter.
		/// </summary>
		IStoreDict CounterInformation = StoreFactory.CreateHybridDictStore(string.Empty,true); // Store counters and instances the AppPerformance have authority

		/// <summary>
		/// Guards only m_Enabled; being static, one switch covers every instance.
		/// </summary>
		static CustomRWLock rwlEnabled = new CustomRWLock();
		private static bool m_Enabled = true; //Turn off performance metrics for entire process
		string m_Category;
        PerformanceCategoryType m_CategoryType;
        /// <summary>
        /// Used to turn on / off statistics.
        /// </summary>
        public static bool Enabled
        {
            // Readers share the lock, so frequent checks from Update and Increment do not block
            // each other; a set waits until current readers finish.
            get
            {
                rwlEnabled.AcquireReaderLock();
                try
                {
                    return m_Enabled;
                }
                finally
                {
                    rwlEnabled.ReleaseReaderLock();
                }
            }
            set
            {
                rwlEnabled.AcquireWriterLock();
                try
                {
                    m_Enabled = value;
                }

                finally
                {
                    rwlEnabled.ReleaseWriterLock();
                }
            }
        }

		public string Category
		{
			get
			{
				return m_Category;
			}
		}

        public PerformanceCategoryType CategoryType
        {
            get
            {
                return m_CategoryType;
            }
        }
		                
        /// <summary>
        /// Per-instance monitor: every RawValue write or Increment made by this object, and every
        /// read or write through the AppPerformanceCounter wrappers it hands out, locks this same
        /// object.
        /// </summary>
        object lockObject = new object();
		/// <summary>
		/// Uses the TECHNICAL type, so a successful construction always registers in
		/// PerformanceStore. When the category already exists, counters is not read and the
		/// existing category's counter set is kept, even if it differs from counters.
		/// </summary>
		public AppPerformance(string category,string[] counters)
		{
			m_Category = category;
            m_CategoryType = PerformanceCategoryType.TECHNICAL;
			bool categoryExists = false;
			// An error from Exists is treated as a missing category, so the code goes on to try
			// creating it.
			try
			{
				categoryExists = PerformanceCounterCategory.Exists(this.Category);
			}
			catch(Exception)
			{
				categoryExists=false;
			}
			try
			{
				if(!categoryExists)
				{
					CounterCreationData[] countList = new CounterCreationData[counters.Length];
					for(int i=0;i<counters.Length;i++)
					{
						// Name and help text are both the counter name; NumberOfItems64 holds a
						// plain 64-bit value that Increment or RawValue sets.
						countList[i] = new CounterCreationData(counters[i],counters[i],PerformanceCounterType.NumberOfItems64);
					}
					CounterCreationDataCollection counterDataCol = new CounterCreationDataCollection(countList);

					// MultiInstance lets GetPerformanceCounter open named instances of each
					// counter. If creation throws, the catch below skips registration.
					PerformanceCounterCategory.Create(Category,Category,PerformanceCounterCategoryType.MultiInstance,counterDataCol);
				}
				// Reached only when creation succeeded or was not needed, so GetCounters never
				// lists an instance whose category could not be created.
				PerformanceStore.Add(this);
			}
			catch(Exception e)
			{
				// Errors are only printed; the caller still gets the object, unregistered.
				System.Console.WriteLine(e.Message);
			}
		}

        /// <summary>
        /// Same steps as the two-argument constructor, but categoryType picks the registry:
        /// TECHNICAL goes to PerformanceStore and any other value goes to BusinessPerformanceStore.
        /// </summary>
        public AppPerformance(string category, PerformanceCategoryType categoryType, string[] counters)
		{
			m_Category = category;
            m_CategoryType = categoryType;
			bool categoryExists = false;
			try
			{
				categoryExists = PerformanceCounterCategory.Exists(this.Category);
			}
			catch(Exception)
			{
				categoryExists=false;
			}
			try
			{
				if(!categoryExists)
				{
					CounterCreationData[] countList = new CounterCreationData[counters.Length];
					for(int i=0;i<counters.Length;i++)
					{
						countList[i] = new CounterCreationData(counters[i],counters[i],PerformanceCounterType.NumberOfItems64);
					}
					CounterCreationDataCollection counterDataCol = new CounterCreationDataCollection(countList);

					PerformanceCounterCategory.Create(Category,Category,PerformanceCounterCategoryType.MultiInstance,counterDataCol);
				}
                if (CategoryType == PerformanceCategoryType.TECHNICAL)
                {
                    PerformanceStore.Add(this);
                }
                else
                {
                    BusinessPerformanceStore.Add(this);
                }
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.Message);
			}
		}

		/// <summary>
		/// Returns null when the lookup fails. The wrapper shares lockObject, so writes through it
		/// never interleave with Update calls on this object. The wrapper does not consult Enabled,
		/// so values written through it still change while metrics are off.
		/// </summary>
		public IAppPerformanceCounter GetAppPerformanceCounter(string counter,string instance)
		{
			PerformanceCounter pc = GetPerformanceCounter(counter,instance);
			return pc == null ? null : new AppPerformanceCounter(pc,lockObject);
		}

		/// <summary>
		/// Returns the cached counter for the pair, creating and caching it on a miss; returns null
		/// when the PerformanceCounter constructor throws.
		/// </summary>
		private PerformanceCounter GetPerformanceCounter(string counter,string instance)
		{
			CounterKey key = new CounterKey(counter,instance);
			PerformanceCounter pc = (PerformanceCounter)CounterInformation[key];

			try
			{
				if(pc==null)
				{
					
					// A blank or whitespace-only instance, e.g. " ", selects the constructor
					// without an instance name, and false opens the counter writable. A null
					// instance throws on Trim; the catch below handles it and null is returned.
					if(instance.Trim().Length>0)
						pc = new PerformanceCounter(Category,counter,instance,false);
					else
						pc = new PerformanceCounter(Category,counter,false);

                        // Writing 1 and then 0 leaves a newly opened counter at zero, whatever
                        // value that instance held before.
                        lock (lockObject)
                        {
                            pc.RawValue = 1;
                            pc.RawValue = 0;
                        }
					
					
					// Cached only after opening and resetting both succeed.
					CounterInformation[key] = pc;
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.Message);
			}
			return pc;
		} 
		
		/// <summary>
		/// Adds one to the named instance, the same effect as Increment.
		/// </summary>
		public void Update(string counter, string instance)
		{
            if (!Enabled) return;
            PerformanceCounter pc = GetPerformanceCounter(counter, instance);
            if (pc == null) return;
                lock (lockObject)
                {
                    pc.Increment();
                }

		}
        /// <summary>
        /// Sets an absolute value on the counter opened without an instance name, because
        /// string.Empty fails the Trim length check in GetPerformanceCounter.
        /// </summary>
        public void Update(string counter, long value)
        {
            if (!Enabled) return;
            PerformanceCounter pc = GetPerformanceCounter(counter, string.Empty);
            if (pc == null) return;
                lock (lockObject)
                {
                    pc.RawValue = value;
                }
        }
        /// <summary>
        /// Overwrites the named instance: e.g. value 42 replaces whatever count Increment had built
        /// up.
        /// </summary>
        public void Update(string counter, string instance, long value)
        {
            if (!Enabled) return;
            PerformanceCounter pc = GetPerformanceCounter(counter, instance);
            if (pc == null) return;
                lock (lockObject)
                {
                    pc.RawValue = value;
                }
        }

		public void Increment(string counterName, string instanceName)
		{
			if(!Enabled) return;
			
			PerformanceCounter pc = GetPerformanceCounter(counterName,instanceName);
			
			if(pc==null) return;
                lock (lockObject)
                {
                    pc.Increment();
                }
		}

		/// <summary>
		/// Reads every instance of every counter in the category, not only the ones this object
		/// opened, and formats each as Counter_Instance=Raw|. E.g. counter Orders, instance A,
		/// value 5 gives Orders_A=5|. This read is not gated by Enabled.
		/// </summary>
		public string GetAppCounters()
		{
			string returnValue = string.Empty;
			PerformanceCounterCategory category = new PerformanceCounterCategory(Category);

			InstanceDataCollectionCollection icc = category.ReadCategory();

			foreach(InstanceDataCollection idc in icc.Values)
			{
				foreach(InstanceData id in idc.Values)
				{
					returnValue += idc.CounterName + "_" 
						+ id.InstanceName + "=" 
						+ id.RawValue.ToString() 
						+ "|" ;
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Technical sections come first, then business, with no separator beyond each entry's own
		/// trailing pipe; the result is an empty string when nothing is registered.
		/// </summary>
		public static string GetCounters()
		{
            AppPerformance appPerformance;
			string returnValue = string.Empty;
            for (int i = 0; i < PerformanceStore.Count(); i++)
			{
                appPerformance = (AppPerformance)PerformanceStore[i];
                returnValue += appPerformance.GetAppCounters();
			}
            for (int i = 0; i < BusinessPerformanceStore.Count(); i++)
            {
                appPerformance = (AppPerformance)BusinessPerformanceStore[i];
                returnValue += appPerformance.GetAppCounters();
            }
			return returnValue;
		}

        /// <summary>
        /// Only TECHNICAL and BUSINESS match; any other value returns an empty string.
        /// </summary>
        public static string GetCounters(PerformanceCategoryType categoryType)
        {
            AppPerformance appPerformance;
            string returnValue = string.Empty;
            if (categoryType == PerformanceCategoryType.TECHNICAL)
            {
                for (int i = 0; i < PerformanceStore.Count(); i++)
                {
                    appPerformance = (AppPerformance)PerformanceStore[i];
                    returnValue += appPerformance.GetAppCounters();
                }
            }
            else if (categoryType == PerformanceCategoryType.BUSINESS)
            {
                for (int i = 0; i < BusinessPerformanceStore.Count(); i++)
                {
                    appPerformance = (AppPerformance)BusinessPerformanceStore[i];
                    returnValue += appPerformance.GetAppCounters();
                }
            }
            return returnValue;
        }
	}
}
