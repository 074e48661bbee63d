/*
 * Appends text lines to a log file through a TextWriterTraceListener, mostly via the shared
 * Instance. Setting LogFileName opens the file, and every write before that is silently dropped.
 * WriteLog and WriteTimeLog flush after each line, while BufferLog only queues lines until
 * FlushLog is called. Dispose closes the listener and flags the object, which stops the flushing
 * writers.
 */
using System;
using System.Text;
using System.Data.Common;
using System.IO;
using System.Diagnostics;
using Microsoft.Win32;

namespace FIX.Common
{
	public class TraceLog:IDisposable
	{		
		private TraceListener m_TraceListener;
		private bool m_IsDisposed;
		private string m_FileName=string.Empty;
        /// <summary>
        /// Starts with no file, so nothing is written until LogFileName is set.
        /// </summary>
        public static TraceLog Instance=new TraceLog();
        
        public TraceLog()
		{
		}
		public bool IsDisposed 
		{
			get
			{
				return m_IsDisposed;
			}
			set
			{
				m_IsDisposed=value;
			}
		}
		public void Dispose() 
		{
			IsDisposed=true;
			if (m_TraceListener != null)
				m_TraceListener.Dispose();
		}
        public string LogFileName
        {
            get
            {
                return m_FileName;
            }

            set
            {
                // Null or blank names are ignored, leaving the current file and listener as they
                // were.
                if (value != null && value.Trim().Length != 0)
                {
                    m_FileName = value;
                        // If opening fails, the name is reset to empty but any earlier listener
                        // stays open.
                        if(!InitializeComponent())
                        {
                            m_FileName=string.Empty;
                        }
                }
            }
        }

		private bool InitializeComponent() 
		{
            try
            {
                string directoryName = Path.GetDirectoryName(LogFileName);
                if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                {
                    Directory.CreateDirectory(directoryName);
                }
                FileStream fsLogFileName = new FileStream(LogFileName, FileMode.Append, FileAccess.Write, FileShare.Read);
                if (m_TraceListener != null)
                    m_TraceListener.Dispose();
                m_TraceListener = new TextWriterTraceListener(fsLogFileName);
                return true;
            }
            catch
            {
                return false;
            }
		}
        
		public void WriteLog(string stringlog) 
	{
            if (m_TraceListener == null)
                return;
            if (this.IsDisposed)
                return;
            m_TraceListener.WriteLine(stringlog);
            m_TraceListener.Flush();
		}
        public void BufferLog(string stringlog)
        {
            if (m_TraceListener == null)
                return;
            // Unlike WriteLog, this skips the disposed check and the flush.
            m_TraceListener.WriteLine(stringlog);
        }
        public void FlushLog()
        {
            if (m_TraceListener != null)
            {
                m_TraceListener.Flush();
            }
        }
        public void WriteLog(DateTime datetime, string stringlog)
        {
            try
            {
                if (m_TraceListener == null)
                    return;
                if (this.LogFileName.Length == 0)
                    return;
                if (this.IsDisposed)
                    return;
                StringBuilder sb = new StringBuilder();
                {
                    // For example, 14:05:09.042 followed by " : " and the text.
                    sb.Append(datetime.ToString("HH:mm:ss.fff"));
                    sb.Append(" : ");
                    sb.Append(stringlog);
                    m_TraceListener.WriteLine(sb.ToString());
                    m_TraceListener.Flush();
                }
            }
            catch (Exception ex)
            {
                // Write errors go to the console instead of reaching the caller.
                Console.WriteLine(ex.Message);
            }
        }
        public void WriteTimeLog(string stringlog)
        {
            try
            {
                if (m_TraceListener == null)
                    return;
                if (this.IsDisposed)
                    return;
                DateTime datetime=DateTime.Now;
                StringBuilder sb = new StringBuilder();
                {
                    sb.Append(datetime.ToString("HH:mm:ss.fff"));
                    sb.Append(" : ");
                    sb.Append(stringlog);					
                    m_TraceListener.WriteLine(sb.ToString());
                    m_TraceListener.Flush();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
	}
}
