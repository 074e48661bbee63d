/*
 * Stand-in for Microsoft Message Queuing (MSMQ), the Windows service behind System.Messaging, which
 * this machine lacks. It holds only the members FIX.Common calls, and does the queue service's work
 * on this machine alone: a queue is a folder under a root folder, named by the environment variable
 * FIX_MSMQ_ROOT (by default "msmq" in the temporary folder), and a message is a file in it, so
 * processes on this machine share a queue. The host part of a queue path (".", a machine name or a
 * FormatName with an address) is dropped, so nothing is ever sent to another machine. Messages come
 * out highest priority first, then first in, first out, each to one receiver alone. There are no
 * access lists: a queue's permissions are its folder's.
 */
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.Messaging
{
    public enum MessagePriority
    {
        Lowest = 0,
        VeryLow = 1,
        Low = 2,
        Normal = 3,
        AboveNormal = 4,
        High = 5,
        VeryHigh = 6,
        Highest = 7
    }

    [Flags]
    public enum MessageQueueAccessRights
    {
        WriteMessage = 4,
        GenericWrite = 131108,
        GenericRead = 131115
    }

    public enum AccessControlEntryType
    {
        Allow = 1
    }

    public enum MessageQueueErrorCode
    {
        QueueNotFound = -1072824317,
        QueueExists = -1072824315
    }

    public interface IMessageFormatter
    {
    }

    /// <summary>Names the binary body format; the channel writes and reads BodyStream itself.</summary>
    public class BinaryMessageFormatter : IMessageFormatter
    {
    }

    public class MessageQueueException : Exception
    {
        private readonly MessageQueueErrorCode m_ErrorCode;

        public MessageQueueException(MessageQueueErrorCode errorCode, string message)
            : base(message)
        {
            m_ErrorCode = errorCode;
        }

        public MessageQueueErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
        }
    }

    public class Message
    {
        public Message()
        {
            Priority = MessagePriority.Normal;
            Label = string.Empty;
            BodyStream = new MemoryStream();
        }

        public IMessageFormatter Formatter { get; set; }
        public bool Recoverable { get; set; }
        public MessagePriority Priority { get; set; }
        public string Label { get; set; }
        public bool AttachSenderId { get; set; }
        public Stream BodyStream { get; set; }
    }

    public class MessageQueue : IDisposable
    {
        private const int PollMilliseconds = 10;
        private static long s_Sequence;
        private static readonly int s_ProcessId = Process.GetCurrentProcess().Id;

        public MessageQueue()
        {
        }

        public MessageQueue(string path)
        {
            Path = path;
        }

        public static bool EnableConnectionCache { get; set; }

        public string Path { get; set; }
        public IMessageFormatter Formatter { get; set; }
        public bool DenySharedReceive { get; set; }

        public bool CanRead
        {
            get { return Exists(Path); }
        }

        public bool CanWrite
        {
            get { return Exists(Path); }
        }

        private static string Folder(string path)
        {
            string root = Environment.GetEnvironmentVariable("FIX_MSMQ_ROOT");
            if (string.IsNullOrEmpty(root))
            {
                root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "msmq");
            }
            string name = path.Substring(path.IndexOf('\\') + 1);
            return System.IO.Path.Combine(root, name.Replace('\\', '_').ToLowerInvariant());
        }

        private string QueueFolder()
        {
            string folder = Folder(Path);
            if (!Directory.Exists(folder))
            {
                throw new MessageQueueException(MessageQueueErrorCode.QueueNotFound, "The queue does not exist: " + Path);
            }
            return folder;
        }

        public static bool Exists(string path)
        {
            return Directory.Exists(Folder(path));
        }

        public static MessageQueue Create(string path)
        {
            if (Exists(path))
            {
                throw new MessageQueueException(MessageQueueErrorCode.QueueExists, "A queue with the same path name already exists: " + path);
            }
            Directory.CreateDirectory(Folder(path));
            return new MessageQueue(path);
        }

        public static void Delete(string path)
        {
            new MessageQueue(path).QueueFolder();
            Directory.Delete(Folder(path), true);
        }

        public void SetPermissions(string user, MessageQueueAccessRights rights, AccessControlEntryType entryType)
        {
            QueueFolder();
        }

        public void Purge()
        {
            foreach (string file in Directory.GetFiles(QueueFolder(), "*.msg"))
            {
                File.Delete(file);
            }
        }

        public void Send(Message message)
        {
            string folder = QueueFolder();
            string name = (MessagePriority.Highest - message.Priority) + "-" + DateTime.UtcNow.Ticks.ToString("D19") + "-"
                + Interlocked.Increment(ref s_Sequence).ToString("D10") + "-" + s_ProcessId;
            string temporary = System.IO.Path.Combine(folder, name + ".tmp");
            using (BinaryWriter writer = new BinaryWriter(File.Create(temporary)))
            {
                writer.Write(message.Label ?? string.Empty);
                writer.Write((int)message.Priority);
                if (message.BodyStream.CanSeek)
                {
                    message.BodyStream.Position = 0;
                }
                message.BodyStream.CopyTo(writer.BaseStream);
            }
            File.Move(temporary, System.IO.Path.Combine(folder, name + ".msg"));
        }

        private string[] MessageFiles()
        {
            string[] files = Directory.GetFiles(QueueFolder(), "*.msg");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        private static Message ReadMessage(string file)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(file)))
            {
                Message message = new Message();
                message.Label = reader.ReadString();
                message.Priority = (MessagePriority)reader.ReadInt32();
                reader.BaseStream.CopyTo(message.BodyStream);
                message.BodyStream.Position = 0;
                return message;
            }
        }

        public Message[] GetAllMessages()
        {
            Collections.Generic.List<Message> messages = new Collections.Generic.List<Message>();
            foreach (string file in MessageFiles())
            {
                try
                {
                    messages.Add(ReadMessage(file));
                }
                catch (FileNotFoundException)
                {
                    // Received by another reader meanwhile.
                }
            }
            return messages.ToArray();
        }

        /// <summary>Returns the next message and leaves it in the queue, waiting until one arrives.</summary>
        public Message Peek()
        {
            while (true)
            {
                foreach (string file in MessageFiles())
                {
                    try
                    {
                        return ReadMessage(file);
                    }
                    catch (FileNotFoundException)
                    {
                    }
                }
                Thread.Sleep(PollMilliseconds);
            }
        }

        /// <summary>Takes the next message out of the queue, waiting until one arrives.</summary>
        public Message Receive()
        {
            while (true)
            {
                foreach (string file in MessageFiles())
                {
                    // Creating the claim file with CreateNew succeeds for one reader alone, across
                    // threads and processes; the others go on to the next message.
                    string claim = file + ".claim";
                    try
                    {
                        new FileStream(claim, FileMode.CreateNew).Dispose();
                    }
                    catch (IOException)
                    {
                        continue;
                    }
                    try
                    {
                        return ReadMessage(file);
                    }
                    catch (FileNotFoundException)
                    {
                        // Received by a reader whose claim was already gone.
                    }
                    finally
                    {
                        File.Delete(file);
                        File.Delete(claim);
                    }
                }
                Thread.Sleep(PollMilliseconds);
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }
    }
}
