/*
 * Keeps one AutoQueue per name in a locked store and returns the same queue every time that name
 * is requested. Names are wrapped in AutoQueueKey, whose hash and equality both come from the name
 * string, so two keys built from the same name find the same entry. A static Instance is created
 * when the holder class is first used. Dispose disposes every queue and drops the store, after
 * which Get and GetAutoQueueDetails can no longer be called.
 */
using System;
using System.Collections;
using System.Xml.Serialization;

namespace FIX.Common
{
    [Serializable]
    class AutoQueueKey : TheKey
    {
        string m_QueueKey;
        int m_UniqueKey;

        AutoQueueKey(string name)
        {
            m_QueueKey = name;
        }

        public string QueueKey
        {
            get
            {
                return m_QueueKey;
            }
        }
        public int UniqueKey
        {
            get
            {
                // 0 marks a value not yet computed. A name whose hash is 0 is simply hashed again
                // on each call.
                if (m_UniqueKey == 0)
                {
                    m_UniqueKey = m_QueueKey.GetHashCode();
                }
                return m_UniqueKey;
            }
        }

        public override object GetUniqueID()
        {
            return UniqueKey;
        }

        public override int GetHashCode()
        {
            return UniqueKey;
        }


        public override bool Equals(object obj)
        {
            AutoQueueKey other = (AutoQueueKey)obj;

            // Compares names ordinally, which matches the name-based hash code.
            return m_QueueKey == other.m_QueueKey;

        }

        public override string ToString()
        {
            return string.Format("{0}", m_QueueKey);
        }

        public static AutoQueueKey NewKey(string name)
        {
            return new AutoQueueKey(name);
        }



    }

    public class AutoQueueHolder : IDisposable
    {
        IStoreDict queueHolder;
        bool m_IsDisposed = false;
        public AutoQueueHolder()
        {
            queueHolder = StoreFactory.CreateHashStore("QueueHolder", true, typeof(AutoQueue));
        }

        public bool IsDisposed
        {
            get
            {
                return m_IsDisposed;
            }
        }

        public void Dispose()
        {
            m_IsDisposed = true;
            // The cast to AutoQueue[] relies on the store building its item list with the
            // AutoQueue element type given in the constructor.
            AutoQueue[] queues = (AutoQueue[])queueHolder.GetItemList();
            foreach (AutoQueue queue in queues)
            {
                queue.Dispose();
            }
            queueHolder.Clear();
            queueHolder = null;
        }

        public AutoQueue Get(string name, AutoQueue.QueueUseCount eQueueUseCount, AutoQueue.ThreadUseCount eThreadUseCount)
        {

            AutoQueueKey mkey = AutoQueueKey.NewKey(name);

            // For an existing name the two use-count arguments are ignored, and the queue created
            // first is returned unchanged.
            lock (queueHolder)
            {
                if (queueHolder.Contains(mkey))
                {
                    Console.WriteLine("The Queue is fetched more than once.");
                    return (AutoQueue)queueHolder[mkey];
                }
                else
                {
                    AutoQueue aq = AutoQueue.NewAutoQueue(name, eQueueUseCount, eThreadUseCount);
                    queueHolder.Add(mkey, aq);
                    return (AutoQueue)queueHolder[mkey];
                }
            }
        }

        public static AutoQueueHolder Instance = new AutoQueueHolder();

        public string[] GetAutoQueueDetails()
        {
            AutoQueue[] queues = (AutoQueue[])queueHolder.GetItemList();
            string[] result = new string[queues.Length];
            for (int loop = 0; loop < queues.Length; loop++)
            {
                // Example: at index 0, a queue named Orders holding 5 normal and 2 priority items
                // gives "AutoQ0: Orders_5:2". Index order follows the store, not the order in
                // which queues were created.
                result[loop] = "AutoQ" + loop.ToString() + ": " + queues[loop].Name + "_" + queues[loop].NormalQueueCount.ToString() + ":" + queues[loop].PriorityQueueCount.ToString();
                Console.WriteLine(result[loop]);
            }
            return result;
        }
    }
}
