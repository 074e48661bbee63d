/*
 * Declares Next and Prev links so items can form a doubly linked chain.
 */
namespace FIX.Common.Store
{
	public interface IStoreQueueItem
	{
		IStoreQueueItem Next { get;set; }
		IStoreQueueItem Prev { get;set; }
	}
}
