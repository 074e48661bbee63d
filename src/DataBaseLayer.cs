/*
 * Base of the provider-specific database layers, typed by the ADO.NET classes of one provider.
 * It keeps the connection string and leaves transaction savepoints to the provider.
 */
using System;

namespace FIX.Common
{
    public abstract class DataBaseLayer<TParameter, TDataReader, TConnection, TTransaction, TDataAdapter, TCommand>
    {
        protected string m_ConnectionString;

        protected DataBaseLayer(string ConnectionString)
        {
            m_ConnectionString = ConnectionString;
        }

        public abstract bool RollBackTransaction(string SavePointName);

        public abstract bool SaveTransactionPoint(string SavePointName);
    }
}
