/*
 * Event data for UI channel messages, carrying a display string or a status string array, an
 * optional object, a timestamp and an AppendTime flag. Most New overloads stamp DateTime.Now; one
 * takes the timestamp from the caller.
 */
using System;
using System.Data.SqlClient;
using System.Runtime.Remoting.Messaging;
using System.Messaging;

namespace FIX.Common
{
	public class UIChannelEventArgs : EventArgs
	{
		private string m_DisplayString;
		private string[] m_DisplayString1;
		private object m_MessageObject;
		private DateTime m_TimeStamp;
		/// <summary>
		/// Stays true unless a constructor that takes appendTime says otherwise.
		/// </summary>
		private bool m_AppendTime = true;

		public UIChannelEventArgs(string displayString, DateTime timeStamp)
		{
			m_DisplayString = displayString;
			m_TimeStamp = timeStamp;
		}

		public UIChannelEventArgs(object obj,string displayString, DateTime timeStamp)
		{
			m_MessageObject = obj;
			m_DisplayString = displayString;
			m_TimeStamp = timeStamp;
		}
		public UIChannelEventArgs(object obj,string displayString, DateTime timeStamp, bool appendTime)
		{
			m_MessageObject = obj;
			m_DisplayString = displayString;
			m_TimeStamp = timeStamp;
			m_AppendTime = appendTime;
		}

		public UIChannelEventArgs(string displayString, DateTime timeStamp, bool appendTime)
		{
			m_DisplayString = displayString;
			m_TimeStamp = timeStamp;
			m_AppendTime = appendTime;
		}
		/// <summary>
		/// Leaves the display string and object null and the timestamp at default(DateTime).
		/// </summary>
		public UIChannelEventArgs(string[] displayString)
		{
			m_DisplayString1 = displayString;
		}

		public bool AppendTime
		{
			get { return m_AppendTime; }
			set { m_AppendTime = value; }
		}

		public string DisplayString
		{
			get{return m_DisplayString;}
		}
		/// <summary>
		/// Holds the array given to the status constructor; it is null for all other constructors.
		/// </summary>
		public string[] DisplayString1
		{
			get{return m_DisplayString1;}
		}

		public object MessageObject
		{
			get { return m_MessageObject; }
		}

		public DateTime TimeStamp
		{
			get { return m_TimeStamp; }
		}

		public static UIChannelEventArgs New(object obj, string displayString)
		{
			// The timestamp is taken when the args are created, not when the UI shows them.
			return new UIChannelEventArgs(obj,displayString, DateTime.Now);
		}

		public static UIChannelEventArgs New(string displayString, DateTime timeStamp)
		{
			return new UIChannelEventArgs(displayString, timeStamp);
		}

		public static UIChannelEventArgs New(string displayString)
		{
			return new UIChannelEventArgs(displayString, DateTime.Now);
		}
		public static UIChannelEventArgs New(object obj, string displayString, bool appendTime)
		{
			return new UIChannelEventArgs(obj,displayString, DateTime.Now, appendTime);
		}

		public static UIChannelEventArgs New(string displayString, bool appendTime)
		{
			return new UIChannelEventArgs(displayString, DateTime.Now, appendTime);
		}

		/// <summary>
		/// Internal, so only code in this assembly, such as UIChannel.SendStatus, builds status
		/// args.
		/// </summary>
		internal static UIChannelEventArgs New(string[] displayString)
		{
            return new UIChannelEventArgs(displayString);
		}
	}
}
