/*
 * Builds and runs OracleCommands for the program, each bound to the shared Global.conn connection
 * with no transaction set on it. The dataset, table and scalar calls let exceptions reach the
 * caller, while ExecuteNonQuery turns any exception into -1.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;

namespace Share
{
    /// <summary>
    /// 数据库访问，都在Global.conn上执行
    /// </summary>
    public static class dbAccess
    {
        private static OracleCommand NewCommand(CommandType cmdType, string sSql, OracleParameter[] parms)
        {
            OracleCommand cmd = new OracleCommand(sSql, Global.conn);
            cmd.CommandType = cmdType;
            if (parms != null)
                cmd.Parameters.AddRange(parms);
            return cmd;
        }

        public static DataSet ExecuteDataset(CommandType cmdType, string sSql, string sTableName)
        {
            DataSet ds = new DataSet();
            // The command and the adapter are both disposed once Fill returns, while the filled
            // DataSet goes back to the caller.
            using (OracleCommand cmd = NewCommand(cmdType, sSql, null))
            using (OracleDataAdapter da = new OracleDataAdapter(cmd))
                da.Fill(ds, sTableName);
            return ds;
        }

        public static DataTable ExecuteDataTable(CommandType cmdType, string sSql)
        {
            // The table is filled under the name "Table", and Tables[0] of the fresh DataSet is
            // that one result.
            return ExecuteDataset(cmdType, sSql, "Table").Tables[0];
        }

        //失败返回-1
        public static int ExecuteNonQuery(CommandType cmdType, string sSql, params OracleParameter[] parms)
        {
            try
            {
                using (OracleCommand cmd = NewCommand(cmdType, sSql, parms))
                    return cmd.ExecuteNonQuery();
            }
            catch
            {
                // The exception itself is dropped, so callers only see -1.
                return -1;
            }
        }

        public static object ExecuteScalar(CommandType cmdType, string sSql, params OracleParameter[] parms)
        {
            using (OracleCommand cmd = NewCommand(cmdType, sSql, parms))
                return cmd.ExecuteScalar();
        }
    }
}
