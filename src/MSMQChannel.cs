/*
 * Wraps one System.Messaging queue for sending and receiving raw byte arrays. A channel is built
 * from an MSMQChannelKey holding the queue path; when asked to create, it rewrites the path to the
 * local machine and makes the queue if it does not exist. Send and Read move bytes through the
 * message body stream, while Peek and the IsReadable and IsWriteable checks report through
 * IOperationResult. StartListening runs a background thread that receives messages in a loop and
 * raises OnDataReceived with each body. Dispose and Free hand the thread back to ThreadFactory and
 * close the queue.
 */
using System;
using System.Threading;
using System.Messaging;
using System.IO.MemoryMappedFiles;
using System.IO;
using System.Net;

namespace FIX.Common
{
    /// <summary>
    /// Summary description for MSMQChannelKey.
    /// </summary>
    public class MSMQChannelKey : TheKey
    {
        private string m_MSMQChannelKey;

        public MSMQChannelKey(string sKey)
        {
            m_MSMQChannelKey = sKey;
        }
        public string Path
        {
            get { return m_MSMQChannelKey; }
        }
        /// <summary>
        /// The ID is the path's string hash, so two keys for the same path give equal IDs.
        /// </summary>
        public override object GetUniqueID()
        {
            return m_MSMQChannelKey.GetHashCode();
        }
        public override string ToString()
        {
            return (string.Format("{0}", m_MSMQChannelKey));
        }
    }
    /// <summary>
    /// Summary description for MSMQChannel.
    /// </summary>
    public class MSMQChannel : IDisposable
    {
        private System.Threading.Thread m_Thread;
        private System.Messaging.MessageQueue m_MessageQueue;
        /// <summary>
        /// Set only by the constructors: true makes MSMQMain rewrite the path to the local machine
        /// and create the queue.
        /// </summary>
        bool IsLocal = false;
        private string m_QueuePath;
        public event MessageQueueDataReceived OnDataReceived;
        private bool m_IsDisposed = false;
        private MSMQChannelKey m_MSMQChannelKey;
        private IMessageFormatter m_IMessageFormatter = new BinaryMessageFormatter();
        private Object m_LockObject = new Object();
        /// <summary>
        /// Body length of the last message taken by Read, kept between calls.
        /// </summary>
        int length;
        private int m_ReadSleepTime = 10;
        private int m_NoDataSleepTime = 20;

        /// <summary>
        /// flagCreate true builds a local queue path and creates the queue if it is missing; unlike
        /// the other constructor, this one leaves the process-wide connection cache setting alone.
        /// </summary>
        public MSMQChannel(MSMQChannelKey key, bool flagCreate)
        {
            IsLocal = flagCreate;
            MSMQMain(key);
        }
        public MSMQChannel(MSMQChannelKey key)
        {
            try
            {
                IsLocal = false;
                MSMQMain(key);
                // EnableConnectionCache is static on MessageQueue, so turning it off here affects
                // every queue in the process, not only this channel.
                System.Messaging.MessageQueue.EnableConnectionCache = false;
                m_MessageQueue.Formatter = m_IMessageFormatter;
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        /// <summary>
        /// Order matters: the key is rewritten before m_QueuePath is taken from it, and Create runs
        /// against that path before the MessageQueue object is pointed at it. Argument and MSMQ
        /// failures are rethrown as OMSException with the message prefixed.
        /// </summary>
        private void MSMQMain(MSMQChannelKey key)
        {
            try
            {
                if (IsLocal == true)
                {
                    key = this.GetMSMQChannelKey(key.Path);
                }

                this.m_MSMQChannelKey = key;
                this.m_QueuePath = key.Path;
                if (this.m_MessageQueue == null)
                {
                    this.m_MessageQueue = new MessageQueue();
                    m_MessageQueue.Formatter = m_IMessageFormatter;
                }


                if (IsLocal)
                {
                    this.Create();
                }
                this.m_MessageQueue.Path = m_QueuePath;
            }
            catch (ArgumentException e)
            {
                m_MessageQueue.Close();
                m_MessageQueue = null;
                throw new OMSException("Argument Failure :" + e.Message);
            }
            catch (MessageQueueException e)
            {
                m_MessageQueue.Close();
                m_MessageQueue = null;
                throw new OMSException("MSMQ Failure :" + e.Message);
            }

        }
        /// <summary>
        /// Decides whether a format-name path points at this machine. Example: for
        /// "FormatName:DIRECT=TCP:srv1\q" the part after '=' is "TCP:srv1\q". It has a ':', so the
        /// host srv1, between ':' and the first backslash, is resolved and its first address is
        /// compared with every address of the local host. A path with no '=' or more than one, or
        /// with no ':' after it, counts as local.
        /// </summary>
        private bool IsLocalMSMQ(string msmqName)
        {
            string strChannelPath = msmqName;
            string[] parts = strChannelPath.Split('=');

            if (parts.Length == 2)
            {
                msmqName = parts[1];
                int ipAddrStartInd = msmqName.IndexOf(":");
                if (ipAddrStartInd == -1)
                {
                    return true;
                }

                int ipAddrEndInd = msmqName.IndexOf("\\");

                string IPAddress = GetIPAddress(msmqName,
                    ipAddrStartInd, ipAddrEndInd - ipAddrStartInd);

                if (Dns.GetHostEntry(IPAddress).AddressList.Length > 0)
                {
                    IPAddress ipaddress = Dns.GetHostEntry(IPAddress).AddressList[0];

                    IPHostEntry iphostentry = Dns.GetHostEntry(Dns.GetHostName());

                    foreach (IPAddress x in iphostentry.AddressList)
                    {
                        if (x.Equals(ipaddress))
                            return true;
                    }
                }
            }
            else
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The third argument is used as a length: Substring(startIndex, endIndex) is taken, then
        /// only what follows its first ':' is kept. With "TCP:srv1\q", the arguments 3 and 5 give
        /// ":srv1" and then "srv1".
        /// </summary>
        public string GetIPAddress(string channelPath, int startIndex, int endIndex)
        {
            string remainingChannelPath = channelPath.Substring(startIndex, endIndex);
            return remainingChannelPath.Substring(remainingChannelPath.IndexOf(":") + 1);
        }
        /// <summary>
        /// Keeps everything from the first backslash on and prefixes '.', the local machine, so
        /// "srv1\private$\orders" becomes ".\private$\orders". A path with no backslash makes
        /// Substring throw.
        /// </summary>
        private string GetChannelPath(string path)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(@"." + path.Substring(path.IndexOf(@"\")));

            return (sb.ToString());
        }
        private MSMQChannelKey GetMSMQChannelKey(string path)
        {
            return new MSMQChannelKey(GetChannelPath(path));
        }
        public bool IsDisposed
        {
            get { return m_IsDisposed; }
            set { m_IsDisposed = value; }
        }
        public void Dispose()
        {
            IsDisposed = true;
            Free();
        }
        public TheKey Key
        {
            get
            {
                return m_MSMQChannelKey;
            }
        }
        /// <summary>
        /// With no underlying queue the result is success, not failure; Peek and StartListening
        /// check m_MessageQueue for null before reading this.
        /// </summary>
        public IOperationResult IsReadable
        {
            get
            {
                IOperationResult result = new OperationResult(true);
                if (this.m_MessageQueue != null)
                {
                    try
                    {
                        result.Success = m_MessageQueue.CanRead;
                        return result;
                    }
                    catch (MessageQueueException exc)
                    {
                        result.Success = false;
                        result.ErrorCode = (int)exc.ErrorCode;
                        result.ErrorMsg = exc.Message;
                        return result;
                    }
                }
                else
                {
                    return result;
                }
            }
        }

        /// <summary>
        /// Same rules as IsReadable, using CanWrite.
        /// </summary>
        public IOperationResult IsWriteable
        {
            get
            {
                IOperationResult result = new OperationResult(true);
                if (this.m_MessageQueue != null)
                {
                    try
                    {
                        result.Success = m_MessageQueue.CanWrite;
                        return result;
                    }
                    catch (MessageQueueException exc)
                    {
                        result.Success = false;
                        result.ErrorCode = (int)exc.ErrorCode;
                        result.ErrorMsg = exc.Message;
                        return result;
                    }
                }
                else
                {
                    return result;
                }
            }
        }
        /// <summary>
        /// Creates the thread at most once under m_LockObject, so concurrent starts do not make two
        /// threads. It is a background thread, so it does not keep the process alive; if
        /// ThreadFactory gives null, the channel has no listener.
        /// </summary>
        private void InitializeThread()
        {
            bool lockTaken = false;
            try
            {
                Monitor.Enter(this.m_LockObject, ref lockTaken);

                if (this.m_Thread == null)
                {
                    ThreadStart ts = new ThreadStart(this.ProcessThread);
                    this.m_Thread = ThreadFactory.Instance.GetNewThread(ts,
                        (this.Key.ToString() + "-ChannelThread"));
                    if (this.m_Thread != null)
                    {
                        this.m_Thread.Priority = ThreadPriority.Normal;
                        m_Thread.IsBackground = true;
                    }
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(this.m_LockObject);
                }

            }
        }
        private void StartThread()
        {
            this.InitializeThread();
            // IsAlive guards against starting a running thread, since Thread.Start throws on a
            // second call.
            if (this.m_Thread != null && !this.m_Thread.IsAlive)
            {
                this.m_Thread.Start();
            }
            return;
        }
        /// <summary>
        /// Clearing m_Thread lets the next StartListening ask ThreadFactory for a new thread.
        /// </summary>
        private void SuspendThread()
        {
            if (this.m_Thread != null)
            {
                ThreadFactory.Instance.FreeThread(this.m_Thread);
                this.m_Thread = null;
            }
        }
        /// <summary>
        /// The thread is handed back only while ThreadFactory is not disposed. Closing the queue
        /// also drops the key, so Key returns null afterwards.
        /// </summary>
        public void Free()
        {
            if (this.m_Thread != null && !ThreadFactory.Instance.IsDisposed)
            {
                ThreadFactory.Instance.FreeThread(this.m_Thread);
            }
            if (this.m_MessageQueue != null)
            {
                this.m_MessageQueue.Close();
                this.m_MessageQueue.Dispose();
                this.m_MessageQueue = null;
                this.m_MSMQChannelKey = null;
                
            }
        }


        /// <summary>
        /// Returns false without creating when the path is null, when the queue already exists or
        /// when the existence check itself throws; only a failure of the create step is rethrown.
        /// </summary>
        private bool Create()
        {
            if (m_QueuePath == null)
                return false;

            try
            {
                if (System.Messaging.MessageQueue.Exists(m_QueuePath))
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Remote check for MSMQ Exists Fail." + ex.Message);
                return false;
            }
            try
            {
                using (MessageQueue message_queue = MessageQueue.Create(m_QueuePath))
                {
                    // Others may send, peek, receive and purge; deleting the queue and changing its
                    // permissions stay with its owner, and anonymous callers may only send.
                    message_queue.SetPermissions("EveryOne", MessageQueueAccessRights.GenericRead | MessageQueueAccessRights.GenericWrite, AccessControlEntryType.Allow);
                    message_queue.SetPermissions("ANONYMOUS LOGON", MessageQueueAccessRights.WriteMessage, AccessControlEntryType.Allow);
                    // The new queue is purged before this handle is closed; the channel's own
                    // MessageQueue is pointed at the path afterwards by MSMQMain.
                    message_queue.Purge();
                    message_queue.Close();
                }
                return true;
            }
            catch (MessageQueueException ex)
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Returns false if no queue exists at the path; a failed delete is logged and rethrown.
        /// </summary>
        private bool Delete()
        {
            if (!MessageQueue.Exists(m_QueuePath))
            {
                return false;
            }

            try
            {

                MessageQueue.Delete(m_QueuePath);
                return true;
            }
            catch (MessageQueueException e)
            {
                Console.WriteLine(e.Message);
                throw e;
            }
        }

        private bool Purge()
        {
            try
            {
                if (this.m_MessageQueue == null)
                    return false;

                // DenySharedReceive gives this MessageQueue object exclusive receive access from
                // now on, not only for the purge.
                this.m_MessageQueue.DenySharedReceive = true;
                this.m_MessageQueue.Purge();
                return true;
            }
            catch (MessageQueueException e)
            {
                Exception exc = new Exception("QueueName : " + this.Key.ToString(), e);
                throw exc;
            }
        }

        /// <summary>
        /// GetAllMessages copies every message in the queue without removing any, so the cost grows
        /// with the queue length.
        /// </summary>
        public int Count
        {
            get
            {
                return m_MessageQueue.GetAllMessages().Length;
            }
        }
        /// <summary>
        /// Any action other than the three handled returns false.
        /// </summary>
        public bool Execute(MSMQ_ACTION action)
        {
            bool result = false;
            switch (action)
            {
                case MSMQ_ACTION.CREATE:
                    result = this.Create();
                    break;

                case MSMQ_ACTION.DELETE:
                    result = this.Delete();
                    break;

                case MSMQ_ACTION.PURGE:
                    result = this.Purge();
                    break;
            }
            return result;
        }

        /// <summary>
        /// Recoverable makes MSMQ store the message on disk so it survives a restart; every message
        /// goes at High priority with an empty label and no sender ID. Only a MessageQueueException
        /// is turned into a failed result.
        /// </summary>
        public IOperationResult Send(byte[] rawdata)
        {
            IOperationResult Result = new OperationResult(true);
            try
            {
                System.Messaging.Message message = new System.Messaging.Message();
                message.Formatter = this.m_IMessageFormatter;
                message.Recoverable = true;
                message.Priority = MessagePriority.High;
                message.Label = "";
                message.AttachSenderId = false;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream(rawdata))
                {
                    message.BodyStream = stream;
                    m_MessageQueue.Send(message);
                    Result.Success = true;
                }
            }
            catch (MessageQueueException e)
            {
                Result.Success = false;
                Result.ErrorCode = (int)e.ErrorCode;
                Result.ErrorMsg = e.Message;
                return Result;
            }

            return Result;
        }
	    /// <summary>
	    /// Unlike the other Send, this one sets a label and leaves priority and recoverability at
	    /// their defaults.
	    /// </summary>
	    public IOperationResult Send(byte[] rawdata,string PacketLabel)
        {
            IOperationResult Result = new OperationResult(true);
            try
            {
                System.Messaging.Message message = new System.Messaging.Message();
                message.Formatter = this.m_IMessageFormatter;
                message.Label = PacketLabel;
                message.BodyStream.Write(rawdata, 0, rawdata.Length);
                m_MessageQueue.Send(message);
                Result.Success = true;
            }
            catch (MessageQueueException e)
            {
                Result.Success = false;
                Result.ErrorCode = (int)e.ErrorCode;
                Result.ErrorMsg = e.Message;
                return Result;
            }

            return Result;
        }
        /// <summary>
        /// Returns null for a missing message or an empty body, so an empty message and no message
        /// look the same to callers.
        /// </summary>
        private byte[] Message2ByteArray(System.Messaging.Message msg)
        {
            if (msg != null && msg.BodyStream != null && msg.BodyStream.Length != 0)
            {
                long MsgLength = msg.BodyStream.Length;
                byte[] buffer = new byte[MsgLength];
                msg.BodyStream.Read(buffer, 0, buffer.Length);
                return buffer;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// MessageQueue.Peek with no timeout waits until a message is present and leaves it in the
        /// queue. The result starts as failure, is replaced by IsReadable, and carries the body
        /// bytes in Obj on success.
        /// </summary>
        public IOperationResult Peek()
        {
            IOperationResult result = new OperationResult(false);
            if (m_MessageQueue == null)
                return result;
            try
            {
                result = this.IsReadable;
                if (result.Success)
                {
                    byte[] data = null;
                    System.Messaging.Message msg = m_MessageQueue.Peek();
                    data = Message2ByteArray(msg);
                    result.Obj = data;
                    result.Success = true;
                }
                return result;
            }
            catch (MessageQueueException e)
            {
                result.ErrorCode = (int)e.ErrorCode;
                result.ErrorMsg = e.Message;
                return result;
            }

        }
        /// <summary>
        /// Receive with no timeout blocks until a message arrives and removes it. On a
        /// MessageQueueException the error is printed and null is returned, which the listening
        /// loop skips.
        /// </summary>
        public byte[] Read()
        {

            try
            {
                System.Messaging.Message msg = m_MessageQueue.Receive();
                length = (int)msg.BodyStream.Length;
                byte[] buffer = new byte[length];
                msg.BodyStream.Read(buffer, 0, length);
                return buffer;
            }
            catch (MessageQueueException exp)
            {
                Console.WriteLine("ERROR IN READING MSMQ DATA: " + exp.ErrorCode + " : " + exp.Message);
                return null;
            }
        }
        public System.Messaging.Message ReadQueue()
        {
            try
            {
                return m_MessageQueue.Receive();
            }
            catch (MessageQueueException exp)
            {
                Console.WriteLine("ERROR IN READING MSMQ DATA: " + exp.ErrorCode + " : " + exp.Message);
                return null;
            }
			
        }
        /// <summary>
        /// Values of zero or less are ignored and the previous value, 10 by default, is kept;
        /// NoDataSleepTime below takes any value.
        /// </summary>
        public int ReadSleepTime
        {
            set
            {
                if (value > 0)
                {
                    m_ReadSleepTime = value;
                }
            }
        }
        public int NoDataSleepTime
        {
            set
            {
                m_NoDataSleepTime = value;
            }
        }
        /// <summary>
        /// Starts the receive thread only if the queue can be read; the IsReadable result, with its
        /// error code and message, is returned either way. A null queue gives a failed result.
        /// </summary>
        public IOperationResult StartListening()
        {
            IOperationResult result = new OperationResult(false);
            if (this.m_MessageQueue == null)
                return result;
            result = this.IsReadable;
            if (result.Success)
            {
                StartThread();
            }
            return result;
        }
        public void StopListening()
        {
            SuspendThread();
        }
        /// <summary>
        /// Loops until the thread is ended from outside. The handler is copied to a local first, so
        /// an unsubscribe between the check and the call cannot leave a null delegate. The handler
        /// runs on this thread, so a slow handler delays the next Receive.
        /// </summary>
        private void ProcessThread()
        {

            while (true)
            {
                byte[] data = Read();
                MessageQueueDataReceived onDataReceived = OnDataReceived;
                if (data != null && onDataReceived != null)
                {

                    onDataReceived(data);

                }
            }
        }
        public override string ToString()
        {
            return Key.ToString();
        }
    }
}
