/*
 * One client connection of the SQL Server stand-in (see Program.cs): reads TDS messages, runs
 * them on MariaDB and answers with TDS token streams, following the MS-TDS specification.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        // Packet types (MS-TDS 2.2.3.1.1).
        const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
        // DONE status bits and tokens (MS-TDS 2.2.7.6).
        const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
        const ushort SelectCommand = 0xC1;
        const ushort SpExecuteSql = 10;
        static readonly Regex SessionOption = new Regex(@"^\s*SET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?", RegexOptions.IgnoreCase);
        static readonly Regex TrailingSessionOption = new Regex(@"\s*SET\s+(FMTONLY|NO_BROWSETABLE)\s+(ON|OFF)\s*;?\s*$", RegexOptions.IgnoreCase);

        readonly TcpClient m_Client;
        readonly NetworkStream m_Stream;
        readonly string m_MariaDbHost;
        readonly int m_MariaDbPort;
        MySqlConnection m_Connection;
        int m_PacketSize = 4096;
        bool m_FormatOnly;
        bool m_Browse;

        public TdsSession(TcpClient client, string mariaDbHost, int mariaDbPort)
        {
            m_Client = client;
            m_Stream = client.GetStream();
            m_MariaDbHost = mariaDbHost;
            m_MariaDbPort = mariaDbPort;
        }

        public void Run()
        {
            try
            {
                byte type, status;
                byte[] message;
                while ((message = ReadMessage(out type, out status)) != null)
                {
                    // Status bit 0x08 is the client's connection reset. Real SQL Server then
                    // resets the whole session, while this stub only clears its FMTONLY and browse
                    // flags and keeps the MariaDB connection with all its state.
                    if ((status & 0x08) != 0)
                    {
                        m_FormatOnly = m_Browse = false;
                    }
                    TokenWriter output = new TokenWriter();
                    switch (type)
                    {
                        case PreLogin:
                            // The client's PRELOGIN options are not read: every client gets the
                            // same answer, with encryption not supported, where SQL Server would
                            // answer what the client asks for.
                            Send(PreLoginResponse());
                            continue;
                        case Login7:
                            bool loggedIn = Login(message, output);
                            Send(output.ToArray());
                            if (!loggedIn)
                            {
                                return;
                            }
                            continue;
                        case SqlBatch:
                            RunBatch(message, output);
                            break;
                        case Rpc:
                            RunRpc(message, output);
                            break;
                        case Attention:
                            // SQL Server cancels the running request on an attention; here each
                            // request has already run to its end before the next message is read,
                            // so only the acknowledging DONE is sent.
                            output.Done(DoneToken, DoneAttention, 0, 0);
                            break;
                        default:
                            // Other message types, such as the transaction manager requests
                            // SqlClient sends for BeginTransaction, get an error here, where SQL
                            // Server would carry them out.
                            output.Error(50000, 16, "The SQL Server stand-in does not take TDS messages of type " + type + ".");
                            output.Done(DoneToken, DoneError, 0, 0);
                            break;
                    }
                    Send(output.ToArray());
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                if (m_Connection != null)
                {
                    m_Connection.Dispose();
                }
                m_Client.Close();
            }
        }

        #region Packets

        byte[] ReadMessage(out byte type, out byte status)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = status = 0;
            do
            {
                if (!ReadFully(header, header.Length))
                {
                    return null;
                }
                type = header[0];
                status = header[1];
                int length = (header[2] << 8) | header[3];
                byte[] body = new byte[length - 8];
                if (!ReadFully(body, body.Length))
                {
                    return null;
                }
                message.Write(body, 0, body.Length);
            }
            while ((status & 0x01) == 0);
            return message.ToArray();
        }

        bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = m_Stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        void Send(byte[] data)
        {
            int chunk = m_PacketSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(chunk, data.Length - offset);
                bool last = offset + length >= data.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // Bytes 4 and 5, the SPID, stay 0, where SQL Server puts the session's process ID.
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, length);
                m_Stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < data.Length);
        }

        #endregion

        #region Login

        static byte[] PreLoginResponse()
        {
            // VERSION 15.0.2000.0, ENCRYPTION NOT_SUP, INSTOPT "", THREADID none, MARS off.
            byte[][] options =
            {
                new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[0],
                new byte[] { 0x00 }
            };
            MemoryStream data = new MemoryStream();
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                data.WriteByte((byte)i);
                data.WriteByte((byte)(offset >> 8));
                data.WriteByte((byte)offset);
                data.WriteByte((byte)(options[i].Length >> 8));
                data.WriteByte((byte)options[i].Length);
                offset += options[i].Length;
            }
            data.WriteByte(0xFF);
            foreach (byte[] option in options)
            {
                data.Write(option, 0, option.Length);
            }
            return data.ToArray();
        }

        bool Login(byte[] login, TokenWriter output)
        {
            int packetSize = BitConverter.ToInt32(login, 8);
            string user = LoginString(login, 40);
            string database = LoginString(login, 68);
            int passwordOffset = BitConverter.ToUInt16(login, 44);
            byte[] password = new byte[BitConverter.ToUInt16(login, 46) * 2];
            for (int i = 0; i < password.Length; i++)
            {
                // The client swaps each byte's nibbles and XORs it with 0xA5 (MS-TDS 2.2.6.4).
                int b = login[passwordOffset + i] ^ 0xA5;
                password[i] = (byte)(((b << 4) | (b >> 4)) & 0xFF);
            }

            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
            builder.Server = m_MariaDbHost;
            builder.Port = (uint)m_MariaDbPort;
            builder.UserID = user;
            builder.Password = Encoding.Unicode.GetString(password);
            builder.Database = database;
            builder.Pooling = false;
            // Output parameters of procedures pass through session variables (see RunRpc).
            builder.AllowUserVariables = true;
            try
            {
                m_Connection = new MySqlConnection(builder.ConnectionString);
                m_Connection.Open();
            }
            catch (MySqlException e)
            {
                // SQL Server gives a failed client only the generic message; this stub appends
                // MariaDB's reason.
                output.Error(18456, 14, "Login failed for user '" + user + "'. " + e.Message);
                output.Done(DoneToken, DoneError, 0, 0);
                return false;
            }

            if (packetSize >= 512 && packetSize <= 32767)
            {
                m_PacketSize = packetSize;
            }
            output.EnvChange(1, database, "master");
            output.EnvChangeBytes(7, TdsColumn.Collation);
            output.EnvChange(4, m_PacketSize.ToString(), "4096");
            output.LoginAck();
            output.Done(DoneToken, 0, 0, 0);
            return true;
        }

        static string LoginString(byte[] login, int position)
        {
            int offset = BitConverter.ToUInt16(login, position);
            int length = BitConverter.ToUInt16(login, position + 2);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        #endregion

        #region Requests

        void RunBatch(byte[] message, TokenWriter output)
        {
            int headers = BitConverter.ToInt32(message, 0);
            string text = Encoding.Unicode.GetString(message, headers, message.Length - headers);
            Execute(text, new List<MySqlParameter>(), false, false, output);
        }

        void RunRpc(byte[] message, TokenWriter output)
        {
            TdsReader reader = new TdsReader(message);
            reader.Position = reader.Int32();
            string procedure = null;
            ushort nameLength = reader.UInt16();
            ushort procedureId = 0;
            if (nameLength == 0xFFFF)
            {
                procedureId = reader.UInt16();
            }
            else
            {
                procedure = reader.Unicode(nameLength);
            }
            reader.UInt16();

            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            // The client's output parameters: those whose status has fByRefValue (0x01).
            List<int> outputs = new List<int>();
            try
            {
                while (reader.Position < message.Length && message[reader.Position] != 0xFF)
                {
                    string name = reader.Unicode(reader.Byte());
                    if ((reader.Byte() & 0x01) != 0)
                    {
                        outputs.Add(parameters.Count);
                    }
                    parameters.Add(new KeyValuePair<string, object>(name, reader.Value()));
                }
            }
            catch (NotSupportedException e)
            {
                output.Error(50000, 16, e.Message);
                output.Done(DoneProcToken, DoneError, 0, 0);
                return;
            }

            List<MySqlParameter> values = new List<MySqlParameter>();
            if (procedure == null)
            {
                if (procedureId != SpExecuteSql)
                {
                    output.Error(50000, 16, "The SQL Server stand-in runs no system procedure " + procedureId + " but sp_executesql.");
                    output.Done(DoneProcToken, DoneError, 0, 0);
                    return;
                }
                // The second parameter, sp_executesql's declaration list, is ignored. The values
                // go to MariaDB with the client's names and the types MySqlConnector gives them,
                // where SQL Server would type them by that list.
                for (int i = 2; i < parameters.Count; i++)
                {
                    values.Add(new MySqlParameter(parameters[i].Key, parameters[i].Value));
                }
                Execute((string)parameters[0].Value, values, true, false, output);
                return;
            }

            // Only a dbo schema prefix is dropped, and other schema names stay in the name; the
            // procedure is looked up in the connection's current database.
            procedure = TranslateNames(procedure).Replace("`", "");
            if (procedure.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase))
            {
                procedure = procedure.Substring(4);
            }
            List<string> arguments = new List<string>();
            // An OUT or INOUT argument is the session variable @fix_out_N, set from the input value
            // first; after the call it is read back as a local variable of the argument's declared
            // type, and its value goes to the client under the client's parameter name.
            StringBuilder setUp = new StringBuilder();
            StringBuilder readBack = new StringBuilder("BEGIN NOT ATOMIC ");
            List<string> locals = new List<string>();
            List<int> returned = new List<int>();
            try
            {
                List<KeyValuePair<string, string>> declared = ProcedureParameters(procedure);
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    if (declared.FindIndex(d => string.Equals("@" + d.Key, parameter.Key, StringComparison.OrdinalIgnoreCase)) < 0)
                    {
                        throw new ArgumentException(parameter.Key + " is not a parameter for procedure " + procedure + ".");
                    }
                }
                foreach (KeyValuePair<string, string> argument in declared)
                {
                    string name = argument.Key;
                    int index = parameters.FindIndex(p => string.Equals(p.Key, "@" + name, StringComparison.OrdinalIgnoreCase));
                    values.Add(new MySqlParameter("@" + name, index < 0 ? DBNull.Value : parameters[index].Value));
                    if (!outputs.Contains(index))
                    {
                        arguments.Add("@" + name);
                        continue;
                    }
                    string variable = "@fix_out_" + returned.Count;
                    setUp.Append("SET " + variable + " = @" + name + "; ");
                    readBack.Append("DECLARE v" + returned.Count + " " + argument.Value + " DEFAULT " + variable + "; ");
                    locals.Add("v" + returned.Count);
                    arguments.Add(variable);
                    returned.Add(index);
                }
            }
            catch (Exception e)
            {
                output.Error(e is MySqlException ? ((MySqlException)e).Number : 8145, 16, e.Message);
                output.Done(DoneProcToken, DoneError, 0, 0);
                return;
            }
            readBack.Append("SELECT " + string.Join(", ", locals) + "; END");
            Execute(setUp + "CALL `" + procedure + "`(" + string.Join(", ", arguments) + ")", values, true, true, output,
                returned.Count == 0 ? null : w => ReturnValues(readBack.ToString(), returned, parameters, w));
        }

        /// <summary>The procedure's parameters in order, each with its declared type.</summary>
        List<KeyValuePair<string, string>> ProcedureParameters(string procedure)
        {
            List<KeyValuePair<string, string>> declared = new List<KeyValuePair<string, string>>();
            using (MySqlCommand command = new MySqlCommand(
                "SELECT PARAMETER_NAME, DTD_IDENTIFIER FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", m_Connection))
            {
                command.Parameters.AddWithValue("@name", procedure);
                using (MySqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        declared.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1)));
                    }
                }
            }
            return declared;
        }

        void ReturnValues(string readBack, List<int> returned, List<KeyValuePair<string, object>> parameters, TokenWriter output)
        {
            using (MySqlCommand command = new MySqlCommand(readBack, m_Connection))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                reader.Read();
                System.Collections.ObjectModel.ReadOnlyCollection<System.Data.Common.DbColumn> schema = reader.GetColumnSchema();
                for (int i = 0; i < returned.Count; i++)
                {
                    output.ReturnValue((ushort)returned[i], parameters[returned[i]].Key, new TdsColumn(schema[i]), reader.IsDBNull(i) ? null : reader.GetValue(i));
                }
            }
        }

        /// <summary>
        /// Runs text and writes its results, or the error that ends it; for a procedure, returnValues
        /// writes the output parameters after its return status.
        /// </summary>
        void Execute(string text, List<MySqlParameter> parameters, bool rpc, bool procedure, TokenWriter output, Action<TokenWriter> returnValues = null)
        {
            Match option;
            while ((option = SessionOption.Match(text)).Success)
            {
                SetOption(option);
                text = text.Substring(option.Length);
            }
            List<Match> trailing = new List<Match>();
            while ((option = TrailingSessionOption.Match(text)).Success)
            {
                trailing.Insert(0, option);
                text = text.Substring(0, option.Index);
            }

            byte doneToken = rpc ? DoneInProcToken : DoneToken;
            int recordsAffected = -1;
            ushort error = 0;
            TokenWriter outputValues = new TokenWriter();
            try
            {
                if (text.Trim().Length > 0)
                {
                    using (MySqlCommand command = new MySqlCommand(TranslateNames(text), m_Connection))
                    {
                        command.Parameters.AddRange(parameters.ToArray());
                        using (MySqlDataReader reader = command.ExecuteReader())
                        {
                            do
                            {
                                if (reader.FieldCount > 0)
                                {
                                    long rows = WriteResult(reader, output);
                                    // Under SET FMTONLY ON, SQL Server returns column metadata
                                    // without running the statement. This stub runs it on MariaDB
                                    // and only leaves out the rows and the count, so the
                                    // statement's changes still happen.
                                    output.Done(doneToken, (ushort)(DoneMore | (m_FormatOnly ? 0 : DoneCount)), SelectCommand, rows);
                                }
                            }
                            while (reader.NextResult());
                            recordsAffected = reader.RecordsAffected;
                        }
                    }
                    if (returnValues != null)
                    {
                        returnValues(outputValues);
                    }
                }
            }
            catch (Exception e)
            {
                // A value MySqlConnector cannot read, such as a zero date, fails this statement alone.
                output.Error(e is MySqlException ? ((MySqlException)e).Number : 50000, 16, e.Message);
                error = DoneError;
            }
            foreach (Match match in trailing)
            {
                SetOption(match);
            }

            if (rpc)
            {
                if (recordsAffected >= 0)
                {
                    output.Done(DoneInProcToken, DoneMore | DoneCount, 0, recordsAffected);
                }
                if (procedure)
                {
                    output.ReturnStatus(error == 0 ? 0 : -6);
                    if (error == 0)
                    {
                        output.Bytes(outputValues.ToArray());
                    }
                }
                output.Done(DoneProcToken, error, 0, 0);
            }
            else
            {
                output.Done(DoneToken, (ushort)(error | (recordsAffected >= 0 ? DoneCount : 0)), 0, Math.Max(recordsAffected, 0));
            }
        }

        void SetOption(Match option)
        {
            bool on = option.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
            if (option.Groups[1].Value.Equals("FMTONLY", StringComparison.OrdinalIgnoreCase))
            {
                m_FormatOnly = on;
            }
            else
            {
                m_Browse = on;
            }
        }

        /// <summary>Turns SQL Server's [bracketed] names into MariaDB's `quoted` ones, outside string literals.</summary>
        static string TranslateNames(string sql)
        {
            StringBuilder result = new StringBuilder(sql.Length);
            char quote = '\0';
            foreach (char c in sql)
            {
                if (quote != '\0')
                {
                    // A ']]' inside brackets, SQL Server's escape for ']', is not treated as an
                    // escape here: the name ends at its first ']'.
                    if (c == quote)
                    {
                        quote = '\0';
                        result.Append(c == ']' ? '`' : c);
                        continue;
                    }
                    result.Append(c);
                    continue;
                }
                if (c == '\'' || c == '"' || c == '`')
                {
                    quote = c;
                }
                else if (c == '[')
                {
                    quote = ']';
                    result.Append('`');
                    continue;
                }
                result.Append(c);
            }
            return result.ToString();
        }

        #endregion

        #region Results

        long WriteResult(MySqlDataReader reader, TokenWriter output)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<System.Data.Common.DbColumn> schema = reader.GetColumnSchema();
            TdsColumn[] columns = new TdsColumn[schema.Count];
            List<string> tables = new List<string>();
            for (int i = 0; i < columns.Length; i++)
            {
                columns[i] = new TdsColumn(schema[i]);
                string table = schema[i].BaseTableName;
                if (!string.IsNullOrEmpty(table) && !tables.Contains(table))
                {
                    tables.Add(table);
                }
            }

            output.ColumnMetadata(columns);
            if (m_Browse)
            {
                output.TableNames(tables);
                output.ColumnInfo(schema, tables);
            }

            long rows = 0;
            while (reader.Read())
            {
                if (m_FormatOnly)
                {
                    continue;
                }
                // A row goes out whole, so a value that cannot be read leaves no half row before the error.
                TokenWriter row = new TokenWriter();
                row.Byte(0xD1);
                for (int i = 0; i < columns.Length; i++)
                {
                    columns[i].WriteValue(row, reader.IsDBNull(i) ? null : reader.GetValue(i));
                }
                output.Bytes(row.ToArray());
                rows++;
            }
            return rows;
        }

        #endregion
    }
}
