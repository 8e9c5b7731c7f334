/*
 * Handles the inpatient pharmacy's dispense, cancel-dispense and drug-return operations against
 * Oracle tables through Share.dbAccess. Each operation is a chain of steps that returns 0 on
 * success, or returns -1 with a message in sMess at the first step that fails. DispenseMedication
 * can also return 1. DispenseMedication reads one delivery row, posts the drug and infusion fees,
 * takes stock out of the main and batch stock tables, writes consumption and transaction-detail
 * rows under type "12", and marks the row dispensed. CancelDispensing and Med_Return read those
 * "12" transaction rows back through GetTxnDtl and put the same batches back under types "03" and
 * "04". UpdRtnab_Qty keeps the order's returnable quantity in step with both.
 */
using System;
using System.Linq;
using Oracle.DataAccess.Client;
using System.Data;
using System.Windows.Forms;

namespace Omd_Class
{
    /// <summary>
    /// 药房处理
    /// </summary>
    public partial class Imd_Class
    {
        /// <summary>
        /// 处理发药
        /// </summary>
        /// <param name="sStk_No">药单号</param>
        /// <param name="sDlvy_Seq">发药序号</param>
        /// <param name="sMed_Seq">发药表唯一序号</param>
        /// <param name="sTable">发药表名称</param>
        /// <param name="sMess">返回消息</param>
        /// <returns>0 成功 -1 失败 1库存不足</returns>
        public static int DispenseMedication(string sStk_No, string sDlvy_Seq, string sMed_Seq, string sTable, string sOei_Flg, out string sMess)
        {
            // Any exception below lands in the catch and becomes -1 with the exception text.
            // Examples are an empty delivery result (Rows[0] on no rows) and a non-numeric ORD_SEQ
            // in Convert.ToInt32. Steps that already ran are not reversed by this method.
            try
            {
                // sMess starts empty, so a 0 return carries "". Callees that take out sMess
                // overwrite it before the fixed texts below are applied.
                sMess = "";
                //获取发药表数据
                DataSet dsDlvy = GetDlvyDtl(sMed_Seq, sTable);
                // When the caller passes MDO_UD_SEND, the row's TABLE_NM column names the table
                // whose flags are updated at the end. Any other name is used as given.
                string sTable_nm = sTable;
                if (sTable == "MDO_UD_SEND")
                {
                    sTable_nm = dsDlvy.Tables[0].Rows[0]["TABLE_NM"].ToString();
                }
                // Every field is read from row 0 of the delivery detail; other rows, if any, are
                // ignored.
                string sSelf_Flg = dsDlvy.Tables[0].Rows[0]["SELF_FLG"].ToString();
                string sPrc_Cde = dsDlvy.Tables[0].Rows[0]["PRC_CDE"].ToString();
                string sPrc_Unit = dsDlvy.Tables[0].Rows[0]["PRC_UNIT"].ToString();
                // PRC_QTY is the positive quantity dispensed. The same value goes to the fee,
                // main-stock and returnable-quantity calls, so all of them move by the same
                // amount.
                double sPrc_Qty = double.Parse(dsDlvy.Tables[0].Rows[0]["PRC_QTY"].ToString());
                string sDc_Flg = dsDlvy.Tables[0].Rows[0]["DC_FLG"].ToString();
                string sDlvy_Flg = dsDlvy.Tables[0].Rows[0]["DLVY_FLG"].ToString();
                String sMthd_Cde = dsDlvy.Tables[0].Rows[0]["MTHD_CDE"].ToString();
                string sDept_Cde = dsDlvy.Tables[0].Rows[0]["DEPT_CDE"].ToString();
                String sGmFlg = dsDlvy.Tables[0].Rows[0]["GM_FLG"].ToString();
                String sGmSeq = dsDlvy.Tables[0].Rows[0]["GM_SEQ"].ToString();
                // A stopped order (DC_FLG "Y") or a row already charged (DLVY_FLG "Y") is refused
                // before anything is written. Calling this twice for one Med_Seq therefore fails
                // on the second call here.
                if (sDc_Flg == "Y")
                {
                    sMess = "已停嘱！";
                    return -1;
                }
                if (sDlvy_Flg == "Y")
                {
                    sMess = "已记帐！";
                    return -1;
                }
                string sOrd_Seq = dsDlvy.Tables[0].Rows[0]["ORD_SEQ"].ToString();
                string sDt_Seq = dsDlvy.Tables[0].Rows[0]["DT_SEQ"].ToString();
                // The bed code is looked up from the registration sequence and is passed only to
                // InFeeList.
                string sBed_Cde = GetBed(sDt_Seq);
                //获取单价
                double dPrc = GetPrc(sPrc_Cde, "0");
                //自制品不用扣库存
                string[] arrBatch;
                // The batch arrays are parallel out arrays from GetBatch_Qty: index i of each
                // describes one batch to take stock from.
                double[] arrQty;
                double[] arrIn_Prc;
                string[] arrBuy_Cde;
                string[] arrManuf_Cde;
                double dBatch_amt = 0;
                // Only SELF_FLG "N" goes through fees and stock. Any other value skips straight to
                // marking the row dispensed.
                if (sSelf_Flg == "N")
                {
                    // When JudgeStk_Qty reports too little stock, dispensing continues only if
                    // GetStk_Flg for the pharmacy and GetPrcN_Stk_Flg for the item both return
                    // "Y". Otherwise 1 comes back with nothing written. Both continuing paths fill
                    // the batch arrays the same way.
                    if (!Omd_Class.JudgeStk_Qty(sStk_No, sPrc_Cde, sPrc_Qty))
                    {
                        string sStk_Flg = Omd_Class.GetStk_Flg(sStk_No);
                        if (sStk_Flg == "Y" && Omd_Class.GetPrcN_Stk_Flg(sStk_No, sPrc_Cde) == "Y")
                        {
                            //查看是否有外库
                            if (Omd_Class.GetBatch_Qty(sStk_No, sPrc_Cde, sPrc_Qty, out arrBatch, out arrQty, out arrIn_Prc, out arrBuy_Cde, out arrManuf_Cde) == -1)
                            {
                                sMess = "返回批号数组、数量数组、进价数组失败！";
                                return -1;
                            }
                        }
                        else
                        {
                            sMess = "库存不足！";
                            return 1;
                        }
                    }
                    else
                    {
                        //返回批号和数量
                        if (Omd_Class.GetBatch_Qty(sStk_No, sPrc_Cde, sPrc_Qty, out arrBatch, out arrQty, out arrIn_Prc, out arrBuy_Cde, out arrManuf_Cde) == -1)
                        {
                            sMess = "返回批号数组、数量数组、进价数组失败！";
                            return -1;
                        }
                    }

                    //调整输液费用代码
                    string strSql = "select ITEM_CDE, NON_PRC_DIV from MST_MOTHOD where (upper(MTHD_CDE) in ('TPN','HL') or                                                     upper(UP_MTHD_CDE) in ('TPN','HL'))                                                and MTHD_CDE=" + SqlTextLiteral(sMthd_Cde);
                    // The query keeps MST_MOTHOD rows with the order's method code whose own or
                    // parent method code, uppercased, is TPN or HL. The value is quoted by
                    // SqlTextLiteral.
                    DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, strSql, "dd");
                    if (ds.Tables[0].Rows.Count == 1)//静脉输液
                    {
                        // The extra infusion fee applies only when exactly one method row matches
                        // and its NON_PRC_DIV differs from the ordering department. With GM_FLG
                        // "N" every dispense charges it. With "Y" it is charged only when
                        // IsFirstGmOrder confirms this is the first order of the group. Any other
                        // GM_FLG value charges nothing.
                        if (ds.Tables[0].Rows[0]["NON_PRC_DIV"].ToString() != sDept_Cde)
                        {
                            //不是附通过用法联动药品，或者是附通过用法联动药而且是第一次申请记账
                            if ("N" == sGmFlg || ("Y" == sGmFlg && IsFirstGmOrder(sDt_Seq, sOrd_Seq, sGmSeq)))
                            {
                                // The fee item from the method row is posted with "+", kind "I"
                                // and quantity 1, under the current user and division.
                                // CancelDispensing posts the mirror call with "-" and -1.
                                string Item_Cde = ds.Tables[0].Rows[0]["ITEM_CDE"].ToString();
                                //记录药品费用
                                if (SaveFeeByMed("+", "I", sDt_Seq, sOrd_Seq, Item_Cde, 1, Share.Global.g_DivCde, Share.Global.g_UserId, out sMess) == -1)
                                {
                                    sMess = sMess + ",调途径用法连带过程失败！";
                                    return -1;
                                }
                            }
                        }
                    }
                    // The method dataset is only needed for ITEM_CDE, so it is disposed before the
                    // fee and stock steps.
                    ds.Dispose();


                    //记帐
                    if (InFeeList("1", sDt_Seq, Convert.ToInt32(sOrd_Seq), Share.Global.g_DivCde, Share.Global.g_UserId, sBed_Cde, sPrc_Qty, out sMess) == -1)
                    {
                        // The callee's message is kept and the step name is appended, so the
                        // caller sees both.
                        sMess = sMess + ",调记帐过程失败！";
                        return -1;
                    }
                    //扣库存主表
                    if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, "", sPrc_Qty, 0, "", "", "OUT") == -1)
                    {
                        // The main stock row (empty batch, zero cost, "OUT") is reduced by the
                        // full quantity once. The per-batch rows are reduced separately in the
                        // loop below.
                        sMess = "扣库存主表失败！";
                        return -1;
                    }

                    //其他参数
                    //参数：门诊医师字典/参数：药剂科字典/参数：门诊处方签
                    string cht_id = dsDlvy.Tables[0].Rows[0]["CHT_ID"].ToString();
                    string div_cde = dsDlvy.Tables[0].Rows[0]["DIV_CDE"].ToString();
                    string doc_cde = dsDlvy.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
                    //参数：门诊西/成药处方/参数：医嘱中医天数
                    string days = dsDlvy.Tables[0].Rows[0]["DAYS"].ToString();
                    //参数：频率字典/参数：药房库存
                    string freq_cde = dsDlvy.Tables[0].Rows[0]["FREQ_CDE"].ToString();
                    // The row's STK_NO column goes to InstMedRacnt as the previous stock number,
                    // while sStk_No is the pharmacy dispensing now.
                    string pre_stk_no = dsDlvy.Tables[0].Rows[0]["STK_NO"].ToString();
                    string ord_type = dsDlvy.Tables[0].Rows[0]["ORD_TYPE"].ToString();
                    //扣住院药房库存
                    if (Omd_Class.InstMedRacnt(sDt_Seq, cht_id, sOei_Flg, sPrc_Cde, "1", div_cde, sDept_Cde, doc_cde, sStk_No, days, sPrc_Qty, freq_cde, sMthd_Cde, "12", Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"), sMed_Seq, dPrc, "", pre_stk_no, Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"), sOrd_Seq, ord_type, sGmFlg, sGmSeq) == -1)
                    {
                        // The consumption row uses type "12" and links back through Med_Seq. Both
                        // date arguments come from separate GetSysdate calls in "yyyyMMdd HHmmss"
                        // and "yyyyMMdd" form.
                        sMess = "新增药房消耗失败！";
                        return -1;
                    }
                    //扣库存明细表
                    for (int i = 0; i < arrBatch.Length; i++)
                    {
                        // The batch arrays can hold more slots than batches used. The first null
                        // batch number ends the loop.
                        if (arrBatch[i] == null)
                        {
                            break;
                        }
                        //金额
                        dBatch_amt = dPrc * arrQty[i];
                        //扣库存明细表
                        if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, arrBatch[i], arrQty[i], arrIn_Prc[i], arrBuy_Cde[i], arrManuf_Cde[i], "OUT") == -1)
                        {
                            // Each batch is reduced with its own in price, buyer code and
                            // manufacturer code, which GetBatch_Qty returned at the same index.
                            sMess = "扣库存扣库存明细表失败！";
                            return -1;
                        }
                        //新增进出库明细表
                        string txn_id = Convert.ToString(Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                        // For example, price 2.5 and batch quantity 4 give dBatch_amt 10. The row
                        // then stores quantity -4, retail 2.5, the batch in price, amount -10 and
                        // cost -(in price × 4) under type "12", with Med_Seq, dispense sequence,
                        // order sequence and department. CancelDispensing and Med_Return read
                        // these rows back. TXN_ID comes from GetMaxId for every batch.
                        if (Omd_Class.InstTxnDtl(txn_id, sStk_No, "12", sMed_Seq, Share.Global.g_UserId, sPrc_Cde, arrBatch[i], -arrQty[i], sPrc_Unit, dPrc, arrIn_Prc[i], -dBatch_amt, -arrIn_Prc[i] * arrQty[i], "", sDlvy_Seq, sOrd_Seq, sDept_Cde) == -1)
                        {
                            sMess = "新增出入库明细表失败！";
                            return -1;
                        }

                    }

                    #region

                    //更新自动出库周期
                    if (Omd_Class.AutoDC(sStk_No, sPrc_Cde, out sMess) == -1)
                        return -1;
                    #endregion



                    //修改退药可退量
                    if (UpdRtnab_Qty(sDt_Seq, sOrd_Seq, sPrc_Qty, out sMess) == -1)
                    {
                        // The AutoDC step above returns with its own message on failure. The
                        // UpdRtnab_Qty step raises the order's returnable quantity by the
                        // dispensed amount, and its failure replaces the callee's text with this
                        // fixed message.
                        sMess = "修改医嘱可退量失败！";
                        return -1;
                    }




                }
                //修改发药表 发药标志
                string strUpd_Dlvy = "Update " + sTable_nm + " Set Dlvy_Flg = 'Y',Dlvy_Dt=sysdate, Dlvy_Seq = :DLVY_SEQ"
                + ",                             Stk_No = :STK_NO, RTL_PRC = :RTL_PRC"
                + ",                              DLVY_STAF_CDE=:DLVY_STAF_CDE"
                + " Where Med_Seq=:MED_SEQ";
                // The table name is concatenated into the statement, while every value is bound.
                // Dlvy_Dt comes from the database clock, not the client.
                OracleParameter[] arrUpd_Prm = new OracleParameter[]
                {
                    new OracleParameter("DLVY_SEQ", sDlvy_Seq),
                    new OracleParameter("STK_NO", sStk_No),
                    new OracleParameter("RTL_PRC", dPrc),
                    new OracleParameter("DLVY_STAF_CDE", Share.Global.g_UserId),
                    new OracleParameter("MED_SEQ", sMed_Seq)
                };
                // Only a -1 from ExecuteNonQuery counts as failure. An update that matches no row
                // still reaches the 0 return.
                if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, strUpd_Dlvy, arrUpd_Prm) == -1)
                {
                    sMess = "修改发药、打印标志失败！";
                    return -1;
                }

                return 0;
            }
            catch (Exception ex)
            {
                sMess = ex.Message;
                return -1;
            }

        }
        /// <summary>
        /// 发药记录－（发药记录表[MDI_DLVY_REC]）
        /// </summary>
        /// <param name="DLVY_SEQ">发药序号（32位字符串）</param>
        /// <param name="DLVY_KIND">医嘱类型（From MDI_DLVY_VIEW）</param>
        /// <param name="DLVY_STAF_CDE">发药人员代码</param>
        public static int InstMdi_Dlvy_Rec(string DLVY_SEQ, string DLVY_KIND, string DLVY_STAF_CDE)
        {
            // Writes one MDI_DLVY_REC row stamped with the database SysDate. It returns -1 or 0
            // with no message, and no other method in this file calls it.
            string sSQL = "Insert Into MDI_DLVY_REC(DLVY_SEQ,DLVY_KIND,DLVY_DT" +
                                                   ",DLVY_STAF_CDE" +
                                                   ") Values(:DLVY_SEQ,:DLVY_KIND,SysDate" +
                                                   ",:DLVY_STAF_CDE" +
                                                    ")";
            OracleParameter[] arrPrm = new OracleParameter[]
            {
                new OracleParameter("DLVY_SEQ", DLVY_SEQ),
                new OracleParameter("DLVY_KIND", DLVY_KIND),
                new OracleParameter("DLVY_STAF_CDE", DLVY_STAF_CDE)
            };
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSQL, arrPrm) == -1)
            {
                return -1;
            }
            return 0;
        }

        public static int CancelDispensing(string sStk_No, string sMed_Seq, string sTable, out string sMess)
        {
            // Defaults sOei_Flg to "I" for callers that do not pass it.
            return CancelDispensing(sStk_No, sMed_Seq, sTable, "I", out sMess);
        }
        /// <summary>
        /// 取消发药
        /// </summary>
        /// <param name="sStk_No">药单号</param>
        /// <param name="sMed_Seq">发药表唯一序号</param>
        /// <param name="sTable">发药表名称</param>
        /// <param name="sMess">返回消息</param>
        /// <returns>0成功 -1失败</returns>
        public static int CancelDispensing(string sStk_No, string sMed_Seq, string sTable, string sOei_Flg, out string sMess)
        {
            // There is no try/catch here, so an empty delivery result, a parse error or a
            // non-numeric ORD_SEQ reaches the caller as an exception rather than -1.
            sMess = "";
            //获取发药表数据
            DataSet dsDlvy = GetDlvyDtl(sMed_Seq, sTable);
            string sTable_nm = sTable;
            if (sTable == "MDO_UD_SEND")
            {
                sTable_nm = dsDlvy.Tables[0].Rows[0]["TABLE_NM"].ToString();
            }
            string sDlvy_Flg = dsDlvy.Tables[0].Rows[0]["DLVY_FLG"].ToString();
            String sSelf_Flg = dsDlvy.Tables[0].Rows[0]["SELF_FLG"].ToString();
            String sDlvy_Seq = dsDlvy.Tables[0].Rows[0]["Dlvy_Seq"].ToString();
            String sPre_StkNo = dsDlvy.Tables[0].Rows[0]["STK_NO"].ToString();
            String sPrc_Cde = dsDlvy.Tables[0].Rows[0]["PRC_CDE"].ToString();
            String sPrc_Unit = dsDlvy.Tables[0].Rows[0]["PRC_UNIT"].ToString();
            // The quantity is negated, for example PRC_QTY 4 becomes -4. Passing this negative
            // value to InFeeList, the main stock "IN" call, InstMedRacnt and UpdRtnab_Qty reverses
            // what the dispense did with +4.
            double sPrc_Qty = -double.Parse(dsDlvy.Tables[0].Rows[0]["PRC_QTY"].ToString());
            // Only DLVY_FLG "N" is refused; any other value is treated as dispensed.
            if (sDlvy_Flg == "N")
            {
                sMess = "未发药！";
                return -1;
            }
            //获取单价
            double dPrc = GetPrc(sPrc_Cde, "0");
            // DC_FLG is read again from sTable exactly as passed, not from the TABLE_NM resolved
            // above, with Med_Seq quoted into the statement.
            string strSql = "Select DC_FLG,DLVY_FLG From " + sTable + " Where MED_SEQ=" + SqlTextLiteral(sMed_Seq);
            string sDc_Flg = Share.dbAccess.ExecuteDataset(CommandType.Text, strSql, sTable).Tables[0].Rows[0]["DC_FLG"].ToString();
            if (sDc_Flg == "Y")
            {
                sMess = " 已停嘱！";
                return -1;
            }
            //不是在当前药房发药，不能取消发药
            else if (sPre_StkNo != sStk_No)
            {
                // sPre_StkNo is the pharmacy written to STK_NO at dispense time, so only the
                // pharmacy that dispensed can cancel.
                sMess = " 不是在当前药房发药，不能取消！";
                return -1;
            }
            string sDt_Seq = dsDlvy.Tables[0].Rows[0]["DT_SEQ"].ToString();
            string sOrd_Seq = dsDlvy.Tables[0].Rows[0]["ORD_SEQ"].ToString();
            string sBed_Cde = GetBed(sDt_Seq);

            // PRE_STK_NO is passed to InstMedRacnt and written back to Stk_No at the end,
            // returning the row to its earlier pharmacy.
            string sSTK_NO_DRUG = dsDlvy.Tables[0].Rows[0]["PRE_STK_NO"].ToString();
            if (sSelf_Flg == "N")
            {
                string sDept_Cde = dsDlvy.Tables[0].Rows[0]["DEPT_CDE"].ToString();
                String sMthd_Cde = dsDlvy.Tables[0].Rows[0]["MTHD_CDE"].ToString();
                String sGmFlg = dsDlvy.Tables[0].Rows[0]["GM_FLG"].ToString();
                //调整输液费用代码
                string strSql2 = "select ITEM_CDE, NON_PRC_DIV from MST_MOTHOD where (upper(MTHD_CDE) in ('TPN','HL') or                                                     upper(UP_MTHD_CDE) in ('TPN','HL'))                                                and MTHD_CDE=" + SqlTextLiteral(sMthd_Cde);
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, strSql2, "dd");
                if (ds.Tables[0].Rows.Count == 1)//静脉输液
                {
                    // These are the same infusion-fee conditions as in dispensing, except that a
                    // group drug (GM_FLG "Y") is reversed only when GetGm_Flg for the item and
                    // pharmacy returns "Y".
                    if (ds.Tables[0].Rows[0]["NON_PRC_DIV"].ToString() != sDept_Cde)
                    {
                        //不是附通过用法联动药品，或者是附通过用法联动药而且是药品是通过用法联动药
                        if ("N" == sGmFlg || ("Y" == sGmFlg && "Y" == GetGm_Flg(sPrc_Cde, sStk_No)))
                        {
                            string Item_Cde = ds.Tables[0].Rows[0]["ITEM_CDE"].ToString();
                            //记录药品费用
                            if (SaveFeeByMed("-", "I", sDt_Seq, sOrd_Seq, Item_Cde, -1, Share.Global.g_DivCde, Share.Global.g_UserId, out sMess) == -1)
                            {
                                sMess = sMess + ",调途径用法连带过程失败！";
                                return -1;
                            }
                        }
                    }
                }
                ds.Dispose();

                //记帐取消
                if (InFeeList("1", sDt_Seq, Convert.ToInt32(sOrd_Seq), Share.Global.g_DivCde, Share.Global.g_UserId, sBed_Cde, sPrc_Qty, out sMess) == -1)
                {
                    // InFeeList receives the negative quantity, so the fee posted at dispense is
                    // reversed.
                    sMess = sMess + ",调记帐过程失败！";
                    return -1;
                }

                //增加库存主表库存
                if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, "", sPrc_Qty, 0, "", "", "IN") == -1)
                {
                    // The main stock row gets "IN" with the negative quantity computed above.
                    sMess = "增加库存主表库存失败！";
                    return -1;
                }
                //新增药房消耗
                //参数：门诊医师字典/参数：药剂科字典/参数：门诊处方签
                string cht_id = dsDlvy.Tables[0].Rows[0]["CHT_ID"].ToString();
                string div_cde = dsDlvy.Tables[0].Rows[0]["DIV_CDE"].ToString();
                string doc_cde = dsDlvy.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
                //参数：门诊西/成药处方/参数：医嘱中医天数
                string days = dsDlvy.Tables[0].Rows[0]["DAYS"].ToString();
                //参数：频率字典/参数：药房库存
                string freq_cde = dsDlvy.Tables[0].Rows[0]["FREQ_CDE"].ToString();

                string ord_type = dsDlvy.Tables[0].Rows[0]["ORD_TYPE"].ToString();

                string sGmSeq = dsDlvy.Tables[0].Rows[0]["GM_SEQ"].ToString();

                //冲减住院药房的消耗
                if (Omd_Class.InstMedRacnt(sDt_Seq, cht_id, sOei_Flg, sPrc_Cde, "1", div_cde, sDept_Cde, doc_cde, sStk_No, days, sPrc_Qty, freq_cde, sMthd_Cde, "03", Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"), sMed_Seq, dPrc, "", sSTK_NO_DRUG, Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"), sOrd_Seq, ord_type, sGmFlg, sGmSeq) == -1)
                {
                    // The consumption reversal uses type "03" with the same negative quantity and
                    // price.
                    sMess = "新增药房消耗失败！";
                    return -1;
                }
                // dCnl_amt tracks the quantity still to put back. It starts negative and moves
                // toward 0 as each "12" row, itself negative, is subtracted.
                double dCnl_amt = sPrc_Qty;
                //调用发药明细表，返回批号、数量、库房价格列表
                //冲减库存批次－增加库存明细表
                DataSet dsTxn = GetTxnDtl(sMed_Seq, sDlvy_Seq, "12");
                // Only "12" rows written for this Med_Seq and dispense sequence are restored,
                // batch by batch.
                for (int i = 0; i < dsTxn.Tables[0].Rows.Count; i++)
                {
                    DataRow thisRow = dsTxn.Tables[0].Rows[i];
                    string sBatch_No = thisRow["BATCH_NO"].ToString();
                    //在库存明细表代表负数
                    double sTxn_Qty = double.Parse(thisRow["TXN_QTY"].ToString());
                    double dOld_Prc = double.Parse(thisRow["OLD_PRC"].ToString());
                    double dIn_Prc = double.Parse(thisRow["IN_PRC"].ToString());
                    // Zero-quantity rows are skipped without restocking or writing a detail row.
                    if (sTxn_Qty == 0)
                    {
                        continue;
                    }
                    //增加库存批次表
                    if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, sBatch_No, sTxn_Qty, dIn_Prc, "", "", "IN") == -1)
                    {
                        // The batch gets "IN" with the stored negative quantity and its recorded
                        // in price.
                        sMess = "增加库存明细表库存失败！";
                        return -1;
                    }
                    //增加库存明细表
                    string txn_id = Convert.ToString(Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                    // The detail row stores -sTxn_Qty, which is positive, under type "03". Its
                    // amounts are built from OLD_PRC and IN_PRC of the original row, so they
                    // mirror the dispense values.
                    if (Omd_Class.InstTxnDtl(txn_id, sStk_No, "03", sMed_Seq, Share.Global.g_UserId, sPrc_Cde, sBatch_No, -sTxn_Qty, sPrc_Unit, dOld_Prc, dIn_Prc, -dOld_Prc * sTxn_Qty, -dIn_Prc * sTxn_Qty, "", sDlvy_Seq, sOrd_Seq) == -1)
                    {
                        sMess = "新增出入库明细表失败！";
                        return -1;
                    }
                    // For example, with PRC_QTY 4, dCnl_amt starts at -4 and a single row of -4
                    // gives -4 - (-4) = 0, which ends the loop. Each whole row is restored; there
                    // is no capping to the remaining quantity.
                    dCnl_amt = dCnl_amt - sTxn_Qty;
                    if (dCnl_amt == 0)
                    {
                        break;
                    }
                }

                //修改退药可退量
                if (UpdRtnab_Qty(sDt_Seq, sOrd_Seq, sPrc_Qty, out sMess) == -1)
                {
                    // The returnable quantity is lowered by the cancelled amount through the
                    // negative dQty.
                    sMess = "修改医嘱可退量失败！";
                    return -1;
                }
            }
            //修改发药表 发药标志
            string strUpd_Dlvy = "Update " + sTable_nm + " Set Stk_No = :STK_NO, Dlvy_Flg = 'N', Dlvy_Seq = '', Prn_Flg = 'N', DLVY_STAF_CDE = '', DLVY_DT = ''  Where Med_Seq=:MED_SEQ";
            // This resets the row to undispensed and unprinted and points Stk_No at PRE_STK_NO.
            // Oracle stores the '' values as NULL.
            OracleParameter[] arrUpd_Prm = new OracleParameter[]
            {
                new OracleParameter("STK_NO", sSTK_NO_DRUG),
                new OracleParameter("MED_SEQ", sMed_Seq)
            };
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, strUpd_Dlvy, arrUpd_Prm) == -1)
            {
                sMess = "修改发药、打印标志失败！";
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 修改医嘱退药量
        /// </summary>
        /// <param name="sDt_Seq">挂号序号</param>
        /// <param name="sOrd_Seq">医嘱序号</param>
        /// <param name="sMess">返回消息</param>
        /// <returns>0成功，-1失败</returns>
        public static int UpdRtnab_Qty(string sDt_Seq, string sOrd_Seq, double dQty, out string sMess)
        {
            // Adds dQty to OPD_DRUG.RTNAB_QTY for the row whose PS_SEQ is the order sequence and
            // REG_SEQ the registration sequence. A positive value comes from dispensing and a
            // negative one from cancelling. Only a -1 from ExecuteNonQuery is reported; matching
            // no row returns 0.
            sMess = "";
            string sSQL = "Update OPD_DRUG Set RTNAB_QTY = RTNAB_QTY + (:RTNAB_QTY) " +
                                             " Where PS_SEQ=:PS_SEQ   And REG_SEQ=:REG_SEQ";
            OracleParameter[] arrPrm = new OracleParameter[]
            {
                new OracleParameter("RTNAB_QTY", dQty),
                new OracleParameter("PS_SEQ", sOrd_Seq),
                new OracleParameter("REG_SEQ", sDt_Seq)
            };
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSQL, arrPrm) == -1)
            {
                sMess = "修改医嘱可退量失败！";
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// 医嘱退药 按MED_RTN界面便于维护
        /// </summary>
        /// <returns>0成功，-1失败</returns>
        /// <param name="sMess">返回消息</param>
        /// <param name="sRtn_Code">退药单号</param>
        /// <param name="sRtn_Seq">退药序号</param>
        /// <param name="sStk_No">药房代码（住院药房库存）</param>
        public static int Med_Return(string sStk_No, string sRtn_Code, string sRtn_Seq, out string sMess)
        {
            // Processes one return form: restocks the main and batch tables, reverses the fee and
            // consumption once, stamps RTN_SEQ on the delivery rows used, and marks the form
            // returned. Exceptions are not caught here.
            sMess = "";
            string sSelSql = "Select REG_SEQ,CHT_ID,BED_CDE,PS_SEQ,STK_NO,RTN_FLG,PS_SEQ,PRC_CDE,RTN_QTY,PRC_UNIT,RTN_NOTE  " +
                       " From IPN_MED_RTN Where RTN_CODE=" + SqlTextLiteral(sRtn_Code);
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sSelSql, "IPN_MED_RTN");
            // Only row 0 of the IPN_MED_RTN result is used.
            if (ds.Tables[0].Rows.Count == 0)
            {
                sMess = "未找到该退药医嘱记录!";
                return -1;
            }
            String sRtn_Flg = ds.Tables[0].Rows[0]["RTN_FLG"].ToString();
            // A form already flagged "Y" is refused before any write, so repeating the call for
            // one RTN_CODE fails.
            if (sRtn_Flg == "Y")
            {
                sMess = " 该医嘱已退药！";
                return -1;
            }
            string sCht_Id = ds.Tables[0].Rows[0]["CHT_ID"].ToString();
            string sDt_Seq = ds.Tables[0].Rows[0]["REG_SEQ"].ToString();
            string sOrd_Seq = ds.Tables[0].Rows[0]["PS_SEQ"].ToString();
            string sPre_PrcCde = ds.Tables[0].Rows[0]["PRC_CDE"].ToString();
            // The return quantity is negated, for example RTN_QTY 5 becomes -5. This matches the
            // negative sign of the "12" transaction quantities it is consumed against.
            double dQty = -double.Parse(ds.Tables[0].Rows[0]["RTN_QTY"].ToString());
            string sPrc_Unit = ds.Tables[0].Rows[0]["PRC_UNIT"].ToString();
            string sBed_Cde = GetBed(sDt_Seq);
            string sRTN_NOTE = ds.Tables[0].Rows[0]["RTN_NOTE"].ToString();//退药原因
            // The note code on the form is turned into its dictionary name for MedBack1. The raw
            // code goes to InstMedRacnt.
            string sRTN_REASON = inv_share.GetSysDictNm("RTN_REASON", sRTN_NOTE);//退药原因
            //查找医嘱对应的发药记录
            string sSelSql2 = "Select STK_NO,ORD_DOC_CDE,DIV_CDE,RTL_PRC,TABLE_NM,MED_SEQ,DLVY_SEQ,DEPT_CDE,DAYS,FREQ_CDE,MTHD_CDE,ORD_TYPE,GM_FLG,GM_SEQ  " +
                       " From MDI_DLVY_VIEW" +
                       "  Where DLVY_FLG='Y'" +
                       "    And ORD_SEQ=" + Convert.ToInt32(sOrd_Seq) +
                       "   And DT_SEQ=" + SqlTextLiteral(sDt_Seq) +
                       "   And PRC_CDE=" + SqlTextLiteral(sPre_PrcCde) + " Order By DLVY_DT Desc";
            // Dispensed rows for the same registration, order and item come newest first (DLVY_DT
            // descending), so the latest dispenses are returned against first.
            DataSet ds2 = Share.dbAccess.ExecuteDataset(CommandType.Text, sSelSql2, "MDI_DLVY_VIEW");
            if (ds2.Tables[0].Rows.Count == 0)
            {
                sMess = " 该药品没有发药记录，请核对是否操作过【取消发药】！";
                return -1;
            }
            //增加库存主表库存
            if (Omd_Class.UpdStk_Qty(sStk_No, sPre_PrcCde, "", dQty, 0, "", "", "IN") == -1)
            {
                // The main stock row is raised once for the whole return quantity before any
                // per-batch work.
                sMess = " 增加库存主表库存失败！";
                return -1;
            }
            string sTable_Nm = "";
            // dPrc_Qty is the negative quantity not yet matched to a batch. Both loops stop once
            // it reaches 0.
            double dPrc_Qty = dQty; //发药记录数量
            for (int i = 0; i < ds2.Tables[0].Rows.Count; i++)
            {
                if (dPrc_Qty == 0)
                {
                    break;
                }
                string sDoc_Cde = ds2.Tables[0].Rows[i]["ORD_DOC_CDE"].ToString();
                string sMed_Seq = ds2.Tables[0].Rows[i]["MED_SEQ"].ToString();
                string sDiv_Cde = ds2.Tables[0].Rows[i]["DIV_CDE"].ToString();
                double dPrc = double.Parse(ds2.Tables[0].Rows[i]["RTL_PRC"].ToString());
                // sTable_Nm keeps the TABLE_NM of the last row visited. The history lookup below
                // builds its table name from it.
                sTable_Nm = ds2.Tables[0].Rows[i]["TABLE_NM"].ToString();
                //参数：频率字典/参数：药房库存
                string sDept_Cde = ds2.Tables[0].Rows[0]["DEPT_CDE"].ToString();
                //参数：门诊西/成药处方/参数：医嘱中医天数
                string days = ds2.Tables[0].Rows[0]["DAYS"].ToString();
                // Department, days, frequency, method, order type and group values come from row 0
                // (the newest dispense) on every pass.
                string freq_cde = ds2.Tables[0].Rows[0]["FREQ_CDE"].ToString();
                string sMthd_Cde = ds2.Tables[0].Rows[0]["MTHD_CDE"].ToString();
                string ord_type = ds2.Tables[0].Rows[0]["ORD_TYPE"].ToString();

                String sGmFlg = ds2.Tables[0].Rows[0]["GM_FLG"].ToString();
                string sGmSeq = ds2.Tables[0].Rows[0]["GM_SEQ"].ToString();
                //根据发药记录进行退药处理
                if (i == 0)
                {
                    //住院计费 冲减消耗 
                    if (MedBack1(sDt_Seq, Convert.ToInt32(sOrd_Seq), sPre_PrcCde, Share.Global.g_DivCde, Share.Global.g_UserId, sBed_Cde, dQty, dPrc, sRTN_REASON, out sMess) == -1)
                    {
                        // MedBack1 and the "04" consumption row run only on the first pass, using
                        // that row's retail price for the full return quantity.
                        sMess = sMess + ",调记帐过程失败！";
                        return -1;
                    }
                    //新增药房消耗 退药的可以扣发药对应的库房及帐册
                    if (Omd_Class.InstMedRacnt(sDt_Seq, sCht_Id, "I", sPre_PrcCde, "1", sDiv_Cde, sDept_Cde, sDoc_Cde, sStk_No, days, dQty, freq_cde, sMthd_Cde, "04", Share.Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Share.Global.GetSysdate().ToString("yyyyMMdd"), sMed_Seq, dPrc, sRTN_NOTE, sOrd_Seq, ord_type, sGmFlg, sGmSeq) == -1)
                    {
                        // The consumption row passes the raw return note code, and the order
                        // sequence in the position where dispensing passed the previous stock
                        // number.
                        sMess = "新增药房消耗失败！";
                        return -1;
                    }
                }
                //根据发药表返回的批号和数量更新库存明细表增加库存
                //调用药品发药表
                string sDlvy_Seq = ds2.Tables[0].Rows[i]["DLVY_SEQ"].ToString();
                // The batches to restock are the "12" rows written when this delivery row was
                // dispensed.
                DataSet dsTxn = GetTxnDtl(sMed_Seq, sDlvy_Seq, "12");
                for (int j = 0; j < dsTxn.Tables[0].Rows.Count; j++)
                {
                    DataRow thisRow = dsTxn.Tables[0].Rows[j];
                    string sBatch_No = thisRow["BATCH_NO"].ToString();
                    double dTxn_Qty = double.Parse(thisRow["TXN_QTY"].ToString());
                    double dOld_Prc = double.Parse(thisRow["OLD_PRC"].ToString());

                    double dIn_Prc = double.Parse(thisRow["IN_PRC"].ToString());
                    if (dTxn_Qty == 0)
                    {
                        continue;
                    }
                    //dTxn_Qty可能给发过来0数量 所以要取绝对值来判断，例如5>0不成立但5>-5成立
                    if (Math.Abs(dTxn_Qty) > Math.Abs(dPrc_Qty))
                    {
                        // When a batch row holds more than what remains, only the remainder is
                        // restocked. For example, remaining -2 and row -4 give |-4| > |-2|, so -2
                        // is used.
                        dTxn_Qty = dPrc_Qty;
                    }
                    //增加库存批次表
                    if (Omd_Class.UpdStk_Qty(sStk_No, sPre_PrcCde, sBatch_No, dTxn_Qty, dIn_Prc, "", "", "IN") == -1)
                    {
                        sMess = " 增加库存明细表库存失败！";
                        return -1;
                    }
                    //增加库存明细表 退药时按库房成本价
                    string txn_id = Convert.ToString(Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                    // The detail row carries the return code as document number, the return
                    // sequence, and "1", with amounts from the original OLD_PRC and IN_PRC.
                    if (Omd_Class.InstTxnDtl(txn_id, sStk_No, "04", sRtn_Code, Share.Global.g_UserId, sPre_PrcCde, sBatch_No, -dTxn_Qty, sPrc_Unit, dOld_Prc, dIn_Prc, -dOld_Prc * dTxn_Qty, -dIn_Prc * dTxn_Qty, "", sRtn_Seq, "1") == -1)
                    {
                        sMess = " 新增出入库明细表失败！";
                        return -1;
                    }
                    // For example, remaining -5 and row -3 leave -5 - (-3) = -2. A later row of -4
                    // is capped to -2, which leaves 0 and ends both loops.
                    dPrc_Qty = dPrc_Qty - dTxn_Qty;
                    if (dPrc_Qty == 0)
                    {
                        break;
                    }
                }
                // Each delivery row visited gets the return sequence, even when none of its
                // batches were used.
                string strSql = "Update " + sTable_Nm + " Set RTN_SEQ =:RTN_SEQ Where MED_SEQ=:MED_SEQ";
                OracleParameter[] arrUpd_Prm = new OracleParameter[]
                {
                    new OracleParameter("RTN_SEQ", sRtn_Seq),
                    new OracleParameter("MED_SEQ", sMed_Seq)
                };
                if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, strSql, arrUpd_Prm) == -1)
                {
                    sMess = " 修改发药表退药序号失败！";
                    return -1;
                }
            }
            //增加的数量没有在上面的发现过的药单里查找
            if (dPrc_Qty != 0)
            {
                //根据发药历史帐册，因为卡片已经清除了对应库存明细
                string sSelSql3 = "Select ORD_DOC_CDE,DIV_CDE,RTL_PRC,MED_SEQ,DLVY_SEQ" +
                         "   From " + sTable_Nm + "_HIST" +
                         " Where DLVY_FLG='Y'" +
                         "    And ORD_SEQ=" + Convert.ToInt32(sOrd_Seq) +
                         "   And DT_SEQ=" + SqlTextLiteral(sDt_Seq) +
                         " Order By DLVY_DT Desc";
                // When quantity remains after the current rows, older dispenses are looked up in
                // the table named by sTable_Nm plus "_HIST", again newest first. These rows only
                // supply batches; the fee and consumption steps were already done once.
                DataSet ds3 = Share.dbAccess.ExecuteDataset(CommandType.Text, sSelSql3, sTable_Nm);
                for (int i = 0; i < ds3.Tables[0].Rows.Count; i++)
                {
                    if (dPrc_Qty == 0)
                    {
                        break;
                    }
                    string sDoc_Cde = ds3.Tables[0].Rows[i]["ORD_DOC_CDE"].ToString();
                    string sMed_Seq = ds3.Tables[0].Rows[i]["MED_SEQ"].ToString();
                    string sDiv_Cde = ds3.Tables[0].Rows[i]["DIV_CDE"].ToString();
                    double dPrc = double.Parse(ds3.Tables[0].Rows[i]["RTL_PRC"].ToString());
                    //根据发药记录进行退药处理
                    //根据发药表返回的批号和数量更新库存明细表增加库存
                    //调用发药明细表
                    string sDlvy_Seq = ds3.Tables[0].Rows[i]["DLVY_SEQ"].ToString();
                    DataSet dsTxn = GetTxnDtl(sMed_Seq, sDlvy_Seq, "12");
                    for (int j = 0; j < dsTxn.Tables[0].Rows.Count; j++)
                    {
                        DataRow thisRow = dsTxn.Tables[0].Rows[j];
                        string sBatch_No = thisRow["BATCH_NO"].ToString();
                        double dTxn_Qty = double.Parse(thisRow["TXN_QTY"].ToString());
                        // The old price here comes from GetPrc at the time of the return, not from
                        // the stored OLD_PRC column.
                        double dOld_Prc = GetPrc(sPre_PrcCde, "0");
                        double dIn_Prc = double.Parse(thisRow["IN_PRC"].ToString());
                        if (dTxn_Qty == 0)
                        {
                            continue;
                        }
                        if (Math.Abs(dTxn_Qty) > Math.Abs(dPrc_Qty))
                        {
                            dTxn_Qty = dPrc_Qty;
                        }
                        //增加库存批次表
                        if (Omd_Class.UpdStk_Qty(sStk_No, sPre_PrcCde, sBatch_No, dTxn_Qty, dIn_Prc, "", "", "IN") == -1)
                        {
                            sMess = " 增加库存明细表库存失败！";
                            return -1;
                        }
                        //增加库存明细表
                        string txn_id = Convert.ToString(Share.Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                        if (Omd_Class.InstTxnDtl(txn_id, sStk_No, "04", sRtn_Code, Share.Global.g_UserId, sPre_PrcCde, sBatch_No, -dTxn_Qty, sPrc_Unit, dOld_Prc, dIn_Prc, -dOld_Prc * dTxn_Qty, -dIn_Prc * dTxn_Qty, "", sRtn_Seq, "1") == -1)
                        {
                            sMess = " 新增出入库明细表失败！";
                            return -1;
                        }
                        dPrc_Qty = dPrc_Qty - dTxn_Qty;
                        if (dPrc_Qty == 0)
                        {
                            break;
                        }
                    }

                    // The return sequence is stamped on the history row that was visited.
                    string strSql = "Update " + sTable_Nm + "_HIST Set RTN_SEQ =:RTN_SEQ Where MED_SEQ=:MED_SEQ";
                    OracleParameter[] arrUpd_Prm = new OracleParameter[]
                    {
                        new OracleParameter("RTN_SEQ", sRtn_Seq),
                        new OracleParameter("MED_SEQ", sMed_Seq)
                    };
                    if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, strSql, arrUpd_Prm) == -1)
                    {
                        sMess = " 修改发药表退药序号失败！";
                        return -1;
                    }
                }
            }
            //修改退药单      
            string strSql3 = "Update IPN_MED_RTN Set RTN_FLG = 'Y', CONF_STAF_CDE = :CONF_STAF_CDE" +
                            ", CONF_DT = Sysdate, RTN_SEQ=:RTN_SEQ Where RTN_CODE=:RTN_CODE";
            // This marks the form returned, with the confirming user, the database time and the
            // return sequence. It runs even if some quantity was left unmatched after both
            // searches.
            OracleParameter[] arrRtn_Prm = new OracleParameter[]
            {
                new OracleParameter("CONF_STAF_CDE", Share.Global.g_UserId),
                new OracleParameter("RTN_SEQ", sRtn_Seq),
                new OracleParameter("RTN_CODE", sRtn_Code)
            };
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, strSql3, arrRtn_Prm) == -1)
            {
                sMess = " 修改退药标志、人员、时间失败！";
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 生成Oracle字符串字面量
        /// </summary>
        private static string SqlTextLiteral(string sValue)
        {
            // Wraps the result of EscapeSqlLiteral in single quotes. The hand-built queries in
            // this file use it to splice string values such as method code, Med_Seq and RTN_CODE.
            return "'" + EscapeSqlLiteral(sValue) + "'";
        }
    }
}
