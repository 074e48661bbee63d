namespace FIX.Common.Store
{
	/// <summary>
	/// Summary description for QueueStore.
	/// </summary>
	/// 
	internal class QueueStore
	{
		#region Variables
		private IStoreQueueItem Head = null; // front of queue
		private IStoreQueueItem Tail = null; // rear of queue
		#endregion

		#region Properties
		private string Name 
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
			object[] objArray = null;
            return objArray;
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
        private IStoreQueueItem  Dequeue()
        {
            return null;
        }

		#endregion
    }
}
