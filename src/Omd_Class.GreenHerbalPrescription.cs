/*
 * Prints a herbal prescription labelled as a green-channel prescription, using the inpatient
 * report layout. One header row is read from the prescription joined to the patient record. Then,
 * for each copy, fresh header and detail tables are built, bound to the report and sent to the
 * printer. The method returns 0 when every copy finishes and -1 when a lookup fails, an exception
 * occurs or the user cancels. The static fields at the end are read from system parameters when
 * the class is initialised.
 */
using System;
using System.Data;
using Share;
using System.Windows.Forms;

namespace Omd_Class
{
    public partial class Omd_Class
    {
        // 打印绿色通道处方(住院单)
        public static int PrnCf_Green_Zy(string sStk_No, string sDt_Seq, string sPs_Seq, string sExec_Flg)
        {
            try
            {
                // Passed to the report as the printtime parameter; nothing assigns it afterwards,
                // so it stays empty.
                string printtime = "";
                // MED_NO and DIG_NM are returned blank here and DIG_NM is filled later from
                // separate lookups. SEX maps '1' to 男 and 2 to 女, and any other value becomes 未知.
                string sql = @"select a.REG_SEQ DT_SEQ,
        '' MED_NO,
        a.CHT_ID,
        b.PAT_NM,
       age(BIRT_DT) AGE,
        '' DIG_NM,
       DAYS,
       Nvl(HBL_DECOCT_NUM,0) DECOCT_NUM,
       (select MTHD_NM from MST_MOTHOD where MTHD_CDE=a.ORD_MTHD_CDE) HBL_MTHD_NM,
       HOME_TEL PHONE,
       decode(b.SEX,'1','男',2,'女','未知') SEX,
       (select DICT_VALUE from SYS_DICT where DICT_CDE=b.INSU_TYPE
            and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE,
       GETPATADDR(b.CHT_ID) ADDRESS
   from OPD_PRESC a, REG_CHT_PAT b
  where PS_SEQ='{0}'
    and REG_SEQ='{1}'
    and a.CHT_ID=b.CHT_ID ";
                // {0} takes the prescription sequence and {1} the registration sequence, so the
                // argument order must match the WHERE clause. Both values are escaped because they
                // sit inside quoted literals.
                sql = string.Format(sql, EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sDt_Seq));
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MDO_OPD_PD");
                // Only the first returned row is used; when there are none the user is told and
                // nothing prints.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("无此处方号！");
                    return -1;
                }
                // Copy count defaults to 2 and falls back to 2 when PrintCF.Ps_Qty cannot be
                // converted to Int16. A value of 0 or less skips the loop and returns 0 without
                // printing.
                int Ps_Qty = 2;
                try
                {
                   Ps_Qty = Convert.ToInt16(PrintCF.Ps_Qty);
                }
                catch
                {
                    Ps_Qty = 2;
                }
                // Each pass prints one copy. Copy index 1, the second copy, gets a blank diagnosis
                // and weight; with Ps_Qty = 3, copies 0 and 2 carry full data.
                for (int w = 0; w < Ps_Qty; w++)
                {
                    // Table and column names here and in dtDetail are what the report's fields
                    // bind to.
                    DataTable dt = new DataTable("MED_OPD_PD");
                    dt.Columns.Clear();
                    dt.Columns.Add(new DataColumn("MED_NO",Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("PAT_NM", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("DIG_NM", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("FEE_DT", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("DAYS", Type.GetType("System.Int16")));
                    dt.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("CHT_ID", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("DECOCT_AMT", Type.GetType("System.Double")));
                    dt.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("DIV_NM", Type.GetType("System.String")));
                    dt.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                    DataTable dtDetail = new DataTable("MED_OPD_PD_DTL");

                    // DAYS is kept as text and converted to Int16 after the detail loop. A
                    // non-numeric value throws there and ends in the outer catch.
                    string dayscf = ds.Tables[0].Rows[0]["DAYS"].ToString();
                    string sFreq = "";

                    DataRow ndr = dt.NewRow();
                    ndr["MED_NO"] = ds.Tables[0].Rows[0]["MED_NO"].ToString();
                    ndr["PAT_NM"] = ds.Tables[0].Rows[0]["PAT_NM"].ToString();
                    ndr["SEX"] = ds.Tables[0].Rows[0]["SEX"].ToString();
                    ndr["AGE"] = ds.Tables[0].Rows[0]["AGE"].ToString();
                    ndr["FEE_TYPE"] = ds.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                    ndr["ADDRESS"] = ds.Tables[0].Rows[0]["ADDRESS"].ToString();
                    // Diagnosis comes from the prescription, or from the outpatient diagnosis when
                    // OpdDiagnosisMode is "1".
                    ndr["DIG_NM"] = GetPsDigNm(sDt_Seq, sPs_Seq);   //诊断 
                    if (PrintCF.OpdDiagnosisMode == "1")
                        ndr["DIG_NM"] = GetOpdDigNm(sDt_Seq, "1");  // 诊断
                    if (w == 1)
                        ndr["DIG_NM"] = "    ";
                    ndr["FEE_DT"] = GetClnDt(sDt_Seq, sPs_Seq);
                    // GetOrdDoc returns the ordering staff id, which is resolved to a display
                    // name.
                    ndr["ORD_DOC_NM"] = GetUsr_Info(GetOrdDoc(sDt_Seq, sPs_Seq), "STAFF_NAME");
                    ndr["CHT_ID"] = ds.Tables[0].Rows[0]["CHT_ID"].ToString();
                    ndr["PHONE"] = ds.Tables[0].Rows[0]["PHONE"].ToString();
                    // 算价格
                    ndr["DECOCT_AMT"] = GetHblDecoctAmt(sDt_Seq, sPs_Seq).ToString("0.00");

                    dtDetail.Columns.Clear();
                    dtDetail.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                    dtDetail.Columns.Add(new DataColumn("MED_QTY", Type.GetType("System.String")));
                    dtDetail.Columns.Add(new DataColumn("AMT", Type.GetType("System.Double")));
                    dtDetail.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));

                    // DOSAGE1 prefixes '0' when QUANTITY is below 1, so a quantity of .5 in g is
                    // shown as "0.5g". AMT is unit price times quantity rounded to 2 places.
                    // WEIGHT is unit weight times quantity, or 0 when the herb has no weight
                    // entry.
                    string sql1 = @"select  ITEM_NM YAOPIN,
        QUANTITY||DOSG_UNT DLVY_QTY,
        decode(sign(QUANTITY-1),-1,'0','')||QUANTITY||DOSG_UNT DOSAGE1,
        Round(ORD_TOT_PRC*QUANTITY, 2) AMT, 
        HBL_MTHD_CDE MTHD_NM,
        (select DICT_VALUE from SYS_DICT where DICT_CDE=a.FREQ_CDE
                            and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='FREQ_CDE')) FREQ_NM,
        TOXIC_DOC,
        EXC_MED_DOC,
        Nvl((select UNIT_WEIGHT from INV_HERBAL_DICT where PRC_CDE=a.ITEM_CDE),0)*QUANTITY WEIGHT,NOTE
   from OPD_PRESC_5 a
  where PS_SEQ='{0}'
    and REG_SEQ='{1}'
  order by ORD_SEQ";
                    sql1 = string.Format(sql1, EscapeSqlLiteral(sPs_Seq), EscapeSqlLiteral(sDt_Seq));
                    DataSet ds1 = Share.dbAccess.ExecuteDataset(CommandType.Text, sql1, "MDO_OPD_DTL_HIST");
                    double ss_weight = 0;
                    for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                    {
                        // Frequency is read from row 0 on every pass. If there are no detail rows
                        // it stays empty, and the header method text then starts with a comma.
                        sFreq = ds1.Tables[0].Rows[0]["FREQ_NM"].ToString();
                        DataRow dr = dtDetail.NewRow();
                        // Drug name and dosage are each followed by the staff name resolved from
                        // TOXIC_DOC and EXC_MED_DOC respectively.
                        dr["YAOPIN"] = ds1.Tables[0].Rows[i]["YAOPIN"].ToString() + " " + GetUsr_Info(ds1.Tables[0].Rows[i]["TOXIC_DOC"].ToString(), "STAFF_NAME");
                        dr["AMT"] = double.Parse(ds1.Tables[0].Rows[i]["AMT"].ToString());
                        dr["MED_QTY"] = ds1.Tables[0].Rows[i]["DOSAGE1"].ToString() + " " + GetUsr_Info(ds1.Tables[0].Rows[i]["EXC_MED_DOC"].ToString(), "STAFF_NAME");
                        // The herbal method code is shown in parentheses; the note is used only
                        // when the code is empty, and an empty string when both are.
                        if (ds1.Tables[0].Rows[i]["MTHD_NM"].ToString() != "")
                        {
                            dr["MTHD_NM"] = "(" + ds1.Tables[0].Rows[i]["MTHD_NM"].ToString() + ")";
                        }
                        else if (ds1.Tables[0].Rows[i]["NOTE"].ToString() != "")
                        {
                            dr["MTHD_NM"] = "(" + ds1.Tables[0].Rows[i]["NOTE"].ToString() + ")";
                        }
                        else dr["MTHD_NM"] = "";

                        // Running total of herb weight; for herbs weighing 10, 15 and 6 the header
                        // shows "31".
                        ss_weight = ss_weight + double.Parse(ds1.Tables[0].Rows[i]["WEIGHT"].ToString());
                        dtDetail.Rows.Add(dr);
                    }
                    ndr["DAYS"] = Convert.ToInt16(dayscf);
                    // Joins frequency and overall method, for example "每日两次,水煎服".
                    ndr["MTHD_NM"] = sFreq + "," + ds.Tables[0].Rows[0]["HBL_MTHD_NM"].ToString();
                    ndr["DIV_NM"] = GetDepNm(GetOrdDiv(sDt_Seq, sPs_Seq));
                    ndr["WEIGHT"] = ss_weight.ToString();
                    // The diagnosis is set again here, and this is the value stored in the row;
                    // the second copy then gets empty diagnosis and weight.
                    ndr["DIG_NM"] = GetPsDigNm(sDt_Seq, sPs_Seq);
                    if (PrintCF.OpdDiagnosisMode == "1")
                        ndr["DIG_NM"] = GetOpdDigNm(sDt_Seq, "1");  // 诊断
                    if (w == 1)
                    {
                        ndr["DIG_NM"] = "";  
                        ndr["WEIGHT"] = "";
                    }
                    dt.Rows.Add(ndr);

                    #region  打印

                    // The printer name is read from the Printer section of the ini file on every
                    // copy, so the prompts below can appear once per copy.
                    string sIni_Prn_Name = Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", iniFilePath);
                    // With no configured printer the user may continue, and the report then goes
                    // out with an empty printer name.
                    if (string.IsNullOrEmpty(sIni_Prn_Name))
                    {
                        DialogResult returnValue1 = MessageBox.Show("Omd.ini未设置对应打印机,是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                        if (returnValue1 != DialogResult.OK) return -1;
                    }
                    string sNote1 = "";
                    if (!string.IsNullOrEmpty(sIni_Prn_Name))
                    {
                        // If the named printer is not found, sNote1 holds the reason; choosing OK
                        // clears the name and continues.
                        if (!Share.Global.SearchPrinter(sIni_Prn_Name, ref sNote1))
                        {
                            DialogResult returnValue1 = MessageBox.Show(sNote1 + ",是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                            if (returnValue1 != DialogResult.OK)
                            {
                                return -1;
                            }
                            else
                                sIni_Prn_Name = "";
                        }
                    }
                    // 注册设置打印单.
                    Inv_Rep.MED_OPD_PD_ZY.MED_OPD_PD_ZY rptR = new Inv_Rep.MED_OPD_PD_ZY.MED_OPD_PD_ZY();
                    // Header and detail tables travel together in one DataSet as the report data
                    // source.
                    DataSet dd = new DataSet();
                    dd.Tables.Add(dt);
                    dd.Tables.Add(dtDetail);
                    rptR.SetDataSource(dd);
                    rptR.SetParameterValue("danwei", Imd_Class.UnitName);
                    rptR.SetParameterValue("printtime", printtime);
                    rptR.SetParameterValue("IsGreen", "绿色通道处方");
                    try
                    {
                        // Output is sent only when HerbalPrintFlag is "Y": one collated copy of
                        // all pages. Otherwise the report is built and released unprinted.
                        if (PrintCF.HerbalPrintFlag == "Y")
                        {
                            rptR.PrintOptions.PrinterName = sIni_Prn_Name;
                            rptR.PrintToPrinter(1, true, 0, 0);
                        }
                        rptR.Close();
                        rptR.Dispose();
                        dd.Dispose();
                    }
                    catch (Exception eErr)
                    {
                        // A print failure releases the report and data, shows the error and skips
                        // any remaining copies.
                        rptR.Close();
                        rptR.Dispose();
                        dd.Dispose();
                        MessageBox.Show(eErr.Message);
                        return -1;
                    }
                    #endregion
                }
                // Reached only after every copy completed without cancel or error.
                return 0;
            }
            catch (Exception eErr)
            {
                // Catches query, parsing and conversion errors raised anywhere above.
                MessageBox.Show(eErr.Message);
                return -1;
            }
        }

        /// <summary>
        /// These fields are evaluated once when the class is initialised and are not read by the
        /// method in this file.
        /// </summary>
        public static string Lab_Format = Global.GetSysParm("Lab_Format");
        public static string Green_Days = Global.GetSysParm("GREEN_DAYS");
        public static string sMed_Acc_Class = Global.GetSysParm("MED_ACC_CLASS");
        public static string sBidOrRetail = Global.GetSysParm("BidOrRetail");
    }
}
