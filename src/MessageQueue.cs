/*
 * Declares a callback that receives raw bytes, plus codes for System.Messaging queue locations and
 * for create, delete or purge actions.
 */
using System.Messaging;
using FIX.Common ;

namespace FIX.Common
{
	public delegate void MessageQueueDataReceived(byte[] data) ;

	public enum MSMQ_LOCATION 
	{ 
		LOCAL_PUBLIC = 1, 
		LOCAL_PRIVATE = 2, 
		REMOTE_PUBLIC = 3,
		REMOTE_PRIVATE = 4, 
		UNKNOWN = 5 
	};

	public enum MSMQ_ACTION 
	{ 
		CREATE = 1,
		DELETE = 2,
		PURGE = 3
	} ;
 
}
