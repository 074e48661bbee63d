/*
 * IArrayItem is the key-matching hook FixedArrayDictStore relies on, where KeyEquals returning 0
 * means the key matches. IAppPerformanceCounter exposes one readable and writable long.
 */
namespace FIX.Common
{
	/// <summary>
	/// Interface for Array class. This is to help optimzed class derrivation on Array class for queuing.
	/// </summary>
	public interface IArrayItem
	{
		int	KeyEquals(object key);
	}

    /// <summary>
    /// Performance Counter for Perfomance Logging
    /// </summary>
    public interface IAppPerformanceCounter
    {
        /// <summary>
        /// A long integer property
        /// </summary>
        long DataValue
        {
            set;
            get;
        }
    }
}
