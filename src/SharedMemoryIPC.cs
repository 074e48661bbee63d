/*
 * Abstract base for exchanging byte buffers through shared memory. Subclasses implement
 * Initialize, SendData, RecvData and Close over the protected handle, which starts as IntPtr.Zero,
 * and a 1000-byte receive buffer.
 */
using System;
namespace FIX.Common
{
    public abstract class SharedMemoryIPC
    {
        protected IntPtr handleSharedMemory = IntPtr.Zero;
        protected byte[] recv_buffer = new byte[1000];
        protected UInt32 size = 1000;

        public abstract IntPtr Initialize(string strName, int nType, UInt32 nAppSpecificId, bool bReadOnly);
        public abstract bool SendData(byte[] pBuff);
        public abstract bool RecvData(byte[] pBuff, ref UInt32 nSize, string cLabel, ref UInt32 dwLabel, UInt32 nTimeout);
        public abstract void Close();
    }
}
