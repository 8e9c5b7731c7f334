/*
 * Records outpatient pharmacy dispensing and its reversal against an Oracle database, keeping
 * prescription flags, stock summary and batch rows, transaction records and consumption records in
 * step. Omd_Dlvy and Omd_Cnl_Dlvy drive the work: they read the prescription header and detail
 * rows and move stock through UpdStk_Qty. UpdStk_Qty wraps UpdStk_Qty_1, which falls back to
 * InstStk_Qty or InstStk_Qty_Dtl when no stock row exists yet; the drivers then set flags with
 * UpdPrescExec and DlvyFlg. Dispensing writes one MDO_OPD_DTL_BACH row per batch taken, and
 * cancelling reads those rows back to return the same batches and then deletes them. Every SQL
 * statement is built as text with string values passed through EscapeSqlLiteral. Most methods
 * return -1 on failure and 0 on success, and the three with an out sMess fill it with a message
 * for the caller.
 */
using System;
using System.Windows.Forms;
using System.Data;
using Oracle.DataAccess.Client;

namespace Omd_Class
{
    public partial class Omd_Class
    {
        /// <summary>
        /// 修改摆药的标志    
        /// </summary>
        /// <param name="sStk_No">库房号</param>
        /// <param name="sMed_No">摆药号</param>
        /// <param name="sPrep_Staf">摆药人</param>
        /// <param name="sFlg">摆药标志</param>
        /// <param name="sType">数据表0：非历史1：历史</param>
        /// <returns></returns>
        public static int PrepFlg(string sStk_No, string sMed_No, string sPrep_Staf, string sFlg, string sType)
        {
            // Builds one UPDATE, on Mdo_Opd_Pd when sType is "0" and on Mdo_Opd_Pd_Hist for any
            // other value; the flag and the preparer code are written as quoted literals.
            string sSql;
            // PREP_DT gets the database Sysdate only when the flag is "Y"; any other flag writes
            // null, so clearing the flag also clears the time.
            string sSysdate = "null";
            if (sFlg == "Y")
                sSysdate = "Sysdate";
            if (sType == "0")
            {
                sSql = "Update Mdo_Opd_Pd Set PREP_FLG = '" + EscapeSqlLiteral(sFlg) + "',PREP_STAF_CDE='" + EscapeSqlLiteral(sPrep_Staf) + "',PREP_DT=" + sSysdate + 
                    " Where Med_No='" + EscapeSqlLiteral(sMed_No) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
            }
            else
            {
                sSql = "Update Mdo_Opd_Pd_Hist Set PREP_FLG = '" + EscapeSqlLiteral(sFlg) + "',PREP_STAF_CDE='" + EscapeSqlLiteral(sPrep_Staf) + "',PREP_DT=" + sSysdate + 
                    " Where Med_No='" + EscapeSqlLiteral(sMed_No) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
            }
            // Only a -1 from ExecuteNonQuery counts as failure; an update that matches no row
            // still returns 0.
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 修改发药的标志
        /// </summary>
        /// <param name="sStk_No">库房号</param>
        /// <param name="sMed_No">摆药号</param>
        /// <param name="sDlvy_Staf">发药人</param>
        /// <param name="sFlg">发药标志</param>
        /// <param name="sType">数据表0：非历史1：历史</param>
        /// <returns></returns>
        public static int DlvyFlg(string sStk_No, string sMed_No, string sDlvy_Staf, string sFlg, string sType)
        {
            string sSql;
            // Same pattern as PrepFlg on the delivery columns: "Y" stamps Dlvy_Dt with Sysdate,
            // and any other flag writes null there.
            string sSysdate = "null";
            if (sFlg == "Y")
                sSysdate = "Sysdate";
            // Omd_Dlvy and Omd_Cnl_Dlvy call this twice, once with "0" and once with "1", so both
            // tables get the same flag for their matching number.
            if (sType == "0")
            {
                sSql = "Update Mdo_Opd_Pd Set Dlvy_Flg = '" + EscapeSqlLiteral(sFlg) + "',Dlvy_Staf_Cde='" + EscapeSqlLiteral(sDlvy_Staf) + "',Dlvy_Dt=" + sSysdate + 
                    " Where Med_No='" + EscapeSqlLiteral(sMed_No) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
            }
            else
            {
                sSql = "Update Mdo_Opd_Pd_Hist Set Dlvy_Flg = '" + EscapeSqlLiteral(sFlg) + "',Dlvy_Staf_Cde='" + EscapeSqlLiteral(sDlvy_Staf) + "',Dlvy_Dt=" + sSysdate + 
                    " Where Med_No='" + EscapeSqlLiteral(sMed_No) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
            }
            // A zero-row update is not an error, which lets the callers update both tables even
            // when the number exists in only one of them.
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 处方发完药的提示
        /// </summary>
        /// <param name="sStk_No">药房代码</param>
        /// <param name="sCht_Id">病人ID</param>
        public static void Dlvy_Remind(string sStk_No, string sCht_Id)
        {
            // Finds the counters still holding rows that are neither dispensed nor cancelled for
            // this patient at this store; distinct keeps each counter once.
            string sSql = "select distinct PD_CNTR_NO from MDO_OPD_PD where DLVY_FLG='N' and CNL_FLG='N' and CHT_ID='{0}' and STK_NO='{1}'";
            sSql = string.Format(sSql, EscapeSqlLiteral(sCht_Id), EscapeSqlLiteral(sStk_No));
            DataSet dsCntr = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_OPD_PD");
            String sCntr_Nm = "";
            for (int i = 0; i < dsCntr.Tables[0].Rows.Count; i++)
            {
                string sCntr_No = dsCntr.Tables[0].Rows[i]["PD_CNTR_NO"].ToString();
                // Each name from GetCntr_Nm is appended after two spaces, so two pending counters
                // give "  name1  name2".
                sCntr_Nm = sCntr_Nm + "  " + GetCntr_Nm(sStk_No, sCntr_No);
            }
            // No message box appears when nothing is pending, because the string stays empty.
            if (sCntr_Nm != "")
                MessageBox.Show("该病人在：" + sCntr_Nm + "\r\n还有药品未发！");
        }

        /// <summary>
        /// 发药
        /// </summary>
        /// <param name="sStk_No">库房号</param>
        /// <param name="sDt_Seq">挂号序号</param>
        /// <param name="sMed_No">摆药号</param>
        /// <param name="sDlvy_Staf">发药人</param>
        /// <param name="sType">数据表0：非历史1：历史</param>
        /// <param name="sMess">自定义信息</param>
        /// <returns></returns>
        public static int Omd_Dlvy(string sStk_No, string sDt_Seq, string sMed_No, string sDlvy_Staf, string sType, out string sMess)
        {
            // sMess starts empty, so a successful run returns 0 with no message unless AutoDC
            // leaves a low-stock notice in it.
            sMess = "";
            // Header rows come from the table chosen by sType; only the first row's flags and
            // fields are used below.
            DataSet dsOpd = GetOpd_Pd(sStk_No, sDt_Seq, sMed_No, sType);
            // An empty header result ends with a not-found message before any stock is read.
            if (dsOpd.Tables[0].Rows.Count == 0)
            {
                sMess = "该领药号不存在！";
                return -1;
            }
            if (dsOpd.Tables[0].Rows[0]["CNL_FLG"].ToString() == "Y")
            {
                // For history data a cancelled number returns 0 with no message, while for current
                // data it is an error; the dispensed check below follows the same rule.
                if (sType == "1")
                {
                    return 0;
                }
                else
                {
                    sMess = "该领药号已作废！";
                    return -1;
                }
            }
            // This check comes after the cancellation check, so a number that is both cancelled
            // and dispensed reports as cancelled.
            if (dsOpd.Tables[0].Rows[0]["DLVY_FLG"].ToString() == "Y")
            {
                if (sType == "1")
                {
                    return 0;
                }
                else
                {
                    sMess = "该领药号已发药！";
                    return -1;
                }
            }
            string sPrc_Cde;
            double dSelf_Tqty, dRtl_Prc, dTot_Prc;
            string sSql;
            string sFee_Id;
            string sPrc_Unit;
            // DT_SEQ, CHT_ID, OEI_FLG and the fee dates from the header feed the consumption
            // records and batch rows; DT_SEQ from the row is used rather than the sDt_Seq
            // argument.
            string sDt_Seq_Opd = dsOpd.Tables[0].Rows[0]["DT_SEQ"].ToString();
            string sCht_Id = dsOpd.Tables[0].Rows[0]["CHT_ID"].ToString();
            string sOEI = dsOpd.Tables[0].Rows[0]["OEI_FLG"].ToString();
            string sFee_Dt_C = dsOpd.Tables[0].Rows[0]["FEE_DT_C"].ToString();
            string sFee_Dt = dsOpd.Tables[0].Rows[0]["FEE_DT"].ToString();
            // The fourth argument is an empty string here, whereas Omd_Cnl_Dlvy passes its sPs_Seq
            // in that place.
            DataSet dsOpd_Dtl = GetOpd_Dtl(sStk_No, sDt_Seq, sMed_No, "", sType);
            // Both keys start as the given number; the loop replaces one of them, and after the
            // loop DlvyFlg uses sMed_No_New on the current table and sMed_No_Hist on the history
            // table.
            string sMed_No_New = sMed_No;
            string sMed_No_Hist = sMed_No;
            string sPs_Seq;
            string[] aBatch;
            double[] aQty, aIn_Prc;
            string[] aProd, aVld;
            for (int iOpd = 0; iOpd < dsOpd_Dtl.Tables[0].Rows.Count; iOpd++)
            {
                DataRow dr_Opd = dsOpd_Dtl.Tables[0].Rows[iOpd];
                sPrc_Cde = dr_Opd["PRC_CDE"].ToString();
                // SELF_TQTY, RTL_PRC and TOT_PRC go through double.Parse, so an empty or
                // non-numeric value throws rather than returning -1.
                dSelf_Tqty = double.Parse(dr_Opd["SELF_TQTY"].ToString());
                dRtl_Prc = double.Parse(dr_Opd["RTL_PRC"].ToString());
                dTot_Prc = double.Parse(dr_Opd["TOT_PRC"].ToString());
                sFee_Id = dr_Opd["FEE_ID"].ToString();
                sPrc_Unit = dr_Opd["PRC_UNIT"].ToString();
                sPs_Seq = dr_Opd["PS_SEQ"].ToString();
                string sSelf_Flg = dr_Opd["SELF_FLG"].ToString();

                // A number shorter than 9 characters gets FEE_DT prepended to form the history
                // key; a longer one has its first 8 characters dropped to form the current key, so
                // a 12-character number keeps its last 4 characters.
                if (sMed_No.Length < 9)//摆药号小于9位表示处方是历史处方
                {
                    sMed_No_Hist = sFee_Dt + sMed_No;
                }
                else
                    sMed_No_New = sMed_No.Substring(8);

                // Only lines with SELF_FLG "N" move stock and write consumption, transaction and
                // batch records; other lines only get their execution flag set further down.
                if (sSelf_Flg == "N")//是否药房计价药
                {
                    // JudgeStk_Qty compares ON_HAND_QTY in INV_STK_QTY with the requested quantity
                    // and also returns false when the item has no stock row.
                    if (!JudgeStk_Qty(sStk_No, sPrc_Cde, dSelf_Tqty))//判断库存是否能满足
                    {
                        //判断是否允许负库存出库
                        string sNegt_Flg = GetStk_Flg(sStk_No);
                        //判断药品的负库存出库标志
                        if (sNegt_Flg == "Y" && GetPrcN_Stk_Flg(sStk_No, sPrc_Cde) == "Y")
                        {
                            //返回批号
                            if (GetBatch_Qty(sStk_No, sPrc_Cde, dSelf_Tqty, out aBatch, out aQty, out aIn_Prc, out aProd, out aVld) == -1)
                            {
                                // Even when short stock is allowed, batches are still allocated
                                // through GetBatch_Qty, and its failure ends the dispense.
                                sMess = "返回批号数组、数量数组、进价数组失败！";
                                return -1;
                            }
                        }
                        else
                        {
                            // Short stock is accepted only when both the store flag from
                            // GetStk_Flg and the item flag from GetPrcN_Stk_Flg are "Y"; otherwise
                            // the dispense stops before stock moves for this line.
                            sMess = GetPrc_Nm(sPrc_Cde) + "\r\n库存不足！";
                            return -1;
                        }
                    }
                    else
                    {
                        //返回批号
                        if (GetBatch_Qty(sStk_No, sPrc_Cde, dSelf_Tqty, out aBatch, out aQty, out aIn_Prc, out aProd, out aVld) == -1)
                        {
                            // With enough stock, GetBatch_Qty fills parallel arrays of batch
                            // number, quantity, purchase price, production and expiry values
                            // covering dSelf_Tqty.
                            sMess = GetPrc_Nm(sPrc_Cde) + "\r\n返回批号数组、数量数组、进价数组失败！";
                            return -1;
                        }
                    }
                    //扣减库存
                    if (UpdStk_Qty(sStk_No, sPrc_Cde, "", dSelf_Tqty, 0, "", "", "OUT") == -1)
                    {
                        // The summary row is deducted first with an empty batch, which makes
                        // UpdStk_Qty_1 touch only INV_STK_QTY; the batch loop below deducts
                        // INV_STK_QTY_DTL.
                        sMess = GetPrc_Nm(sPrc_Cde) + "\r\n扣库存主表失败！";
                        return -1;
                    }
                    string sOrd_Div_Cde = dr_Opd["ORD_DIV_CDE"].ToString();
                    string sOrd_Doc_Cde = dr_Opd["ORD_DOC_CDE"].ToString();
                    string sDays = dr_Opd["DAYS"].ToString();
                    string sFreq_Cde = dr_Opd["FREQ_CDE"].ToString();
                    string sMthd_Cde = dr_Opd["MTHD_CDE"].ToString();
                    string sGm_Seq = dr_Opd["GM_SEQ"].ToString();
                    if (sMed_No.Length < 9)//摆药号小于9位表示处方是历史处方
                    {
                        sMed_No_Hist = sFee_Dt + sMed_No;
                    }
                    else
                        sMed_No_New = sMed_No.Substring(8);
                    //插入药房消耗
                    if (InstMedRacnt(sDt_Seq_Opd, sCht_Id, sOEI, sPrc_Cde, GetPrcType(sPrc_Cde), sOrd_Div_Cde, "", sOrd_Doc_Cde, sStk_No, sDays, dSelf_Tqty, sFreq_Cde, sMthd_Cde, "11",
                        Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"), sMed_No_Hist, dRtl_Prc, "", sStk_No, sFee_Dt_C, sFee_Dt, sPs_Seq, 
                        "", "", sGm_Seq) == -1)
                    {
                        // The consumption record uses type code "11", the database time from
                        // GetSysdate for its date-time and date fields, the history key
                        // sMed_No_Hist and the positive quantity dSelf_Tqty.
                        sMess = GetPrc_Nm(sPrc_Cde) + "\r\n新增药房消耗失败！";
                        return -1;
                    }
                    //根据批号、进价、数量 扣减库存部分
                    //插入明细
                    double dRtl_Sum;
                    // Walks the allocated batches; the arrays can be longer than the allocation,
                    // so the first null batch ends the loop.
                    for (int i = 0; i < aBatch.Length; i++)
                    {
                        if (aBatch[i] == null)
                            break;
                        // Retail amount for this batch: with RTL_PRC 2.5 and a batch quantity of
                        // 4, dRtl_Sum is 10, written as -10 in the transaction record.
                        dRtl_Sum = dRtl_Prc * aQty[i];
                        // Deducts the batch row keyed by batch and purchase price; if no such row
                        // exists, UpdStk_Qty_1 inserts one holding the negative quantity.
                        if (UpdStk_Qty(sStk_No, sPrc_Cde, aBatch[i], aQty[i], aIn_Prc[i], aProd[i], aVld[i], "OUT") == -1)
                        {
                            sMess = GetPrc_Nm(sPrc_Cde) + "\r\n扣库存扣库存明细表失败！";
                            return -1;
                        }
                        // Each transaction detail gets a new id from GetMaxId on
                        // INV_TXN_DTL.TXN_ID, read just before the insert that uses it.
                        string sTxn_Id=System.Convert.ToString(Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                        //从出入库处方明细插入出入库明细表
                        //表头信息和 细（药品明细是数据库数据，其它是数组数据）
                        if (InstTxnDtl(sTxn_Id, sStk_No, "11", sFee_Id, sDlvy_Staf, sPrc_Cde, aBatch[i], -aQty[i], sPrc_Unit, dRtl_Prc, aIn_Prc[i], -dRtl_Sum, -aIn_Prc[i] * aQty[i],
                            sFee_Dt, "", sPs_Seq) == -1)
                        {
                            // Quantity, retail sum and cost sum (purchase price times quantity)
                            // are passed negated to mark an outgoing movement, with type code "11"
                            // as in the consumption record.
                            sMess = GetPrc_Nm(sPrc_Cde) + "\r\n新增出入库明细表失败！";
                            return -1;
                        }
                        //插入发药批号明细表
                        sSql = "Insert Into MDO_OPD_DTL_BACH(DT_SEQ,MED_NO,STK_NO,FEE_ID,BATCH_NO,CHT_ID,PS_SEQ,PRC_CDE,SELF_TQTY,PRC_UNIT,RTL_PRC,TOT_PRC,IN_PRC) Values('" + EscapeSqlLiteral(sDt_Seq_Opd) + "','" +
                            EscapeSqlLiteral(sMed_No_New) + "','" + EscapeSqlLiteral(sStk_No) + "','" + EscapeSqlLiteral(sFee_Id) + "','" + EscapeSqlLiteral(aBatch[i]) + "','" + EscapeSqlLiteral(sCht_Id) + "','" + EscapeSqlLiteral(sPs_Seq) + "','" + EscapeSqlLiteral(sPrc_Cde) + "'," + aQty[i] + ",'" +
                            EscapeSqlLiteral(sPrc_Unit) + "'," + dRtl_Prc + "," + dTot_Prc + "," + aIn_Prc[i] + ")";
                        // One MDO_OPD_DTL_BACH row per batch records what was taken under the
                        // current key sMed_No_New; Omd_Cnl_Dlvy reads these rows back through
                        // GetOpd_Dtl_Bach to return the same batches. Numbers are concatenated in
                        // their default string form, and TOT_PRC repeats the line total on every
                        // batch row of that line.
                        if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
                        {
                            sMess = GetPrc_Nm(sPrc_Cde) + "\r\n新增发药明细批号表失败！";
                            return -1;
                        }
                    }
                    //判断扣减库存后迪库设置
                    if (GetStkPrcType(sStk_No) == "1")
                        if (AutoDC(sStk_No, sPrc_Cde, out sMess) == -1)
                            return -1;
                }
                //修改处方执行标志       
                if (UpdPrescExec(sDt_Seq_Opd, sPs_Seq, "Y") == -1)
                {
                    // Reached for every detail line, stock-moving or not, and marks the priced
                    // line in OPD_PRESC_PRICE as executed. Before this, stock-moving lines run
                    // AutoDC when GetStkPrcType returns "1" for the store, and a -1 from AutoDC
                    // ends the dispense with AutoDC's message.
                    sMess = "药品：" + GetPrc_Nm(sPrc_Cde) + "\r\n修改费用清单执行标志失败！";
                    return -1;
                }
            }
            //修改发药标志和发药人员
            if (DlvyFlg(sStk_No, sMed_No_New, sDlvy_Staf, "Y", "0") == -1 || DlvyFlg(sStk_No, sMed_No_Hist, sDlvy_Staf, "Y", "1") == -1)
            {
                // Sets the delivery flag on both the current table (key sMed_No_New) and the
                // history table (key sMed_No_Hist) whatever sType is; a table lacking the number
                // just updates no row.
                sMess = "修改标志，发药人员时间失败！";
                return -1;
            }
            if (sType == "0")
            {
                // Only current-table dispensing notifies the counter display: GetLoc finds the
                // counter's location and InsertLed writes to it. A failure is shown to the user
                // but does not change the return value.
                string sPd_Cnt_No = dsOpd.Tables[0].Rows[0]["PD_CNTR_NO"].ToString();
                string sLoc = GetLoc(sStk_No, sPd_Cnt_No);
                if (InsertLed(sPd_Cnt_No, sLoc, out sMess) == -1)
                    MessageBox.Show(sMess);
            }
            return 0;
        }

        /// <summary>
        /// 处方执行时的自动禁用库存检查
        /// </summary>
        /// <param name="sStk_No">库房代码</param>
        /// <param name="sPrc_Cde">计价代码</param>
        /// <param name="sMess">信息</param>
        /// <returns></returns>
        public static int AutoDC(string sStk_No, string sPrc_Cde, out string sMess)
        {
            sMess = "";
            //库存如果启动自动禁止后操作
            //库存限制和规则限制至少要有一个操作检测才有意义
            if (GetStk_Flg(sStk_No)=="N" || GetPrcN_Stk_Flg(sStk_No, sPrc_Cde) == "N")
            {
                //更新等于下限
                string sSql;
                // These checks run when the store or the item does not allow short stock, that is
                // when GetStk_Flg or GetPrcN_Stk_Flg returns "N". The first update disables the
                // stock row when available stock, ON_HAND_QTY minus LOAN_QTY, is at or below
                // LOW_LIM: with 10 on hand, 2 on loan and a limit of 8, DC_FLG becomes "Y".
                sSql = "Update INV_STK_QTY Set DC_FLG='Y' " + " Where (ON_HAND_QTY-LOAN_QTY) <= LOW_LIM And LOW_LIM Is Not Null And PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde)
                      + "' And STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
                // The row count tells whether a row was disabled; -1 is failure, while a positive
                // count leaves a notice in sMess and still returns 0.
                int iDC = Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql);
                if (iDC == -1)
                {
                    sMess = "禁用库存低于下限药品失败！";
                    return -1;
                }
                else if (iDC > 0)
                {
                    sMess = "药品：" + GetPrc_Nm(sPrc_Cde) + "\r\n库存低于下限，已自动禁用！";
                }
                //更新等于0
                sSql = "Update INV_STK_QTY Set DC_FLG='Y' " + " Where (ON_HAND_QTY-LOAN_QTY) <= 0 And PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "' And STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
                // The second update disables the row when available stock is zero or below, even
                // with no LOW_LIM; if both updates hit, this notice replaces the first one in
                // sMess.
                iDC = Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql);
                if (iDC == -1)
                {
                    sMess = "禁用库存等于0药品失败！";
                    return -1;
                }
                else if (iDC > 0)
                {
                    sMess = "药品：" + GetPrc_Nm(sPrc_Cde) + "\r\n库存小于等于0，已自动禁用！";
                }
            }
            return 0;
        }

        /// <summary>
        /// 修改处方执行标志
        /// </summary>
        /// <param name="sDt_Seq">挂号序号</param>
        /// <param name="sPs_Seq">费用清单流水号</param>
        /// <param name="sExec_Flg">执行标志Y，N</param>
        /// <returns></returns>
        public static int UpdPrescExec(string sDt_Seq, string sPs_Seq, string sExec_Flg)
        {
            // Rows with ORD_TYPE 'I' are left alone, and DIFF_TM is stamped with the database time
            // as text in YYYYMMDD HH24:MI:SS form; {0} is PS_SEQ, {1} is REG_SEQ and {2} is the
            // flag.
            string sSql = @"update OPD_PRESC_PRICE set EXEC_FLG='{2}',DIFF_TM=to_char(sysdate,'YYYYMMDD HH24:MI:SS')
                            where ORD_TYPE<>'I'
                            and PS_SEQ='{0}'
                            and REG_SEQ='{1}'";
            sSql = string.Format(sSql, EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sExec_Flg));
            // Success does not depend on any row matching.
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
                return -1;
            return 0;
        }

        /// <summary>
        /// 修改处方费用追溯阶段
        /// </summary>
        /// <param name="sDt_Seq">挂号序号</param>
        /// <param name="sPs_Seq">费用清单流水号</param>
        /// <param name="sAcnt_Dt">费用阶段</param>
        /// <returns></returns>
        public static int UpdPrescChrg(string sDt_Seq, string sPs_Seq, string sAcnt_Dt)
        {
            // ACNT_DT is unquoted in the template so that a bare SQL null can be placed there.
            string sSql = @"update OPD_PRESC_PRICE set ACNT_DT={2}
                            where PS_SEQ='{0}'
                            and REG_SEQ='{1}'";
            string sAcnt_Val = "null";
            // A null argument, or the word null in any case with surrounding spaces, writes SQL
            // null; any other value, including an empty string, is written as a quoted literal.
            if (sAcnt_Dt != null && !string.Equals(sAcnt_Dt.Trim(), "null", StringComparison.OrdinalIgnoreCase))
                sAcnt_Val = "'" + EscapeSqlLiteral(sAcnt_Dt) + "'";
            sSql = string.Format(sSql, EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sDt_Seq), sAcnt_Val);
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
                return -1;
            return 0;
        }

        /// <summary>
        /// 根据库房和计价号
        /// 判断库存是否能满足
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <param name="dQty"></param>
        /// <returns></returns>
        public static bool JudgeStk_Qty(string sStk_No, string sPrc_Cde, double dQty)
        {
            DataSet iDs;
            string sSql;
            double dResult;
            // Nvl turns a null ON_HAND_QTY into 0 and only the first row is read; LOAN_QTY is not
            // subtracted here as it is in AutoDC.
            sSql = "Select Nvl(ON_HAND_QTY,0) ON_HAND_QTY From INV_STK_QTY " + " Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "' And STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
            iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_STK_QTY");
            if (iDs.Tables[0].Rows.Count <= 0)
                return false;
            else
            {
                dResult = double.Parse(iDs.Tables[0].Rows[0]["ON_HAND_QTY"].ToString());
                // Equal quantities pass: 5 on hand satisfies a request for 5.
                if (dResult >= dQty)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 根据库房、计价号、批号、进价数量判断库存明细是否满足
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <param name="sBatch_No"></param>
        /// <param name="dIn_Prc"></param>
        /// <param name="dQty"></param>
        /// <returns></returns>
        public static bool JudgeStk_Qty_Dtl(string sStk_No, string sPrc_Cde, string sBatch_No, double dIn_Prc, double dQty)
        {
            DataSet iDs;
            string sSql;
            double dResult;
            // The batch row is matched on an exact purchase price written as a numeric literal,
            // plus batch, item and store; a missing row counts as not enough stock.
            sSql = "select Nvl(ON_HAND_QTY,0) ON_HAND_QTY " + @"   from INV_STK_QTY_DTL
                                                                         where IN_PRC=" + dIn_Prc.ToString() + @"
                                                                                and BATCH_NO='" + EscapeSqlLiteral(sBatch_No) + @"'
                                                                                and PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + @"'
                                                                                and STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
            iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_STK_QTY_DTL");
            if (iDs.Tables[0].Rows.Count == 0)
                return false;
            else
            {
                dResult = double.Parse(iDs.Tables[0].Rows[0]["ON_HAND_QTY"].ToString());
                if (dResult >= dQty)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 根据库房和计价码取该药品的停售状态
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <returns></returns>
        public static string Stk_Dc(string sStk_No, string sPrc_Cde)
        {
            try
            {
                string sDc_Flg = "N";
                string sSql;
                DataSet iDs;
                sSql = "Select DC_FLG From INV_STK_QTY " + " Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "' And STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
                iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_STK_QTY");
                // No stock row means not disabled ("N"), but any exception returns "Y", so a
                // failed lookup treats the item as disabled.
                if (iDs.Tables[0].Rows.Count == 0)
                    sDc_Flg = "N";
                else
                    sDc_Flg = iDs.Tables[0].Rows[0]["DC_FLG"].ToString();
                return sDc_Flg;
            }
            catch
            {
                return "Y";
            }
        }

        /// <summary>
        /// 根据计价码取该药品的字典停售状态
        /// </summary>
        /// <param name="sPrc_Cde"></param>
        /// <returns></returns>
        public static string Dict_Dc(string sPrc_Cde)
        {
            try
            {
                string sDc_Flg = "N";
                string sSql;
                sSql = @"Select DC_FLG From vw_mst_prc2 " + " Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_STK_QTY");
                // Unlike Stk_Dc, an item missing from vw_mst_prc2 counts as disabled ("Y"), as
                // does any exception.
                if (iDs.Tables[0].Rows.Count == 0)
                    sDc_Flg = "Y";
                else
                    sDc_Flg = iDs.Tables[0].Rows[0]["DC_FLG"].ToString();
                return sDc_Flg;
            }
            catch
            {
                return "Y";
            }
        }

        /// <summary>
        /// 作废发药和回库
        /// </summary>
        /// <param name="sStk_No">库房号</param>
        /// <param name="sDt_Seq">挂号序号</param>
        /// <param name="sMed_No">摆药号</param>
        /// <param name="sPs_Seq">费用清单流水号</param>
        /// <param name="sDlvy_Staf">发药人</param>
        /// <param name="sMess">自定义信息</param>
        /// <returns></returns>
        public static int Omd_Cnl_Dlvy(string sStk_No, string sDt_Seq, string sMed_No, string sPs_Seq, string sDlvy_Staf, out string sMess)
        {
            sMess = "";
            // Always reads the current table ("0"); cancelled numbers are refused, while the
            // delivery flag is not checked here.
            DataSet dsOpd = GetOpd_Pd(sStk_No, sDt_Seq, sMed_No, "0");
            if (dsOpd.Tables[0].Rows.Count == 0)
            {
                sMess = "该领药号不存在！";
                return -1;
            }
            if (dsOpd.Tables[0].Rows[0]["CNL_FLG"].ToString() == "Y")
            {
                sMess = "该领药号已作废！";
                return -1;
            }
            string sDt_Seq_Hist = dsOpd.Tables[0].Rows[0]["DT_SEQ"].ToString();
            string sCht_Id_Hist = dsOpd.Tables[0].Rows[0]["CHT_ID"].ToString();
            string sOEI_Hist = dsOpd.Tables[0].Rows[0]["OEI_FLG"].ToString();
            string sFee_Dt_C_Hist = dsOpd.Tables[0].Rows[0]["FEE_DT_C"].ToString();
            string sFee_Dt_Hist = dsOpd.Tables[0].Rows[0]["FEE_DT"].ToString();
            // sMed_No_Hist stays the given number unless it is shorter than 9 characters, when
            // FEE_DT is prepended as in Omd_Dlvy; no shortened current key is derived, so sMed_No
            // itself is used for the current table.
            string sMed_No_Hist = sMed_No;
            string sPrc_Cde;
            double dSelf_Tqty, dTot_Prc;
            string sSql;
            // sPs_Seq is also handed to GetOpd_Dtl_Bach and, when non-empty, narrows the final
            // delete to that PS_SEQ.
            DataSet dsOpd_Dtl = GetOpd_Dtl(sStk_No, sDt_Seq, sMed_No, sPs_Seq, "0");
            // Holds the last PS_SEQ whose execution flag was reset, so consecutive lines sharing a
            // PS_SEQ trigger one update; it starts as "@" so the first line normally triggers one.
            string sPs_Seq_Hist = "@";
            for (int iOpd = 0; iOpd < dsOpd_Dtl.Tables[0].Rows.Count; iOpd++)
            {
                DataRow dr_Opd = dsOpd_Dtl.Tables[0].Rows[iOpd];
                string sSelf_Flg = dr_Opd["SELF_FLG"].ToString();
                sPrc_Cde = dr_Opd["PRC_CDE"].ToString();
                // Quantity and total are negated so the subtract-based stock update adds them
                // back: passing -3 with "IN" raises ON_HAND_QTY by 3.
                dSelf_Tqty = -double.Parse(dr_Opd["SELF_TQTY"].ToString());
                dTot_Prc = -double.Parse(dr_Opd["TOT_PRC"].ToString());
                string sPs_Seq_New = dr_Opd["PS_SEQ"].ToString();
                if (sMed_No.Length < 9)//摆药号小于9位表示处方是历史处方
                {
                    sMed_No_Hist = sFee_Dt_Hist + sMed_No;
                }
                if (sSelf_Flg == "N")//计价的药
                {
                    //增加库存
                    if (UpdStk_Qty(sStk_No, sPrc_Cde, "", dSelf_Tqty, 0, "", "", "IN") == -1)
                    {
                        sMess = "增加库存主表库存失败！";
                        return -1;
                    }
                    string sOrd_Div_Cde = dr_Opd["ORD_DIV_CDE"].ToString();
                    string sOrd_Doc_Cde = dr_Opd["ORD_DOC_CDE"].ToString();
                    string sDays = dr_Opd["DAYS"].ToString();
                    string sFreq_Cde = dr_Opd["FREQ_CDE"].ToString();
                    string sMthd_Cde = dr_Opd["MTHD_CDE"].ToString();
                    string sGm_Seq = dr_Opd["GM_SEQ"].ToString();
                    // The consumption record mirrors the dispensing one, with type code "01" and
                    // the negative quantity.
                    double dRtl_Prc_Dtl = double.Parse(dr_Opd["RTL_PRC"].ToString());
                    //插入药房消耗
                    if (InstMedRacnt(sDt_Seq_Hist, sCht_Id_Hist, sOEI_Hist, sPrc_Cde, GetPrcType(sPrc_Cde), sOrd_Div_Cde, "", sOrd_Doc_Cde, sStk_No, sDays, dSelf_Tqty,
                        sFreq_Cde, sMthd_Cde, "01", Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"),
                        sMed_No_Hist, dRtl_Prc_Dtl, "", sStk_No, sFee_Dt_C_Hist, sFee_Dt_Hist, sPs_Seq_New, "", "", sGm_Seq) == -1)
                    {
                        sMess = "新增药房消耗失败！";
                        return -1;
                    }
                }
                //修改处方执行标志       
                if (sPs_Seq_Hist != sPs_Seq_New)
                {
                    // Resets the execution flag to "N" using the sDt_Seq argument as the
                    // registration key.
                    if (UpdPrescExec(sDt_Seq, sPs_Seq_New, "N") == -1)
                    {
                        sMess = "修改费用清单执行标志失败！";
                        return -1;
                    }
                    sPs_Seq_Hist = sPs_Seq_New;
                }
            }
            //根据批号、进价、数量 增加库存明细
            DataSet dsOpd_Dtl_Bach = GetOpd_Dtl_Bach(sStk_No, sMed_No, sPs_Seq);
            // Batch stock is restored from the MDO_OPD_DTL_BACH rows written at dispense time, so
            // each batch goes back to the row with the same batch number and purchase price.
            double dRtl_Sum;
            string sTxn_Id;
            string sBatch;
            string sPrc_Unit,sFee_Id;
            double dIn_Prc,dQty,dRtl_Prc;
            string sPs_Seq_Bach;
            for (int iOpd = 0; iOpd < dsOpd_Dtl_Bach.Tables[0].Rows.Count; iOpd++)
            {
                DataRow dr = dsOpd_Dtl_Bach.Tables[0].Rows[iOpd];
                sPrc_Cde = dr["PRC_CDE"].ToString();
                sPs_Seq_Bach = dr["PS_SEQ"].ToString();
                sBatch = dr["BATCH_NO"].ToString();
                dQty = double.Parse(dr["SELF_TQTY"].ToString());
                dRtl_Prc = double.Parse(dr["RTL_PRC"].ToString());
                dIn_Prc = double.Parse(dr["IN_PRC"].ToString());
                sFee_Id = dr["FEE_ID"].ToString();
                sPrc_Unit = dr["PRC_UNIT"].ToString();
                dRtl_Sum = dRtl_Prc * dQty;

                // -dQty with "IN" adds the batch quantity back; if the batch row is gone, it is
                // recreated with empty strings for production and expiry dates.
                if (UpdStk_Qty(sStk_No, sPrc_Cde, sBatch, -dQty, dIn_Prc, "", "", "IN") == -1)
                {
                    sMess = "增加库存明细表库存失败！";
                    return -1;
                }
                sTxn_Id = System.Convert.ToString(Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                // The incoming transaction uses type code "01" with positive quantity and sums,
                // the opposite sign of the values Omd_Dlvy wrote.
                if (InstTxnDtl(sTxn_Id, sStk_No, "01", sFee_Id, sDlvy_Staf, sPrc_Cde, sBatch, dQty, sPrc_Unit, dRtl_Prc, dIn_Prc, dRtl_Sum, dIn_Prc * dQty,
                    sFee_Dt_Hist, "", sPs_Seq_Bach) == -1)
                {
                    sMess = "新增出入库明细表失败！";
                    return -1;
                }
            }
            //修改发药标志和发药人员
            if (DlvyFlg(sStk_No, sMed_No, "", "N", "0") == -1 || DlvyFlg(sStk_No, sMed_No_Hist, "", "N", "1") == -1)
            {
                sMess = "修改标志，发药人员时间失败！";
                return -1;
            }
            // Delivery flags, staff and time are cleared on both tables first, then the batch rows
            // are deleted; the PS_SEQ condition is added only when sPs_Seq is non-empty, otherwise
            // every batch row of the number at this store is removed.
            sSql = "Delete From MDO_OPD_DTL_BACH Where " + (sPs_Seq != "" ? "PS_SEQ = '" + EscapeSqlLiteral(sPs_Seq) + "' And " : "") + "MED_NO = '" + EscapeSqlLiteral(sMed_No) + "' And STK_NO = '" + EscapeSqlLiteral(sStk_No) + "'";
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
            {
                sMess = "删除发药明细批号失败！";
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 增加库存总表 注意：不处理库存明细
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <param name="dQty"></param>
        /// <returns></returns>
        public static int InstStk_Qty(string sStk_No, string sPrc_Cde, double dQty)
        {
            string sSql;
            // ITEM_CDE comes from vw_mst_prc2; without a row for the price code nothing is
            // inserted and -1 is returned.
            sSql = "select ITEM_CDE from vw_mst_prc2 where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            DataSet iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
            if (iDs.Tables[0].Rows.Count == 0)
            {
                return -1;
            }
            string sItem_Cde = iDs.Tables[0].Rows[0]["ITEM_CDE"].ToString();
            iDs.Dispose();
            // New summary row: ON_HAND_QTY and ACTU_QTY both take dQty through placeholder {3},
            // and every other quantity and sum starts at 0. UpdStk_Qty_1 passes the negated
            // movement, so dispensing 5 of an item with no row creates ON_HAND_QTY -5.
            sSql = @"insert into INV_STK_QTY(
            STK_NO, 
            PRC_CDE, 
            ITEM_CDE, 
            ON_HAND_QTY, 
            PRE_OUT_QTY, 
            ACTU_QTY, 
            LAST_MN_QTY, 
            IN_QTY, 
            IN_SUM, 
            OUT_QTY, 
            OUT_SUM)
values(
        '{0}', 
        '{1}', 
        '{2}', 
         {3}, 
          0, 
         {3} , 
          0, 
          0, 
          0, 
          0, 
          0)";
            sSql = string.Format(sSql, EscapeSqlLiteral(sStk_No), EscapeSqlLiteral(sPrc_Cde), EscapeSqlLiteral(sItem_Cde), dQty);
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 增加库存明细表
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <param name="sBatch_No"></param>
        /// <param name="dIn_Prc">药品进价</param>
        /// <param name="dPkg_In_Prc">成本进价</param>
        /// <param name="dQty">药品数量</param>
        /// <param name="sProd_Dt">生产日期</param>
        /// <param name="sVld_Dt">有效日期</param>
        /// <returns></returns>
        public static int InstStk_Qty_Dtl(string sStk_No, string sPrc_Cde, string sBatch_No, double dIn_Prc, double dPkg_In_Prc, double dQty, string sProd_Dt,string sVld_Dt)
        {
            string sSql;
            // {4} fills both ON_HAND_QTY and ACTU_QTY, and PROD_DT and VLD_DT are parsed with
            // to_date in yyyymmdd form, so the date strings must follow that layout.
            sSql = @"insert into INV_STK_QTY_DTL(
            STK_NO, 
            PRC_CDE, 
            BATCH_NO, 
            IN_PRC, 
            ON_HAND_QTY, 
            PRE_OUT_QTY, 
            ACTU_QTY, 
            LAST_MN_QTY, 
            IN_QTY, 
            IN_SUM, 
            OUT_QTY, 
            OUT_SUM, 
            PROD_DT,
            VLD_DT, 
            PKG_IN_PRC) 
values(
        '{0}', 
        '{1}', 
        '{2}', 
         {3}, 
         {4}, 
          0, 
         {4} , 
          0, 
          0, 
          0, 
          0, 
          0,
        to_date('{5}','yyyymmdd'), 
        to_date('{6}','yyyymmdd'), 
         {7})";
            // String values are trimmed before escaping; dIn_Prc goes in through ToString, while
            // dQty and dPkg_In_Prc use string.Format's default number form.
            sSql = string.Format(sSql, EscapeSqlLiteral(sStk_No), EscapeSqlLiteral(sPrc_Cde), EscapeSqlLiteral(sBatch_No), dIn_Prc.ToString(), dQty, EscapeSqlLiteral(sProd_Dt.Trim()),EscapeSqlLiteral(sVld_Dt.Trim()),dPkg_In_Prc);
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
            {
                return -1;
            }
            return 0;
        }
      
        /// <summary>
        /// 修改库存总表和明细表数量
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <param name="sBatch">批号</param>
        /// <param name="dQty">数量</param>
        /// <param name="dIn_Prc">药品进价</param>
        /// <param name="dPkg_In_Prc">成本进价</param>
        /// <param name="sProd">生产日期</param>
        /// <param name="sVld">有效日期</param>
        /// <param name="sType">出库或入库</param>
        /// <returns></returns>
        public static int UpdStk_Qty_1(string sStk_No, string sPrc_Cde, string sBatch, double dQty, double dIn_Prc, double dPkg_In_Prc, string sProd, string sVld, string sType)
        {
            //计算核实库存金额
            double dPkg_Sum = Imd_Class.GetPrc(sPrc_Cde, "0") * dQty;
            // dPkg_Sum above is Imd_Class.GetPrc(sPrc_Cde, "0") times dQty, so it carries dQty's
            // sign and is subtracted from the chosen sum column.
            string sSql = "";
            string sCount = "";
            // The column pair defaults to OUT_QTY and OUT_SUM, so any sType other than "IN"
            // updates the outgoing columns.
            string sQty = "OUT_QTY";
            string sSum = "OUT_SUM";
            if (sType == "OUT")
            {
                sQty = "OUT_QTY";
                sSum = "OUT_SUM";
            }
            else if (sType == "IN")
            {
                sQty = "IN_QTY";
                sSum = "IN_SUM";
            }

            // An empty batch updates only INV_STK_QTY and a non-empty one only INV_STK_QTY_DTL, so
            // callers that need both make two calls, as Omd_Dlvy and Omd_Cnl_Dlvy do.
            if (sBatch == "")//判断批号是否为空
            {
                //出入库药品没有批号和进价
                sCount = "Select 1 Count From INV_STK_QTY Where Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
                DataSet iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sCount, "INV_STK_QTY");
                if (iDs.Tables[0].Rows.Count <= 0)
                {
                    // With no summary row yet, one is inserted holding -dQty, the same result the
                    // update would give starting from zero; InstStk_Qty returns -1 when
                    // vw_mst_prc2 has no row for the code.
                    if (InstStk_Qty(sStk_No, sPrc_Cde, -dQty) == -1)//传入负值 
                        return -1;
                }
                else
                {
                    // Every column is decreased by dQty in parentheses, so a negative dQty
                    // increases it: dQty -4 turns ON_HAND_QTY 10 into 14 and raises the chosen
                    // quantity column by 4.
                    sSql = "Update INV_STK_QTY Set ON_HAND_QTY = ON_HAND_QTY - (" + System.Convert.ToString(dQty) + "), " +
                                                "ACTU_QTY = ACTU_QTY - (" + System.Convert.ToString(dQty) + ")," + sQty + " = " + sQty + " - (" + System.Convert.ToString(dQty) + ")," +
                                                sSum + " = " + sSum + " - (" + System.Convert.ToString(dPkg_Sum) + ") " +
                                                "Where PRC_CDE = '" + EscapeSqlLiteral(sPrc_Cde) + "' And STK_NO = '" + EscapeSqlLiteral(sStk_No) + "'";
                    if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
                        return -1;
                }
                iDs.Dispose();
                //记录库存操作
                try
                {
                    // Only the summary branch is logged; a logging exception is shown in a message
                    // box and does not change the return value.
                    SaveLog("单号：                库别：" + sStk_No + "  药品：" + GetPrc_Nm(sPrc_Cde) + "  计价代码：" + sPrc_Cde + "  数量："
                        + System.Convert.ToString(dQty) + "  单位：    人员：     时间：" + Share.Global.GetSysdate());
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.Message);
                }
            }
            else
            {
                //出入库药品有批号和进价，修改同时更新库存总表和明细表
                sCount = "Select 1 From INV_STK_QTY_DTL " + " Where In_Prc=" + dIn_Prc.ToString() + " And Batch_No='" + EscapeSqlLiteral(sBatch) + "'" +
                    " And Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
                // The batch row is keyed by purchase price, batch, item and store, the same key
                // JudgeStk_Qty_Dtl uses.
                DataSet iDs = Share.dbAccess.ExecuteDataset(CommandType.Text, sCount, "INV_STK_QTY_DTL");
                if (iDs.Tables[0].Rows.Count <= 0)
                {
                    // Without a cost price from the caller, it is derived as GetPrcQty(sPrc_Cde,
                    // "1") times dIn_Prc; UpdStk_Qty always passes 0, so this applies to every
                    // insert made through it.
                    if (dPkg_In_Prc == 0)
                        dPkg_In_Prc = GetPrcQty(sPrc_Cde, "1") * dIn_Prc;
                    if (InstStk_Qty_Dtl(sStk_No, sPrc_Cde, sBatch, dIn_Prc, dPkg_In_Prc, -dQty, sProd, sVld) == -1)
                        return -1;
                }
                else
                {
                    // Same subtraction as in the summary branch, limited to the matching batch
                    // row.
                    sSql = "Update INV_STK_QTY_DTL Set ON_HAND_QTY = ON_HAND_QTY - (" + System.Convert.ToString(dQty) + "), " +
                                                "ACTU_QTY = ACTU_QTY - (" + System.Convert.ToString(dQty) + ")," + sQty + " = " + sQty + " - (" + System.Convert.ToString(dQty) + ")," +
                                                sSum + " = " + sSum + " - (" + System.Convert.ToString(dPkg_Sum) + ") Where IN_PRC = " + System.Convert.ToString(dIn_Prc)
                                             + " And BATCH_NO = '" + EscapeSqlLiteral(sBatch) + "' And PRC_CDE = '" + EscapeSqlLiteral(sPrc_Cde) + "' And STK_NO = '" + EscapeSqlLiteral(sStk_No) + "'";
                    if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
                        return -1;
                }
                iDs.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// 修改库存总表和明细表数量
        /// </summary>
        /// <param name="sStk_No"></param>
        /// <param name="sPrc_Cde"></param>
        /// <param name="sBatch">批号</param>
        /// <param name="dQty">数量</param>
        /// <param name="dIn_Prc">药品进价</param>
        /// <param name="sProd">生产日期</param>
        /// <param name="sVld">有效日期</param>
        /// <param name="sType">出库或入库</param>
        /// <returns></returns>
        public static int UpdStk_Qty(string sStk_No, string sPrc_Cde, string sBatch, double dQty, double dIn_Prc, string sProd, string sVld,string sType)
        {
            // Passes 0 as the cost price, leaving UpdStk_Qty_1 to derive one when a new batch row
            // must be inserted.
            return UpdStk_Qty_1(sStk_No, sPrc_Cde, sBatch, dQty, dIn_Prc, 0, sProd, sVld, sType);
        }
    }   
}
