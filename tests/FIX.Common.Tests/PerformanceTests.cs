/*
 * Checks PerformanceMonitor, AppPerformance and AppStatisticsLogger against values the test can
 * confirm independently. These are Linux /proc/meminfo for memory totals, the current process's
 * own counter instance for CPU and thread readings, and custom counter categories under unique
 * names. Unknown instances are expected to read as zero. The statistics logger is checked for its
 * column layout and for its worker thread ending after Stop.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace FIX.Common.Tests
{
    public class PerformanceTests
    {
        static double MemInfo(string field)
        {
            // Picks the line whose key matches exactly, e.g. "MemTotal:   16318480 kB", then
            // splits on runs of spaces so token 1 is the number, 16318480 (kB).
            string line = File.ReadAllLines("/proc/meminfo").First(l => l.StartsWith(field + ":"));
            return double.Parse(line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1]);
        }

        [Fact]
        public void VirtualMemoryComesFromTheMachine()
        {
            PerformanceMonitor monitor = new PerformanceMonitor();
            double total = monitor.GetTotalVirtualMemorySize();
            double free = monitor.GetFreeVirtualMemory();
            // Total virtual memory must equal physical plus swap exactly; free memory changes
            // between readings, so it only has to fall within 80–120% of available plus free swap.
            Assert.Equal(MemInfo("MemTotal") + MemInfo("SwapTotal"), total);
            Assert.InRange(free, 1, total);
            Assert.InRange(free, (MemInfo("MemAvailable") + MemInfo("SwapFree")) * 0.8, (MemInfo("MemAvailable") + MemInfo("SwapFree")) * 1.2);
        }

        [Fact]
        public void ProcessCountersReadTheGivenInstance()
        {
            // Finds this process's counter instance, whose name starts with its process id
            // followed by "/".
            string instance = new PerformanceCounterCategory("Process").GetInstanceNames().First(n => n.StartsWith(Process.GetCurrentProcess().Id + "/"));
            PerformanceMonitor monitor = new PerformanceMonitor();
            // The first reading is discarded; the busy loop then burns about 200 ms of CPU, so the
            // next reading must be above zero.
            monitor.GetProcessorTime(instance);
            Stopwatch busy = Stopwatch.StartNew();
            while (busy.ElapsedMilliseconds < 200)
            {
            }
            Assert.True(monitor.InvokeMethod("GetProcessorTime", instance) > 0);
            // Instance names that match no process read as 0 instead of throwing.
            Assert.Equal(0, monitor.GetWorkingSet("0/none"));
            Assert.Equal(0, monitor.InvokeMethod("GetPercentageTimeInGC", "0/none"));
            Assert.Equal(0, monitor.InvokeMethod("GetMessageCount", "none"));
            monitor.Dispose();

            monitor = new PerformanceMonitor();
            Assert.StartsWith("ProcessID =", monitor.GetProcessPerformanceCounterInformation(instance));
            Assert.StartsWith("HandleCount=", monitor.GetHostPerformanceCounterInformation(instance));
            // Thread count read with an empty instance name must match the total thread count.
            Assert.Equal(monitor.GetTotalThreadCount(), monitor.InvokeMethod("GetThreadCount", ""));
            monitor.Dispose();
        }

        [Fact]
        public void AppPerformanceCountersAgree()
        {
            string category = "FIX.Common.Tests." + Guid.NewGuid().ToString("N");
            AppPerformance technical = new AppPerformance(category, new[] { "Orders", "Trades" });
            new AppPerformance(category + ".t", PerformanceCategoryType.TECHNICAL, new[] { "Orders" });
            Assert.Equal(PerformanceCategoryType.TECHNICAL, technical.CategoryType);
            // Traced: Update with 5 sets 5, Increment gives 6, and Update without a value adds one
            // more, giving 7.
            technical.Update("Orders", "desk1", 5);
            technical.Increment("Orders", "desk1");
            technical.Update("Orders", "desk1");
            Assert.Equal(7, technical.GetAppPerformanceCounter("Orders", "desk1").DataValue);
            // Setting DataValue directly is respected by the next Increment: 3 becomes 4; an
            // instance never written reads 0.
            technical.GetAppPerformanceCounter("Trades", "desk1").DataValue = 3;
            technical.Increment("Trades", "desk1");
            Assert.Equal(4, technical.GetAppPerformanceCounter("Trades", "desk1").DataValue);
            Assert.Equal(0, technical.GetAppPerformanceCounter("Orders", "desk2").DataValue);

            // Only technical categories are created here, and business lookups are expected to
            // return an empty string.
            Assert.Equal(string.Empty, AppPerformance.GetCounters(PerformanceCategoryType.BUSINESS));
            Assert.Equal(string.Empty, new PerformanceMonitor().GetBusinessPerformanceCountersInfo("any"));
        }

        [Fact]
        public void AppStatisticsLoggerWritesRowsUntilStopped()
        {
            string path = TestFiles.NewPath("stats.log");
            AppStatisticsLogger logger = new AppStatisticsLogger(path, 20, new[] { "orders", "fills" });
            logger.Start();
            // Waits up to 10 s until the file splits into more than three newline-separated
            // pieces, so a header and a data row are present.
            SpinWait.SpinUntil(() => TestFiles.Read(path).Split('\n').Length > 3, 10000);
            string text = TestFiles.Read(path);
            logger.Stop();
            // Reads the private worker thread by reflection to confirm that Stop lets it finish
            // within 10 s.
            Thread thread = (Thread)typeof(AppStatisticsLogger).GetField("m_thread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(logger);
            Assert.True(thread.Join(10000));
            string[] lines = text.Split('\n');
            // The header lists five fixed columns and then each custom name, every one followed by
            // a comma; the data row must have the same column count and end with a comma too.
            Assert.Equal("Private Bytes, CPU Usage, No.Of Threads, NP Pool, % Time In GC, orders,fills,", lines[1]);
            Assert.Equal(lines[1].Split(',').Length, lines[2].Split(',').Length);
            Assert.EndsWith(",", lines[2]);
        }
    }
}
