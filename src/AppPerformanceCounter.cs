/*
 * Wraps a PerformanceCounter so that reads and writes of its raw value through DataValue hold the
 * lock object supplied at construction. AppPerformance passes its own lock, so these accesses
 * serialize with its Update and Increment calls.
 */
using System.Diagnostics;
namespace FIX.Common
{
	/// <summary>
	/// This class allows for synchronized counters.
	/// </summary>
	public class AppPerformanceCounter : IAppPerformanceCounter
	{
		PerformanceCounter counter;
		object lockObject;
		internal AppPerformanceCounter(PerformanceCounter performanceCounter,object counterLockObject)
		{
			counter = performanceCounter;
			lockObject = counterLockObject;
		}

        public long DataValue
        {
            get 
            {
                lock (lockObject)
                {
                    return counter.RawValue;
                }
                
            }
            set
            {
                lock (lockObject)
                {
                    counter.RawValue = value;
                }
            }
        }
	}
}
