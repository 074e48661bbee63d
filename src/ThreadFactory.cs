/*
 * Creates background threads and records each one in a dictionary store, keyed by a generated
 * name, so they can be listed, freed one by one or aborted together. GetNewThread builds and
 * registers an unstarted thread. FreeThread unregisters a thread and aborts it if it is running.
 * Dispose sets the disposed flag and aborts every stored thread that is still alive. A shared
 * static Instance exists, but the public constructor also allows separate factories, each with its
 * own store.
 */
using System;
using System.Threading;
using System.Diagnostics;

namespace FIX.Common
{
    /// <summary>
    /// Summary description for ThreadFactory.
    /// </summary>
    public class ThreadFactory : IDisposable  
    {
        public static ThreadFactory Instance = new ThreadFactory();

        private IStoreDict m_StoreThread;
        private bool m_IsDisposed = false;
        #region Constructor

        /// <summary>
        /// Creats a ThreadFactory Object
        /// </summary>
        public ThreadFactory()
        {
            // Passing typeof(Thread) matters because FreeAll and GetThreadDetails cast the result
            // of GetItemList to Thread[].
            m_StoreThread = StoreFactory.CreateDictStore("ThreadFactory", true, typeof(Thread));
        }

        #endregion

        #region Properties
        public bool IsDisposed
        {
            get { return m_IsDisposed; }
            set { m_IsDisposed = value; }
        }

        #endregion

        #region Methods

        public void Dispose()
        {
            // Aborted threads are not removed from the store, so GetThreadDetails still lists them
            // after Dispose.
            IsDisposed=true;
            FreeAll();
        }

        private void FreeAll()
        {
            Thread[] objThreads = (Thread[]) m_StoreThread.GetItemList();
            foreach(Thread t in objThreads)
            {
                // A thread that was never started is not alive and is skipped.
                if(t.IsAlive) 
                {
                    t.Abort();
                }
            }
        }

        /// <summary>
        /// Frees the given Thread
        /// </summary>
        /// <param name="thread"></param>
        public void FreeThread(Thread thread)
        {
            try
            {
                if(thread==null)
                {
                    return;
                }
                // Locking the store keeps the Contains check and the Remove together against other
                // FreeThread calls.
                lock(m_StoreThread)
                {
                    if(m_StoreThread.Contains(thread.Name))
                    {
                        m_StoreThread.Remove(thread.Name);
                    }
                }

                // If a thread frees itself, Abort raises ThreadAbortException here. The catch logs
                // it, and the runtime raises it again when the catch ends.
                if(thread.IsAlive) 
                {
                    thread.Abort();
                }

            }
            catch( ThreadAbortException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Gives a New Thread Object
        /// </summary>
        /// <param name="threadstart"></param>
        /// <returns></returns>
        public Thread GetNewThread(ThreadStart threadstart, string threadname)
        {
            if(threadname==null || threadstart==null)
            {
                return null;
            }
            Thread objThread = new Thread(threadstart);
            objThread.IsBackground = true;
            // Appending the hash code keeps threads created with the same threadname apart, e.g.
            // "Reader" becomes "Reader_12345". FreeThread uses this Name as the store key.
            string name = threadname + "_" + objThread.GetHashCode().ToString();
            objThread.Name=name;

             // If the name is already stored, the thread is still returned but is not tracked.
             if(!m_StoreThread.Contains(name))
             {
                 m_StoreThread.Add(name,objThread);
             }
            return objThread;
        }

        /// <summary>
        /// Returns the Details of All Threads in the ThreadFactory as an array of strings
        /// </summary>
        /// <returns>String array containing thread details</returns>
        public string[] GetThreadDetails()
        {
            Thread[] arrThreads = (Thread[]) m_StoreThread.GetItemList();
            string[] ThreadStatus = new string[arrThreads.Length];
            for(int i=0;i<arrThreads.Length;i++)
            {
                // i is the position in the array from GetItemList, giving entries such as
                // "Thread0: Reader_12345_Running".
                ThreadStatus[i]="Thread"+i+": "+arrThreads[i].Name+"_"+arrThreads[i].ThreadState.ToString();
            }
            return ThreadStatus;
       }
        #endregion
    }
}
