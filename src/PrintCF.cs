/*
 * Holds the shared state for printing prescriptions and a set of helpers that write DataTable
 * edits back to Oracle. PrintCF keeps everything in static fields, so all callers share one copy.
 * The system-parameter strings query the database when the type is first initialised. Fonts, pens,
 * margins and paging counters start as fixed defaults until code elsewhere assigns them. Every
 * DataTableUpdate overload forwards to the five-argument version, which builds an adapter and
 * command builder from a SELECT and pushes the table's pending changes through them.
 */
using System;
using System.Data;
using Oracle.DataAccess.Client;
using Share;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace Omd_Class
{
    /// <summary>
    /// 处方笺
    /// </summary>
    public partial class PrintCF
    {
        /// <summary>
        /// Every field is static, so each instance shares one set of layout, font and paging state
        /// with all other instances and print jobs.
        /// </summary>
        public PrintCF()
        {
        }
        /// <summary>
        /// 医院名称
        /// </summary>
        public static string sJmsy = Global.GetSysParm("JMSY");
        /// <summary>
        /// Each initializer runs once at type initialisation and queries SYS_PARM through
        /// GetSysParm. A parameter that is missing or null becomes "", so an unconfigured flag
        /// never equals a non-empty setting such as "YES".
        /// </summary>
        public static string HerbalPrintFlag = Global.GetSysParm("IsPrnZyCf");
        public static string IsPrnLab = Global.GetSysParm("IsPrnLab");
        public static string IsPrnXyCf = Global.GetSysParm("IsPrnXyCf");
        public static string IsPrnZld = Global.GetSysParm("IsPrnZld");

        public static string Ped_Div = Global.GetSysParm("Ped_Div");

        public static string sIsShowJmdzTs = Global.GetSysParm("IsShow_Jmdz_Ts");
        public static string smz_drug = Global.GetSysParm("mz_drug");
        public static string sfir_durg = Global.GetSysParm("fir_durg");
        public static string ssec_drug = Global.GetSysParm("sec_drug");
        public static string Ps_Qty = Global.GetSysParm("Zy_Ps");
        //药品数量精确到小数点后几位
        public static string OpdDiagnosisMode = Global.GetSysParm("Opd_Ps_Dig");
        public static string Cf_Show_Jbyw = Global.GetSysParm("Cf_Show_Jbyw");
        public static string ShowCf_Area = Global.GetSysParm("ShowCf_Area");    //急诊处方是否显示区域,如三区重症监护室等.
        public static string Show_Zweight = Global.GetSysParm("Show_Zweight");  //急诊处方是否显示体重,如果为YES则输入的体重将显示在急诊处方中.
        public static string Zld_IsNoAmtRtlprc = Global.GetSysParm("Zld_IsNoAmtRtlprc");
        public static string Is_Xy_Glzgs = Global.GetSysParm("Is_Xy_Glzgs");    //查询西药处方时是否显示药品关联组个数
        public static string Is_Xy_Obvetix = Global.GetSysParm("Is_Xy_Obvetix"); //治疗单版式
        public static string Show_Zycfxh = Global.GetSysParm("Show_Zycfxh");     //住院执行单上面显示 通知顺序号
        public static string sHBL_DECOCT = Global.GetSysParm("HBL_DECOCT"); //是否付项目名称和明细名称

        #region 通用      
        /// <summary>
        /// Both tables are created empty and are static, so two print jobs in the same process read
        /// and write the same head and body rows.
        /// </summary>
        private static DataTable m_dtBody = new DataTable();  //体
        private static DataTable m_dtHead = new DataTable();  //头
        /// <summary>
        /// Sizes and margins start at zero and keep that value until assigned, so any layout maths
        /// that uses them before then works from zero.
        /// </summary>
        private static double m_douWidth = 0;  //设置宽度
        private static double m_douHeight = 0;  //设置高度
        private static double m_douPrintLeft = 0;  //左利润
        private static double m_douPrintRight = 0;  //右利润
        private static double m_douPrintTop = 0;  //上利润
        private static double m_douPrintBottom = 0;  //下利润
        private static double m_douPrintWidth = 0;  //宽
        private static double m_douPrintHeight = 0;  //高
        #endregion
        #region 标题、类别
        private static string m_strTitleName = "";  //标题
        /// <summary>
        /// Each Font is created once per process and is not disposed here. If a named family such
        /// as 楷体_GB2312 is not installed, the Font constructor substitutes a default family instead
        /// of throwing.
        /// </summary>
        private static Font m_fonTitle = new Font("楷体_GB2312", 16, FontStyle.Bold);  //标题初始化属性类
        private static double m_douTitleHeight = 0;  //标题高
        private static double m_douTitleWidth = 0;  //标题框度
        //别的标题
        private static string m_strTitleName_1 = "";
        private static Font m_fonTitle_1 = new Font("宋体", 16, FontStyle.Bold);
        //类别  目前只有普通处方
        private static Font m_fonLeibie = new Font("黑体", 18, FontStyle.Bold);
        private static Font m_fonJmdz = new Font("黑体", 12, FontStyle.Bold);
        #endregion
        #region 头
        private static Font m_fonHead = new Font("宋体", 10, FontStyle.Regular);
        private static int m_intHeadHeight = 0;
        private static double m_douHeadWidth = 0;
        /// <summary>
        /// The header pen is 0.3 wide, thinner than the 1-wide body pen, so header rules print
        /// lighter than body lines.
        /// </summary>
        private static Pen m_penHead = new Pen(Brushes.Black, 0.3f);
        #endregion
        #region 体
        private static Font m_fonBody = new Font("宋体", 10, FontStyle.Bold);
        private static Pen m_penBody = new Pen(Brushes.Black, 1f);
        private static Font m_fonBody_Zl = new Font("宋体", 10, FontStyle.Regular);
        private static Font m_fonBody_St = new Font("宋体", 12, FontStyle.Bold);
        /// <summary>
        /// This font is internal, not private, so other classes in the assembly can draw with it.
        /// Text drawn in it appears as Code 39 bars only on machines where that font is installed.
        /// </summary>
        internal static Font m_fonBarcode = new Font("3 of 9 barcode", 20, FontStyle.Regular);
        private static Font m_fonMthd = new Font("宋体", 8, FontStyle.Bold);
        #endregion
        #region 底
        private static SolidBrush m_sbrDraw = new SolidBrush(Color.Black);
        #endregion
        #region 分页
        private static int m_intDataRowCount = 0;  //数据行
        /// <summary>
        /// The first-page record limit starts at 51, while the other paging counters start at zero.
        /// </summary>
        private static int m_intRecordNumber = 51;  //第一页
        private static int m_intCurrentCol = 0;   //总行数
        private static int m_intCurrentRow = 0;  //当前行
        private static int m_intCurrentPage = 0;  //页
        private static int m_intCompleteRecord = 0;   //记录条数
        #endregion
        /// <summary>
        /// 底部副责任书
        /// </summary>
        private static string m_strFootDeputyRigth = "";
        private static string m_strLeibie = "";
        private static bool gGreen = false;
    }
    /// <summary>
    /// 一些常用函数
    /// </summary>
    public static class Ipn_Funs
    {

        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable)
        {
            // Each short overload fills the arguments it lacks with defaults and forwards to the
            // five-argument version. The defaults are the shared Global.conn, a timeout of 0
            // (provider default) and case-insensitive comparison.
            return DataTableUpdate(pSql, pDataTable, Global.conn, 0, false);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pConn">要更新到的数据库连接</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, OracleConnection pConn)
        {
            // Identical to the first overload except that the caller's connection replaces the
            // shared Global.conn.
            return DataTableUpdate(pSql, pDataTable, pConn, 0, false);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pTimeOut">更新时的超时时间</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, int pTimeOut)
        {
            // The timeout becomes OracleCommand.CommandTimeout, which is measured in seconds.
            return DataTableUpdate(pSql, pDataTable, Global.conn, pTimeOut, false);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pCase">是否检测大小写</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, bool pCase)
        {
            return DataTableUpdate(pSql, pDataTable, Global.conn, 0, pCase);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pConn">要更新到的数据库连接</param>
        /// <param name="pTimeOut">更新时的超时时间</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, OracleConnection pConn, int pTimeOut)
        {
            return DataTableUpdate(pSql, pDataTable, pConn, pTimeOut, false);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pTimeOut">更新时的超时时间</param>
        /// <param name="pCase">是否检测大小写</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, int pTimeOut, bool pCase)
        {
            return DataTableUpdate(pSql, pDataTable, Global.conn, pTimeOut, pCase);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pConn">要更新到的数据库连接</param>
        /// <param name="pCase">是否检测大小写</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, OracleConnection pConn, bool pCase)
        {
            return DataTableUpdate(pSql, pDataTable, pConn, 0, pCase);
        }
        /// <summary>
        /// 将DataSet的修改提交到数据库
        /// </summary>
        /// <param name="pSql">查询DataSet或DataTable的Sql语句</param>
        /// <param name="pDataTable">要更新到数据库的DataTable</param>
        /// <param name="pConn">要更新到的数据库连接</param>
        /// <param name="pTimeOut">更新时的超时时间</param>
        /// <param name="pCase">是否检测大小写</param>
        /// <returns>返回成功的记录数</returns>
        public static int DataTableUpdate(string pSql, DataTable pDataTable, OracleConnection pConn, int pTimeOut, bool pCase)
        {
            // A null connection raises ObjectDisposedException whose object name is the
            // DataTable's type name. If pDataTable is also null, that line throws
            // NullReferenceException instead.
            if (null == pConn)
            {
                throw new ObjectDisposedException(pDataTable.GetType().FullName);
            }

            // pSql should select from one table and include a primary-key or unique column.
            // OracleCommandBuilder derives the INSERT, UPDATE and DELETE statements from that
            // query's schema.
            using (OracleCommand cmd = new OracleCommand(pSql, pConn))
            {
                // A zero or negative timeout leaves the provider's default timeout in place.
                if (pTimeOut > 0) cmd.CommandTimeout = pTimeOut;

                // The builder is never used by name. Constructing it against the adapter is what
                // supplies the generated commands, so it must exist before Update runs.
                using (OracleDataAdapter da = new OracleDataAdapter(cmd))
                using (OracleCommandBuilder bld = new OracleCommandBuilder(da))
                {
                    // This setting stays on the caller's table after the call returns.
                    pDataTable.CaseSensitive = pCase;
                    // Update sends only rows whose state is Added, Modified or Deleted and returns
                    // how many rows were affected. For example, two edited rows and one deleted
                    // row return 3.
                    return da.Update(pDataTable);
                }
            }
        }
    }
}
