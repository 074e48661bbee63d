/*
 * Stand-in for Microsoft SQL Server, which this machine lacks. It listens on 127.0.0.1 at the port
 * given on its command line and speaks as much TDS 7.4 as the SqlClient of FIX.Common's DBAccessor
 * uses: PRELOGIN without encryption, LOGIN7, SQL batches, RPC requests for sp_executesql and for
 * named procedures, result sets, return status, output parameters of named procedures, errors and
 * the browse-mode key information that SqlCommandBuilder asks for. Every statement goes to a MariaDB
 * server through MySqlConnector: the login's user, password and database open the MariaDB
 * connection. Only what MariaDB would not take from SQL Server's client is changed: bracketed names,
 * calling a procedure by name (its output parameters pass through MariaDB session variables), and
 * the client's SET FMTONLY / SET NO_BROWSETABLE options, which this server keeps itself. A statement
 * that fails, in MariaDB or while its rows are read, gives its client an error; the server goes on.
 *
 * Usage: SqlServer <port> [<MariaDB host>:<MariaDB port>]   (MariaDB defaults to 127.0.0.1:3306)
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: SqlServer <port> [<MariaDB host>:<MariaDB port>]");
                return 2;
            }
            int port = int.Parse(args[0]);
            string[] mariaDb = (args.Length > 1 ? args[1] : "127.0.0.1:3306").Split(':');

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + port + ", MariaDB at " + string.Join(":", mariaDb));
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                TdsSession session = new TdsSession(client, mariaDb[0], int.Parse(mariaDb[1]));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }
}
