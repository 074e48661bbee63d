/*
 * Samples process statistics on a background thread and appends them as comma-separated rows to a
 * log file. The constructor writes a header row with five fixed columns plus one column per
 * message queue name, and each row the thread writes later gives its values in that same order. No
 * sampling happens until Start runs, and Stop ends the thread.
 */
using System;
using System.Diagnostics;
using System.Messaging;
using System.Text;
using System.Threading;
using FIX.Common;

namespace FIX.Common
{
    public class AppStatisticsLogger
    {
        private int m_Interval;
        /// <summary>
        /// May be null, in which case neither the header nor the rows get queue columns.
        /// </summary>
        private string[] m_MessageQueues;
        private Thread m_thread;
        private AutoResetEvent m_ResetEvent;

        private LazyWriter m_logWriter;
        /// <summary>
        /// One builder serves the header and every row, and it is emptied after each write so no
        /// text carries into the next line.
        /// </summary>
        private StringBuilder m_logString;

        private PerformanceMonitor m_appMonitor;
        private string m_applicationName;

        public AppStatisticsLogger(string logFileName,  int Interval, string[] messageQueues)
        {
            this.m_Interval = Interval;
            this.m_MessageQueues = messageQueues;
            // The current process name is the instance each PerformanceMonitor query is made for.
            this.m_applicationName = Process.GetCurrentProcess().ProcessName;
            
            this.m_appMonitor = new PerformanceMonitor();
            this.m_logWriter = new LazyWriter( logFileName );

            this.m_logString = new StringBuilder();
            this.m_logString.Append("Private Bytes, ");
            this.m_logString.Append("CPU Usage, ");
            this.m_logString.Append("No.Of Threads, ");
            this.m_logString.Append("NP Pool, ");
            this.m_logString.Append("% Time In GC, ");
            if (this.m_MessageQueues != null)
            {
                foreach (string queueName in this.m_MessageQueues)
                {
                    this.m_logString.Append(queueName);
                    this.m_logString.Append(",");
                }                
            }
            // Header example with queues "A" and "B": "Private Bytes, CPU Usage, No.Of Threads, NP
            // Pool, % Time In GC, A,B,".
            this.m_logWriter.Write(this.m_logString.ToString());
            this.m_logString.Remove(0, this.m_logString.Length);
        }

        public void Start()
        {
            // The event is created before the thread starts because the loop waits on it from its
            // first pass.
            this.m_ResetEvent = new AutoResetEvent(false);
            this.m_thread = new Thread(new ThreadStart(LogWriteMethod));
            this.m_thread.Start();
        }

        public void Stop()
        {
            if (this.m_thread != null)
            {
                this.m_thread.Abort();
            }
        }

        private void LogWriteMethod()
        {
            while ( true )
            {
                // Nothing in this class signals the event, so each wait lasts m_Interval
                // milliseconds, and that sets the sampling period.
                this.m_ResetEvent.WaitOne(this.m_Interval, false);

                this.m_logString.Append(this.m_appMonitor.GetPrivateBytes(this.m_applicationName));
                this.m_logString.Append(", ");
                this.m_logString.Append(this.m_appMonitor.GetProcessorTime(this.m_applicationName));
                this.m_logString.Append(", ");
                this.m_logString.Append(this.m_appMonitor.GetThreadCount(this.m_applicationName));
                this.m_logString.Append(", ");
                this.m_logString.Append(this.m_appMonitor.GetPoolNonPagedBytes(this.m_applicationName));
                this.m_logString.Append(", ");
                this.m_logString.Append(this.m_appMonitor.GetPercentageTimeInGC(this.m_applicationName));
                this.m_logString.Append(", ");
                if (this.m_MessageQueues != null)
                {
                    foreach (string queueName in this.m_MessageQueues)
                    {
                        // One message count per queue, in the order the header named them.
                        this.m_logString.Append(this.m_appMonitor.GetMessageCount(queueName));
                        this.m_logString.Append(",");
                    }
                }
                this.m_logWriter.Write(this.m_logString.ToString());
                this.m_logString.Remove(0, this.m_logString.Length);
            }
        }
    }
}
