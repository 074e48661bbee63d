using System.Collections;

namespace FIX.Common
{
	/// <summary>
	/// Summary description for ConnectionInfo.
	/// </summary>
	public class ConnectionInfo
	{
		/// <summary>
		/// Fragmentation and idle-client disconnection start enabled, while the bool settings below
		/// that have no initializer start false.
		/// </summary>
		private bool m_enableFragmentation = true;
		private bool m_disconnectIdleClients = true;
		private byte protocolType = 1;
		private byte driverType = 1;
		private byte sendMethod = 2;
		private byte receiveMethod = 2;
		/// <summary>
		/// Both throttling types start at -1, while the message, byte and duration limits below
		/// start with concrete values. Nothing in this class links these settings to one another.
		/// </summary>
		private short throttlingType = -1;
		private short throttlingTypeAfterLogin = -1;
		private short maxNoOfMsgsAllowed = 25;
		private long maxNoOfBytesAllowed = 20000;
		private short timeDuration = 1;
		private long termId = -1;
		private int port = 8765;
		private short compressionType = 2;
		private string ipAddress = "127.0.0.1";
		private string inQ = "serverInQ";
		private string outQ = "serverOutQ";
		
		private bool m_multiPack = true;
		/// <summary>
		/// This field has no initializer, so the time-to-live is 0 until it is set.
		/// </summary>
		private int m_multicastTimeToLive;
		/// <summary>
		/// The log path starts as an empty string rather than null, so reading LogFilePath before
		/// setting it never yields null.
		/// </summary>
		private string m_LogFilePath="";
		private bool m_logBytes=false;
		private bool m_enableBroadcasting;
		private bool throttlinglog;
        //Settig the variance values
        private long varianceAllowed;
        /// <summary>
        /// Both variance values have no initializer and start at 0.
        /// </summary>
        private long varianceTimeValue;   



		//A Static hashtable containing the user's TH-Limit properties.
		private static Hashtable m_hTUsersWithTHLimit;
        /// <summary>
        /// TCPNoDelay and ToDisconnectOnDefragError have no initializer and start false.
        /// </summary>
        private bool m_TCPNoDelay;
        private bool m_ToDisconnectOnDefragError;

		public string LogFilePath
		{
			get 
			{ 
				return m_LogFilePath; 
			}
			set
			{
				m_LogFilePath = value;
			}
		}
        public bool TCPNoDelay
        {
            get { return m_TCPNoDelay; }
            set { m_TCPNoDelay = value; }
        }
        
        public bool EnableMultiPack
		{
			get{ return m_multiPack;}
			set{m_multiPack=value;}
		}
		public bool ToLogBytes
		{
			get
			{
				return m_logBytes;
			}
			set
			{
				m_logBytes=value;
			}
		}
		public short CompressionType
		{
			get
			{
				return compressionType;
			}
			set
			{
				compressionType = value;
			}
		}
		public byte ProtocolType
		{
			get{ return protocolType;}
			set{protocolType=value;}
		}
		public int MulticastTimeToLive
		{
			get {return m_multicastTimeToLive;}
			set { m_multicastTimeToLive = value; }
		}
		public bool EnableBroadcasting
		{
			get{ return m_enableBroadcasting;}
			set{ m_enableBroadcasting = value;}
		}
		public string IPAddress
		{
			get{ return ipAddress;}
			set{ipAddress=value;}
		}
		public int Port
		{
			get{ return port;}
			set{port=value;}
		}
		public byte DriverType
		{
			get{ return driverType;}
			set{driverType=value;}
		}
		public short ThrottlingType
		{
			get{ return throttlingType;}
			set{throttlingType=value;}
		}
		public short ThrottlingTypeAfterLogin
		{
			get{ return throttlingTypeAfterLogin;}
			set{throttlingTypeAfterLogin=value;}
		}
		public short MaxNoOfMsgsAllowed
		{
			get {return maxNoOfMsgsAllowed;}
			set {maxNoOfMsgsAllowed=value;}
		}
		public long MaxNoOfBytesAllowed
		{
			get {return maxNoOfBytesAllowed;}
			set{maxNoOfBytesAllowed=value;}
		}
		public short TimeDuration
		{
			get{ return timeDuration;}
			set{timeDuration=value;}
		}
		public bool Throttlinglog
		{
			get{ return throttlinglog;}
			set{throttlinglog=value;}
		}
		public long TermId
		{
			get{ return termId;}
			set{termId=value;}
		}
		public string InQ
		{
			get {return inQ;}
			set { inQ = value;}
		}
		public string OutQ
		{
			get {return outQ;}
			set { outQ = value;}
		}
		public byte SendMethod
		{
			get {return sendMethod;}
			set{sendMethod=value;}
		}
		public byte ReceiveMethod
		{
			get {return receiveMethod;}
			set{receiveMethod = value;}
		}
		public bool EnableFragmentation
		{
			get {return m_enableFragmentation;}
			set{m_enableFragmentation = value;}
		}
		public bool DisconnectIdleClients
		{
			get { return m_disconnectIdleClients;}
			set { m_disconnectIdleClients = value; }
		}
		/// <summary>
		/// A Hashtable containing the user's TH-Limit properties.
		/// </summary>
		public static Hashtable HTUsersWithTHLimit
		{
			// The property is static, so assigning it replaces the table seen by every
			// ConnectionInfo user, not just one instance.
			get{ return m_hTUsersWithTHLimit; }
			set{ m_hTUsersWithTHLimit = value; }
		}
        public long VarianceAllowed
        {
            get { return varianceAllowed; }
            set { varianceAllowed = value; }
        }
        
        public long VarianceTimeValue
        {
            get { return varianceTimeValue; }
            set { varianceTimeValue = value; }
        }

        public bool ToDisconnectOnDefragError
        {
            get { return m_ToDisconnectOnDefragError; }
            set { m_ToDisconnectOnDefragError = value; }
        }
	}
}
