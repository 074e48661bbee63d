/*
 * Declares the contracts the stores and data-access code are built on. IContainer<K,V> is the
 * keyed container HashContainer implements, with every key wrapped in a UniqueDescriptor<K>.
 * IOperationResult carries a success flag, messages, an error code, a state and a payload.
 * ISortedList is implemented by both BinarySortedList and BinarySortedSyncList. IDBAccessor
 * describes SQL Server access through ADO.NET SqlClient commands and parameters, returning data
 * sets, readers and scalars.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

namespace FIX.Common
{
	/// <summary>
	/// Generic container for container interface.
	/// </summary>
    /// <typeparam name="K">Generic type of the key</typeparam>
    /// <typeparam name="V">Generic type of the value</typeparam>
	public interface IContainer<K,V>
	{
        /// <summary>
        /// Gets the value by using the key.
        /// </summary>
        /// <param name="key">The key</param>
        V Get(K key);
        /// <summary>
        /// Gets the value by using the UniqueDescription of Generic type K.
        /// </summary>
        /// <param name="uDesc">UniqueDescriptor of type K</param>
        V Get(UniqueDescriptor<K> uDesc);
        /// <summary>
        /// Returns all of the values in the store.
        /// </summary>
        V[] Get();
        /// <summary>
        /// All in one method to check existence.
        /// </summary>
        bool Contains(UniqueDescriptor<K> uDesc);
        /// <summary>
        /// Try to add the value as the Key type. Returns false if key already exists.
        /// </summary>
        /// <param name="key">Unique key of Generic type.K </param>
        /// <param name="value">Generic typed V</param>
        /// <returns>If added T/F</returns>
        bool Add(UniqueDescriptor<K> key, V value);
        /// <summary>
        /// Updates a key in the store , if key does not exist, its not added.
        /// </summary>
        /// <param name="key">Valid UniqueDescriptor </param>
        /// <param name="value">Generic value</param>
        /// <returns>True if updated else false</returns>
        bool Update(UniqueDescriptor<K> key, V value);
        /// <summary>
        /// Add a key and value to the store, if key does not exsit. Or else update the store.
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="value">The value </param>
        void AddUpdate(UniqueDescriptor<K> key, V value);
        /// <summary>
        /// PLease in Multithreaded environment lock before using.
        /// </summary>
        void Clear();
	}

    /// <summary>
    /// Describes an operation result.
    /// </summary>
    public interface IOperationResult
    {
        /// <summary>
        /// Whether successful or not
        /// </summary>
        bool Success { get; set; }
        /// <summary>
        /// Message if any.
        /// </summary>
        string Message { get; set; }
        /// <summary>
        /// <see cref="System.Object"/> 
        /// </summary>
        object Obj { get; set; }
        /// <summary>
        /// <see cref="ErrorController"/>
        /// </summary>
        int ErrorCode { get; set; }
        /// <summary>
        /// Error message.
        /// </summary>
        string ErrorMsg { get; set; }
        /// <summary>
        /// <see cref="OperationState"/>
        /// </summary>
        OperationState OperationalState { get; set; }
    }

	/// <summary>
	/// Sortable list.
	/// </summary>
	public interface ISortedList
	{
		/// <summary>
		/// Gets the name of the list.
		/// </summary>
		string Name {get;}
		/// <summary>
		/// Gets the object indexed at index received.
		/// </summary>
		object this[int index] {get;}
		/// <summary>
		/// Same as indexer.
		/// </summary>
		object Get(int pos);
		/// <summary>
		/// Adds the item in the sorted list.
		/// </summary>
		int Add(object storeItem);
		/// <summary>
		/// Returns all items in this list.
		/// </summary>
		object[] GetItemList();
		/// <summary>
		/// Both implementations append srcCount items from srcList, starting at srcStart, to the
		/// end without re-sorting, so nothing already in the list is replaced.
		/// </summary>
		void OverwriteIndexedRange(System.Collections.ArrayList srcList, int srcStart, int srcCount);
		/// <summary>
		/// Return the items in count.
		/// </summary>
		int Count();
		/// <summary>
		/// Checks whether the item is in this store.
		/// </summary>
		bool Contains(object storeItem);
		/// <summary>
		/// Removes the item from the list.
		/// </summary>
		void Remove(object storeItem);
		/// <summary>
		/// Removes a range of items from the list.
		/// </summary>
		void RemoveRange(int start, int count);
		/// <summary>
		/// Clear 
		/// </summary>
		void Clear();
		/// <summary>
		/// Array class equivalent.
		/// </summary>
		int BinarySearch(object value);
		/// <summary>
		/// Array class equivalent.
		/// </summary>
		int IndexOf(object value);
		/// <summary>
		/// Array class equivalent.
		/// </summary>
		int IndexOf(object value, int startIndex);
		/// <summary>
		/// Array class equivalent.
		/// </summary>
		int IndexOf(object value, int startIndex, int count);
		/// <summary>
		/// Array class equivalent.
		/// </summary>
		void RemoveAt(int index);
		/// <summary>
		/// Array class equivalent.
		/// </summary>
		void TrimToSize();
	}

	/// <summary>
	/// Data base access interface.
	/// </summary>
	public interface IDBAccessor
	{
		/// <summary>
		/// Read-only error text.
		/// </summary>
		string GetLastError{get;}

		/// <summary>
		/// Connects from a full connection string; the overload below takes server, database, user
		/// id and password separately. Both return a bool.
		/// </summary>
		bool EstablishConnection(string ConnectionString);

		bool EstablishConnection(string servername, string database, string userId, string passwordr);
		
		/// <summary>
		/// Closes the connection that EstablishConnection opened.
		/// </summary>
		void CloseConnection();

		/// <summary>
		/// Runs a prepared SqlCommand and returns nothing.
		/// </summary>
		void ExecuteProcedure(SqlCommand commandObject);
	
		/// <summary>
		/// Runs the named procedure with the given parameters and returns the results as a DataSet.
		/// </summary>
		DataSet ExecuteProcedure(string procedureName, SqlParameter[] sqlParameterObject);

		DataSet ExecuteQuery(string sQuery, SqlParameter[] sqlParameterObject);

		/// <summary>
		/// Returns a live SqlDataReader. In ADO.NET a reader holds its connection until it is
		/// closed, so callers must close it.
		/// </summary>
		SqlDataReader ExecuteReaderCommand(string sQuery, SqlParameter[] sqlParameterObject);

		/// <summary>
		/// Returns a bool rather than a row count.
		/// </summary>
		bool ExecuteNonQuery(string sQuery, SqlParameter[] sqlParameterObject);

		/// <summary>
		/// Returns a single value typed as object, which callers cast.
		/// </summary>
		object ExecuteScalarQuery(string sQuery, SqlParameter[] sqlParameterObject);

		/// <summary>
		/// Takes a DataSet and a table name and returns a bool.
		/// </summary>
		bool Update(DataSet myDataSet, string TableName);
	}
}
