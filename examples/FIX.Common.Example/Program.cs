/*
 * Walks through three FIX.Common helpers in turn. It stores and updates two order strings in a
 * HashContainer, then pushes both through an AutoQueue whose single handler prints them and counts
 * down a CountdownEvent. Last, it writes one formatted line to a LazyWriter log in the temp folder
 * and prints that file back.
 */
using System;
using System.IO;
using System.Threading;
using FIX.Common;

namespace FIX.Common.Example
{
    class Program
    {
        static void Main()
        {
            HashContainer<int, string> orders = HashContainer<int, string>.CreateHashContainer();
            orders.Add(1001, "BUY 100 INFY @ 1520.50");
            orders.Add(1002, "SELL 50 TCS @ 3890.00");
            // Update replaces the value stored under 1002, so the line printed next and the second
            // queued item both carry 75.
            orders.Update(1002, "SELL 75 TCS @ 3890.00");
            Console.WriteLine("Order 1002: " + orders.Get(1002));

            CountdownEvent delivered = new CountdownEvent(2);
            AutoQueue queue = AutoQueue.NewAutoQueue("Example", AutoQueue.QueueUseCount.One, AutoQueue.ThreadUseCount.One);
            queue.RegisterEvent += delegate (object sender, PRIORITY priority, object obj)
            {
                Console.WriteLine("Delivered from AutoQueue: " + obj);
                delivered.Signal();
                return true;
            };
            queue.StartThread();
            queue.Add(orders.Get(1001), PRIORITY.NORMAL);
            queue.Add(orders.Get(1002), PRIORITY.NORMAL);
            // Waits at most five seconds for the two handler calls; on timeout it carries on and
            // disposes the queue anyway.
            delivered.Wait(5000);
            queue.Dispose();

            string logFile = Path.Combine(Path.GetTempPath(), "FIX.Common.Example.log");
            File.Delete(logFile);
            LazyWriter log = new LazyWriter(logFile);
            log.Write(Methods.GetFormattedStringForLogging("orders sent: " + orders.Get().Length));
            // Dispose writes the queued line before it closes the log.
            log.Dispose();
            Console.WriteLine("Log " + logFile + ":");
            Console.Write(File.ReadAllText(logFile));
        }
    }
}
