/*
 * Specializes DataBaseLayer for ODBC by supplying the System.Data.Odbc parameter, data reader,
 * connection, transaction, data adapter and command types; the constructor hands the connection
 * string straight to the base class.
 */
using System;

namespace FIX.Common
{
    public class OdbcDataBase : DataBaseLayer<System.Data.Odbc.OdbcParameter, System.Data.Odbc.OdbcDataReader, System.Data.Odbc.OdbcConnection, System.Data.Odbc.OdbcTransaction, System.Data.Odbc.OdbcDataAdapter, System.Data.Odbc.OdbcCommand>
    {
        public OdbcDataBase(string ConnectionString)
            : base(ConnectionString)
        { }

        public override bool RollBackTransaction(string SavePointName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override bool SaveTransactionPoint(string SavePointName)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }
}
