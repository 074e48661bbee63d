/*
 * Delivers items added from any thread to handlers of RaiseEventEnqueue, one at a time and in
 * arrival order, on a single worker thread. The constructor builds the queue and gets that thread
 * from ThreadFactory, but nothing runs until Start. Add enqueues under customLock and sets a
 * ManualResetEventSlim. The worker sleeps on that event only while the queue is empty, then
 * handles as many items as the queue held when it woke. A failing handler or enqueue is written to
 * the console and does not stop the worker.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace FIX.Common
{

    public class AutoQueue<T>
    {
        private Queue<T> m_NormalQueue;

        private Thread m_ThreadNormal;
        private CustomLock customLock;

        public event RaiseEvent<object, T> RaiseEventEnqueue;

        //name is needed to name the thread
        private string m_Name;
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        // Signals the processing thread that items were added
        ManualResetEventSlim m_QueueAutoResetNormal = new ManualResetEventSlim(false);

        public AutoQueue(string name)
        {
            m_Name = name;
            InitializeQueue();
            InitializeThread();
            customLock = new CustomLock();
        }

        public void InitializeQueue()
        {
            m_NormalQueue = new Queue<T>();
        }

        private void InitializeThread()
        {
            ThreadStart processQueueNormal = new ThreadStart(ProcessNormalQueue);
            // The thread is named AQN plus the queue name, e.g. AQNOrders for a queue named
            // Orders.
            m_ThreadNormal = ThreadFactory.Instance.GetNewThread(processQueueNormal, "AQN" + m_Name);
            if (m_ThreadNormal != null)
            {
                m_ThreadNormal.Priority = ThreadPriority.Normal;
            }

        }

        private void ProcessNormalQueue()
        {
            int i = 0;
            int countQueue;

            T item;

            item = default(T);

            while (true)
            {
                if (m_NormalQueue.Count == 0)
                {
                    // Reset right after Wait means a Set arriving in between is lost, but its item
                    // is still in the queue and is found by the Count check on the next pass, so
                    // no item is stranded.
                    m_QueueAutoResetNormal.Wait();
                    m_QueueAutoResetNormal.Reset();
                }

                i = 0;
                // Only the items present now are taken; ones added during this pass are handled on
                // the next pass.
                countQueue = m_NormalQueue.Count;
                while (i < countQueue) // all the current items
                {
                    i++;
                    try
                    {
                        using (customLock.Lock())
                        {
                            if (m_NormalQueue.Count > 0)
                            {
                                item = m_NormalQueue.Dequeue();
                            }
                        }


                        // The handler runs outside the lock, so Add is not blocked while it works.
                        if (RaiseEventEnqueue != null)
                        {
                            RaiseEventEnqueue(this, item);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine(OMSException.Format(ex));
                    }
                }
            }
        }

        public bool Add(T obj)
        {
            bool flag = false;

            try
            {
                using (customLock.Lock())
                {
                    m_NormalQueue.Enqueue(obj);
                    flag = true;
                }

                m_QueueAutoResetNormal.Set();
            }
            catch (Exception ex)
            {
                Console.WriteLine(OMSException.Format(ex));
            }

            return flag;
        }

        public void Start()
        {
            if (!m_ThreadNormal.IsAlive)
            {
                m_ThreadNormal.Start();
            }
        }
    }
}
