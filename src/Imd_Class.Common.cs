/*
 * Reverses a confirmed inpatient medication return and holds the shared Oracle query, update,
 * stored-procedure and grid-column helpers that this and other code use. Cnl_Med_Return looks up
 * the return record and restocks its quantity, first as a total and then per batch from the
 * recorded inventory transactions. For the first batch with a quantity it also bills and writes a
 * consumption row, then it writes negative transaction details, clears the return flag and adjusts
 * the order's returnable quantity. Queries go through QueryDataset on the shared Global.conn, and
 * updates go through dbAccess. Most methods return 0 on success and -1 on failure, with any
 * message passed out through an out string.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Oracle.DataAccess.Client;
using Share;

namespace Omd_Class
{
    public partial class Imd_Class
    {
        /// <summary>
        /// Walks one return record through every reversal step in a fixed order and stops at the
        /// first step that reports -1, returning -1 with a message in sMess. Steps already done are
        /// not undone inside this method. sRtn_Code must match an existing IPN_MED_RTN row, because
        /// the code reads Rows[0] without checking the row count.
        /// </summary>
        public static int Cnl_Med_Return(string sStk_No, string sRtn_Code, out string sMess)
        {
            sMess = "";

            // RTN_SEQ is read here, before the final update blanks it, because the
            // transaction-detail lookup and the rows written below are keyed by it. ORD_TYPE comes
            // from a correlated subquery on OPD_DRUG matched on ORD_SEQ, PS_SEQ and REG_SEQ.
            string strSql1 = "Select ORD_DOC_CDE,BED_CDE,RTN_CODE,RTN_SEQ,CHT_ID,PS_SEQ,STK_NO,RTN_FLG,REG_SEQ DT_SEQ,PS_SEQ,PRC_CDE,RTN_QTY,PRC_UNIT, "
                        + " FREQ_CDE, MTHD_CDE, DEPT_CDE, ORD_DOC_CDE,RTN_NOTE, "
                        + " (select ORDER_TYPE from OPD_DRUG where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.REG_SEQ) ORD_TYPE "
                        + " From IPN_MED_RTN a Where RTN_CODE=:RTN_CODE";
            DataSet ds = QueryDataset(strSql1, "IPN_MED_RTN",
                new OracleParameter("RTN_CODE", (object)sRtn_Code ?? DBNull.Value));

            // A record whose RTN_FLG is already 'N' is refused. The final update sets the flag
            // back to 'N', so running the method twice on the same code fails the second time
            // here.
            string sRtn_FLG = ds.Tables[0].Rows[0]["RTN_FLG"].ToString();
            if (sRtn_FLG == "N")
            {
                sMess = " 该医嘱还未退药！";
                return -1;
            }

            string sCht_ID = ds.Tables[0].Rows[0]["CHT_ID"].ToString();
            string sDt_Seq = ds.Tables[0].Rows[0]["DT_SEQ"].ToString();
            string sPs_Seq = ds.Tables[0].Rows[0]["PS_SEQ"].ToString();
            string sPrc_Cde = ds.Tables[0].Rows[0]["PRC_CDE"].ToString();
            // RTN_QTY is the total returned quantity. Double.Parse throws if the column is null,
            // because a null converts to an empty string.
            Double dRtn_Qty = Double.Parse(ds.Tables[0].Rows[0]["RTN_QTY"].ToString());
            string sRtn_Seq = ds.Tables[0].Rows[0]["RTN_SEQ"].ToString();
            string sPrc_Unit = ds.Tables[0].Rows[0]["PRC_UNIT"].ToString();
            // The bed code is passed to MedBack1 below.
            string sBed = GetBed(sDt_Seq);
            string sRtn_Note = ds.Tables[0].Rows[0]["RTN_NOTE"].ToString();
            // Adjusts the stock-level quantity for the whole return, with an empty batch number
            // and a price of 0. The per-batch quantities are applied separately inside the loop.
            if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, "", dRtn_Qty, 0, "", "", "IN") == -1)
            {
                sMess = " 减少库存主表库存失败！";
                return -1;
            }
            // The order is looked up by DT_SEQ with the return's PS_SEQ used as ORD_SEQ. A null
            // here means the query threw, because GetMdi_Order catches every exception and returns
            // null. An empty result is not null and would fail on Rows[0].
            DataSet dsMdi_Order = GetMdi_Order(sDt_Seq, sPs_Seq);
            if (dsMdi_Order == null)
            {
                sMess = " 查询医嘱失败！";
                return -1;
            }
            string sOrd_Doc = dsMdi_Order.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
            string sDivCde = dsMdi_Order.Tables[0].Rows[0]["DIV_CDE"].ToString();
            dsMdi_Order.Dispose();
            // Fetches the inventory transactions of type "04" recorded under this return code and
            // sequence. Each row is one batch, with its quantity and its retail (OLD_PRC) and
            // purchase (IN_PRC) prices.
            DataSet dsBatch = GetTxnDtl(sRtn_Code, sRtn_Seq, "04");
            bool bFee = false;//记帐和消耗只在第一个有数量的批号上做一次
            for (int i = 0; i < dsBatch.Tables[0].Rows.Count; i++)
            {
                DataRow dr = dsBatch.Tables[0].Rows[i];
                string sBatchNo = dr["BATCH_NO"].ToString();
                double dTxnQty = Double.Parse(dr["TXN_QTY"].ToString());
                double dOldPrc = Double.Parse(dr["OLD_PRC"].ToString());
                double dInPrc = Double.Parse(dr["IN_PRC"].ToString());
                // Zero-quantity batches are skipped completely, so they get no stock change, no
                // billing and no detail row.
                if (dTxnQty == 0)
                    continue;
                // Restocks this batch using its own quantity and purchase price.
                if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, sBatchNo, dTxnQty, dInPrc, "", "", "IN") == -1)
                {
                    sMess = " 减少库存明细表库存失败！";
                    return -1;
                }
                if (!bFee)
                {
                    bFee = true;
                    string sDeptCde = ds.Tables[0].Rows[0]["DEPT_CDE"].ToString();
                    string sOrd_Stf = ds.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
                    string sFreqCde = ds.Tables[0].Rows[0]["FREQ_CDE"].ToString();
                    string sMthdCde = ds.Tables[0].Rows[0]["MTHD_CDE"].ToString();
                    string sOrderType = ds.Tables[0].Rows[0]["ORD_TYPE"].ToString();
                    // Billing uses the total dRtn_Qty, not this batch's quantity, priced at the
                    // retail price of the first non-zero batch. For example, a return of 5 split
                    // into batches of 3 and 2 is billed once, as 5 at the first batch's OLD_PRC.
                    // On failure, MedBack1's own message is kept and a suffix is added to it.
                    if (MedBack1(sDt_Seq, Convert.ToInt32(sPs_Seq), sPrc_Cde, Global.g_DivCde,
                        Global.g_UserId, sBed, dRtn_Qty, dOldPrc, "", out sMess) == -1)
                    {
                        sMess += ",调记帐过程失败！";
                        return -1;
                    }

                    // Writes one consumption record of type "13" for the total return quantity,
                    // again at the first batch's retail price. The datetime and date strings come
                    // from two separate Global.GetSysdate calls.
                    if (Omd_Class.InstMedRacnt(sDt_Seq, sCht_ID, "I", sPrc_Cde, "1",
                                        Omd_Class.GetOrdDiv(sDt_Seq, sPs_Seq), sDeptCde, sOrd_Stf, sStk_No, "", dRtn_Qty, sFreqCde, sMthdCde,
                                        "13", Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Global.GetSysdate().ToString("yyyyMMdd"), sRtn_Seq, dOldPrc, sRtn_Note, sPs_Seq, sOrderType, "", "") == -1)
                    {
                        sMess = "新增药房消耗失败！";
                        return -1;
                    }
                }
                // Each detail row gets a new TXN_ID from Global.GetMaxId.
                string sTxnId = Convert.ToString(Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));
                // Records a type "13" detail row that mirrors the batch with negated figures. For
                // example, TXN_QTY 5, OLD_PRC 2.4 and IN_PRC 2 give quantity -5, retail sum -12
                // and purchase sum -10.
                if (Omd_Class.InstTxnDtl(sTxnId, sStk_No, "13", sRtn_Code, Global.g_UserId, sPrc_Cde, sBatchNo,
                                  -dTxnQty, sPrc_Unit, dOldPrc, dInPrc, -dOldPrc * dTxnQty, -dInPrc * dTxnQty, "", sRtn_Seq, "1") == -1)
                {
                    sMess = " 新增出入库明细表失败！";
                    return -1;
                }
            }

            // Clears the confirmation staff, confirmation time and RTN_SEQ, and sets RTN_FLG to
            // 'N'. This puts the record back in the state the check at the top rejects.
            string strSql = "Update IPN_MED_RTN Set RTN_FLG = 'N', CONF_STAF_CDE = '', CONF_DT = '',RTN_SEQ='' " +
                             "Where RTN_CODE=:RTN_CODE";
            if (dbAccess.ExecuteNonQuery(CommandType.Text, strSql,
                new OracleParameter("RTN_CODE", (object)sRtn_Code ?? DBNull.Value)) == -1)
            {
                sMess = " 修改退药标志、人员、时间失败！";
                return -1;
            }
            // UpdRtnab_Qty's own message is overwritten by a fixed one on failure.
            if (UpdRtnab_Qty(sDt_Seq, sPs_Seq, dRtn_Qty, out sMess) == -1)
            {
                sMess = "修改医嘱可退量失败！";
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Returns the INV_TXN_DTL rows that match all three keys. A null argument is bound as
        /// DBNull, and "= NULL" matches no row, so the result is then an empty table.
        /// </summary>
        public static DataSet GetTxnDtl(string sTxn_No, string sTxn_Seq, string sTxn_Type)
        {
            string sSql = "Select TXN_ID, STK_NO, TXN_TYPE, TXN_NO, TXN_DATE, TXN_TIME, TXN_STAF_CDE, " +
                       "       PRC_CDE, BATCH_NO, TXN_QTY, UNIT, OLD_PRC, NEW_PRC, IN_PRC, RTL_SUM, IN_SUM, " +
                       "       ACC_MN, TXN_SEQ, TXN_LINE " +
                       "  From INV_TXN_DTL " +
                       " Where Txn_No=:TXN_NO And Txn_Seq=:TXN_SEQ And Txn_Type=:TXN_TYPE";
            return QueryDataset(sSql, "INV_TXN_DTL",
                new OracleParameter("TXN_NO", (object)sTxn_No ?? DBNull.Value),
                new OracleParameter("TXN_SEQ", (object)sTxn_Seq ?? DBNull.Value),
                new OracleParameter("TXN_TYPE", (object)sTxn_Type ?? DBNull.Value));
        }

        /// <summary>
        /// Runs a SELECT on the shared connection and fills the result into a new DataSet under the
        /// given table name. That table is always Tables[0], and it has zero rows when nothing
        /// matches. Exceptions from the command or the fill are not caught here.
        /// </summary>
        private static DataSet QueryDataset(string sSql, string sTable, params OracleParameter[] parms)
        {
            DataSet ds = new DataSet();
            using (OracleCommand oraCom = new OracleCommand(sSql, Global.conn))
            {
                // Binds parameters by their names instead of by position, so the order of parms
                // does not have to follow the order of the placeholders in sSql.
                oraCom.BindByName = true;
                oraCom.Parameters.AddRange(parms);
                using (OracleDataAdapter da = new OracleDataAdapter(oraCom))
                {
                    da.Fill(ds, sTable);
                }
            }
            return ds;
        }

        /// <summary>
        /// A table name cannot be a bind variable, so sTable is written into the SQL text directly.
        /// It must name a table or view that has a MED_SEQ column.
        /// </summary>
        public static DataSet GetDlvyDtl(string sMed_Seq, string sTable)
        {
            string sSql = "Select * From " + sTable + " Where Med_Seq =:MED_SEQ";
            return QueryDataset(sSql, sTable,
                new OracleParameter("MED_SEQ", (object)sMed_Seq ?? DBNull.Value));
        }

        /// <summary>
        /// Same query as the overload above, fixed to MDO_UD_SEND.
        /// </summary>
        public static DataSet GetDlvyDtl(string sMed_Seq)
        {
            string sSql = "Select * From MDO_UD_SEND Where Med_Seq =:MED_SEQ";
            return QueryDataset(sSql, "MDO_UD_SEND",
                new OracleParameter("MED_SEQ", (object)sMed_Seq ?? DBNull.Value));
        }

        /// <summary>
        /// Fetches the order row for a DT_SEQ and ORD_SEQ pair. ORD_DT and CHK_DT are returned as
        /// 'yyyy/mm/dd' strings, and the other date columns keep their database type.
        /// </summary>
        public static DataSet GetMdi_Order(string sDt_Seq, string sOrd_Seq)
        {
            try
            {
                string sSql = "Select CHT_ID, DT_SEQ, ORD_SEQ, DEPT_CDE, BED_CDE, ORD_DOC_CDE, DIV_CDE, BATCH_NO, " +
                              "       PRC_CDE, DOSAGE, PRES_UNIT, PRC_QTY, PRC_UNIT, MTHD_CDE, FREQ_CDE, FIR_DAY_QTY, " +
                              "       DAY_QTY, DLVY_UNIT, PIVA_FLG, ORD_TYPE, to_char(ORD_DT,'yyyy/mm/dd') ORD_DT, STRT_DT, END_DT, DC_FLG, DC_DT, " +
                              "       GM_FLG, GM_SEQ, RTN_FLG, SELF_FLG, SKIN_TEST, STK_NO, NEXT_EXEC_DT, INTV_DAY, CHK_NUR_CDE, " +
                              "       to_char(CHK_DT,'yyyy/mm/dd') CHK_DT, CHK_DC_NUR_CDE, CHK_DC_DT, DLVY_TIMES, BACH_DT, DLVY_QTY, AUDT_FLG, LEFT_QTY, DAYS " +
                              "  From MDI_ORDER Where DT_SEQ=:DT_SEQ" +
                              "   And ORD_SEQ=:ORD_SEQ";
                return QueryDataset(sSql, "MDI_ORDER",
                    new OracleParameter("DT_SEQ", (object)sDt_Seq ?? DBNull.Value),
                    new OracleParameter("ORD_SEQ", (object)sOrd_Seq ?? DBNull.Value));
            }
            catch
            {
                // Any failure, including a connection or SQL error, becomes null, and the
                // exception is dropped. Callers must check for null separately from an empty
                // table.
                return null;
            }
        }

        /// <summary>
        /// Builds a new parameter pair for each call, so each discontinue statement gets its own
        /// parameter objects. The order, ORD_SEQ then DT_SEQ, matches the placeholder order in
        /// every statement that uses it.
        /// </summary>
        private static OracleParameter[] DcParams(string sOrd_Seq, string sDt_Seq)
        {
            return new OracleParameter[]
            {
                new OracleParameter("ORD_SEQ", (object)sOrd_Seq ?? DBNull.Value),
                new OracleParameter("DT_SEQ", (object)sDt_Seq ?? DBNull.Value)
            };
        }

        /// <summary>
        /// Marks an order as discontinued, with the flag set to 'Y' and the time set to the
        /// database Sysdate. In the four delivery tables it marks only rows still undelivered
        /// (DLVY_FLG='N'), and already delivered rows are left unchanged.
        /// </summary>
        public static int DiscontinueOrder(string sDt_Seq, string sOrd_Seq)
        {
            string sMdi_Order_Sql = "Update MDI_ORDER Set Dc_Flg='Y', Dc_Dt=Sysdate Where ORD_SEQ=:ORD_SEQ And DT_SEQ=:DT_SEQ";
            string sMdi_Dlvy_Sql = "Update MDI_DLVY Set Dc_Flg='Y', Dc_Dt=Sysdate Where DLVY_FLG='N' And ORD_SEQ=:ORD_SEQ And DT_SEQ=:DT_SEQ";
            string sMdi_Dlvy_His_Sql = "Update MDI_DLVY_HIST Set Dc_Flg='Y', Dc_Dt=Sysdate Where DLVY_FLG='N' And ORD_SEQ=:ORD_SEQ And DT_SEQ=:DT_SEQ";
            string sMdi_Piva_Dlvy_Sql = "Update MDI_PIVA_DLVY Set Dc_Flg='Y', Dc_Dt=Sysdate Where DLVY_FLG='N' And ORD_SEQ=:ORD_SEQ And DT_SEQ=:DT_SEQ";
            string sMdi_Piva_Dlvy_His_Sql = "Update MDI_PIVA_DLVY_HIST Set Dc_Flg='Y', Dc_Dt=Sysdate Where DLVY_FLG='N' And ORD_SEQ=:ORD_SEQ And DT_SEQ=:DT_SEQ";
            // The || short-circuits, so the first failing update stops the chain and the updates
            // before it stay applied. An update that matches no rows is not a failure, unless
            // dbAccess reports it as -1.
            if (dbAccess.ExecuteNonQuery(CommandType.Text, sMdi_Order_Sql, DcParams(sOrd_Seq, sDt_Seq)) == -1 ||
                dbAccess.ExecuteNonQuery(CommandType.Text, sMdi_Dlvy_Sql, DcParams(sOrd_Seq, sDt_Seq)) == -1 ||
                dbAccess.ExecuteNonQuery(CommandType.Text, sMdi_Dlvy_His_Sql, DcParams(sOrd_Seq, sDt_Seq)) == -1 ||
                dbAccess.ExecuteNonQuery(CommandType.Text, sMdi_Piva_Dlvy_Sql, DcParams(sOrd_Seq, sDt_Seq)) == -1 ||
                dbAccess.ExecuteNonQuery(CommandType.Text, sMdi_Piva_Dlvy_His_Sql, DcParams(sOrd_Seq, sDt_Seq)) == -1)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Sets OPD_PRESC.OPD_STATUS for one prescription. sDt_Seq is bound to REG_SEQ, and the
        /// parameters are added in the same order as their placeholders.
        /// </summary>
        public static int UpdPrescStatus(string sDt_Seq, string sPs_Seq, string sOrd_Seq, string sStatus)
        {
            // The status and both keys are bound, so a null sStatus writes a database NULL.
            string sSql = "Update OPD_PRESC set OPD_STATUS=:OPD_STATUS where PS_SEQ=:PS_SEQ and REG_SEQ=:REG_SEQ";
            if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql,
                new OracleParameter("OPD_STATUS", (object)sStatus ?? DBNull.Value),
                new OracleParameter("PS_SEQ", (object)sPs_Seq ?? DBNull.Value),
                new OracleParameter("REG_SEQ", (object)sDt_Seq ?? DBNull.Value)) == -1)
                return -1;
            return 0;
        }

        /// <summary>
        /// Reads the GM_FLG stock flag for a drug in a store. If no INV_STK_QTY row exists it
        /// returns "N", and if several exist it takes the first one returned.
        /// </summary>
        public static string GetGm_Flg(string sPrc_Cde, string sStk_No)
        {
            string sSql = "select GM_FLG from INV_STK_QTY where PRC_CDE=:PRC_CDE and STK_NO=:STK_NO";
            DataSet ds = QueryDataset(sSql, "INV_STK_QTY",
                new OracleParameter("PRC_CDE", (object)sPrc_Cde ?? DBNull.Value),
                new OracleParameter("STK_NO", (object)sStk_No ?? DBNull.Value));
            // A row with a null GM_FLG gives an empty string, not "N".
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["GM_FLG"].ToString();
            }
            return "N";
        }
        /// <summary>
        /// Same lookup as GetGm_Flg, for CQ_FLG, with the same "N" default when no stock row
        /// exists.
        /// </summary>
        public static string GetCQ_Flg(string sPrc_Cde, string sStk_No)
        {
            string sSql = "select CQ_FLG from INV_STK_QTY where PRC_CDE=:PRC_CDE and STK_NO=:STK_NO";
            DataSet ds = QueryDataset(sSql, "INV_STK_QTY",
                new OracleParameter("PRC_CDE", (object)sPrc_Cde ?? DBNull.Value),
                new OracleParameter("STK_NO", (object)sStk_No ?? DBNull.Value));
            if (ds.Tables[0].Rows.Count > 0)
            {
                return ds.Tables[0].Rows[0]["CQ_FLG"].ToString();
            }
            return "N";
        }

        /// <summary>
        /// 判断是否第一单观摩
        /// </summary>
        public static bool IsFirstGmOrder(string sDt_Seq, string sPs_Seq, string sGm_Seq)
        {
            // An aggregate without GROUP BY always returns exactly one row. When no flagged order
            // matches, ord_seq is null and converts to an empty string, so the comparison below
            // fails for any non-empty sPs_Seq.
            string sSql = "select min(ord_seq) ord_seq from mdi_order where dt_seq=:DT_SEQ and gm_seq=:GM_SEQ and gm_flg='Y'";
            DataSet ds = QueryDataset(sSql, "d",
                new OracleParameter("DT_SEQ", (object)sDt_Seq ?? DBNull.Value),
                new OracleParameter("GM_SEQ", (object)sGm_Seq ?? DBNull.Value));
            if (ds.Tables[0].Rows.Count > 0)
            {
                // The comparison is between strings, so the number must be formatted the same way
                // on both sides for a match.
                if (ds.Tables[0].Rows[0]["ord_seq"].ToString() == sPs_Seq)
                {
                    ds.Dispose();
                    return true;
                }
            }
            ds.Dispose();
            return false;
        }

        #region DataGridView公用部分
        /// <summary>
        /// Short form that forwards to the full overload, with no combo binding, left-middle
        /// alignment and automatic sorting.
        /// </summary>
        public static void SetDgvColumn(DataGridView dgv, string sName, string sDataPropertyName, string sHeaderText, Int32 iWidth, Int32 Col_Index, string sType, bool bReadOnly)
        {
            SetDgvColumn(dgv, sName, sDataPropertyName, sHeaderText, iWidth, Col_Index, sType, bReadOnly, "", "", null, DataGridViewContentAlignment.MiddleLeft, DataGridViewColumnSortMode.Automatic);
        }

        /// <summary>
        /// Same as the full overload below but leaves SortMode at the column type's default. The
        /// alignment argument is applied only to text columns.
        /// </summary>
        public static void SetDgvColumn(DataGridView dgv, string sName, string sDataPropertyName, string sHeaderText, Int32 iWidth, Int32 Col_Index, string sType, bool bReadOnly, string sDisply, string sValue, DataTable dt, DataGridViewContentAlignment dgvCa)
        {
            // sType picks the column kind: "0" text, "1" check box, "2" combo box. Any other value
            // adds nothing to the grid.
            if (sType == "0")
            {
                DataGridViewTextBoxColumn sCol = new DataGridViewTextBoxColumn();
                sCol.Name = sName;
                sCol.DataPropertyName = sDataPropertyName;
                sCol.HeaderText = sHeaderText;
                sCol.Width = iWidth;
                sCol.DisplayIndex = Col_Index;
                sCol.ReadOnly = bReadOnly;
                sCol.DefaultCellStyle.Alignment = dgvCa;
                dgv.Columns.Add(sCol);
                // Columns[Col_Index] is the column just added only when columns are added in
                // Col_Index order (0, 1, 2...). Otherwise this line sets the DataPropertyName of a
                // different, existing column.
                dgv.Columns[Col_Index].DataPropertyName = sCol.DataPropertyName;
            }
            else if (sType == "1")
            {
                DataGridViewCheckBoxColumn sCol = new DataGridViewCheckBoxColumn();
                sCol.Name = sName;
                sCol.DataPropertyName = sDataPropertyName;
                sCol.HeaderText = sHeaderText;
                sCol.Width = iWidth;
                // The check box reads and writes "Y" and "N" strings instead of booleans. An
                // indeterminate value also maps to "N".
                sCol.FalseValue = "N";
                sCol.IndeterminateValue = "N";
                sCol.TrueValue = "Y";
                sCol.DisplayIndex = Col_Index;
                sCol.ReadOnly = bReadOnly;
                
                dgv.Columns.Add(sCol);
                dgv.Columns[Col_Index].DataPropertyName = sCol.DataPropertyName;
            }
            else if (sType == "2")
            {
                DataGridViewComboBoxColumn sCol = new DataGridViewComboBoxColumn();
                sCol.Name = sName;
                sCol.DataPropertyName = sDataPropertyName;
                sCol.HeaderText = sHeaderText;
                sCol.Width = iWidth;
                sCol.DisplayMember = sDisply;
                sCol.ValueMember = sValue;
                sCol.DataSource = dt;
                sCol.DisplayIndex = Col_Index;
                sCol.ReadOnly = bReadOnly;
                dgv.Columns.Add(sCol);
                dgv.Columns[Col_Index].DataPropertyName = sCol.DataPropertyName;
            }
        }

        /// <summary>
        /// Adds one bound column to dgv with the given name, header, width, display position and
        /// read-only state, applying both alignment and sort mode. For a combo box, dt supplies the
        /// items, with sDisply as the shown column and sValue as the stored column.
        /// </summary>
        public static void SetDgvColumn(DataGridView dgv, 
            string sName, 
            string sDataPropertyName, 
            string sHeaderText,
            Int32 iWidth,
            Int32 Col_Index,
            string sType,
            bool bReadOnly,
            string sDisply,
            string sValue,
            DataTable dt,
            DataGridViewContentAlignment dgvCa,
            DataGridViewColumnSortMode dgvScm)
        {
            if (sType == "0")
            {
                DataGridViewTextBoxColumn sCol = new DataGridViewTextBoxColumn();
                sCol.Name = sName;
                sCol.DataPropertyName = sDataPropertyName;
                sCol.HeaderText = sHeaderText;
                sCol.Width = iWidth;
                sCol.DisplayIndex = Col_Index;
                sCol.ReadOnly = bReadOnly;
                sCol.DefaultCellStyle.Alignment = dgvCa;
                sCol.SortMode = dgvScm;
                dgv.Columns.Add(sCol);
                dgv.Columns[Col_Index].DataPropertyName = sCol.DataPropertyName;
            }
            else if (sType == "1")
            {
                DataGridViewCheckBoxColumn sCol = new DataGridViewCheckBoxColumn();
                sCol.Name = sName;
                sCol.DataPropertyName = sDataPropertyName;
                sCol.HeaderText = sHeaderText;
                sCol.Width = iWidth;
                sCol.FalseValue = "N";
                sCol.IndeterminateValue = "N";
                sCol.TrueValue = "Y";
                sCol.DisplayIndex = Col_Index;
                sCol.ReadOnly = bReadOnly;
                sCol.SortMode = dgvScm;
                dgv.Columns.Add(sCol);
                dgv.Columns[Col_Index].DataPropertyName = sCol.DataPropertyName;
            }
            else if (sType == "2")
            {
                DataGridViewComboBoxColumn sCol = new DataGridViewComboBoxColumn();
                sCol.Name = sName;
                sCol.DataPropertyName = sDataPropertyName;
                sCol.HeaderText = sHeaderText;
                sCol.Width = iWidth;
                sCol.DisplayMember = sDisply;
                sCol.ValueMember = sValue;
                sCol.DataSource = dt;
                sCol.DisplayIndex = Col_Index;
                sCol.ReadOnly = bReadOnly;
                sCol.SortMode = dgvScm;
                dgv.Columns.Add(sCol);
                dgv.Columns[Col_Index].DataPropertyName = sCol.DataPropertyName;
            }
        } 
        #endregion

        #region 计费数据处理

        /// <summary>
        /// Calls the stored procedure sprf.InFeeList to post a fee list. It returns 0 only when the
        /// procedure's output is exactly "0", and otherwise returns -1 with the output or exception
        /// text in sOutput.
        /// </summary>
        public static int InFeeList(string sType, string sDt_Seq, int sPs_Seq, string sDiv_Cde, string sStaf_Cde, string sBed_Cde, double dQty, out string sOutput)
        {
            sOutput = "";
            OracleCommand oraCom = new OracleCommand();
            try
            {
                oraCom.Connection = Global.conn;
                oraCom.CommandText = "sprf.InFeeList";//存储过程的名称
                oraCom.CommandType = CommandType.StoredProcedure;//类型是存储过程
                //参数1
                OracleParameter oraRetval = new OracleParameter("P_Type", OracleDbType.Varchar2, 20);
                oraRetval.Value = sType;
                oraRetval.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(oraRetval);
                //参数2
                OracleParameter DtSeq = new OracleParameter("P_DateSeq", OracleDbType.Varchar2, 20);
                DtSeq.Value = sDt_Seq;
                DtSeq.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(DtSeq);
                //参数3
                OracleParameter P_Ps_Seq = new OracleParameter("P_Ps_Seq", OracleDbType.Int32, 12);
                P_Ps_Seq.Value = sPs_Seq;
                P_Ps_Seq.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Ps_Seq);
                //参数4
                OracleParameter P_Acnt_Div = new OracleParameter("P_Acnt_Div", OracleDbType.Varchar2, 20);
                P_Acnt_Div.Value = sDiv_Cde;
                P_Acnt_Div.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Acnt_Div);
                //参数5
                OracleParameter P_Staf_Cde = new OracleParameter("P_Staf_Cde", OracleDbType.Varchar2, 20);
                P_Staf_Cde.Value = sStaf_Cde;
                P_Staf_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Staf_Cde);
                //参数6
                OracleParameter P_Bed_Cde = new OracleParameter("P_Bed_Cde", OracleDbType.Varchar2, 20);
                P_Bed_Cde.Value = sBed_Cde;
                P_Bed_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Bed_Cde);
                //参数7
                OracleParameter P_Qty = new OracleParameter("P_Qty", OracleDbType.Double, 12);
                P_Qty.Value = dQty;
                P_Qty.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Qty);
                //返回过程结果
                OracleParameter pkey = new OracleParameter("P_OutPut", OracleDbType.Varchar2, 100);
                pkey.Direction = ParameterDirection.Output;
                oraCom.Parameters.Add(pkey);
                // The procedure runs on the shared Global.conn, which must already be open.
                oraCom.ExecuteNonQuery();//运行  
                sOutput = pkey.Value.ToString();
                if (sOutput == "0")
                    return 0;
                else
                    return -1;
            }
            catch (Exception ex)
            {
                // The exception message is appended to whatever sOutput holds, which is empty
                // unless the procedure had already returned a value.
                sOutput += ex.Message;
                return -1;
            }
            finally
            {
                // Runs on success, failure and exception alike, so the command is always disposed
                // after the call.
                oraCom.Dispose();
            }
        }

        /// <summary>
        /// Calls the stored procedure SaveFeeByMed. Unlike InFeeList, success here means an empty
        /// output string, and any other text is treated as an error message.
        /// </summary>
        public static int SaveFeeByMed(string Flg, string iSource, string iReg_Seq, string iPs_Seq, string iItem_Cde, double iQty, string iDiv_Cde, string iStaf_Cde, out string OutPut)
        {
            OutPut = "";
            OracleCommand oraCom = new OracleCommand();
            try
            {
                oraCom.Connection = Global.conn;
                oraCom.CommandText = "SaveFeeByMed";//存储过程的名称
                oraCom.CommandType = CommandType.StoredProcedure;//类型是存储过程
                //参数
                OracleParameter oFlg = new OracleParameter("Flg", OracleDbType.Varchar2, 10);
                oFlg.Value = Flg;
                oFlg.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(oFlg);
                //参数2
                OracleParameter DtSeq = new OracleParameter("iSource", OracleDbType.Varchar2, 10);
                DtSeq.Value = iSource;
                DtSeq.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(DtSeq);
                //参数3
                OracleParameter P_Reg_Seq = new OracleParameter("iReg_Seq", OracleDbType.Varchar2, 50);
                P_Reg_Seq.Value = iReg_Seq;
                P_Reg_Seq.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Reg_Seq);
                //参数4
                OracleParameter P_Acnt_Div = new OracleParameter("iPs_Seq", OracleDbType.Varchar2, 20);
                P_Acnt_Div.Value = iPs_Seq;
                P_Acnt_Div.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Acnt_Div);
                //参数5
                OracleParameter P_Staf_Cde = new OracleParameter("iItem_Cde", OracleDbType.Varchar2, 20);
                P_Staf_Cde.Value = iItem_Cde;
                P_Staf_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Staf_Cde);
                //参数6
                OracleParameter P_Bed_Cde = new OracleParameter("iQty", OracleDbType.Double, 12);
                P_Bed_Cde.Value = iQty;
                P_Bed_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Bed_Cde);
                //参数7
                OracleParameter P_Div_Cde = new OracleParameter("iDiv_Cde", OracleDbType.Varchar2, 12);
                P_Div_Cde.Value = iDiv_Cde;
                P_Div_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Div_Cde);
                //参数8
                OracleParameter P_Staf = new OracleParameter("iStaf_Cde", OracleDbType.Varchar2, 10);
                P_Staf.Value = iStaf_Cde;
                P_Staf.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Staf);
                //返回过程结果
                OracleParameter pkey = new OracleParameter("OutPut", OracleDbType.Varchar2, 100);
                pkey.Direction = ParameterDirection.Output;
                oraCom.Parameters.Add(pkey);
                oraCom.ExecuteNonQuery();//运行  
                OutPut = pkey.Value.ToString();
                // An empty output is success. For example, a procedure that returns any message
                // text makes this method return -1 with that text in OutPut.
                if (OutPut == "")
                    return 0;
                else
                    return -1;
            }
            catch (Exception ex)
            {
                OutPut = OutPut + ex.Message;
                return -1;
            }
            finally
            {
                oraCom.Dispose();
            }
        }

        /// <summary>
        /// Calls sprf.cnlfeelist, the cancelling counterpart of InFeeList, with the same positional
        /// layout and the same "0"-means-success rule.
        /// </summary>
        public static int CnlFeeList(string sType, string sDt_Seq, int sPs_Seq, string sDiv_Cde, string sStaf_Cde, string sBed_Cde, string dQty, out string sOutput)
        {
            sOutput = "";
            OracleCommand oraCom = new OracleCommand();
            try
            {
                oraCom.Connection = Global.conn;
                oraCom.CommandText = "sprf.cnlfeelist";//存储过程的名称
                oraCom.CommandType = CommandType.StoredProcedure;//类型是存储过程
                //参数1
                OracleParameter oraRetval = new OracleParameter("ptype", OracleDbType.Varchar2, 20);
                oraRetval.Value = sType;
                oraRetval.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(oraRetval);
                //参数2
                OracleParameter DtSeq = new OracleParameter("preg_seq", OracleDbType.Varchar2, 20);
                DtSeq.Value = sDt_Seq;
                DtSeq.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(DtSeq);
                //参数3
                OracleParameter P_Ps_Seq = new OracleParameter("pps_seq", OracleDbType.Int32, 12);
                P_Ps_Seq.Value = sPs_Seq;
                P_Ps_Seq.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Ps_Seq);
                //参数4
                OracleParameter P_Acnt_Div = new OracleParameter("pacnt_div", OracleDbType.Varchar2, 20);
                P_Acnt_Div.Value = sDiv_Cde;
                P_Acnt_Div.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Acnt_Div);
                //参数5
                OracleParameter P_Staf_Cde = new OracleParameter("pstaf_cde", OracleDbType.Varchar2, 20);
                P_Staf_Cde.Value = sStaf_Cde;
                P_Staf_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Staf_Cde);
                //参数6
                OracleParameter P_Bed_Cde = new OracleParameter("pbed_cde", OracleDbType.Varchar2, 20);
                P_Bed_Cde.Value = sBed_Cde;
                P_Bed_Cde.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Bed_Cde);
                //参数7
                OracleParameter P_Qty = new OracleParameter("pqty", OracleDbType.Varchar2, 20);
                P_Qty.Value = dQty;
                P_Qty.Direction = ParameterDirection.Input;
                oraCom.Parameters.Add(P_Qty);
                //返回过程结果
                OracleParameter pkey = new OracleParameter("p_output", OracleDbType.Varchar2, 100);
                pkey.Direction = ParameterDirection.Output;
                oraCom.Parameters.Add(pkey);
                oraCom.ExecuteNonQuery();//运行  
                sOutput = pkey.Value.ToString();
                // Any output other than exactly "0", including an error text from the procedure,
                // returns -1. That text is left in sOutput.
                if (sOutput == "0")
                    return 0;
                else
                    return -1;
            }
            catch (Exception ex)
            {
                sOutput += ex.Message;
                return -1;
            }
            finally
            {
                oraCom.Dispose();
            }
        }
        #endregion
    }
}
