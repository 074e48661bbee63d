/*
 * Runs SQL Server commands over one SqlConnection held by the instance. EstablishConnection must
 * succeed first, because every execute method attaches its new command to that stored connection.
 * CloseConnection closes it. Each command takes the CommandTimeOut value current when the command
 * is built. Results come back as a filled DataSet, an open SqlDataReader, a scalar value or a
 * plain success flag. On failure most methods record the message for GetLastError and throw a
 * DBException with a short reason, while both ExecuteProcedure overloads rethrow the original
 * exception.
 */
using System;
using System.Data.SqlClient;

namespace FIX.Common
{
    public class DBAccessor : IDBAccessor
    {
        /// <summary>
        /// Set by either EstablishConnection overload, with each call closing and replacing the
        /// previous object. It is null until then, so execute calls made before connecting fail.
        /// </summary>
        private SqlConnection ConnectionObject;
        /// <summary>
        /// Message of the most recent recorded failure. It is null before any error and is never
        /// cleared by a later success, so it can describe an older error.
        /// </summary>
        private string ErrorString;

        /// <summary>
        /// Copied to each command's CommandTimeout. The default of 0 makes SqlCommand wait without
        /// limit. A change applies only to commands built after it.
        /// </summary>
        private int m_CommandTimeOut = 0;

        /// <summary>
        /// Gets or sets the CommandTimeOut for sql commands
        /// </summary>
        public int CommandTimeOut
        {
            get
            {
                return m_CommandTimeOut;
            }
            set
            {
                m_CommandTimeOut = value;
            }
        }

        public DBAccessor()
        {
        }

        #region Properties

        /// <summary>
        /// Message of the last error
        /// </summary>
        public string GetLastError
        {
            get
            {
                return ErrorString;
            }
        }

        #endregion

        #region Operations
        /// <summary>
        /// Method to Establish the Connection
        /// </summary>
        /// <param name="ConnectionString"></param>
        /// <returns></returns>
        public bool EstablishConnection(string ConnectionString)
        {
            // A null or empty string returns false and leaves the current connection untouched.
            // Every other failure throws.
            if (ConnectionString == null || ConnectionString == string.Empty)
            {
                return false;
            }
            try
            {
                if (ConnectionObject != null)
                    ConnectionObject.Close();
                ConnectionObject = new SqlConnection(ConnectionString);
                ConnectionObject.Open();
                return true;
            }
            catch (Exception excp)
            {
                Console.WriteLine("Exception " + excp.Message);
                ErrorString = excp.Message;
                // Unlike the four-argument overload, this one also stores the message for
                // GetLastError.
                throw new DBException(excp, "Connection Fail");
            }  // Try and catch ends
        } // Function ends

        public bool EstablishConnection(string servername, string database, string userId, string password)
        {
            bool retVal;
            try
            {
                // The builder escapes each value as a connection-string entry, so characters such
                // as ';' in the password stay part of that value. This overload either returns
                // true or throws; it never returns false.
                SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
                builder.DataSource = servername;
                builder.UserID = userId;
                builder.Password = password;
                builder.InitialCatalog = database;
                string connectionString = builder.ConnectionString;
                if (ConnectionObject != null)
                    ConnectionObject.Close();
                ConnectionObject = new SqlConnection(connectionString);
                ConnectionObject.Open();
                retVal = true;
            }
            catch (Exception excp)
            {
                Console.WriteLine("Exception " + excp.Message);
                throw new DBException(excp, "Connection Fail");
            }
            return retVal;
        }
        /// <summary>
        /// Method to close the database connection
        /// </summary>
        public void CloseConnection()
        {
            // Throws NullReferenceException if no EstablishConnection call has succeeded. After
            // closing, the Fill-based methods still work because the adapter opens and closes the
            // connection itself. ExecuteReaderCommand and the non-query and scalar methods throw
            // until a new connection is made.
            ConnectionObject.Close();
        } // Function ends

        /// <summary>
        /// Method to invoke the executions of a stored procedure
        /// </summary>
        /// <param name="procedureName"></param>
        /// <param name="sqlParameterObject"></param>
        /// <returns></returns>
        public System.Data.DataSet ExecuteProcedure(string procedureName, SqlParameter[] sqlParameterObject)
        {
            //Create a Sql Command Object for the Stored Procedure
            SqlCommand dbCommand = new SqlCommand();
            //To get output data from Database
            SqlDataAdapter dbAdapter;
            // Each result set the procedure returns becomes one table, named Table, Table1 and so
            // on.
            System.Data.DataSet dsSet = new System.Data.DataSet();
            dbCommand.Connection = this.ConnectionObject;
            dbCommand.CommandType = System.Data.CommandType.StoredProcedure;
            dbCommand.CommandText = procedureName;
            dbCommand.CommandTimeout = CommandTimeOut;
            try
            {
                // A null array means the command has no parameters, and a null element stops the
                // method before execution. Each SqlParameter joins this command's collection and
                // cannot then be added to another command, so callers must pass new parameter
                // objects on every call.
                if (sqlParameterObject != null)
                {
                    for (int iLoopIndex = 0; iLoopIndex < sqlParameterObject.Length; iLoopIndex++)
                    {
                        if (sqlParameterObject[iLoopIndex] != null)
                        {
                            dbCommand.Parameters.Add(sqlParameterObject[iLoopIndex]);

                        } // If Object is not null
                        else
                        {
                            throw new Exception("DBExecuteProc : Invalid Parameter !");
                        } // Else of Object is not null
                    } // For loopand executionwill end here
                } // If Parameter is not empty
                dbAdapter = new SqlDataAdapter(dbCommand);
                // Fill opens the connection if it is closed and returns it to its earlier state
                // afterwards.
                dbAdapter.Fill(dsSet);
            }
            catch (SqlException excp)
            {
                Console.WriteLine(excp.Message);
                throw excp;
            }// catch ends
            catch (Exception excp)
            {
                Console.WriteLine("Exception " + excp.Message);
                throw excp;
            }// catch ends
            dbCommand = null;
            return dsSet;

        }// Function ends

        /// <summary>
        /// Invoke the stored proc
        /// </summary>
        /// <param name="commandObject"></param>
        public void ExecuteProcedure(System.Data.SqlClient.SqlCommand commandObject)
        {
            // The caller prepares CommandText, CommandType and the parameters; only the connection
            // is set here. CommandTimeOut is not applied, the affected-row count is discarded, and
            // exceptions pass through unwrapped.
            commandObject.Connection = this.ConnectionObject;
            try
            {
                commandObject.ExecuteNonQuery();
            }
            catch (SqlException excp)
            {
                throw excp;
            }
            catch (Exception excp)
            {
                throw excp;
            }
        }
        /// <summary>
        ///  Method to get the execution of a particular query only 
        /// </summary>
        /// <param name="sQuery"></param>
        /// <param name="sqlParameterObject"></param>
        /// <returns></returns>
        public System.Data.DataSet ExecuteQuery(string sQuery, SqlParameter[] sqlParameterObject)
        {
            System.Data.DataSet setData = new System.Data.DataSet();
            SqlDataAdapter adapterData = new SqlDataAdapter();
            // CommandType stays at its default, Text, so sQuery runs as SQL text and not as a
            // procedure name.
            SqlCommand commandData = new SqlCommand();
            //Assign values to command data
            commandData.Connection = this.ConnectionObject;
            commandData.CommandText = sQuery;
            commandData.CommandTimeout = CommandTimeOut;
            try
            {
                if (sqlParameterObject != null)
                {
                    for (int iLoopIndex = 0; iLoopIndex < sqlParameterObject.Length; iLoopIndex++)
                    {
                        if (sqlParameterObject[iLoopIndex] != null)
                        {
                            commandData.Parameters.Add(sqlParameterObject[iLoopIndex]);

                        } // If Object is not null
                        else
                        {
                            throw new Exception("DBExecuteProc : Invalid Parameter !");
                        } // Else of Object is not null
                    } // For loopand executionwill end here
                } // If Parameter is not empty
                adapterData.SelectCommand = commandData;
                adapterData.Fill(setData);
            } // Try ends here
            catch (Exception excp)
            {
                this.ErrorString = excp.Message;
                // The null-parameter Exception thrown above is also caught here and wrapped.
                throw new DBException(excp, "Error in Execution of Query ");
            }  // catch ends
            commandData = null;
            return setData;
        } // Function ends here

        /// <summary>
        /// Method to return the SqlDataReader of a stored procedure
        /// </summary>
        /// <param name="sQuery"></param>
        /// <param name="sqlParameterObject"></param>
        /// <returns></returns>
        public SqlDataReader ExecuteReaderCommand(string sQuery, SqlParameter[] sqlParameterObject)
        {
            SqlDataReader readerData;
            SqlCommand commandCommand = new SqlCommand();
            //Assign values to command data
            commandCommand.Connection = this.ConnectionObject;
            // Runs sQuery as a stored procedure name, even though the argument is called a query.
            commandCommand.CommandType = System.Data.CommandType.StoredProcedure;
            commandCommand.CommandText = sQuery;
            commandCommand.CommandTimeout = CommandTimeOut;
            try
            {
                if (sqlParameterObject != null)
                {
                    for (int iLoopIndex = 0; iLoopIndex < sqlParameterObject.Length; iLoopIndex++)
                    {
                        if (sqlParameterObject[iLoopIndex] != null)
                        {
                            commandCommand.Parameters.Add(sqlParameterObject[iLoopIndex]);

                        } // If Object is not null
                        else
                        {
                            throw new Exception("DBExecuteProc : Invalid Parameter !");
                        } // Else of Object is not null
                    } // For loopand executionwill end here
                } // If Parameter is not empty
                // ExecuteReader needs the connection to be open already. The returned reader keeps
                // using the connection, so the caller must close the reader before another command
                // runs on it, unless the connection string enables multiple active result sets.
                readerData = commandCommand.ExecuteReader();
            } // Try ends here
            catch (Exception excp)
            {
                this.ErrorString = excp.Message;
                throw new DBException(excp, "Error in Exection of Query");
            }  // catch ends
            commandCommand = null;
            return readerData;
        } // Function ends here 

        /// <summary>
        /// Method to execute the non-query which is passed 
        /// </summary>
        /// <param name="sQuery"></param>
        /// <param name="sqlParameterObject"></param>
        /// <returns></returns>
        public bool ExecuteNonQuery(string sQuery, SqlParameter[] sqlParameterObject)
        {
            SqlCommand commandData = new SqlCommand(sQuery, this.ConnectionObject);
            commandData.CommandTimeout = CommandTimeOut;
            try
            {
                if (sqlParameterObject != null)
                {
                    for (int iLoopIndex = 0; iLoopIndex < sqlParameterObject.Length; iLoopIndex++)
                    {
                        if (sqlParameterObject[iLoopIndex] != null)
                        {
                            commandData.Parameters.Add(sqlParameterObject[iLoopIndex]);
                        } // If Object is not null
                        else
                        {
                            throw new Exception("DBExecuteProc : Invalid Parameter !");
                        } // Else of Object is not null
                    } // For loopand executionwill end here
                } // If Parameter is not empty
                // The affected-row count is discarded. The method returns true or throws
                // DBException; it never returns false.
                commandData.ExecuteNonQuery();
            } // Try ends here
            catch (Exception excp)
            {
                this.ErrorString = excp.Message;
                throw new DBException(excp, "Error in Execution on Non-Query");
            }  // catch ends
            commandData = null;
            return true;
        } // Function ends here

        /// <summary>
        /// Method to execute the Scalar Query which is passed as a parameter
        /// </summary>
        /// <param name="sQuery"></param>
        /// <param name="sqlParameterObject"></param>
        /// <returns></returns>
        public object ExecuteScalarQuery(string sQuery, SqlParameter[] sqlParameterObject)
        {
            SqlCommand scmData = new SqlCommand(sQuery, this.ConnectionObject);
            scmData.CommandTimeout = CommandTimeOut;
            object objReturn = new object();
            try
            {
                if (sqlParameterObject != null)
                {
                    for (int iLoopIndex = 0; iLoopIndex < sqlParameterObject.Length; iLoopIndex++)
                    {
                        if (sqlParameterObject[iLoopIndex] != null)
                        {
                            scmData.Parameters.Add(sqlParameterObject[iLoopIndex]);

                        } // If Object is not null
                        else
                        {
                            throw new Exception("DBExecuteProc : Invalid Parameter !");
                        } // Else of Object is not null
                    } // For loopand executionwill end here
                } // If Parameter is not empty
                // ExecuteScalar returns the first column of the first row. It gives null when no
                // rows come back and DBNull.Value when that column is NULL, so callers must check
                // for both.
                objReturn = scmData.ExecuteScalar();

            } // Try ends here
            catch (Exception excp)
            {
                this.ErrorString = excp.Message;
                throw new DBException(excp, "Error");
            }  // catch ends
            scmData = null;
            return objReturn;
        } // Function ends here

        /// <summary>
        /// Method to Update the Value
        /// </summary>
        /// <param name="myDataSet"></param>
        /// <param name="TableName"></param>
        /// <returns></returns>
        public bool Update(System.Data.DataSet myDataSet, string TableName)
        {
            SqlDataAdapter dataSqlAdapter = new SqlDataAdapter();
            // TableName is placed into the SQL text exactly as written. SqlCommandBuilder uses
            // this SELECT only to derive the INSERT, UPDATE and DELETE statements, and the UPDATE
            // and DELETE statements need a primary key or a unique column.
            SqlCommand dataSqlCommand = new
                SqlCommand("select * from " + TableName
                + string.Empty, ConnectionObject);
            dataSqlAdapter.SelectCommand = dataSqlCommand;
            SqlCommandBuilder dataSqlCommandBuilder = new
            SqlCommandBuilder(dataSqlAdapter);
            try
            {
                // Update(DataSet) writes the DataSet table named Table, which is the name Fill
                // gives to the first result. It throws if no such table exists; it does not look
                // for a table named after TableName.
                dataSqlAdapter.Update(myDataSet);
            }
            catch (Exception excp)
            {
                this.ErrorString = excp.Message;
                throw new DBException(excp, "Update Fail");
            }
            dataSqlCommand = null;
            return true;
        }  // Function ends here

        #endregion
    }
}
