// Stand-in for Sybase DataWindow.NET's Sybase.DataWindow.DataWindowChild. There is no DataWindow
// object (.pbl) to hold the select, so the host sets it with SetSqlSelect; Retrieve runs it over the
// transaction's connection and keeps the rows in Data.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Oracle.DataAccess.Client;

namespace Sybase.DataWindow
{
    public class DataWindowChild
    {
        private Transaction _transaction;
        private string _sqlSelect;

        internal DataWindowChild(string name)
        {
            Name = name;
            Data = new DataTable(name);
        }

        public string Name { get; private set; }

        /// <summary>The rows of the last Retrieve.</summary>
        public DataTable Data { get; private set; }

        public void SetTransaction(Transaction transaction)
        {
            _transaction = transaction;
        }

        /// <summary>The select the DataWindow object would hold; retrieval arguments are written :name.</summary>
        public void SetSqlSelect(string sqlSelect)
        {
            _sqlSelect = sqlSelect;
        }

        /// <summary>
        /// Runs the select; args[i] is bound to the i-th distinct :name in the select
        /// (in order of first appearance; a name used twice gets the same value). Returns the row count.
        /// </summary>
        public int Retrieve(params object[] args)
        {
            if (string.IsNullOrEmpty(_sqlSelect))
                throw new InvalidOperationException("DataWindowChild " + Name + ": no select set (SetSqlSelect).");
            if (_transaction == null || _transaction.Connection == null)
                throw new InvalidOperationException("DataWindowChild " + Name + ": no transaction connection (SetTransaction).");
            if (args == null)
                args = new object[] { null };

            List<string> names = ArgumentNames(_sqlSelect);
            if (names.Count != args.Length)
                throw new ArgumentException("DataWindowChild " + Name + ": the select has " + names.Count
                    + " retrieval argument(s), Retrieve got " + args.Length + ".");

            using (OracleCommand cmd = new OracleCommand(_sqlSelect, _transaction.Connection))
            {
                cmd.BindByName = true;
                for (int i = 0; i < names.Count; i++)
                    cmd.Parameters.Add(new OracleParameter(names[i], args[i] ?? DBNull.Value));
                DataSet ds = new DataSet();
                new OracleDataAdapter(cmd).Fill(ds, Name);
                Data = ds.Tables[Name];
            }
            return Data.Rows.Count;
        }

        // The distinct :name placeholders outside '...', "..." and `...`, in order of first appearance.
        private static List<string> ArgumentNames(string sql)
        {
            List<string> names = new List<string>();
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'' || c == '"' || c == '`')
                    quote = c;
                else if (c == ':' && i + 1 < sql.Length && IsWordChar(sql[i + 1]))
                {
                    StringBuilder name = new StringBuilder();
                    while (i + 1 < sql.Length && IsWordChar(sql[i + 1]))
                        name.Append(sql[++i]);
                    if (!names.Exists(n => string.Equals(n, name.ToString(), StringComparison.OrdinalIgnoreCase)))
                        names.Add(name.ToString());
                }
            }
            return names;
        }

        private static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }
    }
}
