/*
 * Shared pharmacy helpers for the Omd_Class partial class. They cut and pad strings for printouts,
 * where characters above code 255 take two columns. They convert units through the database
 * function mdi.CALCTRANS and share out a quantity over batches, earliest expiry first. They also
 * write rows to MED_RACNT and INV_TXN_DTL and update prescription print flags. All SQL is built as
 * text, with string values passed through EscapeSqlLiteral and run by Share.dbAccess. The writers
 * return -1 when dbAccess reports a failed statement, while CalcTrans and GetBatch_Qty catch
 * exceptions themselves.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;

namespace Omd_Class
{
    public partial class Omd_Class
    {
        #region 按打印宽度处理字符串（汉字占两位）
        /// <summary>
        /// Any char above code 255 counts as two print columns and every other char as one, so "药A"
        /// measures 3.
        /// </summary>
        private static int GetWidth(char c)
        {
            return c > 255 ? 2 : 1;
        }

        private static int GetWidth(string s)
        {
            int iWidth = 0;
            foreach (char c in s)
                iWidth += GetWidth(c);
            return iWidth;
        }

        //截取前iLen位，不拆开汉字
        public static string bSubstring(string s, int iLen)
        {
            // Returns the longest prefix whose width does not exceed iLen, stopping before the
            // character that would push past it. For example, "ab药" with iLen 3 gives "ab", since
            // 药 would bring the width to 4. A string that already fits comes back whole.
            int iWidth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                iWidth += GetWidth(s[i]);
                if (iWidth > iLen)
                    return s.Substring(0, i);
            }
            return s;
        }

        public static string PadLeft_1(string s, int iLen, string sPad)
        {
            // Prepends sPad until the width reaches iLen, and can overshoot with a wide pad: "a"
            // padded to 4 with "药" goes 1→3→5 and becomes "药药a". The empty-pad test in the
            // condition ends the loop, since a zero-width pad would never move i.
            for (int i = GetWidth(s); i < iLen && sPad != ""; i += GetWidth(sPad))
                s = sPad + s;
            return s;
        }

        public static string PadRight_1(string s, int iLen, string sPad)
        {
            // Same loop as PadLeft_1 but appending, with the same overshoot and the same stop on
            // an empty pad.
            for (int i = GetWidth(s); i < iLen && sPad != ""; i += GetWidth(sPad))
                s = s + sPad;
            return s;
        }
        #endregion

        //用药天数
        public static int CalcDays(string sFreq_Cde, short iDays)
        {
            return iDays;
        }

        //单位换算，同数据库函数mdi.CALCTRANS
        public static int CalcTrans(string sPrc_Cde, string sFrom, string sTo, double dValue, out double dResult)
        {
            // Zeroed first so a failed call leaves 0 in dResult along with the -1 return.
            dResult = 0;
            try
            {
                string sSql = "select mdi.CALCTRANS('{0}','{1}','{2}',{3}) from dual";
                sSql = string.Format(sSql, EscapeSqlLiteral(sPrc_Cde), EscapeSqlLiteral(sFrom), EscapeSqlLiteral(sTo), dValue);
                // A DBNull from the function cannot be converted to double, so it lands in the
                // catch and gives -1.
                dResult = Convert.ToDouble(Share.dbAccess.ExecuteScalar(CommandType.Text, sSql, null));
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        //一个该类单位（1包装、2发药包装、3计价单位）含几个计价单位，同CalcTrans
        public static double GetPrcQty(string sPrc_Cde, string sType)
        {
            // Converts one unit of sType into unit type 3. A failed conversion is not reported and
            // simply gives 0.
            double dQty;
            CalcTrans(sPrc_Cde, sType, "3", 1, out dQty);
            return dQty;
        }

        /// <summary>
        /// 按效期先后取批号，返回批号、数量、进价、生产日期、有效日期数组；0-成功，1-库存不足，-1-失败
        /// </summary>
        public static int GetBatch_Qty(string sStk_No, string sPrc_Cde, double dQty, out string[] aBatch, out double[] aQty, out double[] aIn_Prc, out string[] aProd, out string[] aVld)
        {
            // Set before the try so the -1 path hands back empty arrays rather than nulls.
            aBatch = new string[0];
            aQty = new double[0];
            aIn_Prc = new double[0];
            aProd = new string[0];
            aVld = new string[0];
            try
            {
                string sSql = "select BATCH_NO,ON_HAND_QTY,IN_PRC,to_char(PROD_DT,'yyyymmdd') PROD_DT,to_char(VLD_DT,'yyyymmdd') VLD_DT from INV_STK_QTY_DTL"
                    + " where STK_NO='{0}' and PRC_CDE='{1}' and ON_HAND_QTY>0 order by VLD_DT,BATCH_NO";
                sSql = string.Format(sSql, EscapeSqlLiteral(sStk_No), EscapeSqlLiteral(sPrc_Cde));
                DataTable dt = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_STK_QTY_DTL").Tables[0];
                int iCount = 0;
                double dLeft = dQty;
                // Counts how many batches, taken in VLD_DT order, are needed to cover dQty. With
                // dQty 15 and batches of 10 and 8 on hand, dLeft goes 15→5→-3 and iCount ends at
                // 2.
                while (iCount < dt.Rows.Count && dLeft > 0)
                {
                    dLeft -= Convert.ToDouble(dt.Rows[iCount]["ON_HAND_QTY"]);
                    iCount++;
                }
                aBatch = new string[iCount];
                aQty = new double[iCount];
                aIn_Prc = new double[iCount];
                aProd = new string[iCount];
                aVld = new string[iCount];
                dLeft = dQty;
                for (int i = 0; i < iCount; i++)
                {
                    DataRow dr = dt.Rows[i];
                    aBatch[i] = dr["BATCH_NO"].ToString();
                    // Every batch but the last gives all its stock, and the last takes what
                    // remains (15-10 = 5 in the example). With dQty 25 against the same 10 and 8,
                    // the last takes 15, more than its 8, which the test below reports as short.
                    aQty[i] = i == iCount - 1 ? dLeft : Convert.ToDouble(dr["ON_HAND_QTY"]);
                    aIn_Prc[i] = Convert.ToDouble(dr["IN_PRC"]);
                    aProd[i] = dr["PROD_DT"].ToString();
                    aVld[i] = dr["VLD_DT"].ToString();
                    dLeft -= aQty[i];
                }
                //库存不足时，不足部分记在最后一个批号上
                if (iCount == 0 || aQty[iCount - 1] > Convert.ToDouble(dt.Rows[iCount - 1]["ON_HAND_QTY"]))
                    return 1;
                // Reached when the last batch can cover its share. No stock rows, or a dQty of
                // zero or less, leave iCount at 0 and return 1 above; a database or conversion
                // error returns -1.
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        #region 药房消耗
        public static int InstMedRacnt(string sDt_Seq, string sCht_Id, string sOei_Flg, string sPrc_Cde, string sPrc_Type, string sDiv_Cde, string sDept_Cde, string sDoc_Cde, string sStk_No, string sDays,
            double dQty, string sFreq_Cde, string sMthd_Cde, string sTxn_Type, string sTxn_Tm, string sTxn_Dt, string sMed_No, double dRtl_Prc, string sNote, string sPs_Seq, string sOrd_Type, string sGm_Flg, string sGm_Seq)
        {
            // Fills PRE_STK_NO, FEE_DT_C and FEE_DT with empty strings.
            return InstMedRacnt(sDt_Seq, sCht_Id, sOei_Flg, sPrc_Cde, sPrc_Type, sDiv_Cde, sDept_Cde, sDoc_Cde, sStk_No, sDays, dQty, sFreq_Cde, sMthd_Cde, sTxn_Type, sTxn_Tm, sTxn_Dt,
                sMed_No, dRtl_Prc, sNote, "", "", "", sPs_Seq, sOrd_Type, sGm_Flg, sGm_Seq);
        }

        public static int InstMedRacnt(string sDt_Seq, string sCht_Id, string sOei_Flg, string sPrc_Cde, string sPrc_Type, string sDiv_Cde, string sDept_Cde, string sDoc_Cde, string sStk_No, string sDays,
            double dQty, string sFreq_Cde, string sMthd_Cde, string sTxn_Type, string sTxn_Tm, string sTxn_Dt, string sMed_No, double dRtl_Prc, string sNote, string sPre_Stk_No,
            string sFee_Dt_C, string sFee_Dt, string sPs_Seq, string sOrd_Type, string sGm_Flg, string sGm_Seq)
        {
            // The order must match the column list below one for one, because values are joined by
            // position.
            string[] aValue = { sDt_Seq, sCht_Id, sOei_Flg, sPrc_Cde, sPrc_Type, sDiv_Cde, sDept_Cde, sDoc_Cde, sStk_No, sDays, dQty.ToString(), sFreq_Cde, sMthd_Cde, sTxn_Type, sTxn_Tm, sTxn_Dt,
                sMed_No, dRtl_Prc.ToString(), sNote, sPre_Stk_No, sFee_Dt_C, sFee_Dt, sPs_Seq, sOrd_Type, sGm_Flg, sGm_Seq };
            string sSql = "insert into MED_RACNT(DT_SEQ,CHT_ID,OEI_FLG,PRC_CDE,PRC_TYPE,DIV_CDE,DEPT_CDE,DOC_CDE,STK_NO,DAYS,QTY,FREQ_CDE,MTHD_CDE,TXN_TYPE,TXN_TM,TXN_DT,"
                + "MED_NO,RTL_PRC,NOTE,PRE_STK_NO,FEE_DT_C,FEE_DT,PS_SEQ,ORD_TYPE,GM_FLG,GM_SEQ) values('";
            // Every value, numbers included, becomes a quoted literal. Each one is escaped and
            // followed by "','", and the last by "')".
            for (int i = 0; i < aValue.Length; i++)
                sSql += EscapeSqlLiteral(aValue[i]) + (i < aValue.Length - 1 ? "','" : "')");
            return Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1 ? -1 : 0;
        }
        #endregion

        #region 出入库明细
        public static int InstTxnDtl(string sTxn_Id, string sStk_No, string sTxn_Type, string sTxn_No, string sStaf_Cde, string sPrc_Cde, string sBatch_No, double dTxn_Qty, string sUnit,
            double dOld_Prc, double dIn_Prc, double dRtl_Sum, double dIn_Sum, string sTxn_Date, string sTxn_Seq, string sTxn_Line)
        {
            return InstTxnDtl(sTxn_Id, sStk_No, sTxn_Type, sTxn_No, sStaf_Cde, sPrc_Cde, sBatch_No, dTxn_Qty, sUnit, dOld_Prc, dIn_Prc, dRtl_Sum, dIn_Sum, sTxn_Date, sTxn_Seq, sTxn_Line, "");
        }

        public static int InstTxnDtl(string sTxn_Id, string sStk_No, string sTxn_Type, string sTxn_No, string sStaf_Cde, string sPrc_Cde, string sBatch_No, double dTxn_Qty, string sUnit,
            double dOld_Prc, double dIn_Prc, double dRtl_Sum, double dIn_Sum, string sTxn_Date, string sTxn_Seq, string sTxn_Line, string sDept_Cde)
        {
            // TXN_TIME always comes from Global.GetSysdate, and that same value supplies TXN_DATE
            // in yyyyMMdd form when the caller passes an empty date.
            DateTime dtNow = Share.Global.GetSysdate();
            if (sTxn_Date == "")
                sTxn_Date = dtNow.ToString("yyyyMMdd");
            string sSql = "insert into INV_TXN_DTL(TXN_ID,STK_NO,TXN_TYPE,TXN_NO,TXN_DATE,TXN_TIME,TXN_STAF_CDE,PRC_CDE,BATCH_NO,TXN_QTY,UNIT,OLD_PRC,IN_PRC,RTL_SUM,IN_SUM,ACC_MN,TXN_SEQ,TXN_LINE,DEPT_CDE)"
                + " values({0},'{1}','{2}','{3}','{4}','{5}','{6}','{7}','{8}',{9},'{10}',{11},{12},{13},{14},'{15}','{16}','{17}','{18}')";
            // ACC_MN is the first six characters of the yyyyMMdd date, that is, its year and
            // month. A date shorter than six characters makes Substring throw, and that exception
            // is not caught here. TXN_ID and the four amounts go in unquoted.
            sSql = string.Format(sSql, EscapeSqlLiteral(sTxn_Id), EscapeSqlLiteral(sStk_No), EscapeSqlLiteral(sTxn_Type), EscapeSqlLiteral(sTxn_No), EscapeSqlLiteral(sTxn_Date), dtNow.ToString("HH:mm:ss"), EscapeSqlLiteral(sStaf_Cde), EscapeSqlLiteral(sPrc_Cde),
                EscapeSqlLiteral(sBatch_No), dTxn_Qty, EscapeSqlLiteral(sUnit), dOld_Prc, dIn_Prc, dRtl_Sum, dIn_Sum, sTxn_Date.Substring(0, 6), EscapeSqlLiteral(sTxn_Seq), EscapeSqlLiteral(sTxn_Line), EscapeSqlLiteral(sDept_Cde));
            return Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1 ? -1 : 0;
        }
        #endregion

        //设置处方打印标志，sType：0-当前表，1-历史表
        public static int Print(string sStk_No, string sMed_No, string sFlag, string sType)
        {
            // Only "1" selects the history table; any other sType updates the current one.
            string sSql = "update " + (sType == "1" ? "MDO_OPD_PD_HIST" : "MDO_OPD_PD") + " set PRN_FLG='{0}' where MED_NO='{1}' and STK_NO='{2}'";
            sSql = string.Format(sSql, EscapeSqlLiteral(sFlag), EscapeSqlLiteral(sMed_No), EscapeSqlLiteral(sStk_No));
            // Returns 0 even when no row matches MED_NO and STK_NO, since only a failed statement
            // gives -1.
            return Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1 ? -1 : 0;
        }

        //库存操作日志
        public static void SaveLog(string sText)
        {
            // Each call appends one line to Omd.log in the executable's folder, and AppendAllText
            // creates the file when it is missing.
            File.AppendAllText(Path.Combine(Application.StartupPath, "Omd.log"), sText + Environment.NewLine);
        }

        //药品标签
        public static int PrnLbl(DataTable dt, out string sMess)
        {
            return PrnLbl_Ucam(dt, "", out sMess);
        }
    }
}
