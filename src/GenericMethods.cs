/*
 * Holds a fixed set of 32 ASCII symbol characters and methods that strip, count or test for them
 * in strings, byte arrays and single characters. Every one of these methods walks the same stored
 * enumerator over that set, resetting it first. The class also carries static helpers: a
 * named-mutex check for another running copy started from the same folder, splitting an array into
 * fixed-size chunks, reading and writing a long or ASCII text at the start of a byte buffer,
 * copying marshalable structures to and from raw bytes, and two-decimal number formatting.
 */
using System;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;
using System.Threading;

namespace FIX.Common
{
    public class GenericMethods
    {
        #region Constructor

        /// <summary>
        /// Enumerator over CharArray shared by every matching method. It keeps its position between
        /// calls, so each method calls Reset before walking it, and a walk that breaks early leaves
        /// it partway through the array.
        /// </summary>
        IEnumerator CharEnumerator;
        /// <summary>
        /// The 32 characters treated as special. The enumerator reads the live array, so changing
        /// an entry through this public field changes what every matching method finds.
        /// </summary>
        public char[] CharArray = new char[32];
        /// <summary>
        /// Kept in a static field so the mutex opened by AppPrevInstanceExists stays referenced
        /// after that method returns.
        /// </summary>
        private static Mutex instanceMutex;

        public GenericMethods()
        {
            CharArray[1] = '`';
            CharArray[2] = '~';
            CharArray[3] = '!';
            CharArray[4] = '@';
            CharArray[5] = '#';
            CharArray[6] = '$';
            CharArray[7] = '%';
            CharArray[8] = '^';
            CharArray[9] = '&';
            CharArray[10] = '*';
            CharArray[11] = '(';
            CharArray[12] = ')';
            CharArray[13] = ',';
            CharArray[14] = '_';
            CharArray[15] = '+';
            CharArray[16] = '-';
            CharArray[17] = '=';
            CharArray[18] = '{';
            CharArray[19] = '}';
            CharArray[20] = '|';
            CharArray[21] = '[';
            CharArray[22] = ']';
            CharArray[23] = '\\';
            CharArray[24] = ':';
            CharArray[25] = '"';
            CharArray[26] = ';';
            CharArray[27] = '\'';
            CharArray[28] = '<';
            CharArray[29] = '>';
            CharArray[30] = '?';
            CharArray[31] = '.';
            // Slot 0 is filled last but is still enumerated first, because enumeration follows
            // index order, not assignment order.
            CharArray[0] = '/';
            CharEnumerator = CharArray.GetEnumerator();

        }

        #endregion

        #region Member Functions
        /// <summary>
        /// Removes Special characters in the string
        ///  (for e.g.666000832$$GLF to 666000832GLF if replaced is "")
        ///  (Note the $ has been removed only). 
        ///  Note in case replaced is " " all $ will be replaced
        ///  by a blank space
        /// </summary>
        /// <param name="source"></param>
        /// <param name="replaced"></param>
        /// <returns></returns>
        public string ReplacespecialChars(string source, string replaced)
        {
            // Each of the 32 characters is replaced in array order over the running result, so
            // replacement text containing a character listed later is itself rewritten by that
            // later pass. An empty source comes back empty, and a null source throws at the first
            // Replace.
            string returnValue = source;
            CharEnumerator.Reset();
            while (CharEnumerator.MoveNext())
            {
                char c = (char)CharEnumerator.Current;
                returnValue = returnValue.Replace((c.ToString()), replaced);
            }
            return returnValue;
        }       

        /// <summary>
        /// Returns true if the string holds the required number of special chars, else false
        /// </summary>
        /// <param name="keyString"></param>
        /// <param name="numberOfSpecialCharRequired"></param>
        /// <returns></returns>
        public bool HasSpecialChars(String keyString, int numberOfSpecialCharRequired)
        {
            bool isSpecialCharPresent = false;
            //to track the number of special char in a string          
            int charCounter = 0;

            CharEnumerator.Reset();

            foreach (char c in keyString)
            {
                // Restarted for every character of keyString so each one is compared against the
                // whole set from slot 0.
                CharEnumerator.Reset();
                while (CharEnumerator.MoveNext())
                {
                    char specialChar = (char)CharEnumerator.Current;

                    if (c == specialChar)
                    {
                        charCounter++;
                        // Stop at the first match so one character adds at most 1 to the count.
                        break;
                    }
                }
                // Checked after every character, so for a positive number this means "at least
                // that many". For example, "a$b#c" with 2 counts '$', then '#', and returns true
                // at '#'. An empty string or a negative number gives false, and 0 gives true for
                // any non-empty string.
                if (charCounter == numberOfSpecialCharRequired)
                {
                    isSpecialCharPresent = true;
                    break;
                }
            }
            
            return isSpecialCharPresent;
        }

        public bool HasSpecialChars(byte[] byteArray)
        {
            bool isSpecialCharPresent = false;

            // A null array gives false, and so does an empty one, since the loop never runs.
            if (byteArray == null)
                return isSpecialCharPresent;

            CharEnumerator.Reset();

            foreach (byte c in byteArray)
            {
                CharEnumerator.Reset();
                while (CharEnumerator.MoveNext())
                {
                    // Every listed character is ASCII, so Convert.ToByte cannot overflow here, and
                    // each byte is compared with the character's ASCII code, e.g. 0x24 for '$'.
                    byte specialChar = Convert.ToByte((char)CharEnumerator.Current);

                    if (c == specialChar)
                    {
                        isSpecialCharPresent = true;
                        break;
                    }
                }
                if (isSpecialCharPresent)
                {
                    break;
                }
            }
            return isSpecialCharPresent;
        }

        /// <summary>
        /// Method to detect single special char in a string.
        /// </summary>
        /// <param name="keyChar"></param>
        /// <returns></returns>
        public bool IsSpecialChar(Char keyChar)
        {
            // Linear scan of the 32 entries that returns true at the first match.
            bool isSpecialCharPresent = false;

            CharEnumerator.Reset();

            while (CharEnumerator.MoveNext())
            {
                Char specialChar = (Char)CharEnumerator.Current;

                if (keyChar == specialChar)
                {
                    isSpecialCharPresent = true;
                    break;
                }
            }
            return isSpecialCharPresent;
        }


        /// <summary>
        /// Method to restrict users from opening multiple 
        /// instances of the Application. 
        /// </summary>
        /// <returns></returns>
        public static bool AppPrevInstanceExists()
        {
            bool createdNew;

            // The name is the application's base folder with backslashes and colons turned into
            // spaces, so C:\App\ becomes "C  App ". Copies started from the same folder therefore
            // share one mutex, while copies in other folders do not.
            string appName = AppDomain.CurrentDomain.BaseDirectory.Replace("\\"," ");
            appName = appName.Replace(":", " ");

            // With initiallyOwned true, a createdNew of true means this process created and owns
            // the mutex. A false value means a mutex of that name already existed, so another copy
            // holds it and true is returned.
            instanceMutex = new Mutex(true, appName, out createdNew);

            return !createdNew;
        }


        /// <summary>
        /// Splits bufferList into consecutive chunks of noOfElement items, the last one shorter.
        /// For example, length 7 with noOfElement 3 gives object[] chunks of 3, 3 and 1 items, in
        /// order. An empty array gives an empty result, and value-type elements are boxed into the
        /// object[] chunks.
        /// </summary>
        public static Array[] GetListInParts(Array bufferList, int noOfElement)
        {

            ArrayList arlst = new ArrayList();

            double count = bufferList.Length;
            if (noOfElement < count)
            {
                int arrayMaxSize = Convert.ToInt32(Math.Ceiling(count / noOfElement));
            }

            for (int startIndex = 0; startIndex < count; startIndex += noOfElement)
            {
                // Clamps to what remains: at startIndex 6 of a 7-item array this is Math.Min(3, 1)
                // = 1.
                int arrayLength = Math.Min(noOfElement, bufferList.Length - startIndex);
                object[] childData = (object[])Array.CreateInstance(typeof(object), arrayLength);                
                Array.Copy(bufferList, startIndex, childData, 0, arrayLength);
                arlst.Add(childData);             
            }

            // ArrayList.ToArray(typeof(Array)) builds an Array[] whose items are the chunk arrays
            // in order.
            return ((Array[])arlst.ToArray(typeof(Array)));
        }

        /// <summary>
        /// Same split as the non-generic overload, but each chunk is a T[]. Array.Copy throws if
        /// bufferList's elements cannot be stored as T.
        /// </summary>
        public static Array[] GetListInParts<T>(Array bufferList, int noOfElement)
        {
            ArrayList arlst = new ArrayList();

            double count = bufferList.Length;
            if (noOfElement < count)
            {
                int arrayMaxSize = Convert.ToInt32(Math.Ceiling(count / noOfElement));
            }


            for (int startIndex = 0; startIndex < count; startIndex += noOfElement)
            {
                int arrayLength = Math.Min(noOfElement, bufferList.Length - startIndex);
                T[] childData = (T[])Array.CreateInstance(typeof(T), arrayLength);
                Array.Copy(bufferList, startIndex, childData, 0, arrayLength);
                arlst.Add(childData);

            }

            return ((Array[])arlst.ToArray(typeof(Array)));
        }
        #endregion

        #region Bytes 

        /// <summary>
        /// Reads the first 8 bytes in the machine's byte order, as BitConverter does, so it
        /// round-trips with SetLong. Fewer than 8 bytes throws.
        /// </summary>
        public static long GetLong(byte[] bytes)
        {
            return BitConverter.ToInt64(bytes, 0);
        }

        public static string GetString(byte[] bytes)
        {
            // Decodes every byte, trailing zeros included, which come back as '\0' characters.
            // Bytes above 127 decode as '?'.
            return (Encoding.ASCII.GetString(bytes));
        }

        public static void SetLong(byte[] bytes, long value)
        {
            // Writes 8 bytes at offset 0 and leaves the rest of the buffer untouched. A buffer
            // shorter than 8 bytes makes BlockCopy throw.
            byte[] temp = BitConverter.GetBytes(value);
            Buffer.BlockCopy(temp, 0, bytes, 0, temp.Length);
        }

        public static void SetString(byte[] bytes, string s)
        {
            // Non-ASCII characters become '?'. Text longer than the buffer is cut to fit, while
            // shorter text leaves the later bytes as they were, with no terminator written. A null
            // buffer writes nothing.
            byte[] temp = Encoding.ASCII.GetBytes(s);
            if (bytes != null)
            {
                Buffer.BlockCopy(temp, 0, bytes, 0, Math.Min(temp.Length, bytes.Length));
            }
        }

        /// <summary>
        /// Used to convert an object into Native Bytes
        /// </summary> 
        public static Byte[] ObjectToBytes(Object o)
        {
            try
            {
                // The size of the unmanaged layout, which can differ from the managed object. The
                // native copy lives in COM task memory, which the finally block frees even when
                // marshaling fails.
                int rawsize = Marshal.SizeOf(o);
                Byte[] dataByteArray = new byte[rawsize];
                IntPtr buffer = Marshal.AllocCoTaskMem(rawsize);
                try
                {
                    Marshal.StructureToPtr(o, buffer, false);
                    Marshal.Copy(buffer, dataByteArray, 0, rawsize);
                }
                finally
                {
                    Marshal.FreeCoTaskMem(buffer);
                }
                return dataByteArray;
            }
            catch (Exception)
            {
                // Any failure, such as a null or non-marshalable object, yields null instead of an
                // exception.
                return null;
            }
        }

        /// <summary>
        /// Used to constract an object from the Native Bytes
        /// </summary>
        /// <param name="byteArray">byte[]</param>
        /// <param name="type">object type to be formed</param>
        /// <returns>Object</returns>
        public static Object BytesToObject(Byte[] byteArray, Type type)
        {

            // nonPublic true allows a type whose parameterless constructor is not public. This
            // instance only supplies the size; the returned object is the new one built by
            // PtrToStructure.
            Object o = Activator.CreateInstance(type,true);

            int size = Marshal.SizeOf(o);
            // Bytes past the structure's size are ignored: a 20-byte array for a 16-byte structure
            // copies 16.
            int rawsize = Math.Min(size, byteArray.Length);

            // The whole structure is allocated, and zeroed for a short array, so fields past its
            // end read 0.
            IntPtr ptr = Marshal.AllocCoTaskMem(size);
            if (rawsize < size)
                Marshal.Copy(new byte[size], 0, ptr, size);
            Marshal.Copy(byteArray, 0, ptr, rawsize);
            o = Marshal.PtrToStructure(ptr, type);

            Marshal.FreeCoTaskMem(ptr);

            return o;

        }

        public static Object RawDataToObject(ref byte[] rawdata, Type type)
        {
            Object anytype = null;
            // Pinning stops the garbage collector from moving the array while its address is in
            // use. This lets the structure be read straight from the array's first
            // Marshal.SizeOf(type) bytes with no intermediate copy.
            GCHandle gcHndl = GCHandle.Alloc(rawdata, GCHandleType.Pinned);
            try
            {
                IntPtr dataPtr = gcHndl.AddrOfPinnedObject();
                anytype = Marshal.PtrToStructure(dataPtr, type);
            }
            catch (Exception ex)
            {
                // A failed read is written to the console and null is returned. The pin is
                // released in the finally block either way.
                System.Console.WriteLine(OMSException.Format(ex));
            }
            finally
            {
                gcHndl.Free();
            }

            return anytype;
        }
        #endregion

        #region "Generic Format"

        public static string GetUIString(double data)
        {
            // Gives at least one integer digit, exactly two rounded decimals and no group
            // separators, using the current culture's decimal mark. For example, 1234.567 gives
            // 1234.57 and 0.5 gives 0.50.
            return (data.ToString("#####0.00"));
        }
        #endregion

        /// <summary>
        /// Shared instance created when the class is first used. Its enumerator is the one all
        /// callers of the matching methods move.
        /// </summary>
        public static GenericMethods Instance = new GenericMethods();

    }

}
