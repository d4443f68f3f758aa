// Stand-in for a SQL Server, which cannot be had here: it listens on a loopback port, speaks the
// part of TDS that SqlClient uses for the program's Sql* DALs (pre-login without encryption, SQL
// authentication against its own settings, SQL batches, sp_executesql with typed parameters,
// result sets with the key and base-table information that FillSchema and SqlCommandBuilder
// need, row counts and numbered errors), and hands the SQL to SQLite through the SQL Server
// Compact stand-in, on a data file made from the same text as the local one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlServerCe;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    public sealed class TdsServer
    {
        private const string ServerName = "GROWTHCURVE-STANDIN";

        private readonly TcpListener _listener;
        private readonly string _userName;
        private readonly string _password;
        private readonly string _dataFile;
        private readonly object _databaseLock = new object();

        public TdsServer(int port, string userName, string password, string dataFile)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _userName = userName;
            _password = password;
            _dataFile = dataFile;
        }

        /// <summary>
        /// The port it listens on (the one asked for, or the one given for 0).
        /// </summary>
        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        public void Start()
        {
            _listener.Start();
            Thread thread = new Thread(AcceptClients) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            _listener.Stop();
        }

        private void AcceptClients()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Thread thread = new Thread(() => Serve(client)) { IsBackground = true };
                thread.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    new Session(this, stream).Run();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("Connection ended: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// One client connection: its login, its SQLite connection and its SET options.
        /// </summary>
        private sealed class Session
        {
            private static readonly Regex TopRegex = new Regex(@"\bTop\s+(\d+)\b", RegexOptions.IgnoreCase);

            private readonly TdsServer _server;
            private readonly NetworkStream _stream;
            private int _packetSize = 4096;
            private SqlCeConnection _database;
            private bool _formatOnly;
            private bool _browse;

            public Session(TdsServer server, NetworkStream stream)
            {
                _server = server;
                _stream = stream;
            }

            public void Run()
            {
                TdsMessage message;
                while ((message = TdsMessage.Read(_stream)) != null)
                {
                    switch (message.Type)
                    {
                        case TdsMessage.PreLogin:
                            Reply(PreLoginReply());
                            break;
                        case TdsMessage.Login7:
                            if (!LogIn(Login.Parse(message.Data)))
                            {
                                return;
                            }
                            break;
                        case TdsMessage.SqlBatch:
                            TdsReader batch = new TdsReader(message.Data);
                            batch.SkipAllHeaders();
                            Reply(Execute(batch.RestAsText(), null));
                            break;
                        case TdsMessage.Rpc:
                            Reply(ExecuteRpc(new TdsReader(message.Data)));
                            break;
                    }
                }
                if (_database != null)
                {
                    _database.Close();
                }
            }

            private void Reply(TdsWriter writer)
            {
                TdsMessage.Write(_stream, TdsMessage.Reply, writer.ToArray(), _packetSize);
            }

            /// <summary>
            /// Version 11.0, and no encryption: the login and all that follows go in clear.
            /// </summary>
            private static TdsWriter PreLoginReply()
            {
                TdsWriter writer = new TdsWriter();
                byte[][] options = { new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
                int offset = options.Length * 5 + 1;
                for (int i = 0; i < options.Length; i++)
                {
                    writer.Byte(i);
                    writer.Byte(offset >> 8);
                    writer.Byte(offset);
                    writer.Byte(0);
                    writer.Byte(options[i].Length);
                    offset += options[i].Length;
                }
                writer.Byte(0xFF);
                foreach (byte[] option in options)
                {
                    writer.Bytes(option);
                }
                return writer;
            }

            private bool LogIn(Login login)
            {
                TdsWriter writer = new TdsWriter();
                if (login.UserName != _server._userName || login.Password != _server._password)
                {
                    writer.Error(18456, 1, 14, "Login failed for user '" + login.UserName + "'.", ServerName);
                    writer.Done(0xFD, TdsWriter.DoneError, 0, 0);
                    Reply(writer);
                    return false;
                }

                _database = new SqlCeConnection();
                _database.ConnectionString = "Data Source=" + _server._dataFile;
                _database.Open();

                if (login.PacketSize >= 512 && login.PacketSize <= 32767)
                {
                    _packetSize = login.PacketSize;
                }
                // The database named at login is echoed back as the current one, but every session
                // opens the same data file; SQL Server would switch to that database, and would
                // fail the login if no database of that name exists.
                writer.EnvChange(1, string.IsNullOrEmpty(login.Database) ? "master" : login.Database, "master");
                writer.Token(0xE3, w => { w.Byte(7); w.Byte(5); w.Bytes(TdsWriter.Collation); w.Byte(0); });
                writer.EnvChange(4, _packetSize.ToString(), "4096");
                writer.Token(0xAD, w =>
                {
                    w.Byte(1);
                    w.Bytes(login.TdsVersion);
                    w.BText("Microsoft SQL Server");
                    w.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
                });
                writer.Done(0xFD, 0, 0, 0);
                Reply(writer);
                return true;
            }

            /// <summary>
            /// An RPC call: only sp_executesql (procedure id 10, or by name), whose first two
            /// parameters are the statement and its parameter declarations.
            /// </summary>
            private TdsWriter ExecuteRpc(TdsReader reader)
            {
                reader.SkipAllHeaders();
                ushort nameLength = reader.UShort();
                string procedure = nameLength == 0xFFFF ? (reader.UShort() == 10 ? "sp_executesql" : "") : reader.Chars(nameLength);
                reader.UShort(); // option flags
                if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    TdsWriter error = new TdsWriter();
                    error.Error(2812, 62, 16, "Could not find stored procedure '" + procedure + "'.", ServerName);
                    error.Done(0xFE, TdsWriter.DoneError, 0, 0);
                    return error;
                }

                List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
                while (!reader.AtEnd)
                {
                    parameters.Add(reader.Parameter());
                }
                string sql = (string)parameters[0].Value;
                return Execute(sql, parameters.GetRange(Math.Min(2, parameters.Count), Math.Max(0, parameters.Count - 2)));
            }

            /// <summary>
            /// Runs each statement of a batch (or of an sp_executesql call, when parameters are
            /// given) and writes its results; the first error ends the batch.
            /// </summary>
            private TdsWriter Execute(string sql, List<KeyValuePair<string, object>> parameters)
            {
                bool rpc = parameters != null;
                bool formatOnly = _formatOnly, browse = _browse;
                byte done = rpc ? (byte)0xFF : (byte)0xFD;
                TdsWriter writer = new TdsWriter();
                bool failed = false;
                foreach (string statement in SplitStatements(sql))
                {
                    if (SetOption(statement))
                    {
                        continue;
                    }
                    try
                    {
                        // All sessions share this one server-wide lock for each statement, so
                        // statements from different connections run one at a time; SQL Server runs
                        // them side by side.
                        lock (_server._databaseLock)
                        {
                            Run(statement, parameters, writer, done);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure is reported as error 50000, with SQLite's message, state 1
                        // and class 16; SQL Server sends the number, state and class of the
                        // particular error.
                        writer.Error(50000, 1, 16, ex.Message, ServerName);
                        writer.Done(done, (ushort)(TdsWriter.DoneError | (rpc ? TdsWriter.DoneMore : 0)), 0, 0);
                        failed = true;
                        break;
                    }
                }

                if (rpc)
                {
                    // SET options given inside sp_executesql last only for that call.
                    _formatOnly = formatOnly;
                    _browse = browse;
                    writer.Byte(0x79);
                    writer.Int(failed ? 1 : 0);
                    writer.Done(0xFE, failed ? TdsWriter.DoneError : (ushort)0, 0, 0);
                }
                else if (!failed)
                {
                    writer.Done(0xFD, 0, 0, 0);
                }
                return writer;
            }

            /// <summary>
            /// SET FMTONLY asks for result descriptions without rows; SET NO_BROWSETABLE asks for
            /// the base tables and key columns of each result. Other SET options change nothing.
            /// </summary>
            private bool SetOption(string statement)
            {
                // Only SET options followed by ON or OFF are taken here. A SET with another value,
                // such as SET ROWCOUNT 10, does not match, so it goes on to SQLite as an ordinary
                // statement, where SQL Server would apply it.
                Match set = Regex.Match(statement, @"^SET\s+(\w+)\s+(ON|OFF)$", RegexOptions.IgnoreCase);
                if (!set.Success)
                {
                    return false;
                }
                bool on = set.Groups[2].Value.Equals("ON", StringComparison.OrdinalIgnoreCase);
                string option = set.Groups[1].Value.ToUpperInvariant();
                if (option == "FMTONLY")
                {
                    _formatOnly = on;
                }
                else if (option == "NO_BROWSETABLE")
                {
                    _browse = on;
                }
                return true;
            }

            private void Run(string statement, List<KeyValuePair<string, object>> parameters, TdsWriter writer, byte done)
            {
                string verb = statement.Split(new[] { ' ', '\t', '\r', '\n', '(' }, 2)[0].ToUpperInvariant();
                bool select = verb == "SELECT";
                if (_formatOnly && !select)
                {
                    writer.Done(done, TdsWriter.DoneMore, 0, 0);
                    return;
                }

                SqlCeCommand command = _database.CreateCommand();
                command.CommandText = TopRegex.Replace(statement, "Top ($1)");
                if (parameters != null)
                {
                    foreach (KeyValuePair<string, object> parameter in parameters)
                    {
                        command.Parameters.Add(new SqlCeParameter(parameter.Key, parameter.Value));
                    }
                }

                // Key information is only asked for single-table selects; a joined result
                // repeats its tables' keys, so it is described without keys.
                bool joined = statement.IndexOf(" Join ", StringComparison.OrdinalIgnoreCase) >= 0;
                bool keys = _browse && !joined;
                CommandBehavior behavior = (keys ? CommandBehavior.KeyInfo : CommandBehavior.Default)
                    | (_formatOnly ? CommandBehavior.SchemaOnly : CommandBehavior.Default);
                using (IDataReader reader = command.ExecuteReader(behavior))
                {
                    List<Column> columns = Column.Describe(reader, keys, joined);
                    List<object[]> rows = new List<object[]>();
                    while (!_formatOnly && columns.Count > 0 && reader.Read())
                    {
                        object[] row = new object[columns.Count];
                        for (int i = 0; i < row.Length; i++)
                        {
                            row[i] = reader.GetValue(i);
                        }
                        rows.Add(row);
                    }
                    reader.Close();

                    if (columns.Count == 0)
                    {
                        ushort command2 = verb == "INSERT" ? TdsWriter.CmdInsert : verb == "DELETE" ? TdsWriter.CmdDelete : TdsWriter.CmdUpdate;
                        writer.Done(done, (ushort)(TdsWriter.DoneMore | TdsWriter.DoneCount), command2, Math.Max(0, reader.RecordsAffected));
                        return;
                    }

                    Column.Settle(columns, rows);
                    Column.WriteMetadata(writer, columns, _browse);
                    foreach (object[] row in rows)
                    {
                        writer.Byte(0xD1);
                        for (int i = 0; i < columns.Count; i++)
                        {
                            columns[i].WriteValue(writer, row[i]);
                        }
                    }
                    writer.Done(done, (ushort)(TdsWriter.DoneMore | TdsWriter.DoneCount), TdsWriter.CmdSelect, rows.Count);
                }
            }

            /// <summary>
            /// Splits a batch at the semicolons that stand outside quoted text.
            /// </summary>
            private static IEnumerable<string> SplitStatements(string sql)
            {
                // SqlClient appends its closing SET options to the statement without a semicolon.
                sql = Regex.Replace(sql, @"\s(SET\s+(?:FMTONLY|NO_BROWSETABLE)\s+(?:ON|OFF))", ";$1", RegexOptions.IgnoreCase);
                StringBuilder statement = new StringBuilder();
                bool quoted = false;
                // Statements are split only at semicolons outside single quotes. Two statements
                // written one after another without a semicolon therefore reach SQLite as one
                // statement, where SQL Server would parse them as two statements of the batch.
                foreach (char c in sql)
                {
                    if (c == '\'')
                    {
                        quoted = !quoted;
                    }
                    if (c == ';' && !quoted)
                    {
                        if (statement.ToString().Trim().Length > 0)
                        {
                            yield return statement.ToString().Trim();
                        }
                        statement.Clear();
                    }
                    else
                    {
                        statement.Append(c);
                    }
                }
                if (statement.ToString().Trim().Length > 0)
                {
                    yield return statement.ToString().Trim();
                }
            }
        }
    }
}
