/*
 * Covers the threading and output helpers: AutoQueue in its one- or two-queue and one- or
 * two-thread forms, the typed AutoQueue<T>, AutoQueueHolder and ThreadFactory. It also covers the
 * lazy file writers and TraceLog, DriverMethods' log files, UIChannel publishing, the lock
 * wrappers and StopWatchInterface. Asynchronous delivery is observed through blocking collections
 * or files with bounded waits, so a hang turns into a failed assertion. Tests that change
 * process-wide state (current directory, UIChannel.Instance.Publish) restore it in finally blocks.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using Xunit;

namespace FIX.Common.Tests
{
    public class QueueTests
    {
        [Theory]
        [InlineData(AutoQueue.QueueUseCount.One, AutoQueue.ThreadUseCount.One)]
        [InlineData(AutoQueue.QueueUseCount.Two, AutoQueue.ThreadUseCount.One)]
        [InlineData(AutoQueue.QueueUseCount.Two, AutoQueue.ThreadUseCount.Two)]
        public void AutoQueueDeliversInOrderUntilFreed(AutoQueue.QueueUseCount queues, AutoQueue.ThreadUseCount threads)
        {
            AutoQueue queue = AutoQueue.NewAutoQueue("AQ" + queues + threads, queues, threads);
            BlockingCollection<object> received = new BlockingCollection<object>();
            BlockingCollection<object> urgent = new BlockingCollection<object>();
            // High-priority items go to a separate collection, so the test can tell which queue
            // delivered them; returning true reports the item handled.
            queue.RegisterEvent += (sender, priority, obj) => { (priority == PRIORITY.HIGH ? urgent : received).Add(obj); return true; };
            // Before StartThread items only accumulate: the null is ignored, so the count is 1,
            // and Clean drops it undelivered.
            queue.Add("dropped", PRIORITY.NORMAL);
            queue.Add(null, PRIORITY.NORMAL);
            Assert.Equal(1, queue.TotalCount);
            queue.Clean();
            Assert.Equal(0, queue.TotalCount);

            queue.StartThread();
            for (int i = 0; i < 5; i++)
            {
                queue.Add(i, PRIORITY.NORMAL);
            }
            for (int i = 0; i < 5; i++)
            {
                object obj;
                // Items must arrive in insertion order 0..4, whatever the queue and thread counts.
                Assert.True(received.TryTake(out obj, 10000));
                Assert.Equal(i, obj);
            }
            // Two queues deliver HIGH from the priority queue; one queue takes it as any other.
            queue.Add("first", PRIORITY.HIGH);
            object first;
            Assert.True((queues == AutoQueue.QueueUseCount.Two ? urgent : received).TryTake(out first, 10000));
            Assert.Equal("first", first);

            queue.Dispose();
            Assert.True(queue.IsDisposed);
            // After Dispose no thread named after the queue remains registered with the shared
            // ThreadFactory, and a later Add reaches no handler within 300 ms.
            Assert.DoesNotContain(ThreadFactory.Instance.GetThreadDetails(), d => d.Contains(queue.Name + "_"));
            queue.Add("late", PRIORITY.NORMAL);
            object late;
            Assert.False(received.TryTake(out late, 300));
        }

        [Fact]
        public void TypedAutoQueueRaisesEachItemAfterStart()
        {
            AutoQueue<string> queue = new AutoQueue<string>("typed");
            BlockingCollection<string> received = new BlockingCollection<string>();
            queue.RaiseEventEnqueue += (sender, data) => received.Add(data);
            // An item added before Start is held and raised once Start runs, ahead of items added
            // later.
            Assert.True(queue.Add("a"));
            queue.Start();
            queue.Add("b");
            string item;
            Assert.True(received.TryTake(out item, 10000));
            Assert.Equal("a", item);
            Assert.True(received.TryTake(out item, 10000));
            Assert.Equal("b", item);
        }

        [Fact]
        public void AutoQueueHolderKeepsOneQueueAName()
        {
            AutoQueueHolder holder = new AutoQueueHolder();
            AutoQueue first = holder.Get("Orders", AutoQueue.QueueUseCount.One, AutoQueue.ThreadUseCount.One);
            // A second Get for the same name returns the existing queue and ignores the different
            // counts requested.
            Assert.Same(first, holder.Get("Orders", AutoQueue.QueueUseCount.Two, AutoQueue.ThreadUseCount.Two));
            first.Add("x", PRIORITY.NORMAL);
            first.Add("y", PRIORITY.HIGH);
            // Neither item is delivered because the queue's thread never started; the details line
            // is compared verbatim.
            Assert.Equal(new[] { "AutoQ0: Orders_2:0" }, holder.GetAutoQueueDetails());
            holder.Dispose();
            // Disposing the holder also disposes the queues it holds.
            Assert.True(first.IsDisposed);
        }

        [Fact]
        public void ThreadFactoryNamesAndFreesThreads()
        {
            ThreadFactory factory = new ThreadFactory();
            // A null action or a null name yields null instead of a thread.
            Assert.Null(factory.GetNewThread(null, "none"));
            Assert.Null(factory.GetNewThread(() => { }, null));

            ManualResetEventSlim running = new ManualResetEventSlim(false);
            Thread thread = factory.GetNewThread(() => { running.Set(); Thread.Sleep(Timeout.Infinite); }, "worker");
            Assert.StartsWith("worker_", thread.Name);
            Assert.True(thread.IsBackground);
            // Before Start the detail line gives index, name, background flag and state, e.g.
            // "Thread0: worker_…_Background, Unstarted".
            Assert.Equal("Thread0: " + thread.Name + "_Background, Unstarted", Assert.Single(factory.GetThreadDetails()));
            thread.Start();
            Assert.True(running.Wait(10000));

            factory.FreeThread(thread);
            Assert.True(thread.Join(10000));
            // Freed threads leave the factory's list, and freeing null is tolerated.
            Assert.Empty(factory.GetThreadDetails());
            factory.FreeThread(null);
        }

        [Fact]
        public void LazyWriterWritesLinesToItsFile()
        {
            string path = TestFiles.NewPath("lazy.log");
            LazyWriter writer = new LazyWriter(path);
            writer.Write("first line");
            writer.Write(new LogHolder("second line"));
            string text = TestFiles.WaitFor(path, "second line");
            writer.Dispose();
            // The file opens with a separator line, then one line per write, whether a string or a
            // LogHolder; carriage returns are stripped so the check works with either line ending.
            Assert.Equal("----------\nfirst line\nsecond line\n", text.Replace("\r", ""));
            // A path of only whitespace makes the constructor throw.
            Assert.Throws<Exception>(() => new LazyWriter(" "));

            path = TestFiles.NewPath("disposed.log");
            writer = new LazyWriter(path);
            for (int i = 0; i < 100; i++)
            {
                writer.Write("line " + i);
            }
            writer.Dispose();
            // Dispose writes every queued line before returning, so the last two of the 100 are in
            // the file.
            Assert.EndsWith("line 98\nline 99\n", TestFiles.Read(path).Replace("\r", ""));
        }

        [Fact]
        public void LazyLogWriterWritesTimedLines()
        {
            string path = TestFiles.NewPath("trace.log");
            TraceLog trace = new TraceLog();
            trace.LogFileName = path;
            LazyLogWriter.Instance.LazyWrite(trace, "queued line");
            string text = TestFiles.WaitFor(path, "queued line");
            trace.Dispose();
            // A lazily written trace line is "HH:mm:ss.fff : text", and nothing else ends up in
            // the file.
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d : queued line\r?\n$", text);
        }

        [Fact]
        public void TraceLogWritesBuffersAndFlushes()
        {
            string path = TestFiles.NewPath(System.IO.Path.Combine("sub", "trace.log"));
            TraceLog trace = new TraceLog();
            // Written before LogFileName is set, this line goes nowhere; the final count of four
            // lines confirms it.
            trace.WriteLog("nowhere");
            trace.LogFileName = path;
            Assert.Equal(path, trace.LogFileName);
            trace.WriteLog("plain");
            trace.WriteTimeLog("timed");
            // The supplied time is used as given: 9:08:07 and 6 ms format as "09:08:07.006".
            trace.WriteLog(new DateTime(2024, 1, 2, 9, 8, 7, 6), "dated");
            trace.BufferLog("buffered");
            // BufferLog holds text until FlushLog; writes after Dispose are dropped, leaving
            // exactly four lines.
            Assert.DoesNotContain("buffered", TestFiles.Read(path));
            trace.FlushLog();
            trace.Dispose();
            trace.WriteLog("after dispose");
            string[] lines = TestFiles.Read(path).Replace("\r", "").TrimEnd('\n').Split('\n');
            Assert.Equal("plain", lines[0]);
            Assert.Matches(@"^\d\d:\d\d:\d\d\.\d\d\d : timed$", lines[1]);
            Assert.Equal("09:08:07.006 : dated", lines[2]);
            Assert.Equal("buffered", lines[3]);
            Assert.Equal(4, lines.Length);
        }

        [Fact]
        public void DriverMethodsWriteTheirFiles()
        {
            string folder = System.IO.Path.GetDirectoryName(TestFiles.NewPath("x"));
            string current = Environment.CurrentDirectory;
            try
            {
                // DriverMethods writes relative to the current directory, which is process-wide,
                // so it is switched to the test folder and restored in finally.
                Environment.CurrentDirectory = folder;
                DriverMethods.Initialize();
                DriverMethods.WriteBytes(new byte[] { 1, 2, 250 }, 77, "bad");
                DriverMethods.WriteBytes(new byte[0], 78);
                DriverMethods.WriteNoMessagesFile("12 messages");
                DriverMethods.WriteVarianceFile("0.5");
                // WriteErrors writes through this assigned writer, so the errors file holds just
                // the one line.
                DriverMethods.SWErrors = new System.IO.StreamWriter(System.IO.Path.Combine(folder, "errors.txt"));
                DriverMethods.WriteErrors("an error");
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            string bytes = TestFiles.Read(System.IO.Path.Combine(folder, "BYTES.Log"));
            Assert.Contains(":::bad:77" + Environment.NewLine + "1,2,250,", bytes);
            Assert.DoesNotContain("78", bytes);
            Assert.Contains(":::12 messages", TestFiles.Read(System.IO.Path.Combine(folder, DriverMethods.LOG_MSGNO_FILENAME)));
            Assert.EndsWith(",0.5" + Environment.NewLine, TestFiles.Read(System.IO.Path.Combine(folder, DriverMethods.LOG_VARIANCE_FILENAME)));
            Assert.Equal("an error" + Environment.NewLine, TestFiles.Read(System.IO.Path.Combine(folder, "errors.txt")));
        }

        /// <summary>
        /// Captures what UIChannel publishes instead of showing it, so the test can inspect each
        /// event.
        /// </summary>
        class Recorder : IUIChannel
        {
            public readonly List<UIChannelEventArgs> Sent = new List<UIChannelEventArgs>();
            public readonly List<UIChannelEventArgs> Status = new List<UIChannelEventArgs>();
            public void Send(UIChannelEventArgs e) { Sent.Add(e); }
            public void SendStatus(UIChannelEventArgs e) { Status.Add(e); }
        }

        [Fact]
        public void UIChannelSendsToPublish()
        {
            // Sends made while Publish is unset are dropped; the recorder installed next never
            // sees them.
            UIChannel.Send("dropped");
            UIChannel.SendStatus(new[] { "dropped" });
            Recorder recorder = new Recorder();
            UIChannel.Instance.Publish = recorder;
            try
            {
                UIChannel.Send("plain");
                UIChannel.Send("no time", false);
                UIChannel.Send(42, "with object");
                UIChannel.SendStatus(new[] { "s1", "s2" });
            }
            finally
            {
                // Publish belongs to the shared singleton, so it is reset here to keep the
                // recorder out of other tests.
                UIChannel.Instance.Publish = null;
            }
            Assert.Equal(new[] { "plain", "no time", "with object" }, recorder.Sent.ConvertAll(e => e.DisplayString));
            // Plain Send stamps time by default, the false overload turns it off, and the object
            // overload carries the object in MessageObject.
            Assert.True(recorder.Sent[0].AppendTime);
            Assert.False(recorder.Sent[1].AppendTime);
            Assert.Equal(42, recorder.Sent[2].MessageObject);
            Assert.Equal(new[] { "s1", "s2" }, Assert.Single(recorder.Status).DisplayString1);
        }

        [Fact]
        public void LocksMakeASecondThreadWait()
        {
            CustomLock customLock = new CustomLock();
            CustomRWLock rwLock = new CustomRWLock();
            // Each way of taking the custom lock, including ReadLock, blocks another thread's
            // plain Lock for 200 ms, and the other thread enters once the handle is disposed.
            foreach (Func<IDisposable> take in new Func<IDisposable>[] { customLock.Lock, customLock.ReadLock, customLock.WriteLock })
            {
                ManualResetEventSlim entered = new ManualResetEventSlim(false);
                Thread other;
                using (take())
                {
                    other = new Thread(() => { using (customLock.Lock()) { entered.Set(); } });
                    other.Start();
                    Assert.False(entered.Wait(200));
                }
                Assert.True(entered.Wait(10000));
                other.Join();
            }

            rwLock.AcquireReaderLock();
            Assert.True(rwLock.IsReaderLockHeld);
            Exception timeout = null;
            // While a reader holds the lock, a writer waiting 100 ms on another thread is expected
            // to fail with ApplicationException.
            Thread writer = new Thread(() => { try { rwLock.AcquireWriterLock(100); } catch (ApplicationException e) { timeout = e; } });
            writer.Start();
            writer.Join();
            Assert.NotNull(timeout);
            rwLock.ReleaseReaderLock();
            rwLock.AcquireWriterLock(1000);
            Assert.True(rwLock.IsWriterLockHeld);
            // ReleaseLock also drops the writer lock.
            rwLock.ReleaseLock();
            Assert.False(rwLock.IsWriterLockHeld);
        }

        [Fact]
        public void StopWatchMeasuresElapsedTime()
        {
            StopWatchInterface watch = StopWatchInterface.Instance;
            watch.Start();
            Thread.Sleep(20);
            watch.Stop();
            long micro = watch.MicroSecond;
            // A 20 ms sleep has to measure between 15 ms and 5 s, in microseconds.
            Assert.InRange(micro, 15000, 5000000);
            // Both readings come from the same stopped interval at different resolutions, e.g.
            // 20123 µs puts nanoseconds within 20,123,000–20,124,000.
            Assert.InRange(watch.NanoSeconds, micro * 1000, (micro + 1) * 1000);
            watch.Reset();
            Assert.Equal(0, watch.MicroSecond);
        }
    }
}
