/*
 * Pair of counter and instance names used as the counter cache key in AppPerformance; two keys are
 * equal when both strings are equal, case included.
 */
using System;
namespace FIX.Common
{
	internal class CounterKey
	{
		string m_Counter;
		string m_Instance;
		public CounterKey(string counter,string instance)
		{
			m_Counter = counter;
			m_Instance = instance;
		}

		public string Counter
		{
			get {return m_Counter;}
		}

		public string Instance
		{
			get {return m_Instance;}
		}

		public override int GetHashCode()
		{
			// The strings are joined, so ("ab","c") and ("a","bc") share a hash code, but Equals
			// still tells them apart.
			return (m_Counter+m_Instance).GetHashCode();
		}

		public override bool Equals(object obj)
		{
			if(obj==null || !(obj is CounterKey))
				return false;

			CounterKey ck = (CounterKey)obj;
			return Counter.Equals(ck.Counter) && Instance.Equals(ck.Instance);
		}
	}
}
