namespace FIX.Common.Store
{
	/// <summary>
	/// Summary description for QueueStore.
	/// </summary>
	/// 
	internal class QueueStore : IStoreQueue
	{
		#region Variables
		private IStoreQueueItem Head = null; // front of queue
		private IStoreQueueItem Tail = null; // rear of queue
		#endregion

		#region Properties
		public string Name 
		{
			get 
			{
				return string.Empty;
			}
		}
		#endregion
		#region Methods
		public object[] GetItemList()
		{
			System.Collections.ArrayList items = new System.Collections.ArrayList();
			for (IStoreQueueItem item = Head; item != null; item = item.Next)
			{
				items.Add(item);
			}
			return items.ToArray();
        }
        
        /// <summary>
        /// Flushes Ite to the end of the queue
        /// </summary>
        /// <param name="obj"></param>
        public void Enqueue(IStoreQueueItem  obj)
        {
            if (this.Head == null )
            {
                Head = obj;
                Tail = obj;
                obj.Prev=null;
                obj.Next=null;
            }
            else
            {
                Tail.Next=obj;
                obj.Prev=Tail;
                obj.Next=null;
                Tail=obj;
            }

        }

        /// <summary>
        /// Pops an Item from the beginning of the Queue
        /// </summary>
        /// <returns></returns>
        public IStoreQueueItem  Dequeue()
        {
            IStoreQueueItem obj = Head;
            if (obj != null)
            {
                Head = obj.Next;
                if (Head == null)
                {
                    Tail = null;
                }
                else
                {
                    Head.Prev = null;
                }
                obj.Next = null;
                obj.Prev = null;
            }
            return obj;
        }

		#endregion
    }
}
