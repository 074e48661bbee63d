/*
 * Declares one method that tests equality with another ItemKeyComparer.
 */
namespace FIX.Common
{
	public interface ItemKeyComparer
	{
		bool Equals(ItemKeyComparer comparer);
	}
}
