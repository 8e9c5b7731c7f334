/*
 * Central access to the database and local settings. One Oracle connection is opened lazily from
 * values in an INI file and then reused. Scalar queries through dbAccess read system parameters,
 * the server date and dictionary ids. GetMaxId hands out per-table, per-column sequence numbers
 * inside a transaction. Two further helpers check installed printers and show database errors in a
 * message box.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using Oracle.DataAccess.Client;

namespace Share
{
    /// <summary>
    /// 公共变量与函数：数据库连接、系统参数、INI文件
    /// </summary>
    public static class Global
    {
        public static string g_UserId = "";
        public static string g_DivCde = "";
        public static int Height = 400;

        private static OracleConnection _conn;
        public static OracleConnection conn
        {
            get
            {
                // The connection is built on first access and reused after that. No locking is
                // applied, so concurrent first calls could each build one.
                if (_conn == null)
                {
                    string sIni = Omd_Class.Omd_Class.iniFilePath;
                    // Any missing INI key reads as "", which produces an empty value in the
                    // connection string.
                    _conn = new OracleConnection("Data Source=" + ReadIniData("Database", "DataSource", "", sIni)
                        + ";User Id=" + ReadIniData("Database", "UserId", "", sIni)
                        + ";Password=" + ReadIniData("Database", "Password", "", sIni));
                    try { _conn.Open(); }
                    catch { _conn = null; throw; } //连不上时不留下未打开的连接，下次重连
                }
                return _conn;
            }
        }

        public static Sybase.DataWindow.Transaction GetDB()
        {
            Sybase.DataWindow.Transaction trans = new Sybase.DataWindow.Transaction();
            // Reading conn here opens the shared connection if it has not been opened yet.
            trans.Connection = conn;
            return trans;
        }

        //系统参数
        public static string GetSysParm(string sParm_Nm)
        {
            // Single quotes are doubled so the name stays one SQL literal. For example, a'b
            // becomes 'a''b'.
            object obj = dbAccess.ExecuteScalar(CommandType.Text, "select PARM_VALUE from SYS_PARM where PARM_NAME='" + sParm_Nm.Replace("'", "''") + "'", null);
            return obj == null || obj == DBNull.Value ? "" : obj.ToString();
        }

        public static DateTime GetSysdate()
        {
            // The date comes from the database server's clock, not the workstation's.
            return Convert.ToDateTime(dbAccess.ExecuteScalar(CommandType.Text, "select sysdate from dual", null));
        }

        //取下一个号：每个表、列一个计数器（SYS_MAXID），第一次从该列现有的最大值加1开始
        //加1和读出在一个事务里：加1锁住该行直到提交，别的工作站不会读到同一个号
        public static long GetMaxId(string sTable, string sColumn)
        {
            // Table and column are uppercased for the counter key, so ("opd_rx","rx_id") matches
            // TABLE_NM='OPD_RX'. On the first call the update touches 0 rows, and the insert seeds
            // the counter from the existing maximum. A maximum of 41 gives 42, an empty table
            // gives 1, and the next call returns 43.
            string sWhere = " where TABLE_NM='" + sTable.ToUpper() + "' and COL_NM='" + sColumn.ToUpper() + "'";
            using (OracleTransaction trans = conn.BeginTransaction())
            {
                if (dbAccess.ExecuteNonQuery(CommandType.Text, "update SYS_MAXID set MAX_ID=MAX_ID+1" + sWhere) < 1)
                    dbAccess.ExecuteNonQuery(CommandType.Text, "insert into SYS_MAXID(TABLE_NM,COL_NM,MAX_ID) select '" + sTable.ToUpper() + "','"
                        + sColumn.ToUpper() + "',nvl(max(" + sColumn + "),0)+1 from " + sTable);
                long lId = Convert.ToInt64(dbAccess.ExecuteScalar(CommandType.Text, "select MAX_ID from SYS_MAXID" + sWhere, null));
                // If anything throws before Commit, disposing the uncommitted transaction rolls it
                // back.
                trans.Commit();
                return lId;
            }
        }

        public static string GetSys_Dict_Id(string sDict_Cde)
        {
            object obj = dbAccess.ExecuteScalar(CommandType.Text, "select DICT_ID from SYS_DICT where DICT_CDE='" + sDict_Cde.Replace("'", "''") + "' and PARENT_ID is null", null);
            // Only top-level entries (PARENT_ID null) match. When no row is found the method
            // returns "".
            return obj == null ? "" : obj.ToString();
        }

        //读INI文件，路径中的"\\"按本机的分隔符处理
        public static string ReadIniData(string sSection, string sKey, string sDefault, string sIniPath)
        {
            // "\\" becomes the local separator. On Windows the path is unchanged; elsewhere each
            // backslash becomes "/".
            string sPath = sIniPath.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(sPath))
                return sDefault;
            string sCur = "";
            foreach (string sLine in File.ReadAllLines(sPath))
            {
                string s = sLine.Trim();
                // A bracketed line switches the current section, and the section name is trimmed.
                if (s.StartsWith("[") && s.EndsWith("]"))
                    sCur = s.Substring(1, s.Length - 2).Trim();
                else if (string.Equals(sCur, sSection, StringComparison.OrdinalIgnoreCase) && s.IndexOf('=') > 0
                    && string.Equals(s.Substring(0, s.IndexOf('=')).Trim(), sKey, StringComparison.OrdinalIgnoreCase))
                    return s.Substring(s.IndexOf('=') + 1).Trim();
            }
            return sDefault;
        }

        public static bool SearchPrinter(string sPrinterName, ref string sMess)
        {
            // Printer names must match exactly, including case.
            foreach (string sPrinter in PrinterSettings.InstalledPrinters)
            {
                if (sPrinter == sPrinterName)
                    return true;
            }
            // sMess is written only when no match is found. On success the caller's text is left
            // unchanged.
            sMess = "没有找到打印机：" + sPrinterName;
            return false;
        }

        public static void HandleDbException(string sTitle, Exception ex, string sSql, string sMess)
        {
            // The title, exception text and sMess are joined with no separator between them.
            MessageBox.Show(sTitle + ex.Message + sMess, "数据库错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
