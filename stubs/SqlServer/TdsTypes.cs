/*
 * TDS encoding for the SQL Server stand-in (see Program.cs): the token writer, the reader of RPC
 * parameter values, and the mapping of MariaDB result columns to TDS types (MS-TDS 2.2.5, 2.2.7).
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    public class TokenWriter
    {
        readonly MemoryStream m_Data = new MemoryStream();
        readonly BinaryWriter m_Writer;

        public TokenWriter()
        {
            m_Writer = new BinaryWriter(m_Data, Encoding.Unicode);
        }

        public byte[] ToArray()
        {
            m_Writer.Flush();
            return m_Data.ToArray();
        }

        public void Byte(byte value) { m_Writer.Write(value); }
        public void UInt16(ushort value) { m_Writer.Write(value); }
        public void Int32(int value) { m_Writer.Write(value); }
        public void UInt32(uint value) { m_Writer.Write(value); }
        public void Int64(long value) { m_Writer.Write(value); }
        public void Bytes(byte[] value) { m_Writer.Write(value); }

        public void BVarChar(string value)
        {
            Byte((byte)value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        public void UsVarChar(string value)
        {
            UInt16((ushort)value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        /// <summary>Writes a token whose USHORT length precedes what body writes.</summary>
        void LengthToken(byte token, Action<TokenWriter> body)
        {
            TokenWriter inner = new TokenWriter();
            body(inner);
            byte[] data = inner.ToArray();
            Byte(token);
            UInt16((ushort)data.Length);
            Bytes(data);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            LengthToken(0xE3, w => { w.Byte(type); w.BVarChar(newValue); w.BVarChar(oldValue); });
        }

        public void EnvChangeBytes(byte type, byte[] newValue)
        {
            LengthToken(0xE3, w => { w.Byte(type); w.Byte((byte)newValue.Length); w.Bytes(newValue); w.Byte(0); });
        }

        public void LoginAck()
        {
            LengthToken(0xAD, w =>
            {
                w.Byte(1);
                w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                // The program name and the version bytes that follow it are constants in this
                // stub; SQL Server reports its own product name and its real version in LOGINACK.
                w.BVarChar("SQL Server stand-in");
                w.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
            });
        }

        public void Error(int number, byte severity, string message)
        {
            LengthToken(0xAA, w =>
            {
                w.Int32(number);
                w.Byte(1);
                w.Byte(severity);
                w.UsVarChar(message);
                w.BVarChar("127.0.0.1");
                w.BVarChar("");
                w.Int32(1);
            });
        }

        public void ReturnStatus(int status)
        {
            Byte(0x79);
            Int32(status);
        }

        /// <summary>The value of an output parameter of a procedure (RETURNVALUE, MS-TDS 2.2.7.18).</summary>
        public void ReturnValue(ushort ordinal, string name, TdsColumn column, object value)
        {
            Byte(0xAC);
            UInt16(ordinal);
            BVarChar(name);
            Byte(0x01);
            UInt32(0);
            UInt16(column.Flags);
            column.WriteTypeInfo(this);
            column.WriteValue(this, value);
        }

        public void Done(byte token, ushort status, ushort command, long rowCount)
        {
            Byte(token);
            UInt16(status);
            UInt16(command);
            Int64(rowCount);
        }

        public void ColumnMetadata(TdsColumn[] columns)
        {
            Byte(0x81);
            UInt16((ushort)columns.Length);
            foreach (TdsColumn column in columns)
            {
                UInt32(0);
                UInt16(column.Flags);
                column.WriteTypeInfo(this);
                BVarChar(column.Name);
            }
        }

        public void TableNames(List<string> tables)
        {
            LengthToken(0xA4, w =>
            {
                foreach (string table in tables)
                {
                    w.Byte(1);
                    w.UsVarChar(table);
                }
            });
        }

        public void ColumnInfo(IList<DbColumn> schema, List<string> tables)
        {
            LengthToken(0xA5, w =>
            {
                for (int i = 0; i < schema.Count; i++)
                {
                    DbColumn column = schema[i];
                    int table = tables.IndexOf(column.BaseTableName ?? "") + 1;
                    bool differentName = table > 0 && !string.IsNullOrEmpty(column.BaseColumnName) && column.BaseColumnName != column.ColumnName;
                    byte status = (byte)((table == 0 ? 0x04 : 0) | (column.IsKey == true ? 0x08 : 0) | (differentName ? 0x20 : 0));
                    w.Byte((byte)(i + 1));
                    w.Byte((byte)table);
                    w.Byte(status);
                    if (differentName)
                    {
                        w.BVarChar(column.BaseColumnName);
                    }
                }
            });
        }

        /// <summary>Partially length-prefixed bytes, for the (MAX) types.</summary>
        public void Plp(byte[] value)
        {
            if (value == null)
            {
                Int64(-1);
                return;
            }
            Int64(value.Length);
            if (value.Length > 0)
            {
                Int32(value.Length);
                Bytes(value);
            }
            Int32(0);
        }
    }

    /// <summary>A result column as TDS describes it, chosen from the MariaDB column's .NET type.</summary>
    public class TdsColumn
    {
        const byte IntN = 0x26, BitN = 0x68, FloatN = 0x6D, DecimalN = 0x6A, NVarChar = 0xE7, VarBinary = 0xA5,
            DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, GuidN = 0x24;
        const int Max = 0xFFFF;
        // SQL_Latin1_General_CP1_CI_AS, also the session's collation.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        public readonly string Name;
        public readonly ushort Flags;
        readonly byte m_Type;
        readonly int m_Size;
        readonly byte m_Precision;
        readonly byte m_Scale;
        // SqlClient reads a column that is not nullable as the fixed-length type (INT4, BIT, FLT8...).
        readonly bool m_Fixed;

        public TdsColumn(DbColumn column)
        {
            Name = column.ColumnName ?? "";
            // usUpdateable is written as 2 (0x08): SqlClient takes 0 as read-only and masks 1 away.
            Flags = (ushort)((column.AllowDBNull != false ? 0x01 : 0)
                | (string.IsNullOrEmpty(column.BaseTableName) ? 0 : 0x08)
                | (column.IsAutoIncrement == true ? 0x10 : 0)
                | (column.IsKey == true ? 0x4000 : 0));
            Type type = column.DataType ?? typeof(string);
            int size = column.ColumnSize ?? 0;
            if (type == typeof(bool)) { m_Type = BitN; m_Size = 1; }
            else if (type == typeof(byte)) { m_Type = IntN; m_Size = 1; }
            else if (type == typeof(sbyte) || type == typeof(short)) { m_Type = IntN; m_Size = 2; }
            else if (type == typeof(ushort) || type == typeof(int)) { m_Type = IntN; m_Size = 4; }
            else if (type == typeof(uint) || type == typeof(long)) { m_Type = IntN; m_Size = 8; }
            else if (type == typeof(float)) { m_Type = FloatN; m_Size = 4; }
            else if (type == typeof(double)) { m_Type = FloatN; m_Size = 8; }
            else if (type == typeof(decimal) || type == typeof(ulong))
            {
                m_Type = DecimalN;
                m_Precision = (byte)Math.Min(38, Math.Max(1, column.NumericPrecision ?? (type == typeof(ulong) ? 20 : 38)));
                m_Scale = (byte)Math.Min(m_Precision, column.NumericScale ?? 0);
                m_Size = m_Precision <= 9 ? 5 : m_Precision <= 19 ? 9 : m_Precision <= 28 ? 13 : 17;
            }
            else if (type == typeof(byte[])) { m_Type = VarBinary; m_Size = size > 0 && size <= 8000 ? size : Max; }
            else if (type == typeof(DateTime)) { m_Type = "DATE".Equals(column.DataTypeName, StringComparison.OrdinalIgnoreCase) ? DateN : DateTime2N; m_Scale = 7; }
            else if (type == typeof(TimeSpan)) { m_Type = TimeN; m_Scale = 7; }
            else if (type == typeof(Guid)) { m_Type = GuidN; m_Size = 16; }
            else { m_Type = NVarChar; m_Size = type == typeof(string) && size > 0 && size <= 4000 ? size * 2 : Max; }
            m_Fixed = (Flags & 0x01) == 0 && (m_Type == IntN || m_Type == BitN || m_Type == FloatN);
        }

        public void WriteTypeInfo(TokenWriter w)
        {
            if (m_Fixed)
            {
                w.Byte(m_Type == BitN ? (byte)0x32 : m_Type == FloatN ? (m_Size == 4 ? (byte)0x3B : (byte)0x3E)
                    : m_Size == 1 ? (byte)0x30 : m_Size == 2 ? (byte)0x34 : m_Size == 4 ? (byte)0x38 : (byte)0x7F);
                return;
            }
            w.Byte(m_Type);
            switch (m_Type)
            {
                case IntN:
                case BitN:
                case FloatN:
                case GuidN:
                    w.Byte((byte)m_Size);
                    break;
                case DecimalN:
                    w.Byte((byte)m_Size);
                    w.Byte(m_Precision);
                    w.Byte(m_Scale);
                    break;
                case NVarChar:
                    w.UInt16((ushort)m_Size);
                    w.Bytes(Collation);
                    break;
                case VarBinary:
                    w.UInt16((ushort)m_Size);
                    break;
                case TimeN:
                case DateTime2N:
                    w.Byte(m_Scale);
                    break;
            }
        }

        public void WriteValue(TokenWriter w, object value)
        {
            if (m_Size == Max)
            {
                w.Plp(value == null ? null : Bytes(value));
                return;
            }
            if (m_Type == NVarChar || m_Type == VarBinary)
            {
                if (value == null)
                {
                    w.UInt16(0xFFFF);
                    return;
                }
                byte[] bytes = Bytes(value);
                w.UInt16((ushort)bytes.Length);
                w.Bytes(bytes);
                return;
            }
            if (value == null)
            {
                w.Byte(0);
                return;
            }
            if (!m_Fixed && (m_Type == IntN || m_Type == BitN || m_Type == FloatN))
            {
                w.Byte((byte)m_Size);
            }
            switch (m_Type)
            {
                case IntN:
                    byte[] integer = BitConverter.GetBytes(Convert.ToInt64(value));
                    w.Bytes(integer.AsSpan(0, m_Size).ToArray());
                    break;
                case BitN:
                    w.Byte((byte)((bool)value ? 1 : 0));
                    break;
                case FloatN:
                    if (m_Size == 4) w.Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                    else w.Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    break;
                case DecimalN:
                    decimal number = Convert.ToDecimal(value);
                    int[] bits = decimal.GetBits(Math.Round(Math.Abs(number), m_Scale));
                    BigInteger magnitude = ((new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0])
                        * BigInteger.Pow(10, m_Scale - ((bits[3] >> 16) & 0xFF));
                    byte[] digits = new byte[m_Size - 1];
                    byte[] raw = magnitude.ToByteArray();
                    Array.Copy(raw, digits, Math.Min(raw.Length, digits.Length));
                    w.Byte((byte)m_Size);
                    w.Byte((byte)(number < 0 ? 0 : 1));
                    w.Bytes(digits);
                    break;
                case DateN:
                    w.Byte(3);
                    Days(w, (DateTime)value);
                    break;
                case TimeN:
                    w.Byte(5);
                    Time(w, ((TimeSpan)value).Ticks);
                    break;
                case DateTime2N:
                    w.Byte(8);
                    Time(w, ((DateTime)value).TimeOfDay.Ticks);
                    Days(w, (DateTime)value);
                    break;
                case GuidN:
                    w.Byte(16);
                    w.Bytes(((Guid)value).ToByteArray());
                    break;
            }
        }

        static byte[] Bytes(object value)
        {
            byte[] bytes = value as byte[];
            return bytes ?? Encoding.Unicode.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        static void Time(TokenWriter w, long ticks)
        {
            w.Bytes(BitConverter.GetBytes(ticks).AsSpan(0, 5).ToArray());
        }

        static void Days(TokenWriter w, DateTime value)
        {
            w.Bytes(BitConverter.GetBytes((value.Date - DateTime.MinValue).Days).AsSpan(0, 3).ToArray());
        }
    }

    /// <summary>Reads the fields of a client message, RPC parameter values among them (MS-TDS 2.2.6.6).</summary>
    public class TdsReader
    {
        readonly byte[] m_Data;
        public int Position;

        public TdsReader(byte[] data)
        {
            m_Data = data;
        }

        public byte Byte() { return m_Data[Position++]; }
        public ushort UInt16() { ushort v = BitConverter.ToUInt16(m_Data, Position); Position += 2; return v; }
        public int Int32() { int v = BitConverter.ToInt32(m_Data, Position); Position += 4; return v; }

        public byte[] Bytes(int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(m_Data, Position, bytes, 0, count);
            Position += count;
            return bytes;
        }

        public string Unicode(int chars)
        {
            return Encoding.Unicode.GetString(Bytes(chars * 2));
        }

        long Integer(int length)
        {
            byte[] bytes = new byte[8];
            Buffer.BlockCopy(m_Data, Position, bytes, 0, length);
            Position += length;
            return BitConverter.ToInt64(bytes, 0);
        }

        byte[] Plp()
        {
            long total = BitConverter.ToInt64(m_Data, Position);
            Position += 8;
            if (total == -1)
            {
                return null;
            }
            MemoryStream data = new MemoryStream();
            int chunk;
            while ((chunk = Int32()) != 0)
            {
                data.Write(Bytes(chunk), 0, chunk);
            }
            return data.ToArray();
        }

        /// <summary>One TYPE_INFO and the value that follows it; DBNull for NULL.</summary>
        public object Value()
        {
            byte type = Byte();
            int length;
            switch (type)
            {
                case 0x30: return Byte();
                case 0x34: return (short)Integer(2);
                case 0x38: return (int)Integer(4);
                case 0x7F: return Integer(8);
                case 0x32: return Byte() != 0;
                case 0x3B: return BitConverter.ToSingle(Bytes(4), 0);
                case 0x3E: return BitConverter.ToDouble(Bytes(8), 0);
                case 0x26:
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    if (length == 1) return Byte();
                    if (length == 2) return (short)Integer(2);
                    if (length == 4) return (int)Integer(4);
                    return Integer(8);
                case 0x68:
                    Byte();
                    return Byte() == 0 ? DBNull.Value : (object)(Byte() != 0);
                case 0x6D:
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    return length == 4 ? (object)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                case 0x6A:
                case 0x6C:
                    Byte();
                    Byte();
                    int scale = Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    bool positive = Byte() == 1;
                    byte[] magnitude = Bytes(length - 1);
                    Array.Resize(ref magnitude, magnitude.Length + 1);
                    decimal value = (decimal)new BigInteger(magnitude) / (decimal)BigInteger.Pow(10, scale);
                    return positive ? value : -value;
                case 0x6E:
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    if (length == 4) return (int)Integer(4) / 10000m;
                    long high = (int)Integer(4);
                    long low = (uint)Integer(4);
                    return ((high << 32) | low) / 10000m;
                case 0x6F:
                    Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    if (length == 4) return new DateTime(1900, 1, 1).AddDays(UInt16()).AddMinutes(UInt16());
                    int days = Int32();
                    return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round((uint)Int32() * 10000000m / 300m));
                case 0x28:
                    return Byte() == 0 ? DBNull.Value : (object)DateTime.MinValue.AddDays(Integer(3));
                case 0x29:
                case 0x2A:
                case 0x2B:
                    int timeScale = Byte();
                    length = Byte();
                    if (length == 0) return DBNull.Value;
                    int timeLength = timeScale <= 2 ? 3 : timeScale <= 4 ? 4 : 5;
                    long ticks = Integer(timeLength) * (long)Math.Pow(10, 7 - timeScale);
                    if (type == 0x29) return new TimeSpan(ticks);
                    DateTime moment = DateTime.MinValue.AddDays(Integer(3)).AddTicks(ticks);
                    if (type == 0x2A) return moment;
                    TimeSpan offset = TimeSpan.FromMinutes((short)Integer(2));
                    return new DateTimeOffset(moment.Add(offset), offset);
                case 0x24:
                    Byte();
                    return Byte() == 0 ? DBNull.Value : (object)new Guid(Bytes(16));
                case 0xE7:
                case 0xEF:
                case 0xA7:
                case 0xAF:
                case 0xA5:
                case 0xAD:
                    int maxLength = UInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) Bytes(5);
                    byte[] data;
                    if (maxLength == 0xFFFF)
                    {
                        data = Plp();
                    }
                    else
                    {
                        length = UInt16();
                        data = length == 0xFFFF ? null : Bytes(length);
                    }
                    if (data == null) return DBNull.Value;
                    if (!text) return data;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                case 0x63:
                case 0x23:
                case 0x22:
                    Int32();
                    if (type != 0x22) Bytes(5);
                    length = Int32();
                    if (length == -1) return DBNull.Value;
                    byte[] large = Bytes(length);
                    if (type == 0x22) return large;
                    return type == 0x63 ? Encoding.Unicode.GetString(large) : Encoding.Latin1.GetString(large);
                default:
                    // Any type not listed above throws here, including sql_variant, xml, CLR UDT
                    // and table-valued parameters, while SQL Server accepts these as RPC parameter
                    // types.
                    throw new NotSupportedException("The SQL Server stand-in takes no parameters of TDS type 0x" + type.ToString("X2") + ".");
            }
        }
    }
}
