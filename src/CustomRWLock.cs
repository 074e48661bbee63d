/*
 * Wraps ReaderWriterLock so an owning object can be serialized. The inner lock is NonSerialized,
 * and OnDeserialization creates a new one, so a deserialized copy starts with no holders. The
 * parameterless acquires pass -1 and wait indefinitely. With the timed overloads, ReaderWriterLock
 * throws ApplicationException when the wait expires, and the caller then holds nothing to release.
 */
using System;
using System.Threading;

namespace FIX.Common
{
    [Serializable]
    public class CustomRWLock : System.Runtime.Serialization.IDeserializationCallback
    {
        [NonSerialized]
        ReaderWriterLock rwl;

        public CustomRWLock()
        {
            rwl = new ReaderWriterLock();
        }

        public void AcquireReaderLock()
        {
            rwl.AcquireReaderLock(-1);
        }

        public void AcquireReaderLock(TimeSpan timeout)
        {
            rwl.AcquireReaderLock(timeout);
        }

        public void AcquireReaderLock(int millisecondsTimeout)
        {
            rwl.AcquireReaderLock(millisecondsTimeout);
        }

        public void ReleaseReaderLock()
        {
            rwl.ReleaseReaderLock();
        }

        public void AcquireWriterLock()
        {
            rwl.AcquireWriterLock(-1);
        }

        public void AcquireWriterLock(TimeSpan timeout)
        {
            rwl.AcquireWriterLock(timeout);
        }

        public void AcquireWriterLock(int millisecondsTimeout)
        {
            rwl.AcquireWriterLock(millisecondsTimeout);
        }

        public void ReleaseWriterLock()
        {
            rwl.ReleaseWriterLock();
        }
        public bool IsWriterLockHeld
        {
            get
            {
                return rwl.IsWriterLockHeld;
            }
        }

        public bool IsReaderLockHeld
        {
            get
            {
                return rwl.IsReaderLockHeld;
            }
        }

        /// <summary>
        /// Releases every reader or writer hold the calling thread has, however many times it
        /// acquired the lock.
        /// </summary>
        public void ReleaseLock()
        {
            rwl.ReleaseLock();
        }

        void System.Runtime.Serialization.IDeserializationCallback.OnDeserialization(object sender)
        {
            rwl = new ReaderWriterLock();
        }

    }

}
