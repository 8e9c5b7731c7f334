/*
 * Static helpers that read single values from Oracle tables and views: drug dictionary fields,
 * stock flags, prescription fields, dictionary labels, staff and patient details and fee sums.
 * UpdLateInPrc is the one method that writes. The Find methods open the shared Share.frmFind
 * dialog and return the row the user picks. Every value put into a quoted SQL literal goes through
 * EscapeSqlLiteral, and every query runs through Share.dbAccess. Methods wrapped in try/catch turn
 * any failure into a fixed fallback ("", "N", "0", 0 or -1); the rest let database exceptions
 * reach the caller. No mutable state is shared between calls.
 */
using System;
using System.Windows.Forms;
using Oracle.DataAccess.Client;
using System.Data;

namespace Omd_Class
{
    public partial class Omd_Class
    {
        /// <summary>
        /// Name of the dw_omd library file as a constant string.
        /// </summary>
        public static string g_Omd_Pbl
        {
            get { return "dw_omd.pbl"; }
        }

        /// <summary>
        /// Name of the inv library file as a constant string.
        /// </summary>
        public static string g_Inv_Pbl
        {
            get { return "inv.pbl"; }
        }

        /// <summary>
        /// Built again on every get from Application.StartupPath, the folder of the running
        /// executable, so the ini file is expected next to the program.
        /// </summary>
        public static string iniFilePath
        {
            get { return Application.StartupPath + "\\" + "Omd.ini"; }
        }

        #region SQL字符串转义
        /// <summary>
        /// Makes a value safe to place between single quotes by doubling each quote, so ab'c
        /// becomes ab''c and the literal stays closed. Null becomes an empty string, so callers
        /// never get a null reference here. It does not handle LIKE wildcards or identifiers.
        /// </summary>
        private static string EscapeSqlLiteral(string sValue)
        {
            if (sValue == null)
                return "";
            return sValue.Replace("'", "''");
        }
        #endregion

        #region 库存数据操作

        #region 更新最近入库价格
        /// <summary>
        /// Sets LATEST_IN_PRC for one item in one stock. An ExecuteNonQuery result of -1, or any
        /// exception, gives -1; any other result gives 0. Matching zero rows is therefore not
        /// reported as an error unless dbAccess returns -1 for it.
        /// </summary>
        public static int UpdLateInPrc(string sStk_No, string sPrc_Cde, double dIn_Prc)
        {
            try
            {
                string strSQL = "update INV_STK_QTY set LATEST_IN_PRC={0} where PRC_CDE='{1}' and STK_NO='{2}'";
                // The price is inserted unquoted as a number, while the two codes are escaped and
                // quoted.
                strSQL = string.Format(strSQL, dIn_Prc, EscapeSqlLiteral(sPrc_Cde), EscapeSqlLiteral(sStk_No));
                if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, strSQL) == -1)
                    return -1;
                return 0;
            }
            catch
            {
                return -1;
            }
        }
        #endregion
        #region 获取入库价格
        /// <summary>
        /// Asks the database function mdi.get_in_prc for the price, rounded to 4 decimals. Note
        /// that the price code comes first here, while UpdLateInPrc takes the stock number first.
        /// </summary>
        public static double GetLateInPrc(string sPrc_Cde, string sStk_No)
        {
            try
            {
                string strSQL = "SELECT ROUND (mdi.get_in_prc ('{0}', '{1}'), 4) FROM DUAL";
                strSQL = string.Format(strSQL, EscapeSqlLiteral(sPrc_Cde), EscapeSqlLiteral(sStk_No));
                Object obj = Share.dbAccess.ExecuteScalar(CommandType.Text, strSQL, null);
                if (obj == null)
                    return 0;
                return Convert.ToDouble(obj.ToString());
            }
            catch
            {
                return 0;
            }
        }
        #endregion
        #region 获取煎药价格
        /// <summary>
        /// 获取煎药价格
        /// </summary>
        /// <returns>获取煎药价格</returns>
        public static double GetDecoctPrc()
        {
            // PrintCF.sHBL_DECOCT holds "|"-separated price codes, and only the first is priced
            // here. For example, "A|B" is priced as "A". If the setting is null, Split throws and
            // 0 is returned.
            try
            {
                string[] sSplt = new string[1] { "|" };
                string[] sPrc;
                sPrc = PrintCF.sHBL_DECOCT.Split(sSplt, StringSplitOptions.None);
                string sPrc_Cde = sPrc[0];
                // The second argument is passed as the fixed string "0".
                return Imd_Class.GetPrc(sPrc_Cde, "0");
            }
            catch
            {
                return 0;
            }
        }
        #endregion
        #endregion
        #region 获取字典表信息
        /// <summary>
        /// Looks up a child value under a parent code. The subquery uses '=', so a parent code that
        /// matches more than one DICT_ID row makes Oracle raise an error, which propagates because
        /// there is no try. No match returns "".
        /// </summary>
        public static string GetDictValue(string Parent_Cde, string Dict_Cde)
        {
            string SQL = " select DICT_VALUE from SYS_DICT where PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='{0}') and DICT_CDE='{1}'";
            SQL = string.Format(SQL, EscapeSqlLiteral(Parent_Cde), EscapeSqlLiteral(Dict_Cde));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "SYS_DICT");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["DICT_VALUE"].ToString();
        }
        #endregion
        #region 获取药品保存条件
        /// <summary>
        /// No try: a database error propagates, and a missing item returns "".
        /// </summary>
        public static string GetStorCond(string sPrc_Cde)
        {
            string SQL = "select STOR_COND from INV_DRUG_DICT where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "INV_DRUG_DICT");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["STOR_COND"].ToString();
        }
        #endregion 
        #region 获取特殊药品类别
        /// <summary>
        /// Returns the raw special-drug code for an item, or "" when the item is absent.
        /// </summary>
        public static string GetSpecDrug(string sPrc_Cde)
        {
            string SQL = "select SPEC_DRUG from INV_DRUG_DICT where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "INV_DRUG_DICT");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["SPEC_DRUG"].ToString();
        }

        /// <summary>
        /// Two round trips. The first gets the item's SPEC_DRUG code through GetSpecDrug; the
        /// second translates it through the SYS_DICT children of the SPEC_DRUG parent entry. No
        /// match at the second step returns "".
        /// </summary>
        public static string GetSpecDrugNm(string sPrc_Cde)
        {
            string sCde = GetSpecDrug(sPrc_Cde);
            string SQL = @"select DICT_VALUE from SYS_DICT 
                           where DICT_CDE='{0}'
                           and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='SPEC_DRUG')";
            SQL = string.Format(SQL, EscapeSqlLiteral(sCde));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "SYS_DICT");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["DICT_VALUE"].ToString();
        }
        #endregion 
        #region  获取发票号码

        /// <summary>
        /// Reads IN_NO by one of two paths. Only an exact "I" flag (case-sensitive) uses IPM_BED
        /// keyed by the sequence, and that path ignores the medical and stock numbers. Any other
        /// flag uses MDO_OPD_PD_HIST keyed by medical and stock number and ignores the sequence.
        /// </summary>
        public static string GetInvNo(string sStk_No, string sMed_No, string sDt_Seq, string sOei_Flg)
        {
            string SQL = "";
            if (sOei_Flg == "I")
            {
                SQL = "select IN_NO from IPM_BED where DATESEQ='{0}' and rownum=1";
                SQL = string.Format(SQL, EscapeSqlLiteral(sDt_Seq));
            }
            else
            {
                SQL = @"select IN_NO from MDO_OPD_PD_HIST 
                        where MED_NO='{0}'
                        and STK_NO='{1}'";
                SQL = string.Format(SQL, EscapeSqlLiteral(sMed_No), EscapeSqlLiteral(sStk_No));
            }
            // The DataSet table label stays "IPM_BED" on both branches; it only names the result
            // table.
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "IPM_BED");
            // Both zero rows and more than one row return "". So in the history branch, a patient
            // with two matching history rows gets no invoice number.
            if (ds.Tables[0].Rows.Count != 1)
                return "";
            return ds.Tables[0].Rows[0]["IN_NO"].ToString();
        }
        #endregion

        #region 获取医保类型
        /// <summary>
        /// 根据挂号流水号获取医保类型 不成功返回空
        /// </summary>
        public static string GetInsuType(string sDt_Seq)
        {
            try
            {
                // If there is no matching ticket, Rows[0] throws and the catch supplies the empty
                // result.
                string SQL = "select INSU_TYPE from REG_TICKET where REG_TICKET_ID='" + EscapeSqlLiteral(sDt_Seq) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "REG_TICKET");
                return ds.Tables[0].Rows[0]["INSU_TYPE"].ToString();
            }
            catch
            {
                //报错或者无数据返回""
                return "";
            }
        }
        #endregion

        #region 获取挂号次数
        /// <summary>
        /// 获取挂号次数 出错返回0
        /// </summary>
        /// <returns>挂号次数</returns>
        public static string GetJmsy(string sDt_Seq,string sPs_Seq)
        {
            // Sums QTY over FEE_LIST rows for this registration and prescription whose price code
            // is either of the first two entries in PrintCF.sJmsy. The result is returned as a
            // string.
            try
            {
                string[] sSplt = new string[1] { "|" };
                string[] sPrc;
                // sJmsy must hold at least two "|"-separated codes. With only one, sPrc[1] throws
                // and "0" is returned.
                sPrc = PrintCF.sJmsy.Split(sSplt, StringSplitOptions.None);
                // Because this is an aggregate, exactly one row always comes back, and Nvl turns
                // the no-match NULL into 0. For example, rows with QTY 1 and 2 give "3".
                string SQL = @"select Nvl(sum(QTY),0) count from FEE_LIST 
                               where (PRC_CDE='{2}' or PRC_CDE='{3}')
                               and REG_SEQ='{0}' and PS_SEQ='{1}'";
                SQL = string.Format(SQL, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sPrc[0]), EscapeSqlLiteral(sPrc[1]));
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "FEE_LIST");
                return ds.Tables[0].Rows[0]["count"].ToString();
            }
            catch
            {
                //报错或者无数据返回0
                return "0";
            }
        }
        #endregion

        #region 获取煎药费
        /// <summary>
        /// 获取煎药费  出错返回0
        /// </summary>
        public static double GetHblDecoctAmt(string sDt_Seq, string sPs_Seq)
        {
            // Totals TOT_AMT for every price code listed in PrintCF.sHBL_DECOCT, unlike
            // GetDecoctPrc, which uses only the first code.
            try
            {
                string strPrc = "";
                string[] sSplt = new string[1] { "|" };
                string[] sPrcCde;
                sPrcCde = PrintCF.sHBL_DECOCT.Split(sSplt, StringSplitOptions.None);
                // Turns the split codes into a quoted IN list. For example, "A|B" becomes 'A','B'.
                // After the first element strPrc always holds quotes, so it is never empty again
                // and every later code is prefixed with a comma.
                for (int i = 0; i < sPrcCde.Length; i++)
                {
                    if (string.IsNullOrEmpty(strPrc))
                    {
                        strPrc = "'" + EscapeSqlLiteral(sPrcCde[i]) + "'";
                    }
                    else
                        strPrc = strPrc + ",'" + EscapeSqlLiteral(sPrcCde[i]) + "'";
                }

                string SQL = @"select sum(TOT_AMT) AMT from FEE_LIST 
                               where PRC_CDE in ({2})
                               and REG_SEQ='{0}' and PS_SEQ='{1}'
                               ";
                // strPrc is already escaped and quoted element by element, so it is placed as is.
                SQL = string.Format(SQL, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq), strPrc);
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "FEE_LIST");
                // With no matching rows, sum yields NULL, ToString gives "", double.Parse throws,
                // and the catch returns 0.
                return double.Parse(ds.Tables[0].Rows[0]["AMT"].ToString());
            }
            catch
            {
                //报错或者无数据返回0
                return 0;
            }
        }
        #endregion
        #region 获取诊断名称
        /// <summary>
        /// 根据挂号流水号获取诊断字符串
        /// </summary>
        public static string GetOpdDigNm(string sDt_Seq, string sDig_Type)
        {
            // Collects the distinct diagnosis names of one type for a registration. Each name is
            // followed by a comma, so two names give "X,Y," and no names give "". The query has no
            // ORDER BY, so the order is whatever the database returns.
            string sDig_Str = "";

            string SQL = @"select distinct DIG_NM from OPD_PAT_DIS 
                           where DIG_TYPE='{1}'
                           and REG_SEQ='{0}'";
            SQL = string.Format(SQL, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sDig_Type));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "OPD_PAT_DIS");
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                sDig_Str = sDig_Str + ds.Tables[0].Rows[i]["DIG_NM"].ToString() + ",";
            }

            return sDig_Str;
        }

        /// <summary>
        /// 根据处方主键获取处方诊断
        /// </summary>
        /// <param name="sDt_Seq">挂号流水号</param>
        /// <param name="sPs_Seq">处方编号</param>
        public static string GetPsDigNm(string sDt_Seq, string sPs_Seq)
        {
            // PS_SEQ is matched with LIKE, so any % or _ in the argument acts as a wildcard.
            // rownum=1 keeps one matching row without a defined order.
            string SQL = "select DIG_NM from OPD_PRESC where REG_SEQ='{0}' and PS_SEQ like '{1}' and rownum=1";
            SQL = string.Format(SQL, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "OPD_PRESC");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["DIG_NM"].ToString();
        }
        #endregion

        #region 获取处方开立时间
        /// <summary>
        /// Delegates with the Oracle to_char mask YYYY-MM-DD.
        /// </summary>
        public static string GetClnDt(string sDt_Seq, string sPs_Seq)
        {
            return GetClnDt(sDt_Seq,sPs_Seq,"YYYY-MM-DD");
        }

        /// <summary>
        /// The mask is escaped and embedded inside to_char, so any Oracle date format works, for
        /// example "HH24:MI" for the time only. An invalid mask raises an Oracle error, and no try
        /// catches it. If several prescription rows match, the first returned is used.
        /// </summary>
        public static string GetClnDt(string sDt_Seq, string sPs_Seq,string sFormat) 
        {
            string SQL = @"select to_char(CLN_DT,'{2}') CLN_DT from OPD_PRESC 
                           where REG_SEQ='{0}' and PS_SEQ='{1}'";
            SQL = string.Format(SQL, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sFormat));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "OPD_PRESC");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["CLN_DT"].ToString();
        }

        /// <summary>
        /// 获取处方医生
        /// </summary>
        /// <param name="sDt_Seq">挂号流水号</param>
        /// <param name="sPs_Seq">处方编号</param>
        public static string GetOrdDoc(string sDt_Seq, string sPs_Seq)
        {
            // Same lookup shape as GetOrdDiv: the first OPD_PRESC row for the registration and
            // prescription, or "" when there are none. Errors propagate.
            string sql = "select ORD_DOC_CDE from OPD_PRESC where REG_SEQ='{0}' and PS_SEQ='{1}'";
            sql = string.Format(sql, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "OPD_PRESC");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
        }
        #endregion
        #region 获取开单科室
        public static string GetOrdDiv(string sDt_Seq, string sPs_Seq)
        {
            // The first returned row wins when several order lines share the same registration and
            // prescription.
            string sql = "select ORD_DIV_CDE from OPD_PRESC where REG_SEQ='{0}' and PS_SEQ='{1}'";
            sql = string.Format(sql, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "OPD_PRESC");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["ORD_DIV_CDE"].ToString();
        }
        #endregion
        #region 获取处方医嘱备注
        public static string GetNote(string sDt_Seq, string sPs_Seq,string sOrd_Seq)
        {
            // Unlike GetOrdDoc and GetOrdDiv, the order sequence narrows the lookup to one order
            // line.
            string sql = "select NOTE from OPD_PRESC where REG_SEQ='{0}' and PS_SEQ='{1}' and ORD_SEQ='{2}'";
            sql = string.Format(sql, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sOrd_Seq));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "OPD_PRESC");
            if (ds.Tables[0].Rows.Count == 0) 
                return "";
            return ds.Tables[0].Rows[0]["NOTE"].ToString();
        }
        #endregion 
 
        #region 获取收费类别
        /// <summary>
        /// Reads PRC_TYPE from the stock master INV_STOCK. GetPrcType reads the same column name
        /// from the price view per item.
        /// </summary>
        public static string GetStkPrcType(string sStk_No)
        {
            string SQL = "select PRC_TYPE from INV_STOCK where STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "INV_STOCK");
            if (ds.Tables[0].Rows.Count == 0)
            {
                return "";
            }
            else
                return ds.Tables[0].Rows[0]["PRC_TYPE"].ToString();
        }
        #endregion

        #region 获取仓库类型
        /// <summary>
        /// The stock number is matched against DEP_CDE in INV_INS, the same key GetDepNm uses to
        /// look up the stock's name.
        /// </summary>
        public static string GetStkType(string sStk_No)
        {
            string SQL = "select STK_TYPE from INV_INS where DEP_CDE='" + EscapeSqlLiteral(sStk_No) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "INV_INS");
            if (ds.Tables[0].Rows.Count == 0)
            {
                return "";
            }
            else
                return ds.Tables[0].Rows[0]["STK_TYPE"].ToString();
        }
        #endregion

        #region 获取库存不扣库标志
        /// <summary>
        /// Stock-level flag from INV_STOCK. A missing stock gives "", whereas the per-item
        /// GetPrcN_Stk_Flg falls back to "N".
        /// </summary>
        public static string GetStk_Flg(string sStk_No)
        {
            string SQL = "select N_STK_FLAG from INV_STOCK where STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "INV_STOCK");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["N_STK_FLAG"].ToString();
        }
        #endregion
        #region 计价代码相关程序

        /// <summary>
        /// 获取计价类型
        /// </summary>
        /// <param name="sPrc_Cde">计价代码</param>
        public static string GetPrcType(string sPrc_Cde)
        {
            // Errors propagate, and an unknown price code returns "".
            string SQL = "select PRC_TYPE from vw_mst_prc2 where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "vw_mst_prc2");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["PRC_TYPE"].ToString();
        }

        /// <summary>
        /// 获取库存不扣库标志
        /// </summary>
        public static string GetPrcN_Stk_Flg(string sStk_No,string sPrc_Cde)
        {
            // Reads the flag for one item in one stock. A missing row makes Rows[0] throw, and the
            // catch returns "N", as it does for any database error.
            try
            {
                string SQL = @"select N_STK_FLAG from INV_STK_QTY 
                               where PRC_CDE='{0}' and STK_NO='{1}'";
                SQL = string.Format(SQL, EscapeSqlLiteral(sPrc_Cde), EscapeSqlLiteral(sStk_No));
                return Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "INV_STK_QTY").Tables[0].Rows[0]["N_STK_FLAG"].ToString();
            }
            catch 
            {
                return "N";
            }
        }

        public static string GetPrcFileNo(string sPrc_Cde)
        {
            // Errors propagate, and an unknown price code returns "".
            string SQL = "select FILE_NO from vw_mst_prc2 where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, SQL, "vw_mst_prc2");
            if (ds.Tables[0].Rows.Count == 0)
                return "";
            return ds.Tables[0].Rows[0]["FILE_NO"].ToString();
        }
        #endregion
        

        #region 下拉框选择指定项并返回索引
        /// <summary>
        /// Walks the items by setting SelectedIndex and reading SelectedValue, so the ComboBox must
        /// be bound with a ValueMember. Each index change can raise SelectedIndexChanged in the
        /// caller's handlers. Example: with values "A","B","C", searching "B" stops at 1 and
        /// selects it. A value that is not found leaves index 0 selected and returns 0, the same
        /// result as a match on the first item.
        /// </summary>
        public static int LocateCombo(ComboBox cbb, string sValue)
        {
            int iSelectIndex = 0;
            for (int i = 0; i < cbb.Items.Count; i++)
            {
                cbb.SelectedIndex = i;
                // If SelectedValue is null, ToString throws, and without a try the exception
                // reaches the caller.
                string sCde = cbb.SelectedValue.ToString();
                if (sCde == sValue)
                {
                    iSelectIndex = i;
                    break;
                }
            }
            // With an empty list, Count-1 is -1, so the selection is cleared while 0 is still
            // returned.
            cbb.SelectedIndex = Math.Min(iSelectIndex, cbb.Items.Count - 1);
            return iSelectIndex;
        }
        #endregion

        #region 根据库房代码获取库房名称
        /// <summary>
        /// 根据库房代码获取库房名称
        /// </summary>
        public static string GetDepNm(string sDepCde)
        {

            // Reads the warehouse name by DEP_CDE and returns "" when none matches. Errors
            // propagate.
            string sSQL = @"select DEP_NM from INV_INS where DEP_CDE='{0}'";
            sSQL = string.Format(sSQL, EscapeSqlLiteral(sDepCde));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sSQL, "INV_INS");
            if (ds.Tables[0].Rows.Count == 0)
            {
                ds.Dispose();
                return "";
            }
            else
            {
                ds.Dispose();
                return ds.Tables[0].Rows[0]["DEP_NM"].ToString();
            }

        }
        #endregion

        #region 根据供应商获取供应商名称
        /// <summary>
        /// 根据供应商获取供应商名称        
        /// </summary>
        public static string GetVndrNm(string sVndr_Cde)
        {
            // Reads the vendor name by code and returns "" when none matches. Errors propagate.
            string sSQL = @"select VNDR_NM from INV_VENDOR where VNDR_CDE='{0}'";
            sSQL = string.Format(sSQL, EscapeSqlLiteral(sVndr_Cde));
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sSQL, "INV_VENDOR");
            if (ds.Tables[0].Rows.Count == 0)
            {
                ds.Dispose();
                return "";
            }
            else
            {
                ds.Dispose();
                return ds.Tables[0].Rows[0]["VNDR_NM"].ToString();
            }
        }
        #endregion


        #region 获取病人名称
        public static string GetPatNm(string sCht_Id)
        {
            try
            {
                // Any failure, including an unknown chart id, returns "".
                string sql = "Select PAT_NM From REG_CHT_PAT Where CHT_ID='" + EscapeSqlLiteral(sCht_Id) + "'";
                return Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "REG_CHT_PAT").Tables[0].Rows[0]["PAT_NM"].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 获取用户信息
        public static string GetUsr_Info(string sUsr_Id, string sColumn)
        {
            try
            {
                // The column name cannot be quoted as a literal, so it is admitted only if it
                // looks like a plain identifier, for example STAFF_NAME. Anything else, null
                // included, returns "" before any SQL is built.
                if (!System.Text.RegularExpressions.Regex.IsMatch(sColumn ?? "", "^[A-Za-z_][A-Za-z0-9_]*$"))
                    return "";
                string sql = "Select " + sColumn + " From MST_STAF Where USR_ID = '" + EscapeSqlLiteral(sUsr_Id) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MST_STAF");
                return ds.Tables[0].Rows[0][sColumn].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 获取是否用药提醒打印
        /// <summary>
        /// The catch covers both errors and a method code with no row, and returns "N" for either.
        /// </summary>
        public static string GetMthdPrnFlg(string sMthd_Cde)
        {
            try
            {
                string sql = "Select PRN_FLG From MST_MOTHOD Where MTHD_CDE='" + EscapeSqlLiteral(sMthd_Cde) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MST_MOTHOD");
                return ds.Tables[0].Rows[0]["PRN_FLG"].ToString();
            }
            catch
            {
                return "N";
            }
        }
        #endregion

        #region 获取是否治疗类型
        /// <summary>
        /// Same shape as GetMthdPrnFlg but reads CURE_FLG. A missing code or any error gives "N".
        /// </summary>
        public static string GetCureFlg(string sMthd_Cde)
        {
            try
            {
                string sql = "Select CURE_FLG From MST_MOTHOD Where MTHD_CDE='" + EscapeSqlLiteral(sMthd_Cde) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MST_MOTHOD");
                return ds.Tables[0].Rows[0]["CURE_FLG"].ToString();
            }
            catch
            {
                return "N";
            }
        }
        #endregion

        #region 获取皮试执行人
        public static string GetSkinTestStaf(string sDt_Seq, string sPs_Seq, string sOrd_Seq)
        {
            try
            {
                // Only records with STATUS 'N' and CNL_FLAG 'N' count. The first row returned
                // supplies REC_STAFF1, and no match gives "".
                string sql = "select REC_STAFF1 from SKIN_TEST_REC where STATUS='N' and CNL_FLAG='N' and ORD_SEQ='" + EscapeSqlLiteral(sOrd_Seq) + "' and PS_SEQ='" + EscapeSqlLiteral(sPs_Seq) + "' and DATESEQ='" + EscapeSqlLiteral(sDt_Seq) + "'";
                return Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "SKIN_TEST_REC").Tables[0].Rows[0]["REC_STAFF1"].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 获取父级用法代码
        public static string GetUpMeth(string sMthd_Cde)
        {
            try
            {
                // Returns the parent method code, or "" when the code is unknown or the query
                // fails.
                string sql = "Select UP_MTHD_CDE From MST_MOTHOD Where MTHD_CDE='" + EscapeSqlLiteral(sMthd_Cde) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MST_MOTHOD");
                return ds.Tables[0].Rows[0]["UP_MTHD_CDE"].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 获取用法名称
        public static string GetMethod_Nm(string sMthd_Cde)
        {
            try
            {
                // Returns the method's display name, or "" on a missing code or any failure.
                string sql = "Select MTHD_NM From MST_MOTHOD Where MTHD_CDE='" + EscapeSqlLiteral(sMthd_Cde) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MST_MOTHOD");
                return ds.Tables[0].Rows[0]["MTHD_NM"].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 根据供应商查找供应商
        /// <summary>
        /// Opens the search dialog over active vendors (DC_FLG 'N') whose PRC_TYPE starts with the
        /// given prefix. For example, "01" matches "01" and "012". It returns 0 and the picked row,
        /// or -1 and a null row when the dialog reports no selection. A null sVndrCde makes ToUpper
        /// throw before the dialog opens.
        /// </summary>
        public static int FindVndrNm(string sVndrCde, string sPrc_Type, out DataRow Row)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            FindCode.SqlStr = "select VNDR_CDE,VNDR_NM,VNDR_ABRV,SPEL_CDE " +
                             "  from INV_VENDOR where PRC_TYPE like '" + EscapeSqlLiteral(sPrc_Type) + "'||'%' And DC_FLG='N' "
                             ;

            FindCode.TableName = "INV_VENDOR";
            FindCode.Fields = "VNDR_NM,供应商名称,100,;VNDR_ABRV,供应商简称,80,;SPEL_CDE,供应商检索码,50,;VNDR_CDE,厂商代码,50,;";
            FindCode.FindString = "SPEL_CDE,厂商检索码,;VNDR_CDE,厂商代码,;";
            FindCode.FieldName = "SPEL_CDE,VNDR_CDE,";
            FindCode.FormText = "查询供应商";
            FindCode.SectionName = "INV_VENDOR";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 30;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;
            FindCode.FieldValue = sVndrCde.ToUpper();
            FindCode.OrderBy = " Order By SPEL_CDE";

            // The dialog width is fixed at 400, and its height comes from Share.Global.Height.
            csFind.Size = new System.Drawing.Size(400, Share.Global.Height);
            csFind.dataGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            if (csFind.FindCode(ref FindCode) == false)
            {
                Row = null;
                return -1;
            }

            Row = FindCode.Row;
            return 0;
        }
        #endregion

        #region 查找用户表
        /// <summary>
        /// Staff search limited by a subquery to users holding a right on the given stock in
        /// INV_USR_RIGHT. The return value and Row follow the same 0/-1 pattern as FindVndrNm.
        /// </summary>
        public static int FindUsr(string input, string sStk_No, out DataRow Row)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            FindCode.SqlStr = "select USR_ID,STAFF_CODE,STAFF_NAME,DIV_CODE,SPELL_CODE From MST_STAF " +
                              " Where USR_ID in (Select USR_ID from INV_USR_RIGHT where STK_NO='" + EscapeSqlLiteral(sStk_No) + "') "
                              ;

            FindCode.TableName = "SC_USR";
            FindCode.Fields = "STAFF_CODE,员工工号,70,;STAFF_NAME,姓名,80,;DIV_CODE,科室,50,;SPELL_CODE,拼音码,50,;USR_ID,代码,30,;";
            FindCode.FindString = "STAFF_CODE,员工工号,70,;SPELL_CODE,拼音码,50,;";
            FindCode.FieldName = "STAFF_CODE,SPELL_CODE,";
            FindCode.FormText = "查找用户信息";
            FindCode.SectionName = "";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 30;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;
            FindCode.FieldValue = input.ToUpper();

            csFind.Size = new System.Drawing.Size(400, Share.Global.Height);
            csFind.dataGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            if (csFind.FindCode(ref FindCode) == false)
            {
                Row = null;
                return -1;
            }

            Row = FindCode.Row;
            return 0;
        }
        /// <summary>
        /// Overload over all staff. It hands back the filled SFindCode when the dialog succeeds,
        /// and a newly constructed one otherwise. Unlike the other overload, it sets no dialog
        /// size, column sizing or OrderBy.
        /// </summary>
        public static Share.frmFind.SFindCode FindUsr(string sMan_Id)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            FindCode.SqlStr = "select USR_ID,STAFF_CODE,STAFF_NAME,DIV_CODE,SPELL_CODE From MST_STAF Where 1=1 ";

            FindCode.TableName = "SC_USR";
            FindCode.Fields = "STAFF_CODE,员工工号,70,;STAFF_NAME,姓名,80,;DIV_CODE,科室,50,;SPELL_CODE,拼音码,50,;USR_ID,代码,30,;";
            FindCode.FindString = "STAFF_CODE,员工工号,70,;SPELL_CODE,拼音码,50,;";
            FindCode.FieldName = "STAFF_CODE,SPELL_CODE,";
            FindCode.FormText = "查找用户信息";
            FindCode.SectionName = "SC_USR";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 20;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;
            FindCode.FieldValue = sMan_Id;
            if (csFind.FindCode(ref FindCode))
            {
                return FindCode;
            }
            else
                return new Share.frmFind.SFindCode();
        }
        #endregion

        #region 查询挂号
        /// <summary>
        /// Registration search limited to REG_TYPE 0 or 1 and STATUS 4 or 5. SEX is decoded so that
        /// 1 shows 男, 2 shows 女 and anything else shows 未知.
        /// </summary>
        public static int GetDtSeq(string s, out DataRow Row)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            // Both dates are truncated, so time of day is ignored. If Green_Days is 3, a ticket
            // registered 3 days ago is listed and one from 4 days ago is not. REG_DT must be a
            // yyyy-mm-dd string for to_date to parse it.
            FindCode.SqlStr = @"select REG_TICKET_ID, REG_DT, CHT_ID, NAME, decode(SEX,'1','男','2','女','未知') SEX   
                                from REG_TICKET           
                                where REG_TYPE in ('0','1')    
                                and STATUS in ('4','5')    
                                and trunc(sysdate)-trunc(to_date(REG_DT,'yyyy-mm-dd')) <= " + Green_Days + "";


            FindCode.TableName = "REG_TICKET";
            FindCode.Fields = "REG_TICKET_ID,挂号号码,60,;REG_DT,挂号日期,60,;NAME,姓名,50,;CHT_ID,病历号,50,;SEX,性别,30,;";
            FindCode.FindString = "CHT_ID,病历号,50,;NAME,姓名,50,;";
            FindCode.FieldName = "CHT_ID,NAME,";
            FindCode.FormText = "查找挂号号码";
            FindCode.SectionName = "REG_TICKET";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 30;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;
            FindCode.FieldValue = s;
            if (csFind.FindCode(ref FindCode) == false)
            {
                Row = null;
                return -1;
            }

            Row = FindCode.Row;
            return 0;
        }
        #endregion

        #region 查询病人信息
        /// <summary>
        /// Patient search whose base query is capped at 30 rows by rownum. It returns the filled
        /// SFindCode on success and a newly constructed one otherwise.
        /// </summary>
        public static Share.frmFind.SFindCode FindPat_O(string sFindValue)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            FindCode.SqlStr = "select CHT_ID,PAT_NM,CUR_DATESEQ,SPEL_CDE,FV_CDE From REG_CHT_PAT Where rownum<=30 ";

            FindCode.TableName = "REG_CHT_PAT";
            FindCode.Fields = "CHT_ID,病历号码,70,;PAT_NM,姓名,70,;CUR_DATESEQ,看诊流水号,80,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;";
            FindCode.FindString = "CHT_ID,病历号码,70,;PAT_NM,姓名,70,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;";
            FindCode.FieldName = "CHT_ID;SPEL_CDE;FV_CDE;";
            FindCode.FormText = "查找病人信息";
            FindCode.SectionName = "hhhh";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 30;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;

            FindCode.FieldValue = sFindValue;

            if (csFind.FindCode(ref FindCode))
            {
                return FindCode;
            }
            else
                return new Share.frmFind.SFindCode();
        }
        #endregion

        #region 根据仓库查询药品
        /// <summary>
        /// Joins the price view to this stock's INV_STK_QTY rows. The join is inner, so items with
        /// no quantity row in the stock are not offered. LOC_NO is the four location columns joined
        /// with commas, for example "A1,,," when only the first is set.
        /// </summary>
        public static Share.frmFind.SFindCode FindDrug(string sStk_No, string sSpell_Cde, string sPrc_Type)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            // Only items with DC_FLG 'N' and the given PRC_TYPE are listed. PRICE goes through
            // to_char so it is returned as text.
            FindCode.SqlStr = "select a.PRC_CDE PRC_CDE,PRC_NM,to_char(PRICE) PRICE,LOC_NO,"
                            + "SPEL_CDE,FV_CDE,GEN_NM,SPEC,PROD_AREA,UNIT,QTY "
                            + "  From vw_mst_prc2 a, "
                            + "      (Select PRC_CDE,ON_HAND_QTY QTY,LOC_NO1||','||LOC_NO2||','||LOC_NO3||','||LOC_NO4 LOC_NO "
                            + "          From INV_STK_QTY Where STK_NO='" + EscapeSqlLiteral(sStk_No) + "') b  Where DC_FLG = 'N' And PRC_TYPE='" + EscapeSqlLiteral(sPrc_Type) + "'" + "    And a.PRC_CDE=b.PRC_CDE ";
            FindCode.TableName = "vw_mst_prc2";
            FindCode.Fields = "PRC_NM,商品名,100,;GEN_NM,通用名,100,;SPEC,规格,50,;PROD_AREA,厂家,100,;QTY,库存量,50,;LOC_NO,仓位,50,;UNIT,单位,30,;PRICE,单价,50,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;PRC_CDE,计价代码,50,;";
            FindCode.FindString = "SPEL_CDE,拼音码,100,;FV_CDE,五笔码,100,;";
            FindCode.FieldName = "SPEL_CDE;FV_CDE;";
            FindCode.FormText = "查找药品信息";
            FindCode.SectionName = "vw_mst_prc2";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 20;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;
            FindCode.FieldValue = sSpell_Cde.ToUpper();
            FindCode.OrderBy = " Order By SPEL_CDE";

            csFind.Size = new System.Drawing.Size(700, Share.Global.Height);
            csFind.dataGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            if (csFind.FindCode(ref FindCode))
            {
                return FindCode;
            }
            else
                return new Share.frmFind.SFindCode();

        }
        #endregion
        #region 根据仓库+药品项目查询药品
        /// <summary>
        /// Same as FindDrug, with an extra filter restricting the list to one ITEM_CDE.
        /// </summary>
        public static Share.frmFind.SFindCode FindDrug1(string sStk_No, string sSpell_Cde, string sPrc_Type,string sItem_Cde)
        {
            Share.frmFind.SFindCode FindCode;
            FindCode = new Share.frmFind.SFindCode();

            Share.frmFind csFind = new Share.frmFind();

            FindCode.SqlStr = "select a.PRC_CDE PRC_CDE,PRC_NM,to_char(PRICE) PRICE,LOC_NO,"
                            + "SPEL_CDE,FV_CDE,GEN_NM,SPEC,PROD_AREA,UNIT,QTY "
                            + "  From vw_mst_prc2 a, "
                            + "      (Select PRC_CDE,ON_HAND_QTY QTY,LOC_NO1||','||LOC_NO2||','||LOC_NO3||','||LOC_NO4 LOC_NO "
                            + "          From INV_STK_QTY Where STK_NO='" + EscapeSqlLiteral(sStk_No) + "') b  Where DC_FLG = 'N' And PRC_TYPE='" + EscapeSqlLiteral(sPrc_Type) + "'" 
                            + "    And a.ITEM_CDE = '" + EscapeSqlLiteral(sItem_Cde) + "'"
                            + "    And a.PRC_CDE=b.PRC_CDE ";
            FindCode.TableName = "vw_mst_prc2";
            FindCode.Fields = "PRC_NM,商品名,100,;GEN_NM,通用名,100,;SPEC,规格,50,;PROD_AREA,厂家,100,;QTY,库存量,50,;LOC_NO,仓位,50,;UNIT,单位,30,;PRICE,单价,50,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;PRC_CDE,计价代码,50,;";
            FindCode.FindString = "SPEL_CDE,拼音码,100,;FV_CDE,五笔码,100,;";
            FindCode.FieldName = "SPEL_CDE;FV_CDE;";
            FindCode.FormText = "查找药品信息";
            FindCode.SectionName = "vw_mst_prc2";
            FindCode.m_typecode = "";
            FindCode.IsNotOrder = false;
            FindCode.IsLocate = true;
            FindCode.RecordNO = 1;
            FindCode.Resize = false;
            FindCode.RowCount = 20;
            FindCode.OrMordStr = "";
            FindCode.EmptyNoQry = false;
            FindCode.FieldValue = sSpell_Cde.ToUpper();
            FindCode.OrderBy = " Order By SPEL_CDE";

            csFind.Size = new System.Drawing.Size(700, Share.Global.Height);
            csFind.dataGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

            if (csFind.FindCode(ref FindCode))
            {
                return FindCode;
            }
            else
                return new Share.frmFind.SFindCode();
           

        }
        #endregion

        #region 查找详细项目名称
        /// <summary>
        /// OTH_NM is aliased to Prc_Nm, and the row is read by that alias. A missing code or an
        /// error gives "".
        /// </summary>
        public static string GetBus_Nm(string sPrc_Cde)
        {
            try
            {
                string sql = "Select OTH_NM Prc_Nm From vw_mst_prc2 Where Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["Prc_Nm"].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion

        #region 获取通用名名称
        public static string GetGen_Nm(string sItem_Cde)
        {
            try
            {
                // rownum=1 takes one row for the item. Any failure gives "".
                string sql = "Select GEN_NM From vw_mst_prc2 Where ITEM_CDE='" + EscapeSqlLiteral(sItem_Cde) + "' and RowNum=1";
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "INV_GEN_DICT");
                return ds.Tables[0].Rows[0]["GEN_NM"].ToString();
            }
            catch
            {
                return "";
            }
        }
        #endregion
    }
}
