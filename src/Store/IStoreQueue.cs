/*
 * Declares a named queue of IStoreQueueItem objects with array snapshots.
 */
namespace FIX.Common.Store
{
	public interface IStoreQueue
	{
		string Name { get;	}
		object [] GetItemList();
		void Enqueue(IStoreQueueItem obj);
		IStoreQueueItem Dequeue();
	}
}
