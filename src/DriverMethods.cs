/*
 * Static helpers that append timestamped debug lines to log files in the working directory.
 * Initialize opens the byte log, the message-number file and the variance file for appending, and
 * each write method then writes one line and flushes it.
 */
using System;
using System.IO;

namespace FIX.Common
{
	public class DriverMethods
	{
        /// <summary>
        /// Computed once when the type is first used, so the ddMMyyyy date in each name stays fixed
        /// for the life of the process.
        /// </summary>
        public static String LOG_MSGNO_FILENAME = "MessageNo_"+DateTime.Now.ToString("ddMMyyyy")+".txt";
		public static String LOG_MSGBYTE_FILENAME = "MessageBytes_"+DateTime.Now.ToString("ddMMyyyy")+".txt";
        public static String LOG_VARIANCE_FILENAME = "VarianceInfo_" + DateTime.Now.ToString("ddMMyyyy") + ".txt";
		public static TextWriter tw = null;
		public static TextWriter twMessageNo = null;
        public static TextWriter twVariance = null;
        public static StreamWriter SWErrors;
        
        public static void Initialize()
        {
            // FileShare.ReadWrite lets other handles read and write these files while they stay
            // open.
            FileStream fsError = new FileStream("BYTES.Log", FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
		    tw = new StreamWriter(fsError);
            FileStream fs = new FileStream(LOG_MSGNO_FILENAME, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
		    twMessageNo = new StreamWriter(fs);
            FileStream fsvariance = new FileStream(LOG_VARIANCE_FILENAME, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
		    twVariance = new StreamWriter(fsvariance);
        }

		/*
		 * This Method will write the coming messages with the hashcode in the file called "BYTES.LOG"
		 * And it will be used for the debugging
		 * If it bytes is null or empty then just return.
		 */ 
		public static void WriteBytes(byte[] bytes, int hashCode, String errorString)
		{
			// Any exception inside, including one caused by a null errorString, is caught and
			// ignored.
			try
			{
				// Null or empty input writes nothing.
				if(bytes == null || bytes.Length == 0)
				{
					return;	
				}
				
				String theBytes = hashCode.ToString()+Environment.NewLine;
				foreach(byte bt in bytes)
				{
				    theBytes += bt;
					theBytes += ",";
				}
				// Example: hashCode 42, bytes {1, 2} and errorString "bad" give "<time>:::bad:42",
				// then a new line holding "1,2,". An empty errorString adds no colon.
				if(errorString.Length > 0)
				{
					errorString += ":";
				}
				// Opens the byte log here when Initialize has not run.
				if(tw == null)
				{
					FileStream fs = new FileStream("BYTES.Log", FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
					tw = new StreamWriter(fs);
				}
				tw.WriteLine(DateTime.Now.ToString()+":::"+errorString+theBytes);
				tw.Flush();				
			}
			catch(Exception )
			{
			}
		}

        public static void WriteBytes(byte[] bytes, int hashCode)
        {
            WriteBytes(bytes, hashCode,"");
        }

		/*This method write the information in the messageNo file
		 */ 
		public static void WriteNoMessagesFile(String MessageString)
		{
			// Requires Initialize to have run first, since this method does not open the file
			// itself as WriteBytes does.
			twMessageNo.WriteLine(DateTime.Now.ToString()+":"+DateTime.Now.Millisecond.ToString()+":::"+MessageString);
			twMessageNo.Flush();
		}
        public static void WriteErrors(String MessageString)
		{
            // Initialize does not open SWErrors, so a caller must assign it first.
            SWErrors.WriteLine(MessageString);
            SWErrors.Flush();
		}

        public static void WriteVarianceFile(String MessageString)
        {
            twVariance.WriteLine(DateTime.Now.ToString() + "," + MessageString);
            twVariance.Flush();
        }
    }
}
