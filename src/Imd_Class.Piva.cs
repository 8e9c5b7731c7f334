/*
 * Builds and prints pharmacy infusion documents and writes related state to an Oracle database.
 * Imd_Prn_Piva_List and Imd_Prn_Sum each query rows by a sequence value and copy them into an
 * in-memory DataTable shaped for a report class. They then either preview that report in a dialog
 * or send it to the default printer, returning 0 or -1 with the error text in sMess. PrintLabel
 * takes the detail rows of one order, splits large doses across several pages and draws each page
 * directly onto a PosPrinter. InsertAudt and UpdatePrn_Time run parameterized writes, and IsSsyy
 * compares an order's opr_med value against a code looked up by GetSsyyCde.
 */
using System;
using System.Data;
using System.Drawing;
using Oracle.DataAccess.Client;
using Share;

namespace Omd_Class
{
    public partial class Imd_Class
    {
        /// <summary>
        /// 打印静配
        /// </summary>
        /// <returns></returns>
        public static int Imd_Prn_Piva_List(string sPrn_Seq, string sBack_Tm, bool bShowD, int iCopys, out string sMess)
        {
            // Builds the delivery list for one bill number (sPrn_Seq is matched against BILL_NO)
            // and prints or previews it. sBack_Tm is an "HH:mm" cutoff compared as text, and
            // bShowD chooses preview over printing. iCopys is the number of print passes, so zero
            // or less prints nothing. Returns 0 on success, or -1 with the exception text in
            // sMess.
            sMess = "";

            try
            {
                // The column names and types must match what the MDI_PIVA_BILL report reads.
                // Column "1" holds the quantity of a group's first row and "2" the quantity of an
                // ungrouped row. "3" is 1 on each numbered row, and "4" holds the quantity for
                // either kind. Continuation rows of a group leave "4" unset.
                DataTable dtPrn = new DataTable("MDI_PIVA_DLVY");
                dtPrn.Columns.Clear();
                dtPrn.Columns.Add(new DataColumn("LINE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("DEPT_CDE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("BATCH_NO", System.Type.GetType("System.Int32")));
                dtPrn.Columns.Add(new DataColumn("DEPT_NM", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("BATCH_NM", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("BACK_FLG", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("CHT_ID", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("PAT_NM", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("AGE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("BED_CDE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("YAOPIN", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("DOSAGE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("DLVY_QTY", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("ORD_DOC_NM", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("DLVY_FLG", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("MED_LBL", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("MTHD_CDE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("FREQ_CDE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("1", System.Type.GetType("System.Int32")));
                dtPrn.Columns.Add(new DataColumn("2", System.Type.GetType("System.Int32")));
                dtPrn.Columns.Add(new DataColumn("3", System.Type.GetType("System.Int32")));
                dtPrn.Columns.Add(new DataColumn("4", System.Type.GetType("System.Double")));

                // Rows are sorted by department, batch, bed, DT_SEQ, BATCH_SEQ and GM_SEQ, so
                // every row of one grouped order is adjacent; the loop below relies on that order
                // to spot continuation rows by comparing each row with the previous one. BATCH_NO
                // -1 yields the label 新医嘱, any other batch yields 第N批. Self-supplied drugs
                // (SELF_FLG 'Y') get a ▲ prefix and a delivery quantity of 0. Oracle renders 0.5
                // as ".5", so the sign(DOSAGE-1) decode prefixes "0" to doses below 1.
                string sSql = "select DT_SEQ,"
                            + "        GM_SEQ,"
                            + "        GM_FLG,"
                            + "        STK_NO,"
                            + "        PRC_CDE,"
                            + "        MTHD_CDE,"
                            + "        FREQ_CDE,"
                            + "        a.CHT_ID,"
                            + "        b.PAT_NM,"
                            + "        to_char(STRT_DT,'yyyymmddhh24:mi') STRT_DT,"
                            + "       (select age(b.BIRT_DT) from dual) AGE,"
                            + "        DEPT_CDE,"
                            + "        (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,"
                            + "        BED_CDE,"
                            + "        BATCH_NO,"
                            + "        BATCH_SEQ,"
                            + "        decode(BATCH_NO,-1,'新医嘱','第'||BATCH_NO||'批') BATCH_NM,"
                            + "        decode(SELF_FLG,'Y','▲','')||(Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,"
                            + "       (select STAFF_NAME from MST_STAF where USR_ID=a.ORD_DOC_CDE) ORD_DOC_NM,"
                            + "        decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE,"
                            + "        decode(SELF_FLG,'Y',0,DLVY_QTY)||DLVY_UNIT DLVY_QTY,"
                            + "        DLVY_QTY QTY,"
                            + "        DLVY_FLG,"
                            + "       MED_LBL,"
                            + "        BACK_FLG"
                            + "   from MDI_DLVY_VIEW a, REG_CHT_PAT b "
                            + "  where BILL_NO='{0}'"
                            + "   and a.CHT_ID=b.CHT_ID"
                            + "  order by DEPT_CDE,BATCH_NO, BED_CDE, DT_SEQ, BATCH_SEQ, GM_SEQ, mdi.GET_GM_FLG(a.STK_NO,a.PRC_CDE) DESC"
                            ;
                // sPrn_Seq passes through EscapeSqlLiteral before it is placed between the quotes
                // of the BILL_NO filter.
                sSql = string.Format(sSql, EscapeSqlLiteral(sPrn_Seq));
                DataSet dsPrn = dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "MDI_PIVA_DLVY");

                // "@" seeds the previous-row keys so the first row never matches them and always
                // starts a new line.
                string sOld_Gm_Seq = "@";
                string sOld_Dept_Cde = "@";
                string sOld_Batch_No = "@";
                string sOld_Dt_Seq = "@";
                string sOld_Batch_Seq = "@";
                // sLine is the running line number within one department and batch, kept as a
                // string and incremented after each numbered row.
                string sLine = "1";
                for (int i = 0; i < dsPrn.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = dsPrn.Tables[0].Rows[i];
                    DataRow dr1 = dtPrn.NewRow();

                    dr1["DEPT_CDE"] = dr["DEPT_CDE"].ToString();
                    dr1["DEPT_NM"] = dr["DEPT_NM"].ToString();
                    dr1["BATCH_NO"] = dr["BATCH_NO"].ToString();
                    dr1["BATCH_NM"] = dr["BATCH_NM"].ToString();
                    dr1["YAOPIN"] = dr["YAOPIN"].ToString();
                    dr1["ORD_DOC_NM"] = dr["ORD_DOC_NM"].ToString();
                    dr1["DOSAGE"] = dr["DOSAGE"].ToString();
                    dr1["DLVY_QTY"] = dr["DLVY_QTY"].ToString();
                    dr1["DLVY_FLG"] = dr["DLVY_FLG"].ToString();
                    dr1["MED_LBL"] = dr["MED_LBL"].ToString();
                    // A new order (BATCH_NO -1) that starts today with a start time earlier than
                    // sBack_Tm is marked for return. STRT_DT has the form "yyyymmddHH:mi", so
                    // characters 0–7 are the date and 8–12 the "HH:mm" time. The times compare as
                    // text, e.g. "09:30".CompareTo("10:00") < 0 sets BACK_FLG to "Y".
                    if (dr["BATCH_NO"].ToString() == "-1" && dr["STRT_DT"].ToString().Substring(0, 8) == Global.GetSysdate().Date.ToString("yyyyMMdd") && dr["STRT_DT"].ToString().Substring(8, 5).CompareTo(sBack_Tm) < 0)
                        dr1["BACK_FLG"] = "Y";
                    dr1["MTHD_CDE"] = dr["MTHD_CDE"].ToString();
                    dr1["FREQ_CDE"] = dr["FREQ_CDE"].ToString();

                    string sDept_Cde = dr["DEPT_CDE"].ToString();
                    string sBatch_No = dr["BATCH_NO"].ToString();
                    string sBatch_Seq = dr["BATCH_SEQ"].ToString();
                    string sDt_Seq = dr["DT_SEQ"].ToString();
                    string sO_Gm_Flg = dr["GM_FLG"].ToString();
                    string sGm_Seq = dr["GM_SEQ"].ToString();
                    string sStk_No = dr["STK_NO"].ToString();
                    string sPrc_Cde = dr["PRC_CDE"].ToString();
                    string sMeth_Cde = dr["MTHD_CDE"].ToString();
                    // QTY is rounded up to a whole unit, e.g. 1.5 becomes 2; a null or non-numeric
                    // QTY throws, and the method returns -1.
                    double dQty = Math.Ceiling(double.Parse(dr["QTY"].ToString()));

                    if (sDept_Cde != sOld_Dept_Cde || sBatch_No != sOld_Batch_No)
                        sLine = "1";

                    // GM_FLG "N" marks a row outside any group; it always gets its own line number
                    // and the patient fields.
                    if (sO_Gm_Flg == "N")
                    {
                        dr1["LINE"] = sLine;
                        dr1["1"] = 0;
                        dr1["2"] = dQty;
                        dr1["3"] = 1;
                        dr1["4"] = dQty;

                        dr1["AGE"] = dr["AGE"].ToString();
                        dr1["BED_CDE"] = dr["BED_CDE"].ToString();
                        dr1["BACK_FLG"] = dr1["BACK_FLG"].ToString() == "Y" ? "Y" : dr["BACK_FLG"].ToString();  //按时间算出的还药标志不被覆盖
                        dr1["CHT_ID"] = dr["CHT_ID"].ToString();
                        dr1["PAT_NM"] = dr["PAT_NM"].ToString();
                        sLine = Convert.ToString(Convert.ToInt32(sLine) + 1);
                    }
                    else
                    {
                        // A grouped row that matches the previous row on all five keys continues
                        // the same group. It is printed with no line number, zero counts and blank
                        // patient fields, so only the group's first row carries them.
                        if (sGm_Seq == sOld_Gm_Seq && sDept_Cde == sOld_Dept_Cde && sBatch_No == sOld_Batch_No && sDt_Seq == sOld_Dt_Seq && sBatch_Seq == sOld_Batch_Seq)
                        {
                            dr1["LINE"] = "";
                            dr1["1"] = 0;
                            dr1["2"] = 0;
                            dr1["3"] = 0;

                            dr1["AGE"] = "";
                            dr1["BED_CDE"] = "";
                            dr1["BACK_FLG"] = "";
                            dr1["CHT_ID"] = "";
                            dr1["PAT_NM"] = "";
                        }
                        else
                        {
                            // 动态配液不取整
                            if (sMeth_Cde.ToUpper() == "TPN" || Omd_Class.GetUpMeth(sMeth_Cde).ToUpper() == "HL" || sMeth_Cde.ToUpper() == "HL" ||  Omd_Class.GetUpMeth(sMeth_Cde).ToUpper() == "TPN")
                            {
                                // For TPN or HL methods, checked both directly and through
                                // GetUpMeth, the group counts as one unit instead of its rounded
                                // quantity.
                                dQty = 1;
                            }

                            // The first row of a group puts its quantity in column "1" rather than
                            // "2", which keeps grouped and ungrouped totals apart in the report.
                            dr1["LINE"] = sLine;
                            dr1["1"] = dQty;
                            dr1["2"] = 0;
                            dr1["3"] = 1;
                            dr1["4"] = dQty;

                            dr1["AGE"] = dr["AGE"].ToString();
                            dr1["BED_CDE"] = dr["BED_CDE"].ToString();
                            dr1["BACK_FLG"] = dr1["BACK_FLG"].ToString() == "Y" ? "Y" : dr["BACK_FLG"].ToString();  //按时间算出的还药标志不被覆盖
                            dr1["CHT_ID"] = dr["CHT_ID"].ToString();
                            dr1["PAT_NM"] = dr["PAT_NM"].ToString();
                            sLine = Convert.ToString(Convert.ToInt32(sLine) + 1);
                        }
                    }
                    dtPrn.Rows.Add(dr1);

                    // The keys are saved after every row, continuation rows included, so a group
                    // of any length keeps matching its own next row.
                    sOld_Gm_Seq = sGm_Seq;
                    sOld_Dept_Cde = sDept_Cde;
                    sOld_Batch_No = sBatch_No;
                    sOld_Dt_Seq = sDt_Seq;
                    sOld_Batch_Seq = sBatch_Seq;
                }

                DataSet ds1 = new DataSet();
                ds1.Tables.Add(dtPrn);

                // The report object is closed and disposed on both the success and failure paths
                // of this inner block; an exception here returns -1 without reaching the outer
                // catch.
                Med_Rep.MDI_PIVA_BILL.MDI_PIVA_BILL cr = new Med_Rep.MDI_PIVA_BILL.MDI_PIVA_BILL();
                try
                {
                    cr.SetDataSource(ds1);
                    cr.SetParameterValue("danwei", UnitName);

                    // In preview mode the dialog blocks until it is closed, and iCopys is ignored.
                    if (bShowD)
                    {
                        Med_Rep.frmMed_Rep frmReport1 = new Med_Rep.frmMed_Rep();
                        frmReport1.repView.ReportSource = cr;
                        frmReport1.ShowDialog();
                        frmReport1.Dispose();
                    }
                    else
                    {
                        // A PrintDocument is created only to read the default printer's paper
                        // size; its raw kind is cast to the Crystal Reports paper size.
                        System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
                        cr.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)doc.DefaultPageSettings.PaperSize.RawKind;
                        cr.PrintOptions.PaperOrientation = CrystalDecisions.Shared.PaperOrientation.DefaultPaperOrientation;

                        for (int i = 0; i < iCopys; i++)
                        {
                            // Each pass prints one collated copy of all pages (start and end page
                            // 0), so iCopys passes give iCopys copies.
                            cr.PrintToPrinter(1, true, 0, 0);
                        }
                    }

                    cr.Close();
                    cr.Dispose();
                    ds1.Dispose();
                }
                catch (Exception e)
                {
                    sMess = e.Message;
                    cr.Close();
                    cr.Dispose();
                    ds1.Dispose();
                    return -1;
                }

                return 0;
            }
            catch (Exception e)
            {
                // Failures while querying or building the table land here, and sMess takes the
                // message.
                sMess = e.Message;
                return -1;
            }
        }
        /// <summary>
        /// 打印冲配小计
        /// </summary>
        /// <param name="sPrn_Seq"></param>
        /// <param name="sMess"></param>
        /// <returns></returns>
        public static int Imd_Prn_Sum(string sPrn_Seq, string sTitle, bool bShowD, out string sMess)
        {
            // Prints the dispensing summary for one print sequence, with quantities and amounts
            // summed per department, drug and delivery unit. sTitle is appended to UnitName in the
            // report heading, and sPrn_Seq is also passed to the report as prn_seq. When not
            // previewing it prints a single copy. Returns 0, or -1 with sMess.
            sMess = "";
            try
            {
                DataTable dtPrn = new DataTable("MDI_PIVA_SUM");
                dtPrn.Columns.Clear();
                dtPrn.Columns.Add(new DataColumn("DEPT_CDE", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("DEPT_NM", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("YAOPIN", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("QTY", System.Type.GetType("System.String")));
                dtPrn.Columns.Add(new DataColumn("AMT", System.Type.GetType("System.Double")));

                // AMT sums RTL_PRC × PRC_QTY but counts self-supplied rows (SELF_FLG 'Y') as 0;
                // rows are ordered by the drug's generic name.
                string sSql = "select DEPT_CDE,"
                            + "       (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,"
                            + "        (Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,"
                            + "       sum(DLVY_QTY) QTY,"
                            + "       DLVY_UNIT,"
                            + "       sum(RTL_PRC*decode(SELF_FLG,'Y',0,PRC_QTY)) AMT"
                            + "   from MDI_PRN_REC a"
                            + "  where PRN_SEQ='{0}'"
                            + "  group by DEPT_CDE,PRC_CDE,DLVY_UNIT"
                            + "  order by (Select GEN_NM From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) ";
                sSql = string.Format(sSql, EscapeSqlLiteral(sPrn_Seq));
                DataSet dsPrn = dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "MDI_PRN_REC");

                for (int i = 0; i < dsPrn.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = dsPrn.Tables[0].Rows[i];
                    DataRow dr1 = dtPrn.NewRow();
                    dr1["DEPT_CDE"] = dr["DEPT_CDE"].ToString();
                    dr1["DEPT_NM"] = dr["DEPT_NM"].ToString();
                    dr1["YAOPIN"] = dr["YAOPIN"].ToString();
                    // Quantity and unit are joined as text, so a QTY of 12 prints as "12" directly
                    // followed by the DLVY_UNIT string.
                    dr1["QTY"] = dr["QTY"].ToString() + dr["DLVY_UNIT"].ToString();
                    // AMT is parsed from its text form. A null AMT yields an empty string, which
                    // fails to parse, and the method then returns -1.
                    dr1["AMT"] = double.Parse(dr["AMT"].ToString());
                    dtPrn.Rows.Add(dr1);
                }

                DataSet ds1 = new DataSet();
                ds1.Tables.Add(dtPrn);

                Med_Rep.MDI_PIVA_SUM.MDI_PIVA_SUM cr = new Med_Rep.MDI_PIVA_SUM.MDI_PIVA_SUM();
                try
                {
                    cr.SetDataSource(ds1);
                    cr.SetParameterValue("danwei", UnitName + sTitle);
                    cr.SetParameterValue("prn_seq", sPrn_Seq);

                    if (bShowD)
                    {
                        Med_Rep.frmMed_Rep frmReport1 = new Med_Rep.frmMed_Rep();
                        frmReport1.repView.ReportSource = cr;
                        frmReport1.ShowDialog();
                        frmReport1.Dispose();
                    }
                    else
                    {
                        System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument();
                        cr.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)doc.DefaultPageSettings.PaperSize.RawKind;
                        cr.PrintOptions.PaperOrientation = CrystalDecisions.Shared.PaperOrientation.DefaultPaperOrientation;

                        cr.PrintToPrinter(1, true, 0, 0);
                    }

                    cr.Close();
                    cr.Dispose();
                    ds1.Dispose();
                }
                catch (Exception e)
                {
                    sMess = e.Message;
                    cr.Close();
                    cr.Dispose();
                    ds1.Dispose();
                    return -1;
                }

                return 0;
            }
            catch (Exception e)
            {
                sMess = e.Message;
                return -1;
            }
        }
        /// <summary>
        /// 标签打印
        /// </summary>
        /// <param name="sMess"></param>
        /// <returns></returns>
        public static int PrintLabel(DataTable dtDtl, out string sMess)
        {
            // Draws infusion labels for one order from dtDtl, and the first row supplies every
            // header field, so dtDtl must have at least one row. Each page goes through its own
            // PosPrinter. It returns -1 with sMess as soon as one page fails, leaving earlier
            // pages printed, and 0 otherwise. Exceptions are not caught here.
            sMess = "";

            // iNum is the page count and dNum the fraction of each dose that goes on one page.
            double iNum = 0;
            double dNum = 0;
            string sCht_Id = dtDtl.Rows[0]["CHT_ID"].ToString();
            string sDept_Nm = GetDeptNm(dtDtl.Rows[0]["DEPT_CDE"].ToString());
            string sPat_Nm = dtDtl.Rows[0]["PAT_NM"].ToString();
            string sAge = GetAge(dtDtl.Rows[0]["CHT_ID"].ToString());
            string sExec_Dt = dtDtl.Rows[0]["EXEC_DT"].ToString();
            string sOrd_Type = Omd_Class.GetDictValue("ORD_STYLE", dtDtl.Rows[0]["ORD_TYPE"].ToString());
            string sMed_Lbl = dtDtl.Rows[0]["MED_LBL"].ToString();
            string sMeth_Nm = dtDtl.Rows[0]["MTHD_CDE"].ToString().ToUpper();
            string sBed_Cde = dtDtl.Rows[0]["BED_CDE"].ToString();
            // The order time comes from GetClnDt with an Oracle format mask, while the print time
            // uses a .NET format string for the same yy-MM-dd HH:mm:ss layout.
            string sOrd_dt = Omd_Class.GetClnDt(dtDtl.Rows[0]["DT_SEQ"].ToString(), dtDtl.Rows[0]["ORD_SEQ"].ToString(), "yy-mm-dd hh24:mi:ss");
            string sPrint_tm = Global.GetSysdate().ToString("yy-MM-dd HH:mm:ss");
            string sBack_Flg = "";
            if (dtDtl.Rows[0]["BACK_FLG"].ToString() == "Y") sBack_Flg = "还";
            string sQICK_Flg = "";
            if (dtDtl.Rows[0]["QICK_IF"].ToString() == "Y") sQICK_Flg = "急做";
            // A single-row order, or the methods CHEM, TPN, HLJD, HLJT, HLWB or an empty method,
            // always prints on one page at full dose.
            if (dtDtl.Rows.Count == 1 || sMeth_Nm == "CHEM" || sMeth_Nm == "TPN" || sMeth_Nm == "HLJD" || sMeth_Nm == "HLJT" || sMeth_Nm == "HLWB" || sMeth_Nm == "")
            {
                iNum = 1;
                dNum = 1;
            }
            else
            {
                // For each row flagged by GetGm_Flg, the page count is the dosage divided by the
                // unit dose from GetDrugQty, rounded up. dNum is the inverse ratio rounded to 8
                // places, e.g. dosage 2.5 with unit dose 1 gives iNum 3 and dNum 0.4. When several
                // rows are flagged, the last one decides.
                for (int i = 0; i < dtDtl.Rows.Count; i++)
                {
                    string sPrc_Cde = dtDtl.Rows[i]["PRC_CDE"].ToString();
                    string sStk_No = dtDtl.Rows[i]["STK_NO"].ToString();
                    if (GetGm_Flg(sPrc_Cde, sStk_No) == "Y")
                    {
                        double dDose_Unit = GetDrugQty(sPrc_Cde, "0");
                        double dDosage = double.Parse(dtDtl.Rows[i]["DOSAGE"].ToString());
                        iNum = Math.Ceiling(dDosage / dDose_Unit);
                        dNum = Math.Round(dDose_Unit / dDosage, 8);
                    }
                }
                // If no row was flagged both values stay 0, and one full-dose page is printed.
                if (iNum == 0 || dNum == 0)
                {
                    iNum = 1;
                    dNum = 1;
                }
            }

            for (int j = 1; j <= iNum; j++)
            {
                // The caption shows total and current page, e.g. "[总3页,当前2/3]" on the second of
                // three pages.
                string sTotalPage = "[总" + iNum + "页,当前" + j + "/" + iNum + "]"; 
                // iJ is added to the last coordinate of every paired DrawString, so each field is
                // drawn twice, once at its base position and once shifted by iJ.
                int iJ = 640;
                PosPrinter prn1 = new PosPrinter("LPT1", 80, 160);

                double dTotalPrc = 0;

                prn1.DrawString(UnitName + "静脉输液单", new System.Drawing.Font("宋体", 24), System.Drawing.Brushes.Black, iJ - 10, 100);
                prn1.DrawString(UnitName + "静脉输液单", new System.Drawing.Font("宋体", 24), System.Drawing.Brushes.Black, iJ - 10, 100 + iJ);

                // Batch -1 prints 新; any other batch prints 第N批 in a different font and position.
                if (dtDtl.Rows[0]["BATCH_NO"].ToString() == "-1")
                {
                    prn1.DrawString("新", new System.Drawing.Font("宋体", 24), System.Drawing.Brushes.Black, iJ - 10, 5);
                    prn1.DrawString("新", new System.Drawing.Font("宋体", 24), System.Drawing.Brushes.Black, iJ - 10, 5 + iJ);
                }
                else
                {
                    prn1.DrawString("第" + dtDtl.Rows[0]["BATCH_NO"].ToString() + "批", new System.Drawing.Font("黑体", 18), System.Drawing.Brushes.Black, iJ - 525, 5);
                    prn1.DrawString("第" + dtDtl.Rows[0]["BATCH_NO"].ToString() + "批", new System.Drawing.Font("黑体", 18), System.Drawing.Brushes.Black, iJ - 525, 5 + iJ);
                }

                prn1.DrawString(sCht_Id, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 60, 5);
                prn1.DrawString(sCht_Id, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 60, 5 + iJ);
                prn1.DrawString(sDept_Nm, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 90, 5);
                prn1.DrawString(sDept_Nm, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 90, 5 + iJ);
                prn1.DrawString(sAge, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 120, 5);
                prn1.DrawString(sAge, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 120, 5 + iJ);
                // The method name is drawn for every method except IVGTT.
                if (sMeth_Nm.ToUpper() != "IVGTT")
                {
                    prn1.DrawString(Omd_Class.GetMethod_Nm(sMeth_Nm), new System.Drawing.Font("黑体", 20), System.Drawing.Brushes.Black, iJ - 465, 5);
                    prn1.DrawString(Omd_Class.GetMethod_Nm(sMeth_Nm), new System.Drawing.Font("黑体", 20), System.Drawing.Brushes.Black, iJ - 465, 5 + iJ);
                }

                prn1.DrawString("冲配标记 " + sMed_Lbl, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 495, 5);
                prn1.DrawString("冲配标记 " + sMed_Lbl, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 495, 5 + iJ);
                prn1.DrawString("医嘱开立时间：" + sOrd_dt, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 565, 5);
                prn1.DrawString("医嘱开立时间：" + sOrd_dt, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 565, 5 + iJ);
                prn1.DrawString("医嘱打印时间：" + sPrint_tm, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 595, 5);
                prn1.DrawString("医嘱打印时间：" + sPrint_tm, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 595, 5 + iJ);
                prn1.DrawString(sBed_Cde, new System.Drawing.Font("楷体_GB2312", 28), System.Drawing.Brushes.Black, iJ - 80, 200);
                prn1.DrawString(sBed_Cde, new System.Drawing.Font("楷体_GB2312", 28), System.Drawing.Brushes.Black, iJ - 80, 200 + iJ);
                prn1.DrawString(sExec_Dt, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 120, 200);
                prn1.DrawString(sExec_Dt, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 120, 200 + iJ);
                prn1.DrawString(sPat_Nm, new System.Drawing.Font("楷体_GB2312", 28), System.Drawing.Brushes.Black, iJ - 80, 400);
                prn1.DrawString(sPat_Nm, new System.Drawing.Font("楷体_GB2312", 28), System.Drawing.Brushes.Black, iJ - 80, 400 + iJ);
                prn1.DrawString(sOrd_Type, new System.Drawing.Font("宋体", 16), System.Drawing.Brushes.Black, iJ - 120, 400);
                prn1.DrawString(sOrd_Type, new System.Drawing.Font("宋体", 16), System.Drawing.Brushes.Black, iJ - 120, 400 + iJ);
                prn1.DrawString(sTotalPage, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 525, 400);
                prn1.DrawString(sTotalPage, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 525, 400 + iJ);
                prn1.DrawString(sQICK_Flg, new System.Drawing.Font("黑体", 22), System.Drawing.Brushes.Black, iJ - 595, 500);
                prn1.DrawString(sQICK_Flg, new System.Drawing.Font("黑体", 22), System.Drawing.Brushes.Black, iJ - 595, 500 + iJ);
                prn1.DrawString(sBack_Flg, new System.Drawing.Font("黑体", 22), System.Drawing.Brushes.Black, iJ - 595, 400);
                prn1.DrawString(sBack_Flg, new System.Drawing.Font("黑体", 22), System.Drawing.Brushes.Black, iJ - 595, 400 + iJ);

                // Each drug row k is drawn at iJ - (130 + k*30), so rows 1 and 2 sit at 470 and
                // 440.
                for (int k = 1; k <= dtDtl.Rows.Count; k++)
                {
                    string sPrc_Nm = dtDtl.Rows[k - 1]["PRC_NM"].ToString();
                    string sUnit = dtDtl.Rows[k - 1]["PRES_UNIT"].ToString();
                    double dBefore = double.Parse(dtDtl.Rows[k - 1]["DOSAGE"].ToString());
                    // Pages before the last get dosage × dNum rounded to 4 places, and the last
                    // page gets the remainder, so the pages add up to the full dosage. With dNum
                    // 0.4, a dosage of 2.5 prints 1, 1 and 0.5, and a dosage of 500 prints 200,
                    // 200 and 100.
                    double dfenzi = Math.Round(double.Parse(dtDtl.Rows[k - 1]["DOSAGE"].ToString()) * dNum, 4);
                    double dCurrent = 0;
                    if (j != iNum)
                        dCurrent = dfenzi;
                    else
                        dCurrent = dBefore - dfenzi * (iNum - 1) ;
                    string sDosage = dCurrent.ToString() + sUnit;
                    string sPrc_Cde = dtDtl.Rows[k - 1]["PRC_CDE"].ToString();
                    string sStk_No = dtDtl.Rows[k - 1]["STK_NO"].ToString();
                    // For rows flagged by GetCQ_Flg, a page dose that is not a whole multiple of
                    // the unit dose gets ★ appended, e.g. 0.5 with unit dose 1.
                    if (GetCQ_Flg(sPrc_Cde, sStk_No) == "Y")
                    {
                        double dDose_Unit = GetDrugQty(sPrc_Cde, "0");
                        if (dCurrent % dDose_Unit != 0)
                            sDosage = dCurrent + sUnit + '★';
                    }
                    prn1.DrawString(sPrc_Nm, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - (130 + k * 30), 5);
                    prn1.DrawString(sPrc_Nm, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - (130 + k * 30), 5 + iJ);
                    prn1.DrawString(sDosage, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - (130 + k * 30), 520);
                    prn1.DrawString(sDosage, new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - (130 + k * 30), 520 + iJ);
                    // Only rows with SELF_FLG "N" add DLVY_QTY × GetPrc to the fee, and dTotalPrc
                    // restarts at 0 on each page.
                    if (dtDtl.Rows[k - 1]["SELF_FLG"].ToString() == "N")
                        dTotalPrc += double.Parse(dtDtl.Rows[k - 1]["DLVY_QTY"].ToString()) * GetPrc(dtDtl.Rows[k - 1]["PRC_CDE"].ToString(), "1");

                }

                // These captions are not paired: the base copy gets 冲配者, while the shifted copy
                // gets 排药者, 复核者 and the fee.
                prn1.DrawString("冲配者", new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 495, 200);
                prn1.DrawString("排药者", new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 495, 200 + iJ);
                prn1.DrawString("复核者", new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 495, 400 + iJ);
                // The order's total drug fee is split evenly across pages and rounded to 2 places,
                // e.g. 30 over 3 pages prints 10 on each.
                prn1.DrawString("药费 " + Convert.ToString(Math.Round(dTotalPrc / iNum, 2)), new System.Drawing.Font("宋体", 16, FontStyle.Bold), System.Drawing.Brushes.Black, iJ - 525, 200 + iJ);


                if (prn1.Print(out sMess) == -1) return -1;
            }
            return 0;
        }

        /// <summary>
        /// 药剂士签名
        /// </summary>
        /// <param name="sAudt_Id"></param>
        /// <param name="sAudt_Cde"></param>
        /// <returns></returns>
        public static int InsertAudt(string sAudt_Id, string sAudt_Cde)
        {
            // Records a pharmacist signature row (ID, AUDT_CDE) in mdi_ibom_audt using bind
            // parameters; a null argument is bound as DBNull. Returns 0 on success and -1 on any
            // exception, without passing the error on.
            try
            {
                string sSql = "Insert into mdi_ibom_audt(ID,AUDT_CDE) values(:audt_id,:audt_cde)";
                OracleParameter[] pars = new OracleParameter[]
                {
                    new OracleParameter("audt_id", (object)sAudt_Id ?? DBNull.Value),
                    new OracleParameter("audt_cde", (object)sAudt_Cde ?? DBNull.Value)
                };
                dbAccess.ExecuteNonQuery(CommandType.Text, sSql, pars);

                return 0;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// 更新临时医嘱打印状态
        /// </summary>
        /// <param name="PRN_TIME"></param>
        /// <param name="BATCH_NO"></param>
        /// <param name="DT_SEQ"></param>
        /// <param name="GM_SEQ"></param>
        /// <param name="ORD_SEQ"></param>
        /// <param name="BATCH_SEQ"></param>
        /// <returns></returns>
        public static int UpdatePrn_Time(String PRN_TIME, String BATCH_NO, String DT_SEQ, String GM_SEQ,
            String ORD_SEQ, String BATCH_SEQ)
        {
            // Sets PRN_TIME on the mdi_piva_dlvy rows of one batch entry. If GM_SEQ is the literal
            // string "NULL" (not a null reference), rows are matched by ORD_SEQ; any other value
            // matches by GM_SEQ, and ORD_SEQ is ignored. Null arguments bind as DBNull, and an SQL
            // comparison with NULL matches no row.
            try
            {
                String sSql = "";
                OracleParameter[] pars;
                if ("NULL".Equals(GM_SEQ))
                {
                    sSql = "update mdi_piva_dlvy set PRN_TIME=:prn_time where " +
                            "        BATCH_NO=:batch_no and DT_SEQ=:dt_seq and ORD_SEQ=:ord_seq and BATCH_SEQ =:batch_seq";
                    pars = new OracleParameter[]
                    {
                        new OracleParameter("prn_time", (object)PRN_TIME ?? DBNull.Value),
                        new OracleParameter("batch_no", (object)BATCH_NO ?? DBNull.Value),
                        new OracleParameter("dt_seq", (object)DT_SEQ ?? DBNull.Value),
                        new OracleParameter("ord_seq", (object)ORD_SEQ ?? DBNull.Value),
                        new OracleParameter("batch_seq", (object)BATCH_SEQ ?? DBNull.Value)
                    };
                }
                else
                {
                    sSql = "update mdi_piva_dlvy set PRN_TIME=:prn_time where " +
                            "         BATCH_NO=:batch_no and DT_SEQ=:dt_seq and GM_SEQ=:gm_seq and BATCH_SEQ =:batch_seq";
                    pars = new OracleParameter[]
                    {
                        new OracleParameter("prn_time", (object)PRN_TIME ?? DBNull.Value),
                        new OracleParameter("batch_no", (object)BATCH_NO ?? DBNull.Value),
                        new OracleParameter("dt_seq", (object)DT_SEQ ?? DBNull.Value),
                        new OracleParameter("gm_seq", (object)GM_SEQ ?? DBNull.Value),
                        new OracleParameter("batch_seq", (object)BATCH_SEQ ?? DBNull.Value)
                    };
                }
                // Any non-negative result, zero rows updated included, counts as success; a
                // negative result or an exception returns -1.
                if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql, pars) < 0)
                {
                    return -1;
                }
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 获得术中用药
        /// </summary>
        /// <returns>术中用药代码</returns>
        private static String GetSsyyCde()
        {
            // Reads the code of the 术中用药 entry under the dictionary parent whose code is 'szyy',
            // taking the first row if several match. Returns an empty string when nothing matches
            // or the query fails.
            try
            {
                string sSql = @"SELECT dict_cde
                                  FROM sys_dict
                                 WHERE parent_id IN (SELECT dict_id
                                                       FROM sys_dict
                                                      WHERE dict_cde = 'szyy') AND dict_value = '术中用药'";

                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql);

                if (dtTemp.Rows.Count > 0)
                {
                    return dtTemp.Rows[0]["dict_cde"].ToString();
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 判断是否为术中用药
        /// </summary>
        /// <returns>术中用药代码</returns>
        private static Boolean IsSsyy(string sDt_Seq,string sOrd_Seq)
        {
            // Looks up opr_med for the drug row with reg_seq = sDt_Seq and ps_seq = sOrd_Seq and
            // reports whether it equals the code from GetSsyyCde. Only the first matching row is
            // checked, and no row or an error gives false. A null opr_med reads as an empty
            // string, so it equals an empty lookup result.
            try
            {
                string sSql = @"SELECT opr_med
                                      FROM opd_drug
                                     WHERE reg_seq = '{0}' AND ps_seq = '{1}'";

                sSql = string.Format(sSql, EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sOrd_Seq));

                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql);

                if (dtTemp.Rows.Count > 0)
                {
                    // GetSsyyCde runs its own query on every call.
                    if (GetSsyyCde().Equals(dtTemp.Rows[0]["opr_med"].ToString()))
                        return true;
                    else
                        return false;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
