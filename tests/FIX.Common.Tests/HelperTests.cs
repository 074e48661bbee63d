/*
 * Checks the FIX.Common helpers through their observable results. These cover byte-buffer reads
 * and writes at fixed offsets, fixed-width digit padding and parsing, struct marshalling to and
 * from byte arrays, and time conversions between DateTime, epoch seconds, nanoseconds and seconds
 * since 1980. The tests also cover price and logging formats, XML round trips, trade numbering,
 * special-character filtering, Cryption output, and attribute and exception helpers. Most tests
 * pair a Methods call with its GenericMethods counterpart, so the two are held to the same
 * results.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Xunit;

namespace FIX.Common.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Pack = 1 leaves no padding, so Header marshals to 2 + 4 + 6 = 12 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Header
        {
            public short Code;
            public int Length;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 6)]
            public string Symbol;
        }

        /// <summary>
        /// Named holds a string marshalled as a pointer, so marshalling it must place the text in
        /// unmanaged memory.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Named
        {
            public int Id;
            [MarshalAs(UnmanagedType.LPStr)]
            public string Name;
        }

        /// <summary>
        /// As a class, HeaderClass is filled in place by the BytesToStruct overload that takes a
        /// target object.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public class HeaderClass
        {
            public short Code;
            public int Length;
        }

        [Fact]
        public void BytesAreWrittenAndReadBack()
        {
            // The values are packed back to back with no gaps: short at 0–1, int at 2–5, long at
            // 6–13, byte at 14, double at 15–22 and "AB" at 23–24. The Get and UnsafeGet readers
            // must therefore handle unaligned offsets.
            byte[] buffer = new byte[32];
            Methods.SetBytes(buffer, 0, (short)-2);
            Methods.SetBytes(buffer, 2, 123456789);
            Methods.SetBytes(buffer, 6, 1234567890123L);
            Methods.SetBytes(buffer, 14, (byte)7);
            Methods.SetBytes(buffer, 15, 2.5);
            Methods.SetBytes(buffer, 23, "AB");
            Assert.Equal(-2, Methods.GetShort(buffer, 0));
            Assert.Equal(-2, Methods.UnsafeGetShort(buffer, 0));
            Assert.Equal(123456789, Methods.GetInt(buffer, 2));
            Assert.Equal(123456789, Methods.UnsafeGetInt(buffer, 2));
            Assert.Equal(1234567890123L, Methods.GetLong(buffer, 6));
            Assert.Equal(1234567890123L, Methods.UnsafeGetLong(buffer, 6));
            Assert.Equal(7, buffer[14]);
            Assert.Equal(2.5, BitConverter.ToDouble(buffer, 15));
            Assert.Equal("AB", Methods.ConvertToString(buffer, 23, 2));
            // ConvertToString stops at the first zero byte, so { 65, 66, 0, 67 } gives "AB". A
            // null array gives an empty string.
            Assert.Equal("AB", Methods.ConvertToString(new byte[] { 65, 66, 0, 67 }));
            Assert.Equal(string.Empty, Methods.ConvertToString(null));

            byte[] text = Encoding.ASCII.GetBytes("XXXXXXXX");
            // Five bytes are written from offset 2: "abc" followed by two zero bytes. The final
            // 'X' at offset 7 stays as it was.
            Methods.ConvertToByteArray(ref text, 2, "abc", 5);
            Assert.Equal(new byte[] { 88, 88, 97, 98, 99, 0, 0, 88 }, text);

            // The two bytes at offset 1 are read with the first byte as most significant, so 1, 2
            // gives 0x0102.
            Assert.Equal(0x0102, Methods.GetMessageCode(new byte[] { 9, 1, 2 }, 1));
            Assert.Equal(0x0102030405060708L, Methods.GetApplMsgID(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }));
            // The long overload reverses all eight bytes, so 0x0102030405060708 comes back as
            // 0x0807060504030201.
            Assert.Equal(0x0807060504030201L, Methods.GetApplMsgID(0x0102030405060708L));
            Assert.Equal(1.5, Methods.GetTwiddleValue(BitConverter.ToDouble(new byte[] { 0x3F, 0xF8, 0, 0, 0, 0, 0, 0 }, 0)));
            Assert.Equal("10.0.0.1", Methods.GetIPAddress(BitConverter.ToInt32(new byte[] { 10, 0, 0, 1 }, 0)));
            // The result is padded with spaces to length 5, and its last byte is zero.
            Assert.Equal("ab  \0", Encoding.ASCII.GetString(Methods.GetByteArray("ab", 5)));
        }

        [Fact]
        public void DigitsArePaddedAndParsed()
        {
            byte[] buffer = Encoding.ASCII.GetBytes("#######");
            // The value is written as five zero-padded digits from offset 1, leaving the '#' on
            // each side untouched.
            Methods.PadLeft(42, buffer, 1);
            Assert.Equal("#00042#", Encoding.ASCII.GetString(buffer));
            MemoryStream stream = new MemoryStream();
            Methods.FillMemoryStream(7, stream);
            Assert.Equal("00007", Encoding.ASCII.GetString(stream.ToArray()));
            Assert.Equal("00123", Methods.PadLeftex(123));
            // A value wider than five digits is kept whole, not cut down.
            Assert.Equal("123456", Methods.PadLeftex(123456));

            byte[] digits = Encoding.ASCII.GetBytes("x01234");
            // ToInt32 reads the four characters "0123" from offset 1 and gives 123. The Fixed and
            // isLength forms read five characters, "01234", and give 1234.
            Assert.Equal(123, Methods.ToInt32(digits, 1, 4));
            Assert.Equal(1234, Methods.ToInt32Fixed(digits, 1));
            Assert.Equal(1234, Methods.isLength(digits, 1, 5));
            Assert.Equal(1234, Methods.isLengthFixed(digits, 1));
            Assert.Equal(-1, Methods.isLength(Encoding.ASCII.GetBytes("01a34"), 0, 5));
            // isLength gives -1 for a non-digit, and the test also expects -1 for "11234".
            Assert.Equal(-1, Methods.isLength(Encoding.ASCII.GetBytes("11234"), 0, 5));
            Assert.Equal(-1, Methods.isLengthFixed(Encoding.ASCII.GetBytes("0123x"), 0));
        }

        [Fact]
        public void StructsMarshalBothWays()
        {
            Header header = new Header { Code = 300, Length = 70000, Symbol = "INFY" };
            byte[] bytes = Methods.StructToBytes(header);
            // 12 matches the packed size of Header: 2 + 4 + 6 bytes.
            Assert.Equal(12, bytes.Length);
            byte[] outBytes;
            Assert.Equal(bytes, Methods.StructToBytes(header, out outBytes));
            byte[] buffer = new byte[14];
            // The return value is the byte count written, 12, which fills the 14-byte buffer from
            // offset 2 to its end.
            Assert.Equal(12, Methods.StructToBytes(header, buffer, 2));
            Methods.StructToBytes(header, out outBytes, 6);
            // With a length of 6, only the first six bytes are returned, covering Code and Length
            // but not Symbol.
            Assert.Equal(6, outBytes.Length);

            Assert.Equal(header, (Header)Methods.BytesToStruct(bytes, typeof(Header)));
            Assert.Equal(header, (Header)Methods.BytesToStruct(buffer, typeof(Header), 2));
            HeaderClass filled = new HeaderClass();
            Methods.BytesToStruct(bytes, typeof(HeaderClass), filled);
            Assert.Equal(70000, filled.Length);
            Assert.Equal(header, Methods.ReadUsingMarshalUnsafe<Header>(bytes));

            Assert.Equal(bytes, GenericMethods.ObjectToBytes(header));
            // A plain object cannot be marshalled, so ObjectToBytes gives null rather than
            // throwing.
            Assert.Null(GenericMethods.ObjectToBytes(new object()));
            Assert.Equal(header, (Header)GenericMethods.BytesToObject(bytes, typeof(Header)));
            Assert.Equal(header, (Header)GenericMethods.RawDataToObject(ref bytes, typeof(Header)));

            // A short array fills the leading fields; the rest read as zero.
            foreach (Header partial in new[] { (Header)GenericMethods.BytesToObject(new byte[] { 1, 0 }, typeof(Header)), (Header)Methods.BytesToStruct(new byte[] { 1, 0 }, typeof(Header)) })
            {
                // Bytes 1, 0 read as Code 1 with the low byte first.
                Assert.Equal(1, partial.Code);
                Assert.Equal(0, partial.Length);
                Assert.Equal("", partial.Symbol);
            }

            // A structure holding a reference is written into fresh memory with nothing freed.
            for (int i = 0; i < 200; i++)
            {
                // The loop runs 200 times so that repeated marshalling of the pointer field is
                // exercised. The first four bytes must always hold Id.
                Assert.Equal(i, BitConverter.ToInt32(Methods.StructToBytes(new Named { Id = i, Name = "n" + i }), 0));
                Assert.Equal(i, BitConverter.ToInt32(GenericMethods.ObjectToBytes(new Named { Id = i, Name = "n" + i }), 0));
            }
        }

        [Fact]
        public void TimesConvert()
        {
            DateTime moment = new DateTime(2024, 3, 5, 10, 20, 30);
            int seconds = Methods.GetTimeInSeconds(moment);
            // Worked value: 1 January 2024 is 1704067200 seconds after 1970. Adding 64 days gives
            // 1709596800, and adding 10:20:30 (37230 s) gives 1709634030, so the DateTime is read
            // without any time zone shift.
            Assert.Equal(1709634030, seconds);
            Assert.Equal(moment, Methods.GetDateTime(seconds));
            // GetOrderTime counts seconds since 1 January 1980 and adds 19800 seconds (5 h 30
            // min). GetODINFormatTime below counts the same seconds without that addition.
            Assert.Equal((int)(moment - new DateTime(1980, 1, 1)).TotalSeconds + 19800, Methods.GetOrderTime(moment));
            long eti = Methods.GetTimeNanoSeconds(moment);
            // The nanosecond value is the epoch seconds times 1,000,000,000.
            Assert.Equal(1709634030000000000L, eti);
            Assert.Equal(moment, Methods.GetETITime(eti));
            Assert.Equal((int)(moment - new DateTime(1980, 1, 1)).TotalSeconds, Methods.GetODINFormatTime(moment));
            Assert.Equal(Methods.GetODINFormatTime(moment) + 60, Methods.GetODINFormatTime(eti, 60));
            // When the nanosecond time and the DateTime give the same instant, the three-argument
            // form is expected to return just the 60 passed in.
            Assert.Equal(60, Methods.GetODINFormatTime(eti, moment, 60));
            Assert.Equal("05-MAR-2024", Methods.FormatDate("dd-MMM-yyyy", moment, true));
            // The true flag upper-cases the month, giving "MAR". The seconds overload with false
            // keeps "Mar".
            Assert.Equal("05-Mar-2024", Methods.FormatDate("dd-MMM-yyyy", seconds, false));
            Assert.StartsWith("M", Methods.GetUniqueID());
            Assert.NotEqual(Methods.GetUniqueID(), Methods.GetUniqueID());
            double before = Methods.GetElapsedNanosecs();
            Assert.True(before > 0);
            System.Threading.Thread.Sleep(5);
            // The threshold is 4,000,000 ns after a 5 ms sleep, which leaves one millisecond of
            // slack for timer resolution.
            Assert.True(Methods.GetElapsedNanosecs() - before >= 4000000);
            // The nanosecond and millisecond clocks must agree within 50 ms.
            Assert.InRange(Methods.GetElapsedNanosecs() / 1000000.0 - Methods.GetElapsedMillisecs(), -50, 50);
        }

        [Fact]
        public void FormatsFollowTheirRules()
        {
            Assert.Equal("5.00", Methods.FormatPrice((object)5, 2));
            // 1.2345 at three places gives 1.235, so a trailing 5 is rounded up, not to even.
            Assert.Equal("1.235", Methods.FormatPrice((object)1.2345m, 3));
            Assert.Equal("2.5", Methods.FormatPrice((object)2.46, 1));
            // A string argument, even one holding a number, gives an empty result.
            Assert.Equal("", Methods.FormatPrice((object)"7", 2));
            Assert.Equal(0, Methods.InThousands(DBNull.Value));
            Assert.Equal(2.5, Methods.InThousands(2500));
            long value = 1234;
            Methods.Round(ref value, 100);
            // Worked rounding to the nearest 100: 1234 goes down to 1200 and 1251 goes up to 1300.
            Assert.Equal(1200, value);
            value = 1251;
            Methods.Round(ref value, 100);
            Assert.Equal(1300, value);
            Assert.True(Methods.IsStringEmpty(null));
            Assert.True(Methods.IsStringEmpty(""));
            // Only null and "" count as empty here; the integer 0 does not.
            Assert.False(Methods.IsStringEmpty(0));
            // The 6 ms show as a four-digit fraction, "0060", and the date is written day first,
            // then a "|", the text and a newline.
            Assert.Equal("02-01-2024 03:04:05.0060|text" + Environment.NewLine, Methods.GetFormattedStringForLogging("text", new DateTime(2024, 1, 2, 3, 4, 5, 6)));
            // Two decimals and no group separator are expected.
            Assert.Equal("1234.50", GenericMethods.GetUIString(1234.5));
        }

        [Fact]
        public void ArrayListRoundTripsThroughXml()
        {
            string path = TestFiles.NewPath("list.xml");
            Methods.SerializeArrayList(new ArrayList { "a", 2, 3.5 }, path);
            // A string, an int and a double must come back with the same values and types.
            Assert.Equal(new ArrayList { "a", 2, 3.5 }, Methods.DeSerializeArrayList(path));
        }

        [Fact]
        public void TradeNumbersFollowTheLastOne()
        {
            Methods.SetTradeNo(500);
            // After SetTradeNo(500), the first number handed out is 502 and the next is 503.
            Assert.Equal(502, Methods.GetTradeNo());
            Assert.Equal(503, Methods.GetTradeNo());
        }

        [Fact]
        public void SecondInstanceCheckSaysTrue()
        {
            // The first call's result is not checked. The second call, and the GenericMethods
            // form, must report true.
            Methods.AppPrevInstanceExists();
            Assert.True(Methods.AppPrevInstanceExists());
            Assert.True(GenericMethods.AppPrevInstanceExists());
        }

        [Fact]
        public void SpecialCharactersAreFoundAndReplaced()
        {
            GenericMethods methods = GenericMethods.Instance;
            // The "$$" is removed when the replacement is empty, and "/" becomes a space when the
            // replacement is " ".
            Assert.Equal("666000832GLF", methods.ReplacespecialChars("666000832$$GLF", ""));
            Assert.Equal("a b", methods.ReplacespecialChars("a/b", " "));
            // Passing 2 gives true for a string with two special characters ('$', '#') and false
            // for one with a single '$'.
            Assert.True(methods.HasSpecialChars("a$b#c", 2));
            Assert.False(methods.HasSpecialChars("a$bc", 2));
            Assert.True(methods.HasSpecialChars(Encoding.ASCII.GetBytes("ab?")));
            Assert.False(methods.HasSpecialChars(Encoding.ASCII.GetBytes("abc")));
            // A null byte array counts as having no special characters.
            Assert.False(methods.HasSpecialChars((byte[])null));
            Assert.True(methods.IsSpecialChar('.'));
            Assert.False(methods.IsSpecialChar('x'));

            Array[] parts = GenericMethods.GetListInParts(new[] { 1, 2, 3, 4, 5 }, 2);
            // Five items in parts of two give three parts, and the last part holds only 5. The
            // untyped form returns object arrays, while the generic form returns int arrays.
            Assert.Equal(3, parts.Length);
            Assert.Equal(new object[] { 5 }, parts[2]);
            Array[] typed = GenericMethods.GetListInParts<int>(new[] { 1, 2, 3 }, 2);
            Assert.Equal(new[] { 1, 2 }, (int[])typed[0]);

            byte[] bytes = new byte[8];
            GenericMethods.SetLong(bytes, 99L);
            Assert.Equal(99L, GenericMethods.GetLong(bytes));
            GenericMethods.SetString(bytes, "ABCDEFGHIJ");
            // SetString writes only as much as the 8-byte array holds, so "ABCDEFGHIJ" reads back
            // as "ABCDEFGH".
            Assert.Equal("ABCDEFGH", GenericMethods.GetString(bytes));
        }

        [Fact]
        public void CryptionGivesHexTextAndItsLength()
        {
            Cryption cryption = new Cryption();
            string first, second, other;
            int length;
            // The same inputs must give the same upper-case hex text. The out length must equal
            // that text's length.
            cryption.Encryption("secret", "newpass", "KEY12345", out first, out length);
            Assert.Matches("^[0-9A-F]+$", first);
            Assert.Equal(first.Length, length);
            cryption.Encryption("secret", "newpass", "KEY12345", out second, out length);
            Assert.Equal(first, second);
            cryption.Encryption1("secret", "newpass", "KEY12345", out other, out length);
            Assert.Matches("^[0-9A-F]+$", other);
            Assert.Equal(other.Length, length);
            // Encryption1 must give a different result from Encryption for identical inputs.
            Assert.NotEqual(first, other);

            // A five-character key is expected to throw CryptographicException in both methods,
            // and so is a ten-character secret with the eight-character key.
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => cryption.Encryption("secret", "", "SHORT", out first, out length));
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => cryption.Encryption1("secret", "", "SHORT", out first, out length));
            Assert.Throws<System.Security.Cryptography.CryptographicException>(() => cryption.Encryption("longsecret", "", "KEY12345", out first, out length));
        }

        enum Side
        {
            [StringValue("B")] Buy,
            Sell
        }

        [Fact]
        public void EnumStringValuesComeFromTheAttribute()
        {
            Assert.Equal("B", Side.Buy.GetStringValue());
            // Sell has no StringValue attribute, so GetStringValue gives null.
            Assert.Null(Side.Sell.GetStringValue());
        }

        class Order
        {
            [PropertyUsage("Order No")] public int Number { get; set; }
            [PropertyUsage(true)] public int Hidden { get; set; }
        }

        [Fact]
        public void PropertyUsageDisplaysOrdersAndCompares()
        {
            PropertyInfo number = typeof(Order).GetProperty("Number");
            PropertyInfo hidden = typeof(Order).GetProperty("Hidden");
            PropertyUsageAttribute numberUsage = (PropertyUsageAttribute)number.GetCustomAttributes(typeof(PropertyUsageAttribute), false)[0];
            PropertyUsageAttribute hiddenUsage = (PropertyUsageAttribute)hidden.GetCustomAttributes(typeof(PropertyUsageAttribute), false)[0];
            Assert.Equal("Order No", numberUsage.FetchTextToDisplay(number));
            // The bool constructor sets no display text, so the property's own name is shown.
            Assert.Equal("Hidden", hiddenUsage.FetchTextToDisplay(hidden));

            PropertyUsageAttribute[] sorted = { new PropertyUsageAttribute { Position = 5 }, new PropertyUsageAttribute { Position = 1 }, new PropertyUsageAttribute { Position = 3 } };
            Array.Sort(sorted);
            // Array.Sort goes through CompareTo, which orders by Position.
            Assert.Equal(new[] { 1, 3, 5 }, Array.ConvertAll(sorted, p => p.Position));
            // CompareTo(null) gives -1.
            Assert.Equal(-1, sorted[0].CompareTo(null));

            // The test expects equality despite the extra text "x", and inequality with the
            // attribute built from display text.
            Assert.True(hiddenUsage.Equals(new PropertyUsageAttribute(true, "x")));
            Assert.False(hiddenUsage.Equals(numberUsage));
        }

        [Fact]
        public void ErrorsDescribeThemselves()
        {
            // Format gives an empty string for null. For an exception with an inner one, it writes
            // tab-separated Message and Method lines and an "Inner Error" section.
            Assert.Equal(string.Empty, OMSException.Format(null));
            string formatted = OMSException.Format(new OMSException("outer", new InvalidOperationException("inner")));
            Assert.Contains("Message\t:outer", formatted);
            Assert.Contains("Method\t:ErrorsDescribeThemselves", formatted);
            Assert.Contains("Inner Error" + Environment.NewLine + "Message\t:inner", formatted);

            DBException db = new DBException(new Exception("no table"), "Update Fail");
            // DBException takes its Message from the wrapped exception and its Reason from the
            // second argument.
            Assert.Equal("no table", db.Message);
            Assert.Equal("Update Fail", db.Reason);

            Assert.StartsWith("Error in Method - Reader, ErrorCode = 5" + Environment.NewLine, new DriverException(new byte[] { 1 }, "Reader", 5).ToString());
            // ErrorObject takes the socket error code from a SocketException, and 0 from any other
            // exception.
            Assert.Equal(10061, new ErrorObject(new System.Net.Sockets.SocketException(10061)).ErrorCode);
            Assert.Equal(0, new ErrorObject(new Exception()).ErrorCode);

            OperationResult result = new OperationResult(true) { ErrorMsg = "m", Obj = 3 };
            OperationResult copy = (OperationResult)result.Clone();
            Assert.NotSame(result, copy);
            Assert.True(copy.Success);
            Assert.Equal("m", copy.ErrorMsg);
            // The clone is a new object that copies Success and ErrorMsg. Its OperationalState is
            // expected to read FAILED even though Success is true.
            Assert.Equal(OperationState.FAILED, copy.OperationalState);
        }
    }
}
