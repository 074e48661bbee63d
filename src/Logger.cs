/*
 * Writes log lines to a file from a background queue. Callers enqueue strings or LogHolder
 * objects, and a single low-priority AutoQueue thread hands each one to Notify. Notify buffers the
 * lines in a TraceLog and flushes them in batches. Dispose waits until the lines queued before it
 * are buffered, then stops the queue before the final flush.
 */
using System;
using System.IO;

namespace FIX.Common
{
	/// <summary>
	/// Some objects expliclitly request things not to be traced. These objects can usee Do not trace types to attach the data they want to log with.
	/// </summary>
	public class LogHolder
	{
		private String m_Log;
		public String Log
		{
			set 
			{
				m_Log = value;
			}
			get
			{
				return m_Log;
			}
		}

		public LogHolder()
		{
		}

		public LogHolder(String log)
		{
			m_Log = log;
		}

		public override string ToString()
		{
			return m_Log;
		}
	}


	/// <summary>
	/// Logs data lazily in a file.
	/// Uses a file with Name as Name parameter.
	/// </summary>
	public class LazyWriter
	{
		TraceLog TraceLogger = new TraceLog();
		AutoQueue LazyQueue;
		private int m_BufferCount = 0;

		public LazyWriter(String filename)
		{
			TraceLogger.LogFileName = filename;
			if (TraceLogger.LogFileName.Trim().Length == 0)
			{
				throw (new Exception("Could not open log file."));
			}
			LazyQueue = new AutoQueue("LazyQueue (" + System.IO.Path.GetFileName(filename) + ")", AutoQueue.QueueUseCount.One,AutoQueue.ThreadUseCount.One);
			// Called directly, before Notify is registered and before the thread starts, so the
			// separator line is written on the constructor's thread.
			Notify(this, PRIORITY.NORMAL, new LogHolder("----------"));
			LazyQueue.RegisterEvent += new DataFlowEvent(Notify);
			LazyQueue.NormalQueueThreadPriority = System.Threading.ThreadPriority.Lowest;
			LazyQueue.StartThread();
		}
		
		public void Write(String log)
		{
			LogHolder logHolder = new LogHolder(log);
			LazyQueue.Add(logHolder, PRIORITY.NORMAL);
		}

		public void Write(LogHolder logHolder)
		{
			LazyQueue.Add(logHolder, PRIORITY.NORMAL);
		}

		private bool Notify(Object sender, PRIORITY priority, Object toWrite)
		{
			// The marker Dispose queues after the last line: every line before it is buffered.
			if (toWrite is System.Threading.ManualResetEventSlim)
			{
				((System.Threading.ManualResetEventSlim) toWrite).Set();
				return true;
			}
			LogHolder logHolder = (LogHolder) toWrite;
			TraceLogger.BufferLog(logHolder.ToString());
			m_BufferCount++;
			if (LazyQueue.TotalCount == 0)
			{
				TraceLogger.FlushLog();
				m_BufferCount = 0;
			}
			else if(m_BufferCount > 10)
			{
				TraceLogger.FlushLog();
				m_BufferCount = 0;
			}
			
			return true;
		}
        public void Dispose()
        {
            if (!LazyQueue.IsDisposed)
            {
                System.Threading.ManualResetEventSlim queuedLinesBuffered = new System.Threading.ManualResetEventSlim(false);
                LazyQueue.Add(queuedLinesBuffered, PRIORITY.NORMAL);
                queuedLinesBuffered.Wait();
            }
            LazyQueue.FreeAutoQueue();
            LazyQueue.Clean();
            LazyQueue.Dispose();
            // The flush runs after the queue calls, so lines Notify buffered but never flushed are
            // written before the logger is disposed.
            TraceLogger.FlushLog();
            TraceLogger.Dispose();
        }
	}
}
