/*
 * Stand-in for Windows Management Instrumentation (WMI), the Windows service behind
 * System.Management, which this machine lacks (Mono's System.Management throws
 * NotImplementedException). It holds only the members FIX.Common calls and answers one class,
 * Win32_OperatingSystem, with FreeVirtualMemory and TotalVirtualMemorySize in kilobytes read from
 * this machine's /proc/meminfo, counting memory plus swap as WMI does. Any other class gives no
 * objects.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class SelectQuery
    {
        private readonly string m_QueryString;

        public SelectQuery(string queryString)
        {
            m_QueryString = queryString;
        }

        /// <summary>The class after "from", up to the first space.</summary>
        internal string ClassName
        {
            get
            {
                string rest = m_QueryString.Substring(m_QueryString.ToLowerInvariant().IndexOf(" from ") + 6).Trim();
                int end = rest.IndexOf(' ');
                return end < 0 ? rest : rest.Substring(0, end);
            }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> m_Properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            m_Properties = properties;
        }

        public object this[string propertyName]
        {
            get { return m_Properties[propertyName]; }
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> m_Objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            m_Objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        private readonly SelectQuery m_Query;

        public ManagementObjectSearcher(SelectQuery query)
        {
            m_Query = query;
        }

        public ManagementObjectCollection Get()
        {
            List<ManagementObject> objects = new List<ManagementObject>();
            if (string.Equals(m_Query.ClassName, "Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                Dictionary<string, ulong> memInfo = new Dictionary<string, ulong>();
                foreach (string line in File.ReadAllLines("/proc/meminfo"))
                {
                    string[] parts = line.Split(new[] { ':', ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    memInfo[parts[0]] = ulong.Parse(parts[1]);
                }
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties["FreeVirtualMemory"] = memInfo["MemAvailable"] + memInfo["SwapFree"];
                properties["TotalVirtualMemorySize"] = memInfo["MemTotal"] + memInfo["SwapTotal"];
                objects.Add(new ManagementObject(properties));
            }
            return new ManagementObjectCollection(objects);
        }

        public void Dispose()
        {
        }
    }
}
