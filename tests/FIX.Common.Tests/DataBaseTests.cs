/*
 * Checks that OdbcDataBase, seen through its DataBaseLayer generic base, throws a plain Exception
 * with a fixed message for named savepoint rollback and savepoint creation.
 */
using System;
using Xunit;

namespace FIX.Common.Tests
{
    public class DataBaseTests
    {
        [Fact]
        public void OdbcDataBaseSavepointsThrowAsWritten()
        {
            // The connection string is only stored here; the test does not need a reachable ODBC
            // server.
            DataBaseLayer<System.Data.Odbc.OdbcParameter, System.Data.Odbc.OdbcDataReader, System.Data.Odbc.OdbcConnection, System.Data.Odbc.OdbcTransaction, System.Data.Odbc.OdbcDataAdapter, System.Data.Odbc.OdbcCommand> db =
                new OdbcDataBase("Driver={SQL Server};Server=localhost;Database=oms;");
            // Assert.Throws needs the exact Exception type, and the message is compared word for
            // word.
            Assert.Equal("The method or operation is not implemented.", Assert.Throws<Exception>(() => db.RollBackTransaction("sp1")).Message);
            Assert.Equal("The method or operation is not implemented.", Assert.Throws<Exception>(() => db.SaveTransactionPoint("sp1")).Message);
        }
    }
}
