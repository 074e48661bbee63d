/*
 * Buffers objects in one or two synchronized queues and hands each one to the DataFlowEvent
 * handler on worker threads obtained from ThreadFactory. The constructor fixes the layout: one
 * queue always gets one thread, while two queues get either one thread that serves both in turn or
 * one thread per queue. The threads are created at construction but run only after StartThread.
 * Add enqueues and signals a ManualResetEventSlim, and each worker waits on its event, resets it
 * and drains its queue. Dispose clears the queues, drops the handler and returns the threads to
 * ThreadFactory.
 */
using System;
using System.Threading;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

using FIX.Common;

namespace FIX.Common
{
	public class AutoQueue:IDisposable
	{
		public enum ThreadUseCount {One = 1, Two = 2};
		public enum QueueUseCount {One = 1, Two = 2};

        private System.Collections.Queue m_PriorityQueue = null;
        private System.Collections.Queue m_NormalQueue = null;
		/// <summary>
		/// This is the only event a single worker waits on, even when that worker serves both
		/// queues.
		/// </summary>
		private System.Threading.ManualResetEventSlim m_QueueAutoResetNormal = new ManualResetEventSlim(false);
		/// <summary>
		/// Waited on only by the dedicated priority thread in the two-thread layout.
		/// </summary>
		private System.Threading.ManualResetEventSlim m_QueueAutoResetPriority = new ManualResetEventSlim(false);

		private Thread m_ThreadNormal = null;
		private Thread m_ThreadPriority = null;
		private ThreadUseCount m_ThreadUseCount = ThreadUseCount.One;
		private QueueUseCount m_QueueUseCount = QueueUseCount.One;	
		private CustomLock Lock = new CustomLock();
		private object lockObject = new object();

		private bool m_Enabled = false;
        private AppPerformance AutoQueuePerformance = null;
        private IAppPerformanceCounter countAppPerformanceCounter = null;

		/// <summary>
		/// Monitor-guarded flag that gates the performance-counter updates below; it starts false,
		/// and only InitPerformanceCounter sets it.
		/// </summary>
		public bool Enabled 
		{ 
            get { bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObject, ref lockTaken); return m_Enabled;
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(lockObject);
            }
            }
            set { bool lockTaken = false;
            try
            {
                System.Threading.Monitor.Enter(lockObject, ref lockTaken); m_Enabled = value;
            }
            finally
            {
                if (lockTaken) System.Threading.Monitor.Exit(lockObject);
            }
            } 
        } 
		
		private void InitPerformanceCounter()
		{
			this.Enabled = true;
			AutoQueuePerformance = new AppPerformance("AutoQueue", new string[] { "Count", "NormalThreadID", "PriorityThreadID" });
			AutoQueuePerformance.Update("Count", Name, 0);
			countAppPerformanceCounter = AutoQueuePerformance.GetAppPerformanceCounter("Count", Name);
		}

		private void SetNormalThreadID()
		{
			// Does nothing while Enabled is false.
			if (Enabled)
            {
				AutoQueuePerformance.Update("NormalThreadID", Name, Thread.CurrentThread.ManagedThreadId);
            }
        }
		
		private void SetPriorityThreadID()
		{
            if (Enabled)
            {
                AutoQueuePerformance.Update("PriorityThreadID", Name, Thread.CurrentThread.ManagedThreadId);
            }
        }
		
		private void UpdateCount()
		{
			if (Enabled)
			{
				if(countAppPerformanceCounter != null)
				{
					// Publishes the normal plus priority queue lengths.
					countAppPerformanceCounter.DataValue = this.TotalCount;
				}
			}
		}
		
		public AutoQueue(string name, QueueUseCount eQueueUseCount, ThreadUseCount eThreadUseCount)
		{
			Build(name, eQueueUseCount, eThreadUseCount);
		}

		private void Build(string name, QueueUseCount eQueueUseCount, ThreadUseCount eThreadUseCount)
		{
            m_Name = name;			
			m_QueueUseCount = eQueueUseCount;
			
			// One queue forces one thread, whatever eThreadUseCount says.
			if(m_QueueUseCount == QueueUseCount.One)
			{
				m_ThreadUseCount = ThreadUseCount.One;
			}
			else
			{
				m_ThreadUseCount = eThreadUseCount;
			}	
			// The queues are built first, and the thread layout created next is chosen by the same
			// queue count.
			InitializeQueue();
			InitializeThread();
		}
		
		internal bool m_IsDisposed = false;
		public bool IsDisposed
		{
			get
			{
				return m_IsDisposed;
			}
			set
			{
				m_IsDisposed = value;	
			}
		}
		
		public void Dispose()
		{
			if(!m_IsDisposed)
			{
				// The flag is set before freeing, so a second Dispose does nothing.
				m_IsDisposed = true;
				FreeAutoQueue();
			}
		}
		
		private DataFlowEvent m_DataFlowEvent;
		
		public DataFlowEvent RegisterEvent { get { return m_DataFlowEvent; } set { m_DataFlowEvent = value; } }
		
		private int m_ReadPriorityCount = 1;
		/// <summary>
		/// Values of zero or below are ignored and the previous setting stays. Only the
		/// single-thread, two-queue loop reads this, taking at most this many priority items per
		/// pass.
		/// </summary>
		public int ReadPriorityCount { get { return m_ReadPriorityCount; } set { if(value > 0) m_ReadPriorityCount = value;  } }
		
		private int m_ReadNormalCount = 1;		
		/// <summary>
		/// Same rule as ReadPriorityCount, applied to normal items in the shared loop.
		/// </summary>
		public int ReadNormalCount { get { return m_ReadNormalCount; } set { if(value > 0) m_ReadNormalCount = value;  } }
		
		private int m_CallBackTime = 1;
		public int CallBackTime { get { return m_CallBackTime; } set { if(value > 0) m_CallBackTime = value;  } }

		private string m_Name;
		public string Name {get{return m_Name;} set{m_Name=value;}}
		
		/// <summary>
		/// Called from Build; calling it again replaces the queues with empty ones.
		/// </summary>
		public void InitializeQueue()
		{
			if(m_QueueUseCount == QueueUseCount.One)
			{
				// Queue.Synchronized makes single calls atomic; the code still locks the wrapper
				// wherever a count check and a dequeue must happen together.
				m_NormalQueue = Queue.Synchronized(new Queue());
			}
			else
			{
                m_NormalQueue = Queue.Synchronized(new Queue());
                m_PriorityQueue = Queue.Synchronized(new Queue());
			}
		}

		//Clear All Queue
		public void Clean()
		{
			if(m_NormalQueue != null)
			{
				// Locks the same wrapper object that Add and the workers lock.
				lock(m_NormalQueue)
				{
					m_NormalQueue.Clear();
				}
			}
			if(m_PriorityQueue != null)
			{
				lock(m_PriorityQueue)
				{
					m_PriorityQueue.Clear();
				}
			}
		}
		
		public void FreeAutoQueue()
		{
            if (m_ThreadUseCount == ThreadUseCount.One)
            {
                m_QueueAutoResetNormal.Reset();
            }
            else
            {
                m_QueueAutoResetNormal.Reset();
                m_QueueAutoResetPriority.Reset();
            }
			Clean();
			m_DataFlowEvent = null;
			ThreadFactory.Instance.FreeThread(m_ThreadNormal); 
			// m_ThreadPriority is assigned only when two queues use two threads.
			ThreadFactory.Instance.FreeThread(m_ThreadPriority);
		}

		private void InitializeThread()
		{
			if(m_QueueUseCount == QueueUseCount.One)
			{
				InitializeNormalThread();
			}
			else
			{
				InitializeBothThread();
			}
		}

		private void InitializeBothThread()
		{
			// With two queues, ThreadUseCount.One runs ProcessBothQueue on the normal thread,
			// while Two gives each queue its own loop.
			if(m_ThreadUseCount == ThreadUseCount.One)
			{
                ThreadStart ts = new ThreadStart(ProcessBothQueue);
                m_ThreadNormal = ThreadFactory.Instance.GetNewThread(ts, ("AQN" + m_Name));
                if (m_ThreadNormal != null)
				{
					m_ThreadNormal.Priority = ThreadPriority.Normal;
				}
			}
			else
			{
                ThreadStart ts1 = new ThreadStart(ProcessNormalQueue);
                m_ThreadNormal = ThreadFactory.Instance.GetNewThread(ts1, ("AQN" + m_Name));
				if (m_ThreadNormal != null)
				{
					m_ThreadNormal.Priority = ThreadPriority.Normal;
				}
                ThreadStart ts2 = new ThreadStart(ProcessPriorityQueue);
                m_ThreadPriority = ThreadFactory.Instance.GetNewThread(ts2, ("AQP" + m_Name));
			}
		}

		private void InitializeNormalThread()
		{
			ThreadStart ts = new ThreadStart(ProcessNormalQueue);
            m_ThreadNormal = ThreadFactory.Instance.GetNewThread(ts, ("AQN" + m_Name));
			if (m_ThreadNormal != null)
			{
				m_ThreadNormal.Priority = ThreadPriority.Normal;
			}
		}

		private void StartNormalThread()
		{
			// The IsAlive check lets StartThread be called again while the thread is running.
			if(!m_ThreadNormal.IsAlive)
			{
				m_ThreadNormal.Start();
			}
		}
		
		public void StartThread()
		{
			if(m_ThreadUseCount == ThreadUseCount.One)
			{
				StartNormalThread();
			}
			else
			{
				StartNormalThread();
				if(!m_ThreadPriority.IsAlive)
				{
					m_ThreadPriority.Start();
				}
			}
		}
		
		private void PauseNormalThread()
		{
			if(m_ThreadNormal.ThreadState == ThreadState.Running)
			{
			}			
		}
		
		public void PauseThread()
		{
			if(m_ThreadUseCount == ThreadUseCount.One)
			{
				PauseNormalThread();
			}
			else
			{
				PauseNormalThread();
			}
		}

        /// <summary>
        /// Returns false when no handler is registered; the loops ignore the result.
        /// </summary>
        private bool RaiseEvent(PRIORITY ePRIORITY, object obj)
        {
            if (this.m_DataFlowEvent != null)
            {
                return m_DataFlowEvent(this, ePRIORITY, obj);
            }

            return false;
        }

		public int TotalCount
		{
			get
			{
				// The priority count is 0 when there is no priority queue, so in the one-queue
				// layout this equals NormalQueueCount.
				return this.NormalQueueCount + this.PriorityQueueCount;
			}
		}

		public int NormalQueueCount
		{
			get
			{
                if (m_NormalQueue != null)
                {
                    return m_NormalQueue.Count;
                }
                else
                {
                    return 0;
                }
			}
		}

        public int PriorityQueueCount
        {
            get
            {
                if (m_PriorityQueue != null)
                {
                    return m_PriorityQueue.Count;
                }
                else
                {
                    return 0;
                }
            }
        }
		
		private void ProcessBothQueue()
		{
			int loop;
			int breakCount = 0;
			object obj = null;
			
			while(true)
			{
                // Waits only when both queues are empty; otherwise it keeps cycling until both
                // drain.
                if (this.m_NormalQueue.Count == 0 && this.m_PriorityQueue.Count == 0)
                {
                    this.m_QueueAutoResetNormal.Wait();
                    // Reset happens right after waking. A later Add sets the event again, and
                    // items added before the reset are still found by the count checks.
                    this.m_QueueAutoResetNormal.Reset();
                }
                
				breakCount = 0;
				// Example: with ReadPriorityCount 2, ReadNormalCount 1, five priority items and
				// three normal items, each pass takes two HIGH then one NORMAL, so priority items
				// drain faster while normal ones still progress.
				loop = Math.Min(m_ReadPriorityCount, m_PriorityQueue.Count);
				for(; breakCount < loop; breakCount++)
				{
                    try
                    {
                        lock (m_PriorityQueue)
                        {
                            // Checked again under the lock because loop was computed from a count
                            // read before locking.
                            if (m_PriorityQueue.Count > 0)
                            {
                                obj = m_PriorityQueue.Dequeue();
                            }
                        }
						if(obj != null)
						{
							RaiseEvent(PRIORITY.HIGH, obj);
							// Cleared so a later pass that dequeues nothing does not raise the
							// same object again.
							obj = null;
						}
					}
					catch(Exception ex) 
					{ 
						Console.WriteLine(OMSException.Format(ex)); 
					}
				}
			
				breakCount = 0;
				loop = Math.Min(m_ReadNormalCount, m_NormalQueue.Count);
				for(; breakCount < loop; breakCount++)
				{
                    try
                    {
                        lock (m_NormalQueue)
                        {
                            if (m_NormalQueue.Count > 0)
                            {
                                obj = m_NormalQueue.Dequeue();
                            }
                        }
						if(obj != null)
						{
							RaiseEvent(PRIORITY.NORMAL, obj);
							obj = null;
						}
					}
					catch(Exception ex) 
					{ 
						Console.WriteLine(OMSException.Format(ex)); 
					}
				}
			}
		}

		private void ProcessNormalQueue()
		{
			object tempProcessData;
			while(true)
			{
				// Sleeps until Add signals, then drains the whole queue before waiting again.
				m_QueueAutoResetNormal.Wait();
				m_QueueAutoResetNormal.Reset();
				while(m_NormalQueue.Count > 0)
				{
					try
					{
						tempProcessData = null;
						lock(m_NormalQueue)
						{
							tempProcessData = m_NormalQueue.Dequeue();
						}
						// An exception during dispatch is written to the console and draining
						// continues with the next item; the failed item is not requeued.
						m_DataFlowEvent(this, (PRIORITY.NORMAL), tempProcessData);
					}
					catch(Exception ex) 
					{ 
						Console.WriteLine(OMSException.Format(ex)); 
					}
				}
			}
		}

		private void ProcessPriorityQueue()
		{
			object tempProcessData;
			while(true)
			{
				m_QueueAutoResetPriority.Wait();
				m_QueueAutoResetPriority.Reset();
				while(m_PriorityQueue.Count > 0)
				{
					try
					{
						tempProcessData = null;
						lock(m_PriorityQueue)
						{
							tempProcessData = m_PriorityQueue.Dequeue();
						}
						m_DataFlowEvent(this, (PRIORITY.HIGH), tempProcessData);
					}
					catch(Exception ex) 
					{ 
						Console.WriteLine(OMSException.Format(ex)); 
					}
				}
			}
		}

		public void Add(object obj, PRIORITY ePRIORITY)
		{
			// Null objects are dropped, so nothing null is ever queued.
			if(obj == null)
			{	
				return;
			}
			try
			{
				// HIGH goes to the priority queue where there is one. Only a second thread waits on
				// the priority event; one thread for both queues waits on the normal one.
				System.Collections.Queue queue = (ePRIORITY == PRIORITY.HIGH && m_PriorityQueue != null) ? m_PriorityQueue : m_NormalQueue;
				lock(queue)
				{
					queue.Enqueue(obj);
				}
				if(queue == m_PriorityQueue && m_ThreadUseCount == ThreadUseCount.Two)
				{
					m_QueueAutoResetPriority.Set();
				}
				else
				{
					m_QueueAutoResetNormal.Set();
				}
			}
			catch(Exception ex) 
			{  
				// Failures are written to the console rather than thrown to the caller.
				Console.WriteLine(OMSException.Format(ex)); 
			}
		}

		public static AutoQueue NewAutoQueue(string name, QueueUseCount eQueueUseCount, ThreadUseCount eThreadUseCount)
		{
            return new AutoQueue(name, eQueueUseCount, eThreadUseCount);
		}

		public System.Threading.ThreadPriority NormalQueueThreadPriority
		{
			set
			{
				if (m_ThreadNormal != null)
				{
					// Set-only property; it has no effect when no normal thread was obtained.
					m_ThreadNormal.Priority = value;
				}
			}
		}
	}
}
