/*
 * Defers trace writes onto a background queue: LazyWrite packs a TraceLog and message into a
 * LogTracer and adds it at NORMAL priority to the "Lazy" queue from AutoQueueHolder.
 * ProcessLazyQueue, the queue's RegisterEvent handler, unpacks each item and writes it with the
 * time of processing, so the logged time is when the queue handles the item, not when LazyWrite
 * was called. The static Instance is built at type initialisation, and Dispose detaches the
 * handler and disposes the queue.
 */
using System;
/// <summary>
/// Summary description for LazyLogWriter
/// </summary>
namespace FIX.Common
{
    

    /* Class to encapsulate message string and tracelog */
    class LogTracer
    {
        string msgString;
        TraceLog trace;
        public string MsgString
        {
            get { return msgString; }
        }
        public TraceLog Trace
        {
            get { return trace; }
        }
        internal LogTracer(TraceLog traceLog, string msg)
        {
            trace = traceLog;
            msgString = msg;
        }
    }

    public class LazyLogWriter : IDisposable
    {
        /* Singleton instance of LazyLogWriter */
        public static LazyLogWriter Instance = new LazyLogWriter();

        AutoQueue lazyQueue;
        private bool m_IsDisposed = false;
        public bool IsDisposed
        {
            get { return m_IsDisposed; }
        }
        public LazyLogWriter()
        {
            // The queue is requested with one user and one thread, by the AutoQueue enumeration
            // names.
            lazyQueue = AutoQueueHolder.Instance.Get("Lazy", AutoQueue.QueueUseCount.One, AutoQueue.ThreadUseCount.One);
            // The handler is attached before StartThread is called.
            lazyQueue.RegisterEvent += ProcessLazyQueue;
            lazyQueue.StartThread();
        }
        public void Dispose()
        {
            m_IsDisposed = true;
            // Detaching before disposing the queue stops this writer being called for items
            // handled after disposal.
            lazyQueue.RegisterEvent -= ProcessLazyQueue;
            lazyQueue.Dispose();
        }
        /*tracelog write method*/
        private bool ProcessLazyQueue(object sender, PRIORITY ePriorityData, object obj)
        {
            try
            {
                // Any item that is not a LogTracer fails this cast and is treated like a write
                // failure below.
                LogTracer t = (LogTracer)obj;
                // DateTime.Now is taken here on the processing side, so queued messages are
                // stamped late by however long they waited.
                t.Trace.WriteLog(DateTime.Now, t.MsgString);
            }
            catch (Exception e)
            {
                // Failures go to the console only, and the handler reports them by returning
                // false.
                System.Console.WriteLine(e.Message);
                return false;
            }
            return true;
        }

        public void LazyWrite(TraceLog traceLog, string message)
        {
            // The wrapper carries both the target log and the text, so one queue serves every
            // TraceLog.
            LogTracer l = new LogTracer(traceLog, message);
            lazyQueue.Add(l, PRIORITY.NORMAL);
        }
    }
}
