/*
 * Declares a named store that maps untyped keys to untyped items, with lookup, removal and array
 * snapshots.
 */
namespace FIX.Common
{
	public interface IStoreDict
	{
		string Name { get;	}

		object this[object key] { get; set; }
		object Get(object key);
		void Add(object key,object storeItem);
		object [] ItemList { get; }
		object [] GetItemList();
		bool Contains(object  key);
		void Remove(object key);
		void Clear();
		int Count();
	}
}
