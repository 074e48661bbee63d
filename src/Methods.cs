/*
 * Static helpers for a binary message layer: packing and unpacking primitives and marshalled
 * structs in byte buffers, reading fixed-width ASCII digit fields, converting between DateTime and
 * integer second or nanosecond counts from several base times, formatting prices and log lines,
 * and producing increasing IDs and trade numbers. The pointer-based Get/Set methods and
 * BitConverter-based ones read and write in the machine's byte order, while GetMessageCode,
 * GetApplMsgID and GetTwiddleValue swap bytes. Shared static state is limited to the base times,
 * the five-byte digit buffers, the ID and trade counters with their locks, and the instance mutex.
 */
using System;
using System.Net;
using System.Text;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace FIX.Common
{
    /// <summary>
    /// Summary description for Methods.
    /// </summary>
    public class Methods
    {
        #region constants
        public const short OFFSET_MESSAGECODE = 4;
        public const short OFFSET_MESSAGELENGTH = 17;
        public const short OFFSET_MARKETSEGMENT = 19;
        public const int SocketAsyncPoolInterval = 10000;//10 Secs
        public const short MESSAGE_HEADER_LENGTH = 21;
        public const int MULTICAST_TIMETOLIVE = 255;
        #endregion

        /// <summary>
        /// Used by both GetFormattedStringForLogging overloads; it is a mutable public static, so
        /// changing it changes every later log timestamp.
        /// </summary>
        public static string DateFormat="dd-MM-yyyy HH:mm:ss.ffff";

        #region
        /// <summary>
        /// Parsed once at type initialisation; each string has equal day and month, so either
        /// day-month order yields the same date. StartTime marks when the type was first used and
        /// is the zero point for GetElapsedMillisecs and GetElapsedNanosecs.
        /// </summary>
        private static DateTime
            FromTime = DateTime.Parse("01-01-1970"),
            dteBase = DateTime.Parse("01-01-1980"), dteBaseETI = DateTime.Parse("01-01-1970"),
            StartTime = DateTime.Now;

        /// <summary>
        /// ZeroByteNum is the fixed five-byte template PadLeft copies first; FillByteNum is the
        /// scratch buffer FillMemoryStream overwrites on each call.
        /// </summary>
        private static byte[] ZeroByteNum = new byte[] { 0x30, 0x30, 0x30, 0x30, 0x30 };
        private static byte[] FillByteNum = new byte[] { 0x30, 0x30, 0x30, 0x30, 0x30 };

        /// <summary>
        /// Prefixes PadLeftex picks by digit count so that the result is five characters wide.
        /// </summary>
        private static string pad0 = "00000";

        private static string pad1 = "0000";
        private static string pad2 = "000";
        private static string pad3 = "00";
        private static string pad4 = "0";

        /// <summary>
        ///	Validate the string passed
        /// </summary>
        /// <param name="s">String</param>
        /// <returns></returns>
        public static bool IsStringEmpty(Object s)
        {
            // Null, or any value whose ToString is empty, counts as empty; DBNull.Value prints as
            // an empty string and so counts too, while whitespace does not.
            if (s == null)
                return true;
            string str = s.ToString();
            if (str.Length == 0)
                return true;
            return false;
        }
        #endregion

        public static void Round(ref long nValue, short nMultiplier)
        {
            // A zero or negative multiplier leaves nValue unchanged.
            if (nMultiplier > 0)
            {
                // The remainder keeps the sign of nValue, so negative values round symmetrically.
                short nRemainder = (short)(nValue % nMultiplier);
                // Integer division makes the threshold 2 for a multiplier of 5: 18 has remainder 3
                // and goes up to 20, 17 has remainder 2 and drops to 15, and -18 becomes -20. With
                // an even multiplier an exact half rounds toward zero, so 15 with multiplier 10
                // gives 10.
                if (Math.Abs(nRemainder) > nMultiplier / 2)
                    nValue = nValue + (Math.Sign(nRemainder) * nMultiplier - nRemainder);
                else
                    nValue = nValue - nRemainder;
            }
        }

        // Return ASCII string from byte array upto null char for ASCII type only
        public static string ConvertToString(byte[] byteArray)
        {
            if (byteArray == null)
                return string.Empty;
            int i = 0;
            System.Collections.IEnumerator myE = byteArray.GetEnumerator();
            myE.Reset();
            while (myE.MoveNext())
            {
                // Stops at the first zero byte, so three bytes followed by a zero give a
                // three-character string, and an array with no zero byte is converted whole.
                if ((byte)myE.Current == 0x00)
                    break;
                i++;
            }
            return System.Text.Encoding.ASCII.GetString(byteArray, 0, i);
        }

        public static string ConvertToString(byte[] byteArray, int offset, int length)
        {
            if (byteArray == null)
                return string.Empty;
            // The caller's offset and length are passed straight to the encoder with no scan for a
            // terminator.
            return System.Text.Encoding.ASCII.GetString(byteArray, offset, length);
        }

        public static void ConvertToByteArray(ref byte[] byteArray, string str, int capacity)
        {
            // An empty string copies nothing and leaves the target untouched; str.Length on a null
            // string throws.
            if (str.Length > 0)
            {
                byte[] tmpBytes = System.Text.Encoding.ASCII.GetBytes(str);
                // At most capacity bytes are written and bytes past the string are left as they
                // were.
                int cnt = Math.Min(tmpBytes.Length, capacity);
                System.Array.Copy(tmpBytes, 0, byteArray, 0, cnt);
            }
        }

        public static void ConvertToByteArray(ref byte[] byteArray, int offset, string str, int capacity)
        {
            if (str.Length > 0)
            {
                byte[] tmpByte = System.Text.Encoding.ASCII.GetBytes(str);
                int cnt = Math.Min(tmpByte.Length, capacity);
                System.Buffer.BlockCopy(tmpByte, 0, byteArray, offset, cnt);
                // Clears the rest of the field up to capacity, so "AB" with capacity 5 writes two
                // characters and three zero bytes; this only happens when str is not empty.
                for (int i = cnt; i < capacity; i++)
                    byteArray[offset + i] = 0;
            }
        }

        public static string GetFormattedStringForLogging(string message)
        {
            message = Methods.GetFormattedStringForLogging(message, DateTime.Now);
            return message;
        }

        public static string GetFormattedStringForLogging(string message, DateTime dt)
        {
            // Produces timestamp, a pipe, the message and a trailing newline, with the timestamp
            // in DateFormat.
            message = dt.ToString(DateFormat) + "|" + message + Environment.NewLine;
            return message;
        }

        public static string GetString(byte[] bytData, int offset, int len)
        {
            return System.Text.Encoding.ASCII.GetString(bytData, offset, len);
        }

        public static string UnsafeGetString(byte[] buffer, int offset, int len)
        {
            return System.Text.Encoding.ASCII.GetString(buffer, offset, len);
        }

#region BigEndian

        public unsafe static short UnsafeGetShort(byte[] bytes, int offset)
        {
            short nRet = 0;
            // Pinning the first element means an empty array throws even with offset 0, and the
            // pointer read does no range check, so offset plus the value's size must lie within
            // the array.
            fixed (byte* p = &bytes[0])
            {
                Byte* ptr1 = p + offset;
                // The value is read in the machine's byte order with no swapping.
                nRet = *((short*)ptr1);
            }

            return nRet;
        }

        public unsafe static int UnsafeGetInt(byte[] bytes, int offset)
        {
            int nRet = 0;
            fixed (byte* p = &bytes[0])
            {
                Byte* ptr1 = p + offset;
                nRet = *((int*)ptr1);
            }
            return nRet;
        }

        public unsafe static long UnsafeGetLong(byte[] bytes, int offset)
        {
            long lRet = 0;
            fixed (byte* p = &bytes[0])
            {
                Byte* ptr1 = p + offset;
                lRet = *((long*)ptr1);
            }

            return lRet;
        }

        public static unsafe T ReadUsingMarshalUnsafe<T>(byte[] data)
        {
            // The data must hold at least the marshalled size of T, read from index 0.
            fixed (byte* pinnedData = &data[0])
            {
                IntPtr buffer = new IntPtr((void*)pinnedData);
                return ((T)Marshal.PtrToStructure(buffer, typeof(T)));
            }
        }

        // Fill bytData with the given data
        public static void FillByteArray(ref byte[] bytData, string data)
        {
            byte[] bytTemp = Encoding.ASCII.GetBytes(data);
            // ASCII gives one byte per character, so data.Length equals the encoded length;
            // bytData must be at least that long.
            Buffer.BlockCopy(bytTemp, 0, bytData, 0, data.Length);
        }

        public static byte[] GetByteArray(string data, int dataLen)
        {
            // Spaces fill the string to dataLen - 1 characters before the terminating zero, so
            // "AB" with dataLen 5 becomes "AB", two spaces and a zero byte, five bytes long; a
            // string of dataLen or more characters makes the pad count negative and the string
            // constructor throws.
            string sPad = new string(' ', dataLen - (data.Length + 1));
            data = data + sPad + '\0';
            byte[] bytData = Encoding.ASCII.GetBytes(data);
            return bytData;
        }
        #endregion

        #region Utility

        public static short GetMessageCode(byte[] bytMessage, int offset)
        {

            // BitConverter reads in host order and NetworkToHostOrder then swaps on little-endian
            // hosts, so the two bytes are taken as big-endian: bytes 00 05 give 5.
            short s = BitConverter.ToInt16(bytMessage, offset);
            s = IPAddress.NetworkToHostOrder(s);
            return s;
        }



        // Returns a Byte array and the passed "structure" contains the Byte data
        public static byte[] StructToBytes(object structure,out byte[] StructByte)
        {
            // The size comes from marshalling layout, which can differ from the managed size of
            // the object.
            int iLen = Marshal.SizeOf(structure);
            StructByte = new byte[iLen];

            IntPtr ptr = Marshal.AllocCoTaskMem(iLen);
            // false because the freshly allocated block holds no previous structure whose fields
            // need releasing.
            Marshal.StructureToPtr(structure, ptr, false);
            Marshal.Copy(ptr, StructByte, 0, iLen);
            Marshal.FreeCoTaskMem(ptr);
            // The returned array is the same one placed in the out parameter.
            return StructByte;
        }

        public static byte[] StructToBytes(object structure)
        {
            int iLen = Marshal.SizeOf(structure);
            byte[] StructByte = new byte[iLen];
            IntPtr ptr = Marshal.AllocCoTaskMem(iLen);
            Marshal.StructureToPtr(structure, ptr, false);
            Marshal.Copy(ptr, StructByte, 0, iLen);
            Marshal.FreeCoTaskMem(ptr);
            return StructByte;
        }

        public static int StructToBytes(object structure, byte[] buffer, int offset)
        {
            int iLen = Marshal.SizeOf(structure);
            IntPtr ptr = Marshal.AllocCoTaskMem(iLen);
            Marshal.StructureToPtr(structure, ptr, false);
            // The buffer must have iLen bytes free from offset; the return value tells the caller
            // how far to advance.
            Marshal.Copy(ptr, buffer, offset, iLen);            
            Marshal.FreeCoTaskMem(ptr);
            return iLen;
        }

        public static void StructToBytes(object structure, out byte[] StructByte, int Length)
        {
            byte[] StructByteTemp = new byte[Length];

            int iLen = Marshal.SizeOf(structure);
            StructByte = new byte[iLen];

            IntPtr ptr = Marshal.AllocCoTaskMem(iLen);
            Marshal.StructureToPtr(structure, ptr, false);
            Marshal.Copy(ptr, StructByte, 0, iLen);

            // Keeps only the first Length bytes of the marshalled image; a Length larger than the
            // marshalled size makes BlockCopy throw.
            Buffer.BlockCopy(StructByte, 0, StructByteTemp, 0, Length);
            Marshal.FreeCoTaskMem(ptr);

            StructByte = StructByteTemp;
        }

        // Converts the byte array to structure type

        public static object BytesToStruct(byte[] byteArray, Type structType)
        {
            int nBytes = Marshal.SizeOf(structType);
            IntPtr retPtr = Marshal.AllocCoTaskMem(nBytes);
            // When the input is shorter than the struct, the unmanaged block is zeroed first so
            // fields past the input read as zero: 5 input bytes for an 8-byte struct fill the
            // first 5 and leave 3 zero.
            if (byteArray.Length < nBytes)
                Marshal.Copy(new byte[nBytes], 0, retPtr, nBytes);
            // Extra input bytes beyond the struct size are ignored.
            Marshal.Copy(byteArray, 0, retPtr, Math.Min(byteArray.Length, nBytes));

            object retStruct = Marshal.PtrToStructure(retPtr, structType);
            Marshal.FreeCoTaskMem(retPtr);

            return retStruct;
        }

        public static void BytesToStruct(byte[] byteArray, Type structType, object obj)
        {
            int nBytes = Marshal.SizeOf(structType);
            IntPtr retPtr = Marshal.AllocCoTaskMem(nBytes);
            if (byteArray.Length < nBytes)
                Marshal.Copy(new byte[nBytes], 0, retPtr, nBytes);
            Marshal.Copy(byteArray, 0, retPtr, Math.Min(byteArray.Length, nBytes));

            // Fills the fields of the existing obj in place instead of creating a new object.
            Marshal.PtrToStructure(retPtr, obj);
            Marshal.FreeCoTaskMem(retPtr);
        }

        public static object BytesToStruct(byte[] byteArray, Type structType, int offset)
        {
            int nBytes = Marshal.SizeOf(structType);
            IntPtr retPtr = Marshal.AllocCoTaskMem(nBytes);
            // No zero fill here: byteArray must hold the full struct size starting at offset.
            Marshal.Copy(byteArray, offset, retPtr, nBytes);

            object retStruct = Marshal.PtrToStructure(retPtr, structType);
            Marshal.FreeCoTaskMem(retPtr);

            return retStruct;
        }

        public static int GetTimeInSeconds(DateTime dateTime)
        {
            // Whole seconds since FromTime, with fractions cut off; GetDateTime turns the count
            // back into a DateTime.
            return (int)(dateTime - FromTime).TotalSeconds;
        }

        public static DateTime GetDateTime(int Seconds)
        {
            return FromTime.AddSeconds(Seconds);
        }

        public static string FormatDate(string formatStyle, DateTime dateToFormat, Boolean upper)
        {
            string strDate = dateToFormat.ToString(formatStyle);
            if (upper)
                return strDate.ToUpper();
            else
                return strDate;
        }

        /// <summary>
        /// This method is used to format the Date in the given format (formatStyle)
        /// The Date is obtained by converting the 'ticks' value to a Date object.
        /// </summary>
        /// <param name="formatStyle">Style in which the date needs to be formatted</param>
        /// <param name="ticks">Value representing a time value in global format</param>
        /// <param name="upper">Boolean representing the conversion to "Uppercase"</param>
        /// <returns>A formatted date time value in a string</returns>
        public static string FormatDate(string formatStyle, int ticks, Boolean upper)
        {
            // Despite the parameter name, ticks is a count of seconds from FromTime, as
            // GetDateTime reads it.
            DateTime time = GetDateTime(ticks);
            string strDate = time.ToString(formatStyle);
            if (upper)
                return strDate.ToUpper();
            else
                return strDate;
        }

        public static string FormatPrice(object o, int places)
        {
            // Dispatch is on the boxed type, so only decimal, int and double are formatted and
            // anything else, including long, float or null, gives an empty string.
            if (o is decimal)
                return FormatPrice((decimal)o, places);
            else if (o is int)
                return FormatPrice((int)o, places);
            else if (o is double)
                return FormatPrice((double)o, places);
            else
                return "";
        }

        public static string FormatPrice(int i, int places)
        {
            return i.ToString( GetDigitsAfterDecimalFormatString(places));
        }

        public static string FormatPrice(decimal i, int places)
        {
            return i.ToString(GetDigitsAfterDecimalFormatString(places));
        }

        public static string FormatPrice(double i, int places)
        {
            return i.ToString(GetDigitsAfterDecimalFormatString(places));
        }

        public static string GetDigitsAfterDecimalFormatString(int places)
        {
            // Two places give "0.00", so 7 prints as "7.00" and 3.5 as "3.50"; the decimal point
            // follows the current culture.
            string strZeroes=new string('0', places);
            string strFormatString = "0." + strZeroes;
            return strFormatString;

        }

        public static double InThousands(object val)
        {
            // A database null counts as zero; any other value must be a boxed int or the unboxing
            // cast throws.
            if (val == System.DBNull.Value)
                return 0;
            double lval = (int)val;
            // Floating division keeps the fraction: 2500 gives 2.5.
            return lval / 1000;
        }

        public static string FormatDateTime(object i)
        {
            return i.ToString();
        }

        #endregion

        #region Object serialization / De-serialization

        /// <summary>
        /// COnverts the ArrayList object to an XML Document at the filepath specified
        /// </summary>
        /// <param name="list">ArrayList object to be Serialized</param>
        /// <param name="filepath">Path location of the XML file generated as a result of serialization</param>
        public static void SerializeArrayList(ArrayList list, string filepath)
        {
            // Create the instance and StreamWrite
            StreamWriter file = new StreamWriter(filepath, false, System.Text.Encoding.ASCII);
            XmlSerializer serializer = new XmlSerializer(typeof(ArrayList));
            try
            {
                // Serialize the ArrayList
                serializer.Serialize(file, list);
            }
            finally
            {
                // clean up
                file.Close();
            }
        }

        public static ArrayList DeSerializeArrayList(string filepath)
        {
            StreamReader file = new StreamReader(filepath, System.Text.Encoding.ASCII);
            Type t = typeof(ArrayList);
            XmlSerializer serializer = new XmlSerializer(t);
            ArrayList list;
            try
            {
                list = (ArrayList)serializer.Deserialize(file);
            }
            finally
            {
                file.Close();
            }

            return list;
        }
		#endregion

        #region Unique Id's

        static private int m_iLastUniqueID = 0;
        static private object m_LockUniqueID = new object();

        // The seconds of the current time, or one past the last ID where that is not later.
        public static string GetUniqueID()
        {
            // The lock makes the read, compare and store one step, so concurrent callers never
            // receive the same number.
            lock (m_LockUniqueID)
            {
                // Several calls within one second run ahead of the clock: in second s three calls
                // return s, s+1 and s+2, and a call in second s+1 returns s+3, until the clock
                // passes the counter again.
                m_iLastUniqueID = Math.Max(m_iLastUniqueID + 1, GetTimeInSeconds (DateTime.Now));
                return "M" + m_iLastUniqueID;
            }
        }
        #endregion

        #region Time Management

        public static int GetOrderTime(DateTime dteTransactTime)
        {
            // Seconds from dteBase plus a fixed 19800 added to every result.
            return (int)dteTransactTime.Subtract(dteBase).TotalSeconds + 19800;
        }

        public static DateTime GetETITime(long ETITime)
        {
            // The input counts nanoseconds from dteBaseETI; dividing by one million leaves whole
            // milliseconds, so 1,500,000,000 gives 1500 ms and anything below a millisecond is
            // dropped.
            long lMiliSecs = ETITime / 1000000;
            DateTime dtei = dteBaseETI.AddMilliseconds(lMiliSecs);
            return dtei;
        }

        public static int GetODINFormatTime(DateTime dteETITime)
        {
            return (int)dteETITime.Subtract(dteBase).TotalSeconds;
        }

        public static int GetODINFormatTime(long ETITime, int TimeZoneDiffSecs)
        {
           // Converts the nanosecond time to a DateTime, measures whole seconds from dteBase and
           // adds the caller's zone offset in seconds.
           return  (int)GetETITime(ETITime).Subtract(dteBase).TotalSeconds + TimeZoneDiffSecs;
        }

        public static long GetTimeNanoSeconds(DateTime dt)
        {
            long lMillisecs = (long)(dt - dteBaseETI).TotalMilliseconds;
            // Near inverse of GetETITime: whole milliseconds from dteBaseETI, scaled to
            // nanoseconds, so the last six digits are always zero.
            return lMillisecs*1000000;
        }

        public static string GetIPAddress(int iIPAddress)
        {
            byte[] bIPAddresses = BitConverter.GetBytes(iIPAddress);

            string strIPAddress = (bIPAddresses[0] + "." + bIPAddresses[1] + "." + bIPAddresses[2] + "." + bIPAddresses[3]);
            return strIPAddress;
        }
        public static int GetODINFormatTime(long ETITime, DateTime dteBaseDate, int TimeZoneDiffSecs)
        {
            // Same as the two-argument form but measured from the caller's base date.
            return (int)GetETITime(ETITime).Subtract(dteBaseDate).TotalSeconds + TimeZoneDiffSecs;
        }

        public static Int64 GetApplMsgID(byte[] bytMsgID)
        {
            byte[] bvalue = new byte[8];
            // Only the first eight bytes are used, and the input must have at least eight.
            System.Buffer.BlockCopy(bytMsgID, 0, bvalue, 0, 8);
            long onvalue = BitConverter.ToInt64(bvalue, 0);
            // On a little-endian host this reverses the bytes, so the eight bytes are read as a
            // big-endian number; on a big-endian host it changes nothing.
            onvalue = IPAddress.HostToNetworkOrder(onvalue);
            return onvalue;
        }

        public static Int64 GetApplMsgID(Int64 lMsgID)
        {
            // Applying this twice returns the original value.
            return IPAddress.HostToNetworkOrder(lMsgID);
        }

        public static void PadLeft(int dataLen, byte[] buffer, int offset)
        {
            int nRemainder = 0;
            // Digits are written right to left starting just after the five-character field.
            int writeidx = offset + ZeroByteNum.Length;
            // 00000 -> Copy
            System.Buffer.BlockCopy(Methods.ZeroByteNum, 0, buffer, offset, Methods.ZeroByteNum.Length);

            while (dataLen != 0)
            {
                // DivRem peels off the lowest decimal digit each pass, so 42 writes '2' then '4'
                // and leaves "00042"; 0 skips the loop and leaves "00000". Values above 99999 have
                // more digits than the field and would write before offset.
                dataLen = Math.DivRem(dataLen, 10, out nRemainder);

                buffer[--writeidx] = (byte)(nRemainder + 48);
            }
        }

        public static void FillMemoryStream(int value, MemoryStream stream)
        {
            // Formats into the shared static scratch buffer and then writes all five bytes to the
            // stream.
            Methods.PadLeft(value, Methods.FillByteNum, 0);
            stream.Write(Methods.FillByteNum, 0, Methods.FillByteNum.Length);
        }

        public static string PadLeftex(int i)
        {
            string val = i.ToString().Trim();
            int orgLength = val.Length;
            // Chooses the prefix by digit count to reach five characters: 42 gives "00042", and
            // values of five or more characters come back unchanged. A negative sign counts as a
            // character, so -5 gives "000-5".
            switch (orgLength)
            {
                case 0:
                    return pad0;
                case 1:
                    return (pad1 + val);
                case 2:
                    return (pad2 + val);
                case 3:
                    return (pad3 + val);
                case 4:
                    return (pad4 + val);

                default:
                    return val;
            }
        }

        #endregion

        #region RawData

        public static int ToInt32(byte[] databytes, int offset, int length)
        {

            int value = 0;

            int endoffset = offset;

            for (int i = 0; i < length; i++)
            {
                value *= 10;
                // Each byte is taken as an ASCII digit with no check: "0042" with length 4 gives
                // 42, and a non-digit byte adds its distance from '0' instead of failing.
                value += (databytes[endoffset] - (byte)'0');

                endoffset++;
            }

            return value;
        }

        public static int ToInt32Fixed(byte[] databytes, int offset)
        {

            int value = 0;

            int endoffset = offset;

            // Same as ToInt32 with the width fixed at five bytes.
            for (int i = 0; i < 5; i++)
            {
                value *= 10;
                value += (databytes[endoffset] - (byte)'0');

                endoffset++;
            }

            return value;

        }

        public static int isLength(byte[] data, int offset, int len)
        {

            int nOutLen = 0;

            int wOffset = offset;
            // The first byte must be '0', so "00123" with len 5 gives 123 while "10000" gives -1;
            // the first byte is checked even when len is 0, which then returns 0.
            if (data[offset] != 0x30)
                return -1;
            for (int i = 0; i < len; i++)
            {
                // Any byte outside '0' to '9' in the field gives -1.
                if (data[offset + i] < 0x30 || data[offset + i] > 0x39)
                    return -1;
                nOutLen *= 10;
                // databytes[wOffset] should be between '0' to '9' 
                // convert them to 0 to 9 by deducting '0' - Eg. ('9' - '0') = 9
                nOutLen += data[wOffset] - 0x30;

                wOffset++;
            }
            return nOutLen;
        }

        public static int isLengthFixed(byte[] data, int offset)
        {

            int nOutLen = 0;

            int wOffset = offset;
            // Each of the five unrolled steps adds a digit; a non-digit byte can never equal 0x30,
            // so the else branch always returns -1. Unlike isLength no leading '0' is needed:
            // "12345" gives 12345 and "12a45" gives -1.
            if (data[wOffset] >= 0x30 && data[wOffset] <= 0x39)
            {
                nOutLen *= 10;
                nOutLen += data[wOffset] - 0x30;
            }
            else
                if (data[wOffset] != 0x30)
                    return -1;
            wOffset += 1;
            if (data[wOffset] >= 0x30 && data[wOffset] <= 0x39)
            {
                nOutLen *= 10;
                nOutLen += data[wOffset] - 0x30;
            }
            else
                if (data[wOffset] != 0x30)
                    return -1;
            wOffset += 1;
            if (data[wOffset] >= 0x30 && data[wOffset] <= 0x39)
            {
                nOutLen *= 10;
                nOutLen += data[wOffset] - 0x30;
            }
            else
                if (data[wOffset] != 0x30)
                    return -1;
            wOffset += 1;
            if (data[wOffset] >= 0x30 && data[wOffset] <= 0x39)
            {
                nOutLen *= 10;
                nOutLen += data[wOffset] - 0x30;
            }
            else
                if (data[wOffset] != 0x30)
                    return -1;
            wOffset += 1;
            if (data[wOffset] >= 0x30 && data[wOffset] <= 0x39)
            {
                nOutLen *= 10;
                nOutLen += data[wOffset] - 0x30;
            }
            else
                if (data[wOffset] != 0x30)
                    return -1;
            return nOutLen;
        }

        // Network Byte Order to Host Byte Order
        public static double GetTwiddleValue(double val)
        {
            byte[] valByteArray = BitConverter.GetBytes(val);
            // The eight bytes are reversed on every machine, without checking the host's byte
            // order.
            Array.Reverse(valByteArray);
            return BitConverter.ToDouble(valByteArray, 0);
        }

        public static double GetElapsedMillisecs()
        {
            DateTime dtNow = DateTime.Now;
            return (dtNow - StartTime).TotalMilliseconds;
        }
        public static double GetElapsedNanosecs()
        {
            DateTime dtNow = DateTime.Now;
            // A TimeSpan tick is 100 nanoseconds, so multiplying ticks by 100 gives nanoseconds
            // since StartTime.
            return (dtNow - StartTime).Ticks * 100.0;
        }

        public static bool AppPrevInstanceExists()
        {
            bool createdNew;

            String FullPath = System.AppDomain.CurrentDomain.BaseDirectory;
            // The mutex name is the application's base directory with '\' and ':' turned into
            // spaces, so separate copies installed in different directories do not see each other.
            FullPath = FullPath.Replace("\\", " ");
            FullPath = FullPath.Replace(":", " ");

            // The mutex is created already owned and kept in a static field so that it lives for
            // the process; createdNew is false when a mutex of that name already exists. A second
            // call in the same process finds the mutex made by the first and returns true.
            m_InstanceMutex = new System.Threading.Mutex(true, FullPath, out createdNew);

            if (!createdNew)
                return true;
            else
                return false;

        }
        #endregion

        #region TradeNo
        /// <summary>
        /// The seed is the hour, second and millisecond digits placed side by side, for example
        /// hour 9, second 5 and millisecond 123 give 95123.
        /// </summary>
        static private int m_iTradeNo = int.Parse(DateTime.Now.Hour.ToString() + DateTime.Now.Second.ToString() + DateTime.Now.Millisecond.ToString());
        static private object m_LockTradeNo = new object();

        public static int GetTradeNo()
        {
            // Increment and read happen under the lock, so concurrent callers get distinct
            // numbers.
            lock (m_LockTradeNo)
            {
                m_iTradeNo++;
                return m_iTradeNo;
            }
        }

        public static void SetTradeNo(int LastTradeNo)
        {
            // Stores LastTradeNo + 1, and GetTradeNo increments before returning, so after
            // SetTradeNo(100) the next number handed out is 102.
            m_iTradeNo = LastTradeNo;
            m_iTradeNo++;

        }

        #endregion

        private static Mutex m_InstanceMutex;

        #region Bytes
        public static unsafe void SetBytes(byte[] bytes, int offset, long value)
        {
            // Pointer writes use the machine's byte order and do no range check; offset plus the
            // value's size must fit in the array, and an empty array throws when pinned.
            fixed (byte* numRef = &bytes[0])
            {
                Byte* ptr1 = numRef + offset;
                *((long*)ptr1) = value;
            }
        }

        public static void SetBytes(byte[] bytes, int offset, string value)
        {
            // Writes ASCII bytes with no terminator and no length limit; the target must have room
            // from offset.
            byte[] temp = Encoding.ASCII.GetBytes(value);
            System.Buffer.BlockCopy(temp, 0, bytes, offset, temp.Length);
        }

        public static void SetBytes(byte[] bytes, int offset, char value)
        {
            // A char becomes two bytes, its UTF-16 code unit in host order, not a single ASCII
            // byte.
            byte[] temp = System.BitConverter.GetBytes(value);
            System.Buffer.BlockCopy(temp, 0, bytes, offset, temp.Length);
        }

        public static void SetBytes(byte[] bytes, int offset, byte[] value)
        {
            System.Buffer.BlockCopy(value, 0, bytes, offset, value.Length);
        }

        public static void SetBytes(byte[] bytes, int offset, byte[] value, int MsgLen)
        {
            // Copies only the first MsgLen bytes of value.
            System.Buffer.BlockCopy(value, 0, bytes, offset, MsgLen);
        }

        public static unsafe void SetBytes(byte[] bytes, int offset, short value)
        {
            fixed (byte* numRef = &bytes[0])
            {
                Byte* ptr1 = numRef + offset;
                *((short*)ptr1) = value;

            }
        }
        public static unsafe void SetBytes(byte[] bytes, int offset, byte value)
        {
            fixed (byte* numRef = &bytes[0])
            {
                Byte* ptr1 = numRef + offset;
                *ptr1 = value;

            }
        }
        public static unsafe void SetBytes(byte[] bytes, int offset, int value)
        {
            fixed (byte* numRef = &bytes[0])
            {
                Byte* ptr1 = numRef + offset;
                *((int*)ptr1) = value;

            }
        }

        public static void SetBytes(byte[] bytes, int offset, UInt16 value)
        {
            // The cast keeps the bit pattern, so 65535 is written as the same two bytes as -1.
            SetBytes(bytes, offset, (short)value);
        }
        public static void SetBytes(byte[] bytes, int offset, UInt32 value)
        {
            SetBytes(bytes, offset, (int)value);
        }
        public static void SetBytes(byte[] bytes, int offset, UInt64 value)
        {
            SetBytes(bytes, offset, (Int64)value);
        }
        public static unsafe void SetBytes(byte[] bytes, int offset, Single value)
        {
            // Reinterprets the float's IEEE bits as an int through a pointer instead of converting
            // the number, so the stored bytes are the raw floating-point image.
            SetBytes(bytes, offset, *(int*)&value);
        }
        public static unsafe void SetBytes(byte[] bytes, int offset, double value)
        {
            // Same bit reinterpretation for a double, through the 64-bit overload.
            SetBytes(bytes, offset, *(Int64*)&value);
        }

        #endregion

        #region GetBytes
        public static Int16 GetShort(byte[] bytes, int offset)
        {
            // BitConverter reads host order like UnsafeGetShort but checks bounds and throws
            // instead of reading past the array.
            return BitConverter.ToInt16(bytes, offset);
        }
        public static int GetInt(byte[] bytes, int offset)
        {
            return BitConverter.ToInt32(bytes, offset);

        }

        public static long GetLong(byte[] bytes, int offset)
        {
            return BitConverter.ToInt64(bytes, offset);
        }
        #endregion
    }
}
