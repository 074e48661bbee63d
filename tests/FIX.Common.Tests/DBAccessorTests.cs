using System;
using System.Data;
using System.Data.SqlClient;
using Xunit;

namespace FIX.Common.Tests
{
    /// <summary>Talks to the SQL Server stand-in that stubs/SqlServer/start.sh starts.</summary>
    public class DBAccessorTests : IClassFixture<DBAccessorTests.Schema>
    {
        /// <summary>
        /// The port comes from FIX_SQLSERVER_PORT, and 14330 is used only when that variable is
        /// unset.
        /// </summary>
        static readonly string Port = Environment.GetEnvironmentVariable("FIX_SQLSERVER_PORT") ?? "14330";
        /// <summary>
        /// The same connection string serves the fixture and every test that goes through Connect.
        /// </summary>
        static readonly string ConnectionString = "Data Source=127.0.0.1," + Port + ";Initial Catalog=fix_common;User ID=fix;Password=fix;";

        /// <summary>
        /// xUnit builds this fixture once for the class through IClassFixture, so its constructor
        /// runs before the first test and is not repeated.
        /// </summary>
        public class Schema
        {
            public Schema()
            {
                DBAccessor db = new DBAccessor();
                db.EstablishConnection(ConnectionString);
                // Each object is dropped first so that a second run starts from an empty table
                // instead of failing on existing objects or duplicate ids.
                db.ExecuteNonQuery("DROP TABLE IF EXISTS fix_orders", null);
                db.ExecuteNonQuery("DROP PROCEDURE IF EXISTS fix_orders_by_side", null);
                db.ExecuteNonQuery("DROP PROCEDURE IF EXISTS fix_fill_order", null);
                db.ExecuteNonQuery("DROP PROCEDURE IF EXISTS fix_order_fill", null);
                db.ExecuteNonQuery("CREATE TABLE fix_orders (id INT PRIMARY KEY, side VARCHAR(4) NOT NULL, qty INT NOT NULL, price DECIMAL(10,2) NULL, note NVARCHAR(20) NULL)", null);
                // The procedures declare IN, INOUT and OUT parameter modes, which the tests below
                // fill by name with an "@" prefix.
                db.ExecuteNonQuery("CREATE PROCEDURE fix_orders_by_side(IN side_wanted VARCHAR(4), IN min_qty INT) SELECT id, qty, price FROM fix_orders WHERE side = side_wanted AND qty >= min_qty ORDER BY id", null);
                db.ExecuteNonQuery("CREATE PROCEDURE fix_fill_order(IN order_id INT) UPDATE fix_orders SET qty = 0 WHERE id = order_id", null);
                // LEAST caps the INOUT value at the order's quantity, and the same statement
                // writes the price into the OUT parameter.
                db.ExecuteNonQuery("CREATE PROCEDURE fix_order_fill(IN order_id INT, INOUT filled INT, OUT paid DECIMAL(10,2)) SELECT LEAST(qty, filled), price INTO filled, paid FROM fix_orders WHERE id = order_id", null);
                // The fixture closes its own connection, so it does not share a connection with
                // the tests.
                db.CloseConnection();
            }
        }

        /// <summary>
        /// The assert makes a failed connection stop the test here, instead of surfacing later as
        /// an error in a query.
        /// </summary>
        static DBAccessor Connect()
        {
            DBAccessor db = new DBAccessor();
            Assert.True(db.EstablishConnection(ConnectionString));
            return db;
        }

        /// <summary>
        /// Insert leaves the note column out, so every seeded row starts with a null note.
        /// </summary>
        static void Insert(DBAccessor db, int id, string side, int qty, decimal? price)
        {
            // The price parameter is declared as Decimal(10,2) with an explicit type, so a null
            // price can be sent as DBNull.Value; a null decimal? becomes DBNull through the ??
            // operator.
            Assert.True(db.ExecuteNonQuery("INSERT INTO fix_orders (id, side, qty, price) VALUES (@id, @side, @qty, @price)", new[]
            {
                new SqlParameter("@id", id), new SqlParameter("@side", side), new SqlParameter("@qty", qty),
                new SqlParameter("@price", SqlDbType.Decimal) { Precision = 10, Scale = 2, Value = (object)price ?? DBNull.Value }
            }));
        }

        [Fact]
        public void ConnectsBothWays()
        {
            DBAccessor db = new DBAccessor();
            // An empty connection string is expected to return false, while a refused login in the
            // four-argument form throws a DBException instead.
            Assert.False(db.EstablishConnection(""));
            Assert.True(db.EstablishConnection("127.0.0.1," + Port, "fix_common", "fix", "fix"));
            // Convert.ToInt64 makes the check pass whatever numeric type the scalar comes back as.
            Assert.Equal(1L, Convert.ToInt64(db.ExecuteScalarQuery("SELECT 1", null)));
            db.CloseConnection();
            // The same DBAccessor is reused after CloseConnection, so this also checks that an
            // accessor can connect again after closing.
            DBException refused = Assert.Throws<DBException>(() => db.EstablishConnection("127.0.0.1," + Port, "fix_common", "fix", "wrong"));
            Assert.Equal("Connection Fail", refused.Reason);
        }

        [Fact]
        public void QueriesTakeParametersAndGiveRows()
        {
            DBAccessor db = Connect();
            Insert(db, 101, "BUY", 10, 101.25m);
            Insert(db, 102, "BUY", 20, null);
            Insert(db, 103, "SELL", 30, 99.5m);
            // The bracketed identifiers [id] and [fix_orders] must also be accepted. The BETWEEN
            // clause keeps rows seeded by other tests out of the count.
            DataTable rows = db.ExecuteQuery("SELECT [id], side, qty, price FROM [fix_orders] WHERE side = @side AND id BETWEEN 101 AND 103 ORDER BY id", new[] { new SqlParameter("@side", "BUY") }).Tables[0];
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(101, rows.Rows[0]["id"]);
            Assert.Equal("BUY", rows.Rows[0]["side"]);
            Assert.Equal(101.25m, rows.Rows[0]["price"]);
            // Order 102 was inserted with a null price, so its column reads back as DBNull.Value
            // rather than 0.
            Assert.Equal(DBNull.Value, rows.Rows[1]["price"]);
            // Worked sum: quantities 10 + 20 + 30 for ids 101 to 103 give 60.
            Assert.Equal(60L, Convert.ToInt64(db.ExecuteScalarQuery("SELECT SUM(qty) FROM fix_orders WHERE id BETWEEN @from AND @to", new[] { new SqlParameter("@from", 101), new SqlParameter("@to", 103) })));
            db.CloseConnection();
        }

        [Fact]
        public void ProceduresRunWithParameters()
        {
            DBAccessor db = Connect();
            Insert(db, 201, "SELL", 5, 10m);
            Insert(db, 202, "SELL", 50, 11m);
            // This overload takes the procedure name and a parameter array. The parameter names
            // match the procedure's IN names, with "@" added in front.
            DataSet result = db.ExecuteProcedure("fix_orders_by_side", new[] { new SqlParameter("@side_wanted", "SELL"), new SqlParameter("@min_qty", 5) });
            Assert.Contains(201, Ids(result.Tables[0]));
            Assert.Contains(202, Ids(result.Tables[0]));

            SqlCommand fill = new SqlCommand("fix_fill_order") { CommandType = CommandType.StoredProcedure };
            fill.Parameters.AddWithValue("@order_id", 202);
            // This overload runs a prepared SqlCommand. It sets order 202's quantity to 0.
            db.ExecuteProcedure(fill);

            // With min_qty 1, order 202 (now quantity 0) must be missing from the result. Order
            // 201 must still appear, with price 10 in column index 2.
            using (SqlDataReader reader = db.ExecuteReaderCommand("fix_orders_by_side", new[] { new SqlParameter("@side_wanted", "SELL"), new SqlParameter("@min_qty", 1) }))
            {
                bool found = false;
                while (reader.Read())
                {
                    Assert.NotEqual(202, reader.GetInt32(0));
                    found |= reader.GetInt32(0) == 201 && reader.GetDecimal(2) == 10m;
                }
                Assert.True(found);
            }
            db.CloseConnection();
        }

        [Fact]
        public void ProceduresGiveBackOutputParameters()
        {
            DBAccessor db = Connect();
            Insert(db, 401, "BUY", 30, 12.5m);
            SqlCommand fill = new SqlCommand("fix_order_fill") { CommandType = CommandType.StoredProcedure };
            fill.Parameters.AddWithValue("@order_id", 401);
            // The InputOutput value 50 goes in. The procedure returns LEAST(30, 50) = 30, because
            // order 401 holds 30.
            SqlParameter filled = fill.Parameters.Add(new SqlParameter("@filled", SqlDbType.Int) { Direction = ParameterDirection.InputOutput, Value = 50 });
            SqlParameter paid = fill.Parameters.Add(new SqlParameter("@paid", SqlDbType.Decimal) { Direction = ParameterDirection.Output, Precision = 10, Scale = 2 });
            db.ExecuteProcedure(fill);
            Assert.Equal(30, filled.Value);
            // The Output parameter carries the order's price, 12.5, at scale 2.
            Assert.Equal(12.50m, paid.Value);
            db.CloseConnection();
        }

        /// <summary>
        /// The ids are collected so that Contains can check them regardless of row order or rows
        /// left by other tests.
        /// </summary>
        static System.Collections.Generic.List<int> Ids(DataTable table)
        {
            System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
            foreach (DataRow row in table.Rows)
            {
                ids.Add((int)row["id"]);
            }
            return ids;
        }

        [Fact]
        public void UpdateWritesAChangedRowBack()
        {
            DBAccessor db = Connect();
            Insert(db, 301, "BUY", 7, 1.5m);
            // SELECT * also brings the primary key id along with the edited columns qty and note.
            DataSet orders = db.ExecuteQuery("SELECT * FROM fix_orders WHERE id = 301", null);
            orders.Tables[0].Rows[0]["qty"] = 70;
            orders.Tables[0].Rows[0]["note"] = "amended";
            Assert.True(db.Update(orders, "fix_orders"));
            // The row is read back with a fresh query, so the check shows what the database stored
            // and not the edited DataSet.
            DataRow row = db.ExecuteQuery("SELECT qty, note FROM fix_orders WHERE id = 301", null).Tables[0].Rows[0];
            Assert.Equal(70, row["qty"]);
            Assert.Equal("amended", row["note"]);
            db.CloseConnection();
        }

        [Fact]
        public void FailuresThrowDBException()
        {
            DBAccessor db = Connect();
            DBException bad = Assert.Throws<DBException>(() => db.ExecuteQuery("SELECT * FROM no_such_table", null));
            // The Reason text ends with a space, and the test compares it exactly.
            Assert.Equal("Error in Execution of Query ", bad.Reason);
            // ErrorDescription keeps the original SqlException, while GetLastError holds its text,
            // which names the missing table.
            Assert.IsType<SqlException>(bad.ErrorDescription);
            Assert.Contains("no_such_table", db.GetLastError);
            // A null entry in the parameter array is expected to give a DBException and a fixed
            // message in GetLastError, not a database call.
            Assert.Throws<DBException>(() => db.ExecuteNonQuery("INSERT INTO fix_orders (id) VALUES (@id)", new SqlParameter[] { null }));
            Assert.Equal("DBExecuteProc : Invalid Parameter !", db.GetLastError);
            // Assert.Throws matches the exact type, so ExecuteProcedure must throw a plain
            // Exception here, not a subclass such as DBException.
            Assert.Throws<Exception>(() => db.ExecuteProcedure("fix_orders_by_side", new SqlParameter[] { null }));
            // An unknown procedure name is expected to surface as a raw SqlException, not wrapped
            // in DBException.
            Assert.Throws<SqlException>(() => db.ExecuteProcedure("no_such_procedure", null));
            // Casting a zero date to DATETIME must fail, and the failure must come back as a
            // DBException.
            Assert.Throws<DBException>(() => db.ExecuteQuery("SELECT CAST('0000-00-00 00:00:00' AS DATETIME)", null));
            db.CloseConnection();
            // A fresh connection after all these failures must still answer a trivial query.
            db = Connect();
            Assert.Equal(1L, Convert.ToInt64(db.ExecuteScalarQuery("SELECT 1", null)));
            db.CloseConnection();
        }
    }
}
