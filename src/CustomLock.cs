/*
 * Provides an exclusive lock on the instance's own monitor. Lock, ReadLock and WriteLock all enter
 * it and return the object, so a using block releases it through Dispose.
 */
using System;
using System.Threading;

namespace FIX.Common
{
	/// <summary>
	/// Summary description for CustomLock.
	/// </summary>
	public class CustomLock : IDisposable 
	{
		public CustomLock()
		{
		}       

		public virtual IDisposable Lock()
		{
			Monitor.Enter(this);
			return this;
		}

		public void Dispose()
		{
			Monitor.Exit(this);
		}

		public virtual IDisposable ReadLock()
		{
			Monitor.Enter(this);
			return this;
		}

		public virtual IDisposable WriteLock()
		{
			Monitor.Enter(this);
			return this;
		}
	}
}
