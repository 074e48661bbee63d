/*
 * Exercises MSMQChannel against real private queues on the local machine, giving each test a fresh
 * queue path so runs do not collide. The tests cover the create, send, peek, read, purge and
 * delete lifecycle, delivery to a listening channel across a stop and restart, exactly-once
 * delivery among three competing listeners, and the error result of sending to a queue that was
 * never created. Listener callbacks feed thread-safe collections, so the test thread waits with a
 * timeout instead of polling.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Messaging;
using Xunit;

namespace FIX.Common.Tests
{
    public class MSMQChannelTests
    {
        static string NewQueuePath()
        {
            // The "." host and private$ prefix name a private queue on this machine; the GUID in
            // "N" format adds 32 hex digits without hyphens, so each call yields an unused queue
            // name.
            return @".\private$\fix_" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void ChannelCreatesSendsReadsPurgesAndDeletes()
        {
            // Requires the loaded System.Messaging assembly to carry an empty public key token;
            // otherwise the test fails before any queue is touched.
            Assert.Empty(typeof(MessageQueue).Assembly.GetName().GetPublicKeyToken());
            MSMQChannel channel = new MSMQChannel(new MSMQChannelKey(NewQueuePath()));
            Assert.True(channel.Execute(MSMQ_ACTION.CREATE));
            // A second CREATE on an existing queue reports false instead of succeeding again.
            Assert.False(channel.Execute(MSMQ_ACTION.CREATE));
            Assert.True(channel.IsReadable.Success);
            Assert.True(channel.IsWriteable.Success);

            Assert.True(channel.Send(new byte[] { 4, 5 }, "label").Success);
            Assert.True(channel.Send(new byte[] { 1, 2, 3 }).Success);
            Assert.Equal(2, channel.Count);
            // The unlabeled message, sent second, is what Peek and Read return first; Peek leaves
            // both messages queued, as the unchanged count shows.
            Assert.Equal(new byte[] { 1, 2, 3 }, (byte[])channel.Peek().Obj);
            Assert.Equal(2, channel.Count);
            Assert.Equal(new byte[] { 1, 2, 3 }, channel.Read());
            Message message = channel.ReadQueue();
            Assert.Equal("label", message.Label);
            // Asking for up to 10 bytes returns exactly the two that were sent, so the body holds
            // just the raw payload.
            Assert.Equal(new byte[] { 4, 5 }, new BinaryReader(message.BodyStream).ReadBytes(10));
            Assert.Equal(0, channel.Count);

            channel.Send(new byte[] { 6 });
            Assert.True(channel.Execute(MSMQ_ACTION.PURGE));
            Assert.Equal(0, channel.Count);
            Assert.True(channel.Execute(MSMQ_ACTION.DELETE));
            // Deleting an already deleted queue reports false, and afterwards the channel no
            // longer reads as readable.
            Assert.False(channel.Execute(MSMQ_ACTION.DELETE));
            Assert.False(channel.IsReadable.Success);
            channel.Dispose();
            Assert.True(channel.IsDisposed);
        }

        [Fact]
        public void ListeningChannelReceivesWhatAnotherSent()
        {
            string path = NewQueuePath();
            MSMQChannel listener = new MSMQChannel(new MSMQChannelKey(path));
            listener.Execute(MSMQ_ACTION.CREATE);
            BlockingCollection<byte[]> received = new BlockingCollection<byte[]>();
            listener.OnDataReceived += data => received.Add(data);
            Assert.True(listener.StartListening().Success);

            MSMQChannel sender = new MSMQChannel(new MSMQChannelKey(path));
            sender.Send(new byte[] { 9, 8, 7 });
            byte[] got;
            Assert.True(received.TryTake(out got, 10000));
            Assert.Equal(new byte[] { 9, 8, 7 }, got);

            // After StopListening the message stays in the queue (count 1) instead of reaching the
            // handler, and restarting picks up that backlog.
            listener.StopListening();
            sender.Send(new byte[] { 1 });
            Assert.False(received.TryTake(out got, 300));
            Assert.Equal(1, sender.Count);
            Assert.True(listener.StartListening().Success);
            Assert.True(received.TryTake(out got, 10000));
            Assert.Equal(new byte[] { 1 }, got);
            listener.Free();
            sender.Execute(MSMQ_ACTION.DELETE);
            sender.Free();
        }

        [Fact]
        public void CompetingListenersReceiveEachMessageOnce()
        {
            string path = NewQueuePath();
            MSMQChannel sender = new MSMQChannel(new MSMQChannelKey(path));
            sender.Execute(MSMQ_ACTION.CREATE);
            ConcurrentBag<int> received = new ConcurrentBag<int>();
            MSMQChannel[] listeners = new MSMQChannel[3];
            for (int i = 0; i < listeners.Length; i++)
            {
                listeners[i] = new MSMQChannel(new MSMQChannelKey(path));
                // Payloads are 4-byte Int32 encodings, so each listener decodes the index that was
                // sent.
                listeners[i].OnDataReceived += data => received.Add(BitConverter.ToInt32(data, 0));
                listeners[i].StartListening();
            }
            for (int i = 0; i < 300; i++)
            {
                sender.Send(BitConverter.GetBytes(i));
            }
            // Waits up to 20 s for every message to arrive and the queue to drain; the short sleep
            // that follows lets any duplicate delivery show up before the check.
            System.Threading.SpinWait.SpinUntil(() => received.Count >= 300 && sender.Count == 0, 20000);
            System.Threading.Thread.Sleep(200);
            foreach (MSMQChannel listener in listeners)
            {
                listener.Free();
            }
            sender.Execute(MSMQ_ACTION.DELETE);
            // Sorting the received indexes and comparing them with 0..299 fails on a lost message
            // and on a duplicate, because either changes the sequence.
            Assert.Equal(Enumerable.Range(0, 300), received.OrderBy(i => i));
        }

        [Fact]
        public void SendToAMissingQueueFails()
        {
            MSMQChannel channel = new MSMQChannel(new MSMQChannelKey(NewQueuePath()));
            IOperationResult result = channel.Send(new byte[] { 1 });
            Assert.False(result.Success);
            // The failed send carries MSMQ's QueueNotFound code and a readable message rather than
            // throwing.
            Assert.Equal((int)MessageQueueErrorCode.QueueNotFound, result.ErrorCode);
            Assert.Contains("does not exist", result.ErrorMsg);
            Assert.False(channel.Peek().Success);
        }
    }
}
