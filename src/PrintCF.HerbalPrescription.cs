/*
 * Builds and prints herbal prescription sheets for one medication number and stock number.
 * PrnCf_Hist_Zy_1 reads the history tables and PrintHerbalPrescription reads the current tables;
 * otherwise the two run the same steps. Each reads one patient header row, lists the distinct
 * PS_SEQ values of the detail lines, and then, for each copy and each PS_SEQ, fills a one-row
 * header table and a detail table and passes both to PrintPrescription. After every sheet it calls
 * Omd_Class.Print with an operation code. The class members Ps_Qty, Show_Zycfxh and
 * OpdDiagnosisMode (and HerbalPrintFlag in the current-table path) change what is printed.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace Omd_Class
{
    public partial class PrintCF
    {
        /// <summary>
        /// Converts a length to device pixels using the screen's horizontal resolution. GDI index 4
        /// is HORZSIZE (width in millimetres) and index 8 is HORZRES (width in pixels), so the
        /// ratio is pixels per millimetre and length is read as millimetres. Example: 1920 px over
        /// 480 mm gives 4 px/mm, so a length of 10 returns 40. The cast to double keeps integer
        /// division from truncating the ratio.
        /// </summary>
        public static double GetPixels(double length)
        {
            // The Panel exists only to supply a window handle, so that a Graphics object and its
            // device context can be obtained. All three are released in reverse order after the
            // two queries.
            Panel pl = new Panel();
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(pl.Handle);
            IntPtr hdc = g.GetHdc();

            int HorzSize = GetDeviceCaps(hdc, 4); // 横向
            int HorzRes = GetDeviceCaps(hdc, 8);

            g.ReleaseHdc(hdc);
            g.Dispose();
            pl.Dispose();

            return (double)HorzRes / HorzSize * length;
        }

        /// <summary>
        /// Escapes a value for embedding inside a single-quoted SQL literal by doubling each
        /// apostrophe, so O'Neil becomes O''Neil. A null value becomes an empty string and is not
        /// an error.
        /// </summary>
        private static string QuoteSql(string value)
        {
            return value == null ? "" : value.Replace("'", "''");
        }


        /// <summary>
        /// Prints the sheets from MDO_OPD_PD_HIST and MDO_OPD_DTL_HIST and then calls
        /// Omd_Class.Print with mode "1". It returns 0 on success. It returns -1 when no header row
        /// matches, when a sheet or the final Print reports -1, or when any exception is raised;
        /// the exception message is shown first.
        /// </summary>
        public static int PrnCf_Hist_Zy_1(string sStk_No, string sMed_No, string sCan_Flg)
        {
            try
            {
                string sOP = "";
                string sCanNote = "";
                // A cancelled prescription prints with a void notice ("this prescription is void,
                // pharmacy staff please handle") and passes operation code "R" to Omd_Class.Print.
                // Any other flag value, null included, gives "Y" and no notice.
                if (sCan_Flg == "Y")
                {
                    sCanNote = "此处方已作废，请药剂人员处置";
                    sOP = "R";
                }
                else
                    sOP = "Y";
                // Header query joining the dispensing record to the patient record.
                // substr(MED_NO,9) keeps the characters from the ninth onward, so a 12-character
                // number prints as its last 4. SEX maps '1' to male and 2 to female; any other
                // value gives "unknown". FEE_TYPE is looked up in SYS_DICT under the INSU_TYPE
                // parent entry.
                string s = @"select DT_SEQ,
       substr(MED_NO,9) MED_NO,
       a.CHT_ID, a.PAT_NM, AGE(b.BIRT_DT) AGE ,
       DIG_NM,
       DECOCT_NUM,
       HBL_MTHD_NM,
       HOME_TEL PHONE,
       decode(a.SEX,'1','男',2,'女','未知') SEX,
       (select DICT_VALUE from SYS_DICT where DICT_CDE=a.FEE_TYPE
            and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE,
       GETPATADDR(b.CHT_ID) ADDRESS
  from MDO_OPD_PD_HIST a, REG_CHT_PAT b
 where MED_NO='{0}'
   and STK_NO='{1}'
   and a.CHT_ID=b.CHT_ID";
                s = string.Format(s, QuoteSql(sMed_No), QuoteSql(sStk_No));
                DataSet dataset1 = Share.dbAccess.ExecuteDataset(CommandType.Text, s, "MDO_OPD_PD");
                // Only the first header row is read later. An empty result shows "no such
                // medication number" and stops before anything is printed.
                if (dataset1.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("无此领药号！");
                    return -1;
                }


                // Group By gives one row per distinct PS_SEQ. Each of these rows becomes one
                // printed sheet.
                string sql1 = "Select PS_SEQ From MDO_OPD_DTL_HIST Where Med_No='" + QuoteSql(sMed_No) + "' And Stk_No='" + QuoteSql(sStk_No) + "' Group By PS_SEQ";
                DataSet dataset2 = Share.dbAccess.ExecuteDataset(CommandType.Text, sql1, "MDO_OPD_DTL");

                //===============处方打印张数======================
                int iPs_qty = 2;
                // Number of copies of every sheet. If Ps_Qty cannot be converted to Int16, the
                // count falls back to 2. A value of 0 or less prints no sheets, but the final
                // Print call still runs.
                try
                {
                    iPs_qty = Convert.ToInt16(Ps_Qty);
                }
                catch
                {
                    iPs_qty = 2;
                }

                // Copies form the outer loop. With 2 copies and PS_SEQ values P1, P2, P3, the
                // sheets come out as P1, P2, P3, P1, P2, P3: six calls to PrintPrescription.
                for (int k1 = 0; k1 < iPs_qty; k1++)
                {
                    for (int k = 0; k < dataset2.Tables[0].Rows.Count; k++)
                    {
                        // Both tables are rebuilt on every pass, so each sheet receives a fresh
                        // one-row header table and its own detail rows. The column names must
                        // match the fields that PrintPrescription's report reads from them.
                        DataTable dt1 = new DataTable("MED_OPD_PD");
                        dt1.Columns.Clear();
                        dt1.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("PAT_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DIG_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("FEE_DT", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DAYS", Type.GetType("System.Int16")));
                        dt1.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("CHT_ID", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DECOCT_AMT", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DIV_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("WEIGHT1", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));

                        DataTable dt2 = new DataTable("MED_OPD_PD_DTL");
                        // DT_SEQ comes from the header row and PS_SEQ from the current group. This
                        // pair keys the fee date, the ordering doctor, the decoction amount and
                        // the diagnosis lookups.
                        string sDt = dataset1.Tables[0].Rows[0]["DT_SEQ"].ToString();
                        string sPs = dataset2.Tables[0].Rows[k]["PS_SEQ"].ToString();
                        string sDays = "";
                        string freq_nm = "";
                        DataRow dr1 = dt1.NewRow();
                        dr1["MED_NO"] = dataset1.Tables[0].Rows[0]["MED_NO"].ToString();
                        dr1["PAT_NM"] = dataset1.Tables[0].Rows[0]["PAT_NM"].ToString();
                        dr1["SEX"] = dataset1.Tables[0].Rows[0]["SEX"].ToString();
                        dr1["AGE"] = dataset1.Tables[0].Rows[0]["AGE"].ToString();
                        dr1["FEE_TYPE"] = dataset1.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                        dr1["ADDRESS"] = dataset1.Tables[0].Rows[0]["ADDRESS"].ToString();
                        dr1["FEE_DT"] = Omd_Class.GetClnDt(sDt, sPs);
                        dr1["ORD_DOC_NM"] = Omd_Class.GetUsr_Info(Omd_Class.GetOrdDoc(sDt, sPs), "STAFF_NAME");
                        dr1["CHT_ID"] = dataset1.Tables[0].Rows[0]["CHT_ID"].ToString();
                        dr1["PHONE"] = dataset1.Tables[0].Rows[0]["PHONE"].ToString();
                        // The decoction amount is formatted with two decimals, e.g. 5 becomes
                        // "5.00".
                        dr1["DECOCT_AMT"] = Omd_Class.GetHblDecoctAmt(sDt, sPs).ToString("0.00");


                        dt2.Columns.Clear();
                        dt2.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                        dt2.Columns.Add(new DataColumn("MED_QTY", Type.GetType("System.String")));
                        dt2.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));
                        dt2.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                        // Detail lines for one PS_SEQ, in ORD_SEQ order. DOSAGE1 adds a leading
                        // '0' when DOSAGE is below 1, because Oracle renders 0.5 as ".5": DOSAGE
                        // 0.5 with unit g gives "0.5g", and 10 gives "10g". WEIGHT is unit weight
                        // times dosage, with 0 when the herb has no INV_HERBAL_DICT row. WEIGHT1
                        // multiplies that by DAYS.
                        string sql2 = @"select (Select GEN_NM From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       DLVY_QTY||DLVY_UINT DLVY_QTY,
       decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE1,
       ORD_DIV_CDE, 
       Round(TOT_PRC,2) AMT, 
       MTHD_NM, 
       MED_NOTE,
       FREQ_NM, 
       DAYS, 
       (Select TOXIC_DOC From OPD_PRESC_5 where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ) TOXIC_DOC,
       (Select EXC_MED_DOC From OPD_PRESC_5 where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ) EXC_MED_DOC,
       Nvl((select UNIT_WEIGHT from INV_HERBAL_DICT where PRC_CDE=a.PRC_CDE),0)*DOSAGE WEIGHT, 
       Nvl((select UNIT_WEIGHT from INV_HERBAL_DICT where PRC_CDE=a.PRC_CDE),0)*DOSAGE*DAYS WEIGHT1
  from MDO_OPD_DTL_HIST a
 where PS_SEQ={0}
   and MED_NO='{1}'
   and STK_NO='{2}'
 order by ORD_SEQ";
                        // PS_SEQ goes in unquoted as a number and comes straight from the earlier
                        // query. The two caller-supplied values are escaped.
                        sql2 = string.Format(sql2, sPs, QuoteSql(sMed_No), QuoteSql(sStk_No));
                        DataSet dataset4 = Share.dbAccess.ExecuteDataset(CommandType.Text, sql2, "MDO_OPD_DTL_HIST");
                        decimal decWeight = 0;
                        decimal decWeight1 = 0;
                        decimal decAmt = 0;
                        for (int i = 0; i < dataset4.Tables[0].Rows.Count; i++)
                        {
                            // DAYS and FREQ_NM are always taken from the first detail line. The
                            // sheet shows one course length and one frequency for the whole
                            // prescription.
                            sDays = dataset4.Tables[0].Rows[0]["DAYS"].ToString();
                            freq_nm = dataset4.Tables[0].Rows[0]["FREQ_NM"].ToString();
                            DataRow dr2 = dt2.NewRow();
                            // When Show_Zycfxh is "Y", each herb gets a 1-based sequence prefix
                            // ("1 ", "2 ", ...). Either way, the staff name linked to TOXIC_DOC is
                            // appended to the herb name.
                            if (Show_Zycfxh == "Y")
                            {
                                dr2["YAOPIN"] = (i + 1) + " " + dataset4.Tables[0].Rows[i]["YAOPIN"].ToString() + " " + Omd_Class.GetUsr_Info(dataset4.Tables[0].Rows[i]["TOXIC_DOC"].ToString(), "STAFF_NAME");
                            }
                            else
                            {
                                dr2["YAOPIN"] = dataset4.Tables[0].Rows[i]["YAOPIN"].ToString() + " " + Omd_Class.GetUsr_Info(dataset4.Tables[0].Rows[i]["TOXIC_DOC"].ToString(), "STAFF_NAME");
                            }
                            dr2["AMT"] = decimal.Parse(dataset4.Tables[0].Rows[i]["AMT"].ToString());
                            // The dosage text is followed by the staff name linked to EXC_MED_DOC.
                            dr2["MED_QTY"] = dataset4.Tables[0].Rows[i]["DOSAGE1"].ToString() + " " + Omd_Class.GetUsr_Info(dataset4.Tables[0].Rows[i]["EXC_MED_DOC"].ToString(), "STAFF_NAME");
                            // The per-herb note prefers MTHD_NM and falls back to MED_NOTE, in
                            // parentheses. If both are empty, the note is empty.
                            if (dataset4.Tables[0].Rows[i]["MTHD_NM"].ToString() != "")
                            {
                                dr2["MTHD_NM"] = "(" + dataset4.Tables[0].Rows[i]["MTHD_NM"].ToString() + ")";
                            }
                            else if (dataset4.Tables[0].Rows[i]["MED_NOTE"].ToString() != "")
                            {
                                dr2["MTHD_NM"] = "(" + dataset4.Tables[0].Rows[i]["MED_NOTE"].ToString() + ")";
                            }
                            else
                            {
                                dr2["MTHD_NM"] = "";
                            }
                            // Running totals across the lines feed the header. Example: lines with
                            // WEIGHT 10 and 15, at 7 days each, give 25 per dose and 175 in total.
                            // The amount total adds the already rounded line amounts.
                            decWeight += decimal.Parse(dataset4.Tables[0].Rows[i]["WEIGHT"].ToString());
                            decWeight1 += decimal.Parse(dataset4.Tables[0].Rows[i]["WEIGHT1"].ToString());
                            decAmt += decimal.Parse(dataset4.Tables[0].Rows[i]["AMT"].ToString());
                            dt2.Rows.Add(dr2);
                        }

                        // If the prescription has no detail lines, sDays is still empty and
                        // Convert.ToInt16 throws. The outer catch then shows the message and
                        // returns -1.
                        dr1["DAYS"] = Convert.ToInt16(sDays);
                        // Header method text is the frequency, a comma, then the decoction method
                        // from the header row, e.g. "bid,decoct".
                        dr1["MTHD_NM"] = freq_nm + "," + dataset1.Tables[0].Rows[0]["HBL_MTHD_NM"].ToString();
                        dr1["DIV_NM"] = Omd_Class.GetDepNm(dataset4.Tables[0].Rows[0]["ORD_DIV_CDE"].ToString());
                        dr1["WEIGHT"] = decWeight.ToString();
                        dr1["WEIGHT1"] = decWeight1.ToString();
                        dr1["AMT"] = decAmt;
                        // The prescription's own diagnosis is replaced by the visit-level
                        // diagnosis when OpdDiagnosisMode is "1".
                        dr1["DIG_NM"] = Omd_Class.GetPsDigNm(sDt, sPs);
                        if (OpdDiagnosisMode =="1")
                            dr1["DIG_NM"] = Omd_Class.GetOpdDigNm(sDt,"1");
                        // Only one weight gets a label: the total (总重量) when Show_Zweight is "Y",
                        // otherwise the per-dose weight (单贴重量). The other field stays a bare
                        // number.
                        if (Share.Global.GetSysParm("Show_Zweight") == "Y")
                        {
                            dr1["WEIGHT1"] = "总重量："+dr1["WEIGHT1"] + "g";
                        }
                        else
                        {
                            dr1["WEIGHT"] = "单贴重量：" + dr1["WEIGHT"] + "g";
                        }
                        // The second copy (k1 == 1) prints with both weight fields blank. Copies
                        // after the second keep them.
                        if (k1 == 1)
                        {
                            dr1["WEIGHT"] = "";
                            dr1["WEIGHT1"] = "";
                        }
                        dt1.Rows.Add(dr1);
                        dataset2.Dispose();


                        // The sheet title is the unit name followed by "herbal prescription". The
                        // void notice is passed in the same way on every copy. The first failed
                        // sheet aborts the method and skips Omd_Class.Print.
                        if (PrintPrescription("0", Imd_Class.UnitName + "中药处方", "", dt1, dt2, sCanNote, false, false, false) == -1)
                        {
                            return -1;
                        }
                    }
                }
                // Runs once after all sheets are printed, using the R/Y code chosen at the start
                // and mode "1".
                if (Omd_Class.Print(sStk_No, sMed_No, sOP, "1") == -1)
                    return -1;
            }
            catch (Exception exp)
            {
                // Any failure in the steps above, including parse and conversion errors in the
                // data, ends here with a message box and -1.
                MessageBox.Show(exp.Message);
                return -1;
            }
            return 0;
        }


        /// <summary>
        /// Current-table counterpart of PrnCf_Hist_Zy_1. It reads MDO_OPD_PD and MDO_OPD_DTL,
        /// prints the full MED_NO, prints sheets only when HerbalPrintFlag is "Y", and calls
        /// Omd_Class.Print with mode "0". The return codes and the void handling are the same.
        /// </summary>
        public static int PrintHerbalPrescription(string sStk_No, string sMed_No, string sCan_Flg)
        {
            try
            {
                string sOP = "";
                string sCanNote = "";
                if (sCan_Flg == "Y")
                {
                    sCanNote = "此处方已作废，请药剂人员处置";
                    sOP = "R";
                }
                else
                    sOP = "Y";
                // Same header query as the history path, but on MDO_OPD_PD and with MED_NO
                // returned untrimmed.
                string s = @"select DT_SEQ, MED_NO,a.CHT_ID, a.PAT_NM, AGE(b.BIRT_DT) AGE ,
       DIG_NM,
       DECOCT_NUM,
       HBL_MTHD_NM,
       HOME_TEL PHONE,
       decode(a.SEX,'1','男',2,'女','未知') SEX,
       (select DICT_VALUE from SYS_DICT where DICT_CDE=a.FEE_TYPE
            and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE,
       GETPATADDR(b.CHT_ID) ADDRESS
  from MDO_OPD_PD a, REG_CHT_PAT b
 where MED_NO='{0}'
   and STK_NO='{1}'
   and a.CHT_ID=b.CHT_ID";
                s = string.Format(s, QuoteSql(sMed_No), QuoteSql(sStk_No));
                DataSet dataset1 = Share.dbAccess.ExecuteDataset(CommandType.Text, s, "MDO_OPD_PD");
                if (dataset1.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("无此领药号！");
                    return -1;
                }


                // One row per distinct PS_SEQ in the current detail table; each row is one sheet.
                string sql1 = "Select PS_SEQ From MDO_OPD_DTL Where Med_No='" + QuoteSql(sMed_No) + "' And Stk_No='" + QuoteSql(sStk_No) + "' Group By PS_SEQ";
                DataSet dataset2 = Share.dbAccess.ExecuteDataset(CommandType.Text, sql1, "MDO_OPD_DTL");

                //===============处方打印张数======================
                int iPs_qty = 2;
                try
                {
                    iPs_qty = Convert.ToInt16(Ps_Qty);
                }
                catch
                {
                    iPs_qty = 2;
                }

                // Same copy-then-prescription ordering as in the history path.
                for (int k1 = 0; k1 < iPs_qty; k1++)
                {
                    for (int k = 0; k < dataset2.Tables[0].Rows.Count; k++)
                    {
                        DataTable dt1 = new DataTable("MED_OPD_PD");
                        dt1.Columns.Clear();
                        dt1.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("PAT_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DIG_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("FEE_DT", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DAYS", Type.GetType("System.Int16")));
                        dt1.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("CHT_ID", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DECOCT_AMT", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("DIV_NM", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("WEIGHT1", Type.GetType("System.String")));
                        dt1.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));

                        DataTable dt2 = new DataTable("MED_OPD_PD_DTL");
                        string sDt = dataset1.Tables[0].Rows[0]["DT_SEQ"].ToString();
                        string sPs = dataset2.Tables[0].Rows[k]["PS_SEQ"].ToString();
                        string sDays = "";
                        string freq_nm = "";
                        DataRow dr1 = dt1.NewRow();
                        dr1["MED_NO"] = dataset1.Tables[0].Rows[0]["MED_NO"].ToString();
                        dr1["PAT_NM"] = dataset1.Tables[0].Rows[0]["PAT_NM"].ToString();
                        dr1["SEX"] = dataset1.Tables[0].Rows[0]["SEX"].ToString();
                        dr1["AGE"] = dataset1.Tables[0].Rows[0]["AGE"].ToString();
                        dr1["FEE_TYPE"] = dataset1.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                        dr1["ADDRESS"] = dataset1.Tables[0].Rows[0]["ADDRESS"].ToString();
                        dr1["FEE_DT"] = Omd_Class.GetClnDt(sDt, sPs);
                        dr1["ORD_DOC_NM"] = Omd_Class.GetUsr_Info(Omd_Class.GetOrdDoc(sDt, sPs), "STAFF_NAME");
                        dr1["CHT_ID"] = dataset1.Tables[0].Rows[0]["CHT_ID"].ToString();
                        dr1["PHONE"] = dataset1.Tables[0].Rows[0]["PHONE"].ToString();
                        dr1["DECOCT_AMT"] = Omd_Class.GetHblDecoctAmt(sDt, sPs).ToString("0.00");


                        dt2.Columns.Clear();
                        dt2.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                        dt2.Columns.Add(new DataColumn("MED_QTY", Type.GetType("System.String")));
                        // Here the detail AMT column is typed Double. The decimal assigned to it
                        // is converted by the DataRow to the column type.
                        dt2.Columns.Add(new DataColumn("AMT", Type.GetType("System.Double")));
                        dt2.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                        // Same detail query as the history path, run on MDO_OPD_DTL; the columns
                        // and the dosage and weight rules are identical.
                        string sql2 = @"select (Select GEN_NM From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       DLVY_QTY||DLVY_UINT DLVY_QTY,
       decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE1,
       ORD_DIV_CDE, 
       Round(TOT_PRC,2) AMT, 
       MTHD_NM, 
       FREQ_NM, 
       MED_NOTE,
       DAYS, 
       (Select TOXIC_DOC From OPD_PRESC_5 where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ) TOXIC_DOC,
       (Select EXC_MED_DOC From OPD_PRESC_5 where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ) EXC_MED_DOC,
      Nvl((select UNIT_WEIGHT from INV_HERBAL_DICT where PRC_CDE=a.PRC_CDE),0)*DOSAGE WEIGHT,
       Nvl((select UNIT_WEIGHT from INV_HERBAL_DICT where PRC_CDE=a.PRC_CDE),0)*DOSAGE*DAYS WEIGHT1
  from MDO_OPD_DTL a
 where PS_SEQ={0}
   and MED_NO='{1}'
   and STK_NO='{2}'
 order by ORD_SEQ";
                        sql2 = string.Format(sql2, sPs, QuoteSql(sMed_No), QuoteSql(sStk_No));
                        DataSet dataset4 = Share.dbAccess.ExecuteDataset(CommandType.Text, sql2, "MDO_OPD_DTL");
                        decimal decWeight = 0;
                        decimal decWeight1 = 0;
                        decimal decAmt = 0;
                        for (int i = 0; i < dataset4.Tables[0].Rows.Count; i++)
                        {
                            // As in the history path, DAYS and FREQ_NM come from the first detail
                            // line only.
                            sDays = dataset4.Tables[0].Rows[0]["DAYS"].ToString();
                            freq_nm = dataset4.Tables[0].Rows[0]["FREQ_NM"].ToString();
                            DataRow dr2 = dt2.NewRow();
                            if (Show_Zycfxh == "Y")
                            {
                                dr2["YAOPIN"] = (i + 1) + " " + dataset4.Tables[0].Rows[i]["YAOPIN"].ToString() + " " + Omd_Class.GetUsr_Info(dataset4.Tables[0].Rows[i]["TOXIC_DOC"].ToString(), "STAFF_NAME");
                            }
                            else
                            {
                                dr2["YAOPIN"] = dataset4.Tables[0].Rows[i]["YAOPIN"].ToString() + " " + Omd_Class.GetUsr_Info(dataset4.Tables[0].Rows[i]["TOXIC_DOC"].ToString(), "STAFF_NAME");
                            }
                            dr2["AMT"] = decimal.Parse(dataset4.Tables[0].Rows[i]["AMT"].ToString());
                            dr2["MED_QTY"] = dataset4.Tables[0].Rows[i]["DOSAGE1"].ToString() + " " + Omd_Class.GetUsr_Info(dataset4.Tables[0].Rows[i]["EXC_MED_DOC"].ToString(), "STAFF_NAME");
                            if (dataset4.Tables[0].Rows[i]["MTHD_NM"].ToString() != "")
                            {
                                dr2["MTHD_NM"] = "(" + dataset4.Tables[0].Rows[i]["MTHD_NM"].ToString() + ")";
                            }
                            else if (dataset4.Tables[0].Rows[i]["MED_NOTE"].ToString() != "")
                            {
                                dr2["MTHD_NM"] = "(" + dataset4.Tables[0].Rows[i]["MED_NOTE"].ToString() + ")";
                            }
                            else
                            {
                                dr2["MTHD_NM"] = "";
                            }
                            decWeight += decimal.Parse(dataset4.Tables[0].Rows[i]["WEIGHT"].ToString());
                            decWeight1 += decimal.Parse(dataset4.Tables[0].Rows[i]["WEIGHT1"].ToString());
                            decAmt += decimal.Parse(dataset4.Tables[0].Rows[i]["AMT"].ToString());
                            dt2.Rows.Add(dr2);
                        }

                        // Throws for a prescription with no detail lines, and the method returns
                        // -1 through the catch.
                        dr1["DAYS"] = Convert.ToInt16(sDays);
                        dr1["MTHD_NM"] = freq_nm + "," + dataset1.Tables[0].Rows[0]["HBL_MTHD_NM"].ToString();
                        dr1["DIV_NM"] = Omd_Class.GetDepNm(dataset4.Tables[0].Rows[0]["ORD_DIV_CDE"].ToString());
                        dr1["AMT"] = decAmt;
                        dr1["WEIGHT"] = decWeight.ToString();
                        dr1["WEIGHT1"] = decWeight1.ToString();
                        dr1["DIG_NM"] = Omd_Class.GetPsDigNm(sDt, sPs);
                        if (OpdDiagnosisMode == "1")
                            dr1["DIG_NM"] = Omd_Class.GetOpdDigNm(sDt, "1");
                        if (Share.Global.GetSysParm("Show_Zweight") == "Y")
                        {
                            dr1["WEIGHT1"] = "总重量："+dr1["WEIGHT1"] + "g";
                        }
                        else
                        {
                            dr1["WEIGHT"] = "单贴重量：" + dr1["WEIGHT"] + "g";
                        }
                        // The second copy again prints with blank weights.
                        if (k1 == 1)
                        {
                            dr1["WEIGHT"] = "";
                            dr1["WEIGHT1"] = "";
                        }
                        dt1.Rows.Add(dr1);
                        dataset2.Dispose();




                        // When HerbalPrintFlag is not "Y", every table is still queried and built
                        // but no sheet is printed. Omd_Class.Print is still called afterwards.
                        if (HerbalPrintFlag == "Y")
                        {
                            if (PrintPrescription("0", Imd_Class.UnitName + "中药处方", "", dt1, dt2, sCanNote, false, false, false) == -1)
                            {
                                return -1;
                            }
                        }

                    }
                }
                // Runs after the loops with mode "0", even when no sheet was printed because of
                // the flag or a copy count of zero.
                if (Omd_Class.Print(sStk_No, sMed_No, sOP, "0") == -1)
                    return -1;
            }
            catch (Exception exp)
            {
                // Shows the exception text and returns -1, as in the history path.
                MessageBox.Show(exp.Message);
                return -1;
            }
            return 0;
        }
    }
}
