/*
 * Reads Windows performance counters and WMI data for the whole machine, a named process, a
 * process's .NET memory counters and a message queue, returning each as a double. Most process
 * getters return 0 when the named instance does not exist. Nearly every getter retargets the same
 * PerformanceCounter by setting its category, counter and instance and then calling NextValue, so
 * calls share that object and are not independent. The WMI getters open and dispose their own
 * searcher. Summary methods join several readings into "||"-separated text, and InvokeMethod picks
 * a getter by name at run time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Management;
using System.Messaging;

namespace FIX.Common
{
    public class PerformanceMonitor : IDisposable
    {
        /// <summary>
        /// Shape of the getters that take an instance name; InvokeMethod binds one of these when it
        /// is given a parameter.
        /// </summary>
        private delegate double DelInvokeMethodWP(string instanceName);
        /// <summary>
        /// Shape of the parameterless getters; InvokeMethod binds one of these when the parameter
        /// is empty.
        /// </summary>
        private delegate double DelInvokeMethodWOP();

        /// <summary>
        /// The one counter every counter getter retargets. Some counters are computed from two
        /// samples, such as the per-second and percentage ones; for these, the first NextValue
        /// after the target changes returns 0, so reading one right after a different counter gives
        /// 0.
        /// </summary>
        private PerformanceCounter m_PerformanceCounter;

        public PerformanceMonitor()
        {
            // Created with no target; each getter sets category, counter and instance before
            // reading.
            m_PerformanceCounter = new PerformanceCounter();
        }

        #region Member Functions

        #region Memory Performance
        public double GetFreeVirtualMemory()
        {
            double retVal = 0;

            ManagementObjectSearcher moSearcher =
                   new ManagementObjectSearcher(new SelectQuery("select * from Win32_OperatingSystem"));

            // Win32_OperatingSystem reports this value in kilobytes. The loop keeps the value from
            // the last row returned, and 0 stays when the query yields no rows.
            foreach (ManagementObject queryObj in moSearcher.Get())
            {
                retVal = Convert.ToDouble(queryObj["FreeVirtualMemory"]);
            }
            // Disposing releases the searcher's WMI resources now rather than at finalization.
            moSearcher.Dispose();
            moSearcher = null;

            return retVal;
        }

        /// <summary>
        /// Same query and rules as GetFreeVirtualMemory, but reads the total size, also in
        /// kilobytes.
        /// </summary>
        public double GetTotalVirtualMemorySize()
        {
            double retVal = 0;

            ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(new SelectQuery("select * from Win32_OperatingSystem"));

            foreach (ManagementObject queryObj in moSearcher.Get())
            {
                retVal = Convert.ToDouble(queryObj["TotalVirtualMemorySize"]);
            }
            moSearcher.Dispose();
            moSearcher = null;

            return retVal;
        }

        /// <summary>
        /// Process-category instances are process names without the .exe extension. When no such
        /// instance exists, 0 is returned and the shared counter keeps its previous target.
        /// </summary>
        public double GetIOOtherBytesOperationPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Other Bytes/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// The value is in kilobytes, as the counter name says. The Memory category has a single
        /// unnamed instance, hence the empty instance name.
        /// </summary>
        public double GetAvailablePhysicalMemoryBytes()
        {
            m_PerformanceCounter.CategoryName = "Memory";
            m_PerformanceCounter.CounterName = "Available KBytes";
            m_PerformanceCounter.InstanceName = string.Empty;
            return m_PerformanceCounter.NextValue();
        }

        /// <summary>
        /// Same check-retarget-read pattern; IO Data Bytes/sec is the rate of bytes read and
        /// written together.
        /// </summary>
        public double GetIODataBytesOperationPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Data Bytes/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Only bytes written count here, as a per-second rate, so a first read after retargeting
        /// gives 0.
        /// </summary>
        public double GetIOWriteBytesOperationsPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Write Bytes/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Read-side counterpart of GetIOWriteBytesOperationsPerSec, with the same 0 for a missing
        /// instance.
        /// </summary>
        public double GetIOReadBytesOperationsPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Read Bytes/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Counts operations rather than bytes: I/O that is neither a read nor a write, per second.
        /// </summary>
        public double GetIOOtherOperationsPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Other Operations/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Write operations per second; the byte-based version is GetIOWriteBytesOperationsPerSec.
        /// </summary>
        public double GetIOWriteOperationsPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Write Operations/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        public double GetIOReadOperationsPerSec(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "IO Read Operations/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Handle count of one process, or of all processes when given the Process-category
        /// instance "_Total".
        /// </summary>
        public double GetHandleCount(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Handle Count";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// "_Total" sums every process, so this gives the machine-wide handle count.
        /// </summary>
        public double GetHandleCount()
        {
            return this.GetHandleCount("_Total");
        }

        /// <summary>
        /// Nonpaged pool bytes charged to the process, or 0 when the instance is missing.
        /// </summary>
        public double GetPoolNonPagedBytes(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Pool Nonpaged Bytes";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        public double GetPoolPagedBytes(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Pool Paged Bytes";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        #endregion

        #region Thread Performance
        /// <summary>
        /// Elapsed Time is the number of seconds since the process started.
        /// </summary>
        public double GetElapsedTime(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Elapsed Time";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Base priority of the process, read as a plain number.
        /// </summary>
        public double GetPriorityBase(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Priority Base";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        public double GetThreadCount(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Thread Count";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Unlike GetHandleCount(), this reads the Objects category through GetTotalThreadCount
        /// rather than the Process "_Total" instance.
        /// </summary>
        public double GetThreadCount()
        {
            return this.GetTotalThreadCount();
        }
        #endregion

        #region Process Performance
        /// <summary>
        /// Private Bytes is memory the process does not share with other processes, in bytes.
        /// </summary>
        public double GetPrivateBytes(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Private Bytes";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Page file space the process currently uses, in bytes; the next method reads its peak.
        /// </summary>
        public double GetPageFileBytes(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Page File Bytes";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// The peak is the largest page file usage since the process started.
        /// </summary>
        public double GetPageFileBytesPeak(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Page File Bytes Peak";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// ID Process is the process id. Processes sharing a name get #1, #2 suffixes in their
        /// instance names, so the plain name matches just one of them.
        /// </summary>
        public double GetProcessID(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "ID Process";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Page Faults/sec is a rate, so it is subject to the two-sample rule of the shared
        /// counter.
        /// </summary>
        public double GetPageFaults(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Page Faults/sec";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }
        #endregion

        #region Processor Performance
        /// <summary>
        /// The Processor-category "_Total" averages all processors, so the value runs from 0 to
        /// 100.
        /// </summary>
        public double GetPrivilegedTime()
        {
            m_PerformanceCounter.CategoryName = "Processor";
            m_PerformanceCounter.CounterName = "% Privileged Time";
            m_PerformanceCounter.InstanceName = "_Total";
            return m_PerformanceCounter.NextValue();
        }

        public double GetUserTime()
        {
            m_PerformanceCounter.CategoryName = "Processor";
            m_PerformanceCounter.CounterName = "% User Time";
            m_PerformanceCounter.InstanceName = "_Total";
            return m_PerformanceCounter.NextValue();
        }

        /// <summary>
        /// No existence check here, so a name missing from the Process category makes NextValue
        /// throw instead of returning 0. Per-process percentages add up time on all processors and
        /// can exceed 100 on a multi-processor machine.
        /// </summary>
        public double GetUserTime(string instanceName)
        {
            m_PerformanceCounter.CategoryName = "Process";
            m_PerformanceCounter.CounterName = "% User Time";
            m_PerformanceCounter.InstanceName = instanceName;
            return m_PerformanceCounter.NextValue();
        }

        public double GetProcessorTime()
        {
            m_PerformanceCounter.CategoryName = "Processor";
            m_PerformanceCounter.CounterName = "% Processor Time";
            m_PerformanceCounter.InstanceName = "_Total";
            return m_PerformanceCounter.NextValue();
        }

        /// <summary>
        /// Same as the per-process user time, with no existence check and a value that can pass 100
        /// on several processors.
        /// </summary>
        public double GetProcessorTime(string instanceName)
        {
            m_PerformanceCounter.CategoryName = "Process";
            m_PerformanceCounter.CounterName = "% Processor Time";
            m_PerformanceCounter.InstanceName = instanceName;
            return m_PerformanceCounter.NextValue();
        }

        #endregion

        #region Working Set Performance
        /// <summary>
        /// Working set of the process in bytes, or 0 when the instance is missing.
        /// </summary>
        public double GetWorkingSet(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Working Set";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// The peak is the largest working set since the process started.
        /// </summary>
        public double GetWorkingSetPeak(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("Process");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "Process";
                m_PerformanceCounter.CounterName = "Working Set Peak";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        #endregion

        #region GLOBAL COUNTERS
        /// <summary>
        /// The Objects category has no instances, hence the empty instance name; Threads counts
        /// every thread on the machine.
        /// </summary>
        public double GetTotalThreadCount()
        {
            m_PerformanceCounter.CategoryName = "Objects";
            m_PerformanceCounter.CounterName = "Threads";
            m_PerformanceCounter.InstanceName = string.Empty;
            return m_PerformanceCounter.NextValue();
        }

        public double GetTotalProcessCount()
        {
            m_PerformanceCounter.CategoryName = "Objects";
            m_PerformanceCounter.CounterName = "Processes";
            m_PerformanceCounter.InstanceName = string.Empty;
            return m_PerformanceCounter.NextValue();
        }

        /// <summary>
        /// Runs several getters in turn on the shared counter and builds text from the handle,
        /// thread and process counts, e.g. "HandleCount=250||ThreadCount = 12||ProcessCount=80|| ".
        /// A missing process gives 0 for its two counts.
        /// </summary>
        public string GetHostPerformanceCounterInformation(string m_ProcessName)
        {
            double handleCount = GetHandleCount(m_ProcessName);
            double threadcount = GetThreadCount(m_ProcessName);
            double totalProcessCount = GetTotalProcessCount();
            double physicalMemoryBytes = GetAvailablePhysicalMemoryBytes();
            string str = "HandleCount=" + handleCount + "||ThreadCount = " + threadcount + "||ProcessCount=" + totalProcessCount + "|| ";
            return str;
        }

        /// <summary>
        /// Returns AppPerformance's counter text for the BUSINESS category.
        /// </summary>
        public string GetBusinessPerformanceCountersInfo(string m_ProcessName)
        {
            return AppPerformance.GetCounters(PerformanceCategoryType.BUSINESS);
        }

        /// <summary>
        /// Reads eight process values in a fixed order and joins them as name = value pairs
        /// separated by "||". A missing process yields 0 in every slot.
        /// </summary>
        public string GetProcessPerformanceCounterInformation(string m_ProcessName)
        {
            double processId = GetProcessID(m_ProcessName);
            double pageFaults = GetPageFaults(m_ProcessName);
            double workingSet = GetWorkingSet(m_ProcessName);
            double peakWorkingSet = GetWorkingSetPeak(m_ProcessName);
            double poolPagedBytes = GetPoolPagedBytes(m_ProcessName);
            double poolNonPagedBytes = GetPoolNonPagedBytes(m_ProcessName);
            double pageFileBytes = GetPageFileBytes(m_ProcessName);
            double threadCount = GetThreadCount(m_ProcessName);
            string str = "ProcessID =" + processId + "|| PageFaults = " + pageFaults + "||Working Set =" + workingSet + "||Peak Working Set =" + peakWorkingSet + "||Paged Pool= " + poolPagedBytes + "|| Non Paged Pool= " + poolNonPagedBytes + "||PageFileBytes =" + pageFileBytes + "||ThreadCount =" + threadCount + "||";
            return str;
        }

        /// <summary>
        /// .NET CLR Memory instances are named after processes. The value is the percentage of
        /// elapsed time spent in garbage collection since the last collection, or 0 when the
        /// instance is missing.
        /// </summary>
        public double GetPercentageTimeInGC(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory(".NET CLR Memory");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = ".NET CLR Memory";
                m_PerformanceCounter.CounterName = "% Time in GC";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// MSMQ Queue instances are the queue names that category lists; a queue not present gives
        /// 0.
        /// </summary>
        public double GetMessageCount(string instanceName)
        {
            PerformanceCounterCategory pCat = new PerformanceCounterCategory("MSMQ Queue");
            if (pCat.InstanceExists(instanceName))
            {
                m_PerformanceCounter.CategoryName = "MSMQ Queue";
                m_PerformanceCounter.CounterName = "Messages in Queue";
                m_PerformanceCounter.InstanceName = instanceName;
                return m_PerformanceCounter.NextValue();
            }
            return 0;
        }

        /// <summary>
        /// Reads every figure for one process from WMI Win32_Process, then returns the one whose
        /// counter-style name matches CounterName.
        /// </summary>
        private double GetApplicationCounterValue(int ProcessID, string CounterName)
        {
            ManagementObjectSearcher moSearcher = new ManagementObjectSearcher(new SelectQuery("select * from Win32_Process where ProcessID='" + ProcessID + "'"));
            double pageFaults = 0.0;
            double handleCount = 0.0;
            double threadCount = 0.0;
            double pageFileUsage = 0.0;
            double peakPageFileUsage = 0.0;
            double workingSet = 0.0;
            double peakWorkingSet = 0.0;
            double pagedPool = 0.0;
            double peakPagedPool = 0.0;
            double nonPagedPool = 0.0;
            double peakNonPagedPool = 0.0;
            double privateBytes = 0.0;
            // The query filters on one id, so the loop runs at most once. Values are kept exactly
            // as WMI returns them, with no unit conversion.
            foreach (ManagementObject managementObject in moSearcher.Get())
            {
                pageFaults = Convert.ToDouble(managementObject["PageFaults"]);
                handleCount = Convert.ToDouble(managementObject["HandleCount"]);
                threadCount = Convert.ToDouble(managementObject["ThreadCount"]);
                pageFileUsage = Convert.ToDouble(managementObject["PageFileUsage"]);
                peakPageFileUsage = Convert.ToDouble(managementObject["PeakPageFileUsage"]);
                workingSet = Convert.ToDouble(managementObject["WorkingSetSize"]);
                peakWorkingSet = Convert.ToDouble(managementObject["PeakWorkingSetSize"]);
                pagedPool = Convert.ToDouble(managementObject["QuotaPagedPoolUsage"]);
                peakPagedPool = Convert.ToDouble(managementObject["QuotaPeakPagedPoolUsage"]);
                nonPagedPool = Convert.ToDouble(managementObject["QuotaNonPagedPoolUsage"]);
                peakNonPagedPool = Convert.ToDouble(managementObject["QuotaPeakNonPagedPoolUsage"]);
                privateBytes = Convert.ToDouble(managementObject["PrivatePageCount"]);
            }
            moSearcher.Dispose();
            moSearcher = null;
            // An unrecognised CounterName, or no process with that id, returns 0.0.
            switch (CounterName)
            {
                case "Page Faults/sec":
                    return pageFaults;
                case "Handle Count":
                    return handleCount;
                case "Thread Count":
                    return threadCount;
                case "Page File Usage":
                    return pageFileUsage;
                case "Peak Page File Usage":
                    return peakPageFileUsage;
                case "Working Set":
                    return workingSet;
                case "Working Set Peak":
                    return peakWorkingSet;
                case "Pool Paged Bytes":
                    return pagedPool;
                case "Pool Paged Bytes Peak":
                    return peakPagedPool;
                case "Pool Non Paged Bytes":
                    return nonPagedPool;
                case "Pool Non Paged Bytes Peak":
                    return peakNonPagedPool;
                case "Private Bytes":
                    return privateBytes;
                default:
                    return 0.0;
            }
        }

        /// <summary>
        /// Nulling the field makes a second call, such as the finalizer's after an explicit
        /// Dispose, do nothing. Any getter called afterwards fails on the null counter.
        /// </summary>
        public void Dispose()
        {
            if (m_PerformanceCounter != null)
            {
                m_PerformanceCounter.Close();
                m_PerformanceCounter.Dispose();
                m_PerformanceCounter = null;
            }
        }
        #endregion

        #endregion

        #region Destructor
        /// <summary>
        /// The finalizer calls Dispose, which does nothing if the counter was already released.
        /// </summary>
        ~PerformanceMonitor()
        {
            Dispose();
        }
        #endregion

        public double InvokeMethod(string MethodName, string Param)
        {

            // Create a delegate bound to this instance
            // for the method name to invoke.
            
            if (Param.Length == 0)
            {
                // An empty Param binds the parameterless method of that name returning double,
                // e.g. GetHandleCount(). A name with no such method makes CreateDelegate throw
                // ArgumentException.
                Delegate handler = Delegate.CreateDelegate(typeof(DelInvokeMethodWOP), this, MethodName);
                return (double)handler.DynamicInvoke(new string[0]);
            }
            else
            {
                // Otherwise the overload taking one string is bound and Param is passed to it, so
                // ("GetHandleCount", "myapp") calls GetHandleCount("myapp"). A null Param fails at
                // the Length check.
                Delegate handler = Delegate.CreateDelegate(typeof(DelInvokeMethodWP), this, MethodName);
                return (double)handler.DynamicInvoke(new string[1] { Param });
            }
        }

    }
}
