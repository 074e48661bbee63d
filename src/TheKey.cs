using System;
using System.Runtime.InteropServices;

namespace FIX.Common

{
    /// <summary>
    /// Summary description for TheKey.
    /// </summary>
    /// 
    [Serializable, StructLayout(LayoutKind.Sequential, Pack = 1, Size = 1)]
    public abstract class TheKey
    {
        public abstract object GetUniqueID();
    }
}
