// Stand-in for ODP.NET (Oracle.DataAccess.Client) that hands on to MySqlConnector against MariaDB
// (sql_mode=ORACLE). Only the members the project uses. SQL text rewriting is in SqlRewriter.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
    public enum OracleDbType { Varchar2, Int32, Double }

    public class OracleConnection : IDisposable
    {
        internal readonly MySqlConnection Inner;

        // connectionString: "Data Source=HOST:PORT/DATABASE;User Id=U;Password=P"
        public OracleConnection(string connectionString)
        {
            ConnectionString = connectionString;
            var ora = new DbConnectionStringBuilder { ConnectionString = connectionString };
            // Data Source must be host:port/name, and the name is used as the MariaDB database.
            // ODP.NET also accepts a TNS alias or a full descriptor, which fail here in Substring.
            string source = (string)ora["Data Source"];
            string hostPort = source.Substring(0, source.IndexOf('/'));
            var my = new MySqlConnectionStringBuilder
            {
                Server = hostPort.Substring(0, hostPort.LastIndexOf(':')),
                Port = uint.Parse(hostPort.Substring(hostPort.LastIndexOf(':') + 1)),
                Database = source.Substring(source.IndexOf('/') + 1),
                UserID = (string)ora["User Id"],
                Password = (string)ora["Password"],
                CharacterSet = "utf8mb4",
                AllowUserVariables = true,     // for the @__o OUT variables of procedure calls
                GuidFormat = MySqlGuidFormat.None, // CHAR(36) columns stay strings, as in Oracle
                NoBackslashEscapes = true,         // the server runs with NO_BACKSLASH_ESCAPES
                IgnoreCommandTransaction = true,   // as in ODP.NET, every command on the connection runs in its open transaction
            };
            Inner = new MySqlConnection(my.ConnectionString);
        }

        public string ConnectionString { get; private set; }
        public ConnectionState State { get { return Inner.State; } }
        public void Open() { Inner.Open(); }
        public void Close() { Inner.Close(); }
        public void Dispose() { Inner.Dispose(); }
        public OracleTransaction BeginTransaction() { return new OracleTransaction(Inner.BeginTransaction()); }
    }

    public class OracleTransaction : IDisposable
    {
        readonly MySqlTransaction inner;
        internal OracleTransaction(MySqlTransaction inner) { this.inner = inner; }
        public void Commit() { inner.Commit(); }
        public void Rollback() { inner.Rollback(); }
        public void Dispose() { inner.Dispose(); } // rolls back what was not committed
    }

    public class OracleParameter
    {
        internal readonly OracleDbType? DbType;

        public OracleParameter(string name, object value)
        {
            ParameterName = name;
            Value = value;
            Direction = ParameterDirection.Input;
        }

        public OracleParameter(string name, OracleDbType type, int size)
        {
            ParameterName = name;
            DbType = type;
            // The size argument is dropped here, whereas ODP.NET keeps it as the parameter's Size.
            Direction = ParameterDirection.Input;
        }

        public string ParameterName { get; private set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; }
    }

    public class OracleParameterCollection : IEnumerable<OracleParameter>
    {
        readonly List<OracleParameter> list = new List<OracleParameter>();

        public OracleParameter Add(OracleParameter parameter) { list.Add(parameter); return parameter; }
        public void AddRange(OracleParameter[] parameters) { list.AddRange(parameters); }
        public int Count { get { return list.Count; } }

        internal OracleParameter this[int index] { get { return list[index]; } }

        // ODP.NET BindByName: names match without the colon, case-insensitively.
        internal OracleParameter Find(string name)
        {
            return list.First(p => string.Equals(p.ParameterName.TrimStart(':'), name, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerator<OracleParameter> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }

    public class OracleCommand : IDisposable
    {
        public OracleCommand() : this(null, null) { }

        public OracleCommand(string sql, OracleConnection conn)
        {
            CommandText = sql;
            Connection = conn;
            CommandType = CommandType.Text;
            Parameters = new OracleParameterCollection();
        }

        public string CommandText { get; set; }
        public OracleConnection Connection { get; set; }
        public CommandType CommandType { get; set; }
        public int CommandTimeout { get; set; } // 0 = no limit, as in ODP.NET
        public bool BindByName { get; set; }
        public OracleParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (var cmd = new MySqlCommand())
            {
                PrepareInner(cmd);
                int n = cmd.ExecuteNonQuery();
                ReadOutParameters();
                return n;
            }
        }

        public object ExecuteScalar()
        {
            using (var cmd = new MySqlCommand())
            {
                PrepareInner(cmd);
                object result = cmd.ExecuteScalar();
                ReadOutParameters();
                return result;
            }
        }

        /// <summary>
        /// Does nothing, unlike ODP.NET's OracleCommand, which releases its resources on Dispose.
        /// Each Execute here disposes its own MySqlCommand instead.
        /// </summary>
        public void Dispose() { }

        // Fills a MySqlCommand with the rewritten text and the bound values of this command.
        // Text: ":name" -> "@p<i>", bound by position, or by name when BindByName.
        // StoredProcedure: "CALL name(@p0, ..., @__o<i>)", IN by position, OUT through user variables.
        internal void PrepareInner(MySqlCommand cmd)
        {
            cmd.Connection = Connection.Inner;
            cmd.CommandTimeout = CommandTimeout;
            cmd.CommandType = CommandType.Text;
            cmd.Parameters.Clear();
            if (CommandType == CommandType.StoredProcedure)
            {
                var args = new List<string>();
                for (int i = 0; i < Parameters.Count; i++)
                {
                    if (Parameters[i].Direction == ParameterDirection.Input)
                    {
                        args.Add("@p" + i);
                        cmd.Parameters.AddWithValue("@p" + i, Parameters[i].Value ?? DBNull.Value);
                    }
                    else
                        args.Add("@__o" + i);
                }
                cmd.CommandText = "CALL " + CommandText + "(" + string.Join(", ", args) + ")";
            }
            else
            {
                var names = new List<string>();
                cmd.CommandText = SqlRewriter.Rewrite(CommandText, names);
                for (int i = 0; i < names.Count; i++)
                {
                    OracleParameter p = BindByName ? Parameters.Find(names[i]) : Parameters[i];
                    cmd.Parameters.AddWithValue("@p" + i, p.Value ?? DBNull.Value);
                }
            }
        }

        // After a CALL: SELECT the @__o<i> variables into the OUT parameters.
        void ReadOutParameters()
        {
            if (CommandType != CommandType.StoredProcedure) return;
            var outs = Enumerable.Range(0, Parameters.Count).Where(i => Parameters[i].Direction != ParameterDirection.Input).ToList();
            if (outs.Count == 0) return;
            using (var cmd = new MySqlCommand("SELECT " + string.Join(", ", outs.Select(i => "@__o" + i)), Connection.Inner))
            using (var reader = cmd.ExecuteReader())
            {
                reader.Read();
                for (int k = 0; k < outs.Count; k++)
                {
                    OracleParameter p = Parameters[outs[k]];
                    object v = reader.GetValue(k);
                    if (v is DBNull) p.Value = v;
                    else if (p.DbType == OracleDbType.Int32) p.Value = Convert.ToInt32(v);
                    else if (p.DbType == OracleDbType.Double) p.Value = Convert.ToDouble(v);
                    else p.Value = reader.GetString(k);
                }
            }
        }
    }

    public class OracleDataAdapter : IDisposable
    {
        readonly OracleCommand selectCommand;
        internal readonly MySqlDataAdapter Inner;

        public OracleDataAdapter(OracleCommand selectCommand)
        {
            this.selectCommand = selectCommand;
            Inner = new MySqlDataAdapter(new MySqlCommand());
        }

        public int Fill(DataSet ds, string srcTable)
        {
            selectCommand.PrepareInner(Inner.SelectCommand);
            return Inner.Fill(ds, srcTable);
        }

        public int Update(DataTable table)
        {
            selectCommand.PrepareInner(Inner.SelectCommand);
            return Inner.Update(table);
        }

        public void Dispose()
        {
            Inner.SelectCommand.Dispose();
            Inner.Dispose();
        }
    }

    public class OracleCommandBuilder : IDisposable
    {
        readonly MySqlCommandBuilder inner;

        // Makes adapter.Update write INSERT, UPDATE and DELETE (the select needs a primary key).
        public OracleCommandBuilder(OracleDataAdapter adapter)
        {
            inner = new MySqlCommandBuilder(adapter.Inner);
        }

        public void Dispose() { inner.Dispose(); }
    }
}
