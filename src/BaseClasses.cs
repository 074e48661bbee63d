/*
 * Wraps a non-null key of any type so it can serve as a TheKey. Hashing, the unique ID and the
 * text form all come from the wrapped key, and implicit conversions let a raw key stand in for the
 * wrapper and let the wrapper stand in for a string. Ordering is passed to the key when the key
 * implements IComparable. The IConvertible members all throw, so the type satisfies that interface
 * without performing any conversion.
 */
using System;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.InteropServices;

namespace FIX.Common
{
	[Serializable,StructLayout(LayoutKind.Sequential, Pack = 1 ),]
	public class UniqueDescriptor<T> : TheKey, IComparable, IConvertible
	{
		T m_Key;
		public T Key
		{
			get
			{
				return m_Key;
			}

		}
		public UniqueDescriptor(T key)
		{
			// When T is a value type this check never fires. When T is a reference type, a null
			// key throws.
			if(key == null)
			{
				throw new Exception("Invalid Arguments");
			}
			else
			{
				this.m_Key = key;		
			}
		}

		public override int GetHashCode()
		{
			return m_Key.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			UniqueDescriptor<T> uniqueDescriptor = obj as UniqueDescriptor<T>;
			return uniqueDescriptor != null && m_Key.Equals(uniqueDescriptor.m_Key);
		}

		/// <summary>
		/// The unique ID is the key's hash code boxed as an int, so two different keys with the
		/// same hash share an ID.
		/// </summary>
		public override object GetUniqueID()
		{
			return GetHashCode();
		}
		public override string ToString()
		{
			return m_Key.ToString();
		}

		/// <summary>
		/// Lets a raw key be passed where a descriptor is expected. A null key still throws from
		/// the constructor.
		/// </summary>
		public static implicit operator UniqueDescriptor<T>(T key)
		{
			return new UniqueDescriptor<T>(key);
		}
		
		public static implicit operator string(UniqueDescriptor<T> uniqueDescriptor)
		{
			// A null descriptor converts to an empty string instead of throwing. Otherwise the
			// result is the key's text: a descriptor of 42 becomes "42".
			if(uniqueDescriptor == null )
			{
				return string.Empty;
			}
			 return uniqueDescriptor.ToString();
		}
		public static UniqueDescriptor<T> New(T key)
		{
			return new UniqueDescriptor<T>(key);
		}
		#region implementation of Icomparable

		public int CompareTo(object obj)
		{
			// Only another UniqueDescriptor<T> is accepted; null or any other type throws.
			if (obj == null || !(obj is UniqueDescriptor<T>))
			{
				throw new Exception("Invalid object !");
			}
			if (m_Key is IComparable)
			{
				// Example: comparing descriptors of 3 and 7 gives a negative result from the Int32
				// comparison.
				return (m_Key as IComparable).CompareTo((obj as UniqueDescriptor<T>).m_Key);
			}
			else
			{
				throw new Exception("Comparable interface not implemented !");
			}
		}
		#endregion
		#region implementation of IConvertible interface functions

		public TypeCode GetTypeCode()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public bool ToBoolean(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public byte ToByte(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public char ToChar(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public DateTime ToDateTime(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public decimal ToDecimal(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public double ToDouble(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public short ToInt16(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public int ToInt32(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public long ToInt64(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public sbyte ToSByte(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public float ToSingle(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public string ToString(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public object ToType(Type conversionType, IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public ushort ToUInt16(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public uint ToUInt32(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public ulong ToUInt64(IFormatProvider provider)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		#endregion
	
	}
	public class TestClass
	{
		
		public TestClass()
		{
		}
		
	}


	
}
