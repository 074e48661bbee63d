/*
 * Declares a named store that holds untyped items by integer position and offers the operations of
 * a growable list: appending, inserting, removing by item or position, linear and binary search
 * with an optional IComparer, array copies and trimming.
 */
using System;
using System.Collections;

namespace FIX.Common
{
	public interface IStoreList
	{
		string Name { get; }

		object this[int index] { get; set;}
		int Add(Object storeItem);
		object Get(int pos);
		object [] GetItemList();
		object [] GetItemList(int startPosition);
		int Count();
		bool Contains(Object item);
		void Remove(Object item);
		void Clear();
		int BinarySearch(Object value);
		int BinarySearch(object value,IComparer comparer);
		int BinarySearch(int index,int count,object value,IComparer comparer);
		int IndexOf(object value);
		int IndexOf(object value,int startIndex);
		int IndexOf(object value,int startIndex,int count);
		void Insert(int index,object value);
		void RemoveAt(int index);
		void TrimToSize();
	}
}
