/*
 * Prints ward pharmacy lists for one print batch (PRN_SEQ) from the MDI_PRN_REC records. Most
 * methods query the batch, copy the rows into a DataTable whose name and columns form the schema
 * handed to a Crystal report class, then bind it. The Imd_Stsm_List method instead binds the query
 * result directly. Depending on bShowD the report is shown in a modal frmMed_Rep viewer or sent to
 * the default printer. Every method shares the static dbAccess and EscapeSqlLiteral members and
 * returns 0 on success or -1 with the exception text in sMess, closing the report and disposing
 * its dataset when binding, viewing or printing fails.
 */
using System;
using System.Data;
using Share;
using System.Windows.Forms;
using Med_Rep;
using Med_Rep.MDI_UCAM_LIST;
using Med_Rep.MDI_UCQMT_LIST;
using Med_Rep.MDI_UNSM_LIST;
using Med_Rep.MDI_STSM_LIST;
using System.Drawing.Printing;
using CrystalDecisions.Shared;

namespace Omd_Class
{
    public partial class Imd_Class
    {
        /// <summary>
        /// 打印领药单
        /// </summary>
        public static int Imd_Ucam_List(string sPrn_Seq, string sTitle, bool bShowD,
            int iCopys, out string sMess)
        {
            // sMess starts empty so a caller that gets 0 back reads "" rather than a stale
            // message; as an out parameter it must be assigned before any return.
            sMess = "";

            try
            {
                // The table name and these twelve columns are the schema the MDI_UCAM_LIST report
                // receives through SetDataSource.
                DataTable dt = new DataTable("MDI_UCAM_LIST");
                dt.Columns.Clear();
                dt.Columns.Add(new DataColumn("CHT_ID", typeof(string)));
                dt.Columns.Add(new DataColumn("BED_CDE", typeof(string)));
                dt.Columns.Add(new DataColumn("PAT_NM", typeof(string)));
                dt.Columns.Add(new DataColumn("ORD_TYPE", typeof(string)));
                dt.Columns.Add(new DataColumn("YAOPIN", typeof(string)));
                dt.Columns.Add(new DataColumn("DLVY_QTY", typeof(string)));
                // AMT is the only numeric column; every other value is stored as text.
                dt.Columns.Add(new DataColumn("AMT", typeof(double)));
                dt.Columns.Add(new DataColumn("METHOD", typeof(string)));
                dt.Columns.Add(new DataColumn("DEPT_CDE", typeof(string)));
                dt.Columns.Add(new DataColumn("DEPT_NM", typeof(string)));
                dt.Columns.Add(new DataColumn("ORD_DOC_NM", typeof(string)));
                dt.Columns.Add(new DataColumn("LOC_NO", typeof(string)));

                // Scalar subqueries add patient name, department name, the drug label (generic
                // name, spec and producing area joined by backslashes), the ordering doctor's name
                // and the stock location (four location fields joined by commas from the
                // INV_STK_QTY row with the same price code and stock number). AMT is retail price
                // times price quantity, and DLVY_QTY is the delivery quantity with its unit
                // appended, e.g. 2 and 盒 give "2盒". Sorting by department, bed and order sequence
                // keeps each bed's lines together under its department.
                string s = @"select CHT_ID,
       (select PAT_NM from REG_CHT_PAT where CHT_ID=a.CHT_ID) PAT_NM,
       DEPT_CDE,
       (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,
       BED_CDE,
       PRC_CDE,
       decode(SELF_FLG,'Y','▲','')||
      (Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
      RTL_PRC*decode(SELF_FLG,'Y',0,PRC_QTY) AMT,
       decode(SELF_FLG,'Y',0,DLVY_QTY)||DLVY_UNIT DLVY_QTY,
       METHOD,
       (select STAFF_NAME from MST_STAF where USR_ID=a.ORD_DOC_CDE) ORD_DOC_NM,
       a.ORD_TYPE,
       (select LOC_NO1||','||LOC_NO2||','||LOC_NO3||','||LOC_NO4
          from INV_STK_QTY where PRC_CDE=a.PRC_CDE and STK_NO=a.STK_NO) LOC_NO
  from MDI_PRN_REC a
 where SELF_FLG='N'
   and PRN_SEQ='{0}'
 order by DEPT_CDE,BED_CDE,ORD_SEQ";
                // The batch number passes through EscapeSqlLiteral before it replaces {0} inside
                // the quoted literal.
                s = string.Format(s, EscapeSqlLiteral(sPrn_Seq));
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text,
                    s, "MDI_PRN_REC");

                // Each source column is copied through ToString, so a database null arrives as an
                // empty string.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    DataRow dr1 = dt.NewRow();
                    dr1["CHT_ID"] = dr["CHT_ID"].ToString();
                    dr1["BED_CDE"] = dr["BED_CDE"].ToString();
                    dr1["PAT_NM"] = dr["PAT_NM"].ToString();
                    dr1["ORD_TYPE"] = dr["ORD_TYPE"].ToString();
                    dr1["YAOPIN"] = dr["YAOPIN"].ToString();
                    dr1["DLVY_QTY"] = dr["DLVY_QTY"].ToString();
                    // A null amount becomes "", which double.Parse rejects; that exception reaches
                    // the outer catch and the method returns -1 without printing anything.
                    dr1["AMT"] = double.Parse(dr["AMT"].ToString());
                    dr1["METHOD"] = dr["METHOD"].ToString();
                    dr1["DEPT_CDE"] = dr["DEPT_CDE"].ToString();
                    // A title beginning with 手术室 (ordinal match, so culture settings do not affect
                    // it) labels every row with that fixed department name; otherwise the IPM_DEPT
                    // name is used.
                    if (sTitle.StartsWith("手术室", StringComparison.Ordinal))
                    {
                        dr1["DEPT_NM"] = "手术室";
                    }
                    else
                    {
                        dr1["DEPT_NM"] = dr["DEPT_NM"].ToString();
                    }
                    dr1["ORD_DOC_NM"] = dr["ORD_DOC_NM"].ToString();
                    dr1["LOC_NO"] = dr["LOC_NO"].ToString();
                    dt.Rows.Add(dr1);
                }
                DataSet ds1 = new DataSet();
                ds1.Tables.Add(dt);
                // The report is created only after the table is complete and gets its own try, so
                // a failure from here on can still close and dispose it.
                MDI_UCAM_LIST cr = new MDI_UCAM_LIST();
                try
                {
                    cr.SetDataSource(ds1);
                    // danwei receives UnitName followed by the title, and prn_seq receives the
                    // batch number as passed in, not its escaped form.
                    cr.SetParameterValue("danwei", UnitName + sTitle);
                    cr.SetParameterValue("prn_seq", sPrn_Seq);
                    if (bShowD)
                    {
                        frmMed_Rep frm = new frmMed_Rep();
                        frm.repView.ReportSource = cr;
                        // ShowDialog blocks until the user closes the viewer, so the report and
                        // its data are released only after viewing ends.
                        frm.ShowDialog();
                        frm.Dispose();
                        cr.Close();
                        cr.Dispose();
                        ds1.Dispose();
                    }
                    else
                    {
                        // The PrintDocument is used only to read the default printer's paper size.
                        // Its RawKind is cast to the Crystal PaperSize enum, and the orientation
                        // is left to the report's own default.
                        PrintDocument pd = new PrintDocument();
                        cr.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)pd.DefaultPageSettings.PaperSize.RawKind;
                        cr.PrintOptions.PaperOrientation = PaperOrientation.DefaultPaperOrientation;
                        // Each pass prints one collated copy with start and end page 0, meaning
                        // all pages. An iCopys of 0 or less prints nothing and the method still
                        // returns 0.
                        for (int i = 0; i < iCopys; i++)
                            cr.PrintToPrinter(1, true, 0, 0);
                        cr.Close();
                        cr.Dispose();
                        ds1.Dispose();
                        
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch covers binding, parameters, viewing and printing, and it
                    // releases the report and dataset before reporting failure.
                    sMess = ex.Message;
                    cr.Close();
                    cr.Dispose();
                    ds1.Dispose();
                    return -1;
                }
                
                return 0;
            }
            catch (Exception ex)
            {
                // The outer catch covers building the table, running the query and parsing AMT,
                // none of which has created a report yet.
                sMess = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// 打印领药单（按类型设置科室名称）
        /// </summary>
        public static int Imd_Ucam_List(string sPrn_Seq, string sTitle, string sType, bool bShowD,
            int iCopys, out string sMess)
        {
            // The output matches the other overload, but the department label is chosen by the
            // sType code instead of the title, and this query sorts without ORD_SEQ.
            sMess = "";

            try
            {
                DataTable table = new DataTable("MDI_UCAM_LIST");
                table.Columns.Clear();
                // The loop builds the same twelve-column schema as the other overload, typing AMT
                // as double and every other column as string.
                string[] cols = { "CHT_ID", "BED_CDE", "PAT_NM", "ORD_TYPE", "YAOPIN", "DLVY_QTY",
                                  "AMT", "METHOD", "DEPT_CDE", "DEPT_NM", "ORD_DOC_NM", "LOC_NO" };
                foreach (string col in cols)
                    table.Columns.Add(new DataColumn(col, col == "AMT" ? typeof(double) : typeof(string)));

                // The query matches the other overload's except for the sort, which stops at
                // department and bed, so lines within one bed come back in whatever order the
                // database returns.
                string sql = @"select CHT_ID,
       (select PAT_NM from REG_CHT_PAT where CHT_ID=a.CHT_ID) PAT_NM,
       DEPT_CDE,
       (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,
       BED_CDE,
       PRC_CDE,
       decode(SELF_FLG,'Y','▲','')||
      (Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
      RTL_PRC*decode(SELF_FLG,'Y',0,PRC_QTY) AMT,
       decode(SELF_FLG,'Y',0,DLVY_QTY)||DLVY_UNIT DLVY_QTY,
       METHOD,
       (select STAFF_NAME from MST_STAF where USR_ID=a.ORD_DOC_CDE) ORD_DOC_NM,
       a.ORD_TYPE,
       (select LOC_NO1||','||LOC_NO2||','||LOC_NO3||','||LOC_NO4
          from INV_STK_QTY where PRC_CDE=a.PRC_CDE and STK_NO=a.STK_NO) LOC_NO
  from MDI_PRN_REC a
 where SELF_FLG='N'
   and PRN_SEQ='{0}'
 order by DEPT_CDE,BED_CDE";
                sql = string.Format(sql, EscapeSqlLiteral(sPrn_Seq));
                DataSet src = dbAccess.ExecuteDataset(CommandType.Text,
                    sql, "MDI_PRN_REC");

                foreach (DataRow row in src.Tables[0].Rows)
                {
                    DataRow newRow = table.NewRow();
                    newRow["CHT_ID"] = row["CHT_ID"].ToString();
                    newRow["BED_CDE"] = row["BED_CDE"].ToString();
                    newRow["PAT_NM"] = row["PAT_NM"].ToString();
                    newRow["ORD_TYPE"] = row["ORD_TYPE"].ToString();
                    newRow["YAOPIN"] = row["YAOPIN"].ToString();
                    newRow["DLVY_QTY"] = row["DLVY_QTY"].ToString();
                    newRow["AMT"] = double.Parse(row["AMT"].ToString());
                    newRow["METHOD"] = row["METHOD"].ToString();
                    newRow["DEPT_CDE"] = row["DEPT_CDE"].ToString();

                    // sType "2" labels every row 手术室. sType "5" prefixes the IPM_DEPT name with
                    // "放射用药" and two spaces, e.g. 内科 becomes "放射用药  内科". Any other value, null
                    // included, keeps the plain department name; sTitle affects only the report
                    // heading.
                    string deptName = row["DEPT_NM"].ToString();
                    if (sType == "2")
                        deptName = "手术室";
                    else if (sType == "5")
                        deptName = "放射用药  " + deptName;
                    newRow["DEPT_NM"] = deptName;

                    newRow["ORD_DOC_NM"] = row["ORD_DOC_NM"].ToString();
                    newRow["LOC_NO"] = row["LOC_NO"].ToString();
                    table.Rows.Add(newRow);
                }

                DataSet reportData = new DataSet();
                reportData.Tables.Add(table);
                MDI_UCAM_LIST report = new MDI_UCAM_LIST();
                try
                {
                    report.SetDataSource(reportData);
                    report.SetParameterValue("danwei", UnitName + sTitle);
                    report.SetParameterValue("prn_seq", sPrn_Seq);
                    if (bShowD)
                    {
                        frmMed_Rep viewer = new frmMed_Rep();
                        viewer.repView.ReportSource = report;
                        viewer.ShowDialog();
                        viewer.Dispose();
                    }
                    else
                    {
                        PrintDocument printDoc = new PrintDocument();
                        report.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)printDoc.DefaultPageSettings.PaperSize.RawKind;
                        report.PrintOptions.PaperOrientation = PaperOrientation.DefaultPaperOrientation;
                        // Copies work as in the other overload: one full collated print per pass,
                        // nothing when iCopys is 0 or less.
                        for (int copy = 0; copy < iCopys; copy++)
                            report.PrintToPrinter(1, true, 0, 0);
                    }
                    // On success both branches share one release of the report and dataset; the
                    // catch below repeats it for the failure path.
                    report.Close();
                    report.Dispose();
                    reportData.Dispose();
                }
                catch (Exception ex)
                {
                    sMess = ex.Message;
                    report.Close();
                    report.Dispose();
                    reportData.Dispose();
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
        /// Builds a list grouped by department, patient and order group, blanking repeated patient
        /// and group details so each is printed once. It prints a single copy and sets no report
        /// parameters.
        /// </summary>
        public static int Imd_Ucqmt_List(string sPrn_Seq, bool bShowD, out string sMess)
        {
            sMess = "";

            try
            {
                // SEQ is a string column here so continuation rows can hold "" instead of a
                // number.
                DataTable dt = new DataTable("MDI_UCQMT_LIST");
                dt.Columns.Clear();
                dt.Columns.Add(new DataColumn("DEPT_CDE", typeof(string)));
                dt.Columns.Add(new DataColumn("DEPT_NM", typeof(string)));
                dt.Columns.Add(new DataColumn("SEQ", typeof(string)));
                dt.Columns.Add(new DataColumn("CHT_ID", typeof(string)));
                dt.Columns.Add(new DataColumn("PAT_NM", typeof(string)));
                dt.Columns.Add(new DataColumn("BED_CDE", typeof(string)));
                dt.Columns.Add(new DataColumn("GM_SEQ", typeof(string)));
                dt.Columns.Add(new DataColumn("YAOPIN", typeof(string)));
                dt.Columns.Add(new DataColumn("BATCH_NO", typeof(string)));
                dt.Columns.Add(new DataColumn("DOSAGE", typeof(string)));
                dt.Columns.Add(new DataColumn("UCQMT_TM", typeof(string)));
                dt.Columns.Add(new DataColumn("STATUS", typeof(string)));
                dt.Columns.Add(new DataColumn("ORD_DOC_NM", typeof(string)));

                
                // This query has no SELF_FLG filter, so self-supplied drugs appear and their label
                // gets a ▲ prefix. GM_SEQ falls back to ORD_SEQ, so an order without a group
                // number forms its own group. The sort puts department first, then bed, then
                // group, which the blanking logic below depends on.
                string s = @"select CHT_ID,
        (select PAT_NM from REG_CHT_PAT where CHT_ID=a.CHT_ID) PAT_NM,
        DEPT_CDE,
        (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,
        BED_CDE,
        ORD_SEQ,
        decode(SELF_FLG,'Y','▲','')||(Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       BATCH_NO,
        DOSAGE,
        PRC_CDE,
        (select STAFF_NAME from MST_STAF where USR_ID=a.ORD_DOC_CDE) ORD_DOC_NM,
        ORD_TYPE,
        DC_DT,
        STATUS,
        Nvl(GM_SEQ,ORD_SEQ) GM_SEQ
   from MDI_PRN_REC a
  where PRN_SEQ='{0}' order by DEPT_CDE,BED_CDE,GM_SEQ";
                s = string.Format(s, EscapeSqlLiteral(sPrn_Seq));
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text,
                    s, "MDI_PRN_REC");

                // These hold the previous row's department, chart and group. They start as "@", so
                // the first row matches no department unless a department code is literally "@",
                // and it takes the new-department branch.
                string sDept = "@";
                string sCht = "@";
                string sSeq = "@";
                int iSeq = 1;
                
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string sDept_Cde = ds.Tables[0].Rows[i]["DEPT_CDE"].ToString();
                    string sCht_Id = ds.Tables[0].Rows[i]["CHT_ID"].ToString();
                    string sGm_Seq = ds.Tables[0].Rows[i]["GM_SEQ"].ToString();
                    DataRow dr = dt.NewRow();
                    // Rows are compared only with the previous row, e.g. (A,P1,10), (A,P1,10),
                    // (A,P1,11), (A,P2,12), (B,P3,13) give SEQ 1, "", "", 2, 1 and GM_SEQ 10, "",
                    // 11, 12, 13.
                    if ( sDept_Cde == sDept )
                    {
                        if (sCht_Id == sCht)
                        {
                            dr["SEQ"] = "";
                            dr["CHT_ID"] = "";
                            dr["PAT_NM"] = "";
                            dr["BED_CDE"] = "";
                            // For a continuing patient, the group number and doctor are blanked
                            // only when the group matches the previous row's; an empty GM_SEQ is
                            // never blanked.
                            if (sGm_Seq != "" && sGm_Seq == sSeq)
                            {
                                dr["GM_SEQ"] = "";
                                dr["ORD_DOC_NM"] = "";
                            }
                            else
                            {
                                dr["GM_SEQ"] = sGm_Seq;
                                dr["ORD_DOC_NM"] = ds.Tables[0].Rows[i]["ORD_DOC_NM"].ToString();
                            }
                        }
                        else
                        {
                            // A new patient in the same department takes the next number,
                            // incremented before it is shown.
                            iSeq++;
                            dr["SEQ"] = iSeq.ToString();
                            dr["CHT_ID"] = sCht_Id;
                            dr["PAT_NM"] = ds.Tables[0].Rows[i]["PAT_NM"].ToString();
                            dr["BED_CDE"] = ds.Tables[0].Rows[i]["BED_CDE"].ToString();
                            dr["GM_SEQ"] = sGm_Seq;
                            dr["ORD_DOC_NM"] = ds.Tables[0].Rows[i]["ORD_DOC_NM"].ToString();
                        }
                    }
                    else
                    {
                        // A department change restarts numbering at 1 and prints the patient in
                        // full, even if the chart number equals the previous row's.
                        iSeq = 1;
                        dr["SEQ"] = "1";
                        dr["CHT_ID"] = sCht_Id;
                        dr["PAT_NM"] = ds.Tables[0].Rows[i]["PAT_NM"].ToString();
                        dr["BED_CDE"] = ds.Tables[0].Rows[i]["BED_CDE"].ToString();
                        dr["GM_SEQ"] = sGm_Seq;
                        dr["ORD_DOC_NM"] = ds.Tables[0].Rows[i]["ORD_DOC_NM"].ToString();
                    }
                    // Department, drug, batch, dosage, time and status are filled on every row
                    // whatever the grouping branch; UCQMT_TM takes the DC_DT value.
                    dr["DEPT_CDE"] = ds.Tables[0].Rows[i]["DEPT_CDE"].ToString();
                    dr["DEPT_NM"] = ds.Tables[0].Rows[i]["DEPT_NM"].ToString();
                    dr["YAOPIN"] = ds.Tables[0].Rows[i]["YAOPIN"].ToString();
                    dr["BATCH_NO"] = ds.Tables[0].Rows[i]["BATCH_NO"].ToString();
                    dr["DOSAGE"] = ds.Tables[0].Rows[i]["DOSAGE"].ToString();
                    dr["UCQMT_TM"] = ds.Tables[0].Rows[i]["DC_DT"].ToString();
                    dr["STATUS"] = ds.Tables[0].Rows[i]["STATUS"].ToString();
                    dt.Rows.Add(dr);

                    // The keys are remembered only after the row is added, so the next iteration
                    // compares against this row.
                    sDept = sDept_Cde;
                    sCht = sCht_Id;
                    sSeq = sGm_Seq;
                }
                DataSet ds1 = new DataSet();
                ds1.Tables.Add(dt);
                MDI_UCQMT_LIST cr = new MDI_UCQMT_LIST();
                try
                {
                    cr.SetDataSource(ds1);
                    if (bShowD)
                    {
                        frmMed_Rep frm = new frmMed_Rep();
                        frm.repView.ReportSource = cr;
                        frm.ShowDialog();
                        frm.Dispose();
                        cr.Close();
                        cr.Dispose();
                        ds1.Dispose();
                    }
                    else
                    {
                        PrintDocument pd = new PrintDocument();
                        cr.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)pd.DefaultPageSettings.PaperSize.RawKind;
                        cr.PrintOptions.PaperOrientation = PaperOrientation.DefaultPaperOrientation;
                        // This list has no copies argument, so exactly one copy is printed.
                        cr.PrintToPrinter(1, true, 0, 0);
                        cr.Close();
                        cr.Dispose();
                        ds1.Dispose();
                    }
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
            catch (Exception ex)
            {
                sMess = ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Produces a per-patient list that numbers each patient's lines from 1 and includes sex,
        /// age, address, unit price and amount.
        /// </summary>
        public static int Imd_Unsm_List(string sPrn_Seq, bool bShowD, out string sMess)
        {
            sMess = "";
            
            try
            {
                DataTable dt = new DataTable("MDI_UNSM_LIST");
                dt.Columns.Clear();
                dt.Columns.Add(new DataColumn("DEPT_CDE", typeof(string)));
                dt.Columns.Add(new DataColumn("DEPT_NM", typeof(string)));
                // SEQ is numeric here because every row carries a number and no cell is ever
                // blanked.
                dt.Columns.Add(new DataColumn("SEQ", typeof(Int16)));
                dt.Columns.Add(new DataColumn("CHT_ID", typeof(string)));
                dt.Columns.Add(new DataColumn("PAT_NM", typeof(string)));
                dt.Columns.Add(new DataColumn("BED_CDE", typeof(string)));
                dt.Columns.Add(new DataColumn("SEX", typeof(string)));
                dt.Columns.Add(new DataColumn("AGE", typeof(string)));
                dt.Columns.Add(new DataColumn("ADDR", typeof(string)));
                dt.Columns.Add(new DataColumn("YAOPIN", typeof(string)));
                dt.Columns.Add(new DataColumn("QTY", typeof(string)));
                dt.Columns.Add(new DataColumn("PRICE", typeof(double)));
                dt.Columns.Add(new DataColumn("AMT", typeof(double)));
                dt.Columns.Add(new DataColumn("METHOD", typeof(string)));
                dt.Columns.Add(new DataColumn("NOTE", typeof(string)));
                dt.Columns.Add(new DataColumn("ORD_DOC_NM", typeof(string)));

                // The inner join with REG_CHT_PAT drops records whose chart has no patient row,
                // and there is no SELF_FLG filter. SEX maps 1 to 男, 2 to 女 and anything else to
                // 未知. AGE comes from the age function applied to the birth date. AMT is retail
                // price times PRC_QTY, and QTY is PRC_QTY with the delivery unit appended. Sorting
                // by chart first keeps each patient's lines contiguous.
                string s = @"select a.CHT_ID,
        b.PAT_NM,
        b.PAT_ADDR ADDR,
        (select age(BIRT_DT) from dual) AGE,
       Decode(SEX,'1','男','2','女','未知') SEX,
       DEPT_CDE,
        (select STAFF_NAME from MST_STAF where USR_ID=a.ORD_DOC_CDE) ORD_DOC_NM,
        (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,
        BED_CDE,
        (Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       RTL_PRC PRICE,
        RTL_PRC*PRC_QTY AMT,
        PRC_QTY||DLVY_UNIT QTY,
        METHOD,
        NOTE,
        DOSAGE
   from MDI_PRN_REC a, REG_CHT_PAT b
   where PRN_SEQ='{0}' 
    and a.CHT_ID = b.CHT_ID
  order by CHT_ID, BED_CDE, ORD_SEQ";
                s = string.Format(s, EscapeSqlLiteral(sPrn_Seq));
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text,
                    s, "MDI_PRN_REC");

                // sCht holds the previous chart number, and iSeq is the number the next row of the
                // same patient will get.
                string sCht = "@";
                int iSeq = 1;
                
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr = ds.Tables[0].Rows[i];
                    DataRow dr1 = dt.NewRow();
                    string sCht_Id = dr["CHT_ID"].ToString();
                    // For a chart seen on the previous row, the already advanced counter is used;
                    // for a new chart the counter resets to 1. A patient with three lines followed
                    // by another patient gives 1, 2, 3, 1.
                    if (sCht == sCht_Id)
                        dr1["SEQ"] = iSeq;
                    else
                    {
                        iSeq = 1;
                        dr1["SEQ"] = iSeq;
                    }
                    dr1["DEPT_CDE"] = dr["DEPT_CDE"].ToString();
                    dr1["DEPT_NM"] = dr["DEPT_NM"].ToString();
                    dr1["CHT_ID"] = dr["CHT_ID"].ToString();
                    dr1["PAT_NM"] = dr["PAT_NM"].ToString();
                    dr1["BED_CDE"] = dr["BED_CDE"].ToString();
                    dr1["SEX"] = dr["SEX"].ToString();
                    dr1["AGE"] = dr["AGE"].ToString();
                    dr1["ADDR"] = dr["ADDR"].ToString();
                    dr1["YAOPIN"] = dr["YAOPIN"].ToString();
                    dr1["QTY"] = dr["QTY"].ToString();
                    // PRICE and AMT are parsed from text like the Ucam amount, and a null value
                    // fails the whole call through the outer catch.
                    dr1["PRICE"] = double.Parse(dr["PRICE"].ToString());
                    dr1["AMT"] = double.Parse(dr["AMT"].ToString());
                    dr1["METHOD"] = dr["METHOD"].ToString();
                    dr1["NOTE"] = dr["NOTE"].ToString();
                    dr1["ORD_DOC_NM"] = dr["ORD_DOC_NM"].ToString();
                    dt.Rows.Add(dr1);

                    // The counter advances after every row, ready for the patient's next line.
                    sCht = sCht_Id;
                    iSeq++;
                }
                DataSet ds1 = new DataSet();
                ds1.Tables.Add(dt);
                MDI_UNSM_LIST cr = new MDI_UNSM_LIST();
                try
                {
                    cr.SetDataSource(ds1);
                    // Only danwei is set, to UnitName alone; this report takes no batch number
                    // parameter.
                    cr.SetParameterValue("danwei", UnitName);
                    if (bShowD)
                    {
                        frmMed_Rep frm = new frmMed_Rep();
                        frm.repView.ReportSource = cr;
                        frm.ShowDialog();
                        frm.Dispose();
                        cr.Close();
                        cr.Dispose();
                        ds1.Dispose();
                    }
                    else
                    {
                        PrintDocument pd = new PrintDocument();
                        cr.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)pd.DefaultPageSettings.PaperSize.RawKind;
                        cr.PrintOptions.PaperOrientation = PaperOrientation.DefaultPaperOrientation;
                        cr.PrintToPrinter(1, true, 0, 0);
                        cr.Close();
                        cr.Dispose();
                        ds1.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    sMess = ex.Message;
                    cr.Close();
                    cr.Dispose();
                    ds1.Dispose();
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
        /// 药品皮试通知单
        /// </summary>
        public static int Imd_Stsm_List(string sPrn_Seq, bool bShowD, out string sMess)
        {
            sMess = "";
            
            try
            {
                // Produces the skin-test notice. The drug name is the generic name followed by
                // four spaces and 皮试液, and DC_DT is exposed as ORD_DT. With no ORDER BY, rows
                // arrive in the database's order.
                string s = @"select CHT_ID, DEPT_CDE, BED_CDE,
       (select PAT_NM from REG_CHT_PAT where CHT_ID=a.CHT_ID) PAT_NM,
        (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM,
        (Select GEN_NM||'    皮试液' Prc_Nm From vw_mst_prc2 Where PRC_CDE=A.PRC_CDE) PRC_NM,
       DC_DT ORD_DT
   from MDI_PRN_REC a
  where PRN_SEQ='{0}'";
                s = string.Format(s, EscapeSqlLiteral(sPrn_Seq));
                // The result table is named MDI_DLVY, and its column aliases are what the
                // MDI_STSM_LIST report receives, since no DataTable reshaping happens here.
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text,
                    s, "MDI_DLVY");
                MDI_STSM_LIST cr = new MDI_STSM_LIST();
                try
                {
                    // The query's own dataset is bound and later disposed on every path, as the
                    // copied tables are in the other methods.
                    cr.SetDataSource(ds);
                    if (bShowD)
                    {
                        frmMed_Rep frm = new frmMed_Rep();
                        frm.repView.ReportSource = cr;
                        frm.ShowDialog();
                        frm.Dispose();
                        cr.Close();
                        cr.Dispose();
                        ds.Dispose();
                    }
                    else
                    {
                        PrintDocument pd = new PrintDocument();
                        cr.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)pd.DefaultPageSettings.PaperSize.RawKind;
                        cr.PrintOptions.PaperOrientation = PaperOrientation.DefaultPaperOrientation;
                        // One copy is printed, all pages, on the default printer's paper size.
                        cr.PrintToPrinter(1, true, 0, 0);
                        cr.Close();
                        cr.Dispose();
                        ds.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    sMess = ex.Message;
                    cr.Close();
                    cr.Dispose();
                    ds.Dispose();
                    return -1;
                }
                
                // 0 is returned only after the viewer has closed or the print call has returned.
                return 0;
            }
            catch (Exception ex)
            {
                sMess = ex.Message;
                return -1;
            }
        }
    }
}
