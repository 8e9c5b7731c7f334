/*
 * Prints the ordinary (green) outpatient prescription and, when any drug's method is flagged as
 * treatment, a separate treatment sheet for one registration visit and prescription. It reads the
 * registration row and builds one header row for each form, then reads the prescription's active
 * drug orders sorted by GM_SEQ. A single loop over those orders does three jobs: it queues and
 * prints medicine labels, it fills the treatment-sheet detail with numbered usage lines, and it
 * merges each run of rows that share a GM_SEQ into one prescription detail entry. The header rows
 * are added only after the loop, once totals are known. Printer checks, the form type and the
 * PrintCF switches then decide which forms PrintCF.PrintPrescription receives.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Omd_Class
{
	/// <summary>
	/// 打印处方笺显示
	/// </summary>
	public partial class Omd_Class
    {
        #region 打印病理处方

        //// ' 绿色笺 普通处方
        public static int PrnCf_Green(string sStk_No, string sDt_Seq, string sPs_Seq, string sExec_Flg)
        {
            // Any exception inside the body is shown in a message box and turned into -1. This
            // includes a parse failure on DAYS, RTL_PRC or JINE in any drug row, so one bad row
            // stops every form from printing.
            try
            {
                // sPrn_bottled is never reassigned in this method. Every label-printing test below
                // therefore depends only on PrintCF.IsPrnLab.
                string sPrn_bottled = "";
                // These are the defaults for an ordinary prescription. The pediatric check after
                // the drug query can change the category, and the special-drug check near the end
                // can override both the title and the category.
                string sCf_Title = "普通处方笺";
                string sCf_Leibie = "普通\r\n处方";
                string sPishi = "";
                string sJmdz_Ts = "";
                string msg = "";

                // Expects one registration row keyed by the visit id. decode maps sex code '1'/'2'
                // to 男/女 and visit type 'E' to 急, leaving anything else blank. The fee type is the
                // SYS_DICT child entry under INSU_TYPE. MED_NO, WEIGHT and RECEIVABLES are
                // selected as empty literals so the copy code below can read them like real
                // columns.
                string sSQL_Reg = " select '' MED_NO,"
                    + " CHT_ID CHI_ID, NAME PAI_NM,"
                    + "       decode(SEX,'1','男','2','女') SEX,"
                    + "       decode(VIEW_TYPE,'E','急','') OEI_FLG, "
                    + "        (select DICT_VALUE from SYS_DICT where DICT_CDE=a.INSU_TYPE "
                    + "                            and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE, "
                    + "       GETPATADDR(CHT_ID) ADDR,"
                    + "       '' WEIGHT,  "
                    + "        '' RECEIVABLES,  "
                    + "        age(BIRT_DT) AGE "
                    + "   from REG_TICKET a  "
                    + "  where REG_TICKET_ID='" + EscapeSqlLiteral(sDt_Seq) + "'";

                DataSet dsReg = Share.dbAccess.ExecuteDataset(
                    CommandType.Text, sSQL_Reg, "REG_TICKET");

                // With no registration row the method stops here, before any drug query or
                // printing.
                if (dsReg.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("无此病人挂号信息！");
                    return -1;
                }

                // Header for the doctor's prescription form. It gets exactly one row, filled below
                // and added to the table only after the drug loop has computed AMT.
                DataTable MedOPDPDDt = new DataTable("MDO_OPD_PD");
                MedOPDPDDt.Columns.Clear();
                MedOPDPDDt.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("CHI_ID", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("PAI_NM", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("OEI_FLG", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("RECEIVABLES", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("DIG_NM", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("CLN_DT", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("ORD_DIV_NM", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                MedOPDPDDt.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));

                // Header for the treatment sheet. It has the same patient fields, plus the
                // infusion count (JMSY), PISHI, the warning text (JMDZ_TS) and the diagnosis under
                // DIG_NAME.
                DataTable MedPayPDDt = new DataTable("MED_OPD_PD");
                MedPayPDDt.Columns.Clear();
                MedPayPDDt.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("CHI_ID", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("PAI_NM", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("OEI_FLG", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("RECEIVABLES", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("CLN_DT", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("ORD_DIV_NM", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));
                MedPayPDDt.Columns.Add(new DataColumn("JMSY", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("PISHI", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("JMDZ_TS", Type.GetType("System.String")));
                MedPayPDDt.Columns.Add(new DataColumn("DIG_NAME", Type.GetType("System.String")));  //诊断，治疗单读DIG_NAME

                // Detail tables for the two forms. Their columns are defined after the header rows
                // are filled.
                DataTable MedOPDDtlDt = new DataTable("MDO_OPD_DTL");
                DataTable MedPayDtlDt = new DataTable("MED_OPD_DTL");


                // Label buffer. A row is queued for each drug whose method has the print flag. The
                // buffer is printed and cleared when a single drug or a GM_SEQ group finishes, so
                // one print call can carry several labels.
                DataTable MedLblDt = new DataTable();
                MedLblDt.Columns.Clear();
                MedLblDt.Columns.Add(new DataColumn("PAT_NM", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("BED_CDE", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("PRC_CDE", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("STOR_COND", Type.GetType("System.String")));
                MedLblDt.Columns.Add(new DataColumn("SELF_FLG", Type.GetType("System.String")));

                // The department, clinic time and ordering doctor are looked up by visit and
                // prescription, not taken from the registration row. The department code is kept
                // because the pediatric test below needs it.
                string sCht_Id = dsReg.Tables[0].Rows[0]["CHI_ID"].ToString();
                string sOrd_Div = GetOrdDiv(sDt_Seq, sPs_Seq);
                string sOrd_Div_Nm = GetDepNm(sOrd_Div);
                string sCln_Dt = GetClnDt(sDt_Seq, sPs_Seq);
                string sOrd_Doc_Nm = GetUsr_Info(GetOrdDoc(sDt_Seq, sPs_Seq), "STAFF_NAME");

                // This row is filled now but added to MedOPDPDDt only after the loop, when AMT is
                // set.
                DataRow rMedOPDPDDt = MedOPDPDDt.NewRow();
                rMedOPDPDDt["MED_NO"] = dsReg.Tables[0].Rows[0]["MED_NO"].ToString(); //病人病理号
                rMedOPDPDDt["CHI_ID"] = dsReg.Tables[0].Rows[0]["CHI_ID"].ToString();
                rMedOPDPDDt["PAI_NM"] = dsReg.Tables[0].Rows[0]["PAI_NM"].ToString();
                rMedOPDPDDt["SEX"] = dsReg.Tables[0].Rows[0]["SEX"].ToString();
                rMedOPDPDDt["AGE"] = dsReg.Tables[0].Rows[0]["AGE"].ToString();
                rMedOPDPDDt["OEI_FLG"] = dsReg.Tables[0].Rows[0]["OEI_FLG"].ToString();
                rMedOPDPDDt["FEE_TYPE"] = dsReg.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                rMedOPDPDDt["WEIGHT"] = dsReg.Tables[0].Rows[0]["WEIGHT"].ToString();
                // Phone and address for the prescription come from patient lookups. The
                // treatment-sheet header below instead takes its address from the ADDR column of
                // the registration query.
                rMedOPDPDDt["PHONE"] = Imd_Class.GetPatNm(sCht_Id, "HOME_TEL");
                rMedOPDPDDt["ADDRESS"] = Imd_Class.GetPatNm(sCht_Id, "PAT_ADDR");
                rMedOPDPDDt["RECEIVABLES"] = dsReg.Tables[0].Rows[0]["RECEIVABLES"].ToString();
                rMedOPDPDDt["DIG_NM"] = GetPsDigNm(sDt_Seq, sPs_Seq);   //诊断
                rMedOPDPDDt["CLN_DT"] = sCln_Dt;   //时间
                rMedOPDPDDt["ORD_DIV_NM"] = sOrd_Div_Nm; //科室  
                rMedOPDPDDt["ORD_DOC_NM"] = sOrd_Doc_Nm; //医生 

                DataRow rMedPayDt = MedPayPDDt.NewRow();
                rMedPayDt["MED_NO"] = dsReg.Tables[0].Rows[0]["MED_NO"].ToString(); //病人病理号
                rMedPayDt["CHI_ID"] = dsReg.Tables[0].Rows[0]["CHI_ID"].ToString();
                rMedPayDt["PAI_NM"] = dsReg.Tables[0].Rows[0]["PAI_NM"].ToString();
                rMedPayDt["SEX"] = dsReg.Tables[0].Rows[0]["SEX"].ToString();
                rMedPayDt["AGE"] = dsReg.Tables[0].Rows[0]["AGE"].ToString();
                rMedPayDt["OEI_FLG"] = dsReg.Tables[0].Rows[0]["OEI_FLG"].ToString();
                rMedPayDt["FEE_TYPE"] = dsReg.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                rMedPayDt["WEIGHT"] = dsReg.Tables[0].Rows[0]["WEIGHT"].ToString();
                rMedPayDt["PHONE"] = Imd_Class.GetPatNm(sCht_Id, "HOME_TEL");
                rMedPayDt["ADDRESS"] = dsReg.Tables[0].Rows[0]["ADDR"].ToString();
                rMedPayDt["RECEIVABLES"] = dsReg.Tables[0].Rows[0]["RECEIVABLES"].ToString();
                rMedPayDt["CLN_DT"] = sCln_Dt;   //时间
                rMedPayDt["ORD_DIV_NM"] = sOrd_Div_Nm; //科室  
                rMedPayDt["ORD_DOC_NM"] = sOrd_Doc_Nm; //医生 
                // Copies the diagnosis from the prescription row so both forms show the same text
                // without a second lookup.
                rMedPayDt["DIG_NAME"] = rMedOPDPDDt["DIG_NM"];   //诊断

                // In the prescription detail, TOT_PRC holds the unit retail price (converted to
                // package price when needed) and JINE holds the line amount.
                MedOPDDtlDt.Columns.Clear();
                MedOPDDtlDt.Columns.Add(new DataColumn("SEQ", Type.GetType("System.String")));
                MedOPDDtlDt.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                MedOPDDtlDt.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));
                MedOPDDtlDt.Columns.Add(new DataColumn("TOT_PRC", Type.GetType("System.Double")));
                MedOPDDtlDt.Columns.Add(new DataColumn("JINE", Type.GetType("System.Double")));
                MedOPDDtlDt.Columns.Add(new DataColumn("PS_USE", Type.GetType("System.String")));
                MedOPDDtlDt.Columns.Add(new DataColumn("REMARKS", Type.GetType("System.String")));

                // Treatment-sheet detail rows keep the raw unit price (RTL_PRC) and also carry the
                // skin-test text.
                MedPayDtlDt.Columns.Clear();
                MedPayDtlDt.Columns.Add(new DataColumn("SEQ", Type.GetType("System.String")));
                MedPayDtlDt.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                MedPayDtlDt.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));
                MedPayDtlDt.Columns.Add(new DataColumn("RTL_PRC", Type.GetType("System.Double")));
                MedPayDtlDt.Columns.Add(new DataColumn("JINE", Type.GetType("System.Double")));
                MedPayDtlDt.Columns.Add(new DataColumn("PS_USE", Type.GetType("System.String")));
                MedPayDtlDt.Columns.Add(new DataColumn("REMARKS", Type.GetType("System.String")));
                MedPayDtlDt.Columns.Add(new DataColumn("SKIN_TEST", Type.GetType("System.String")));

                // Reads the active drug orders (DC_FLG 'N', ORD_TYPE '1') for this stock point,
                // visit and prescription. EXEC_FLG is matched with LIKE, so the caller may pass a
                // pattern. The ORDER BY GM_SEQ matters, because the loop finds group boundaries
                // only by comparing adjacent rows. DOSAGE1 adds a leading '0' when QUANTITY is
                // below 1, because Oracle prints 0.5 as ".5": quantity 0.5 with unit "g" becomes
                // "0.5g".
                string sDrug_sql = "Select CHT_ID,PS_SEQ,ITEM_CDE PRC_CDE,GM_SEQ,QUANTITY DOSAGE,DOSG_UNT PRES_UNIT,"
                                + "       nvl(MTHD_CDE,APROCH_CDE) MTHD_CDE,SELF_PROV_FLG,"
                                + "       (Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.ITEM_CDE) YAOPIN,"
                                + "       PD_QTY||PD_UNT DLVY_QTY, "
                                + "       decode(sign(QUANTITY-1),-1,'0','')||QUANTITY||DOSG_UNT DOSAGE1,"
                                + "       SELF_PRC RTL_PRC , ORD_TOT_PRC JINE,"
                                + "       decode(SKIN_TEST,'Y','未皮试','+','阳性','-','阴性','') SKIN_TEST, "
                                + "       decode(NOTE,'','',NOTE||' ') REMARKS,"
                                + "       (select MTHD_NM from MST_MOTHOD where MTHD_CDE=nvl(a.MTHD_CDE,a.APROCH_CDE)) MTHD_NM,"
                                + "       FREQ_CDE,"
                                + "       (select FREQ_NM from MST_FREQUENCY where FREQ_CDE=a.FREQ_CDE) FREQ_NM,"
                                + "       DAYS,"
                                + "       EXCEP_QUANTITY "
                                + "  From OPD_DRUG a"
                                + " where DC_FLG='N' " 
                                + "   and EXEC_FLG like '{0}' "
                                + "   and ORD_TYPE = '1'  "
                                + "   and PS_SEQ='{3}'  "
                                + "   and REG_SEQ='{1}'  "
                                + "   and STK_NO='{2}'"
                                + " order by GM_SEQ";

                // Placeholder order is {0} execution flag, {1} visit id, {2} stock number and {3}
                // prescription number, matching their positions in the SQL text. Any literal brace
                // added to the SQL would make string.Format throw.
                sDrug_sql = string.Format(sDrug_sql, EscapeSqlLiteral(sExec_Flg), EscapeSqlLiteral(sDt_Seq), EscapeSqlLiteral(sStk_No), EscapeSqlLiteral(sPs_Seq));
                DataSet dsDrug = Share.dbAccess.ExecuteDataset(CommandType.Text, sDrug_sql, "OPD_DRUG");

                // The current sequence label. It is advanced only inside the treatment branch, and
                // the prescription detail also uses it as its SEQ prefix.
                string sId = "1";
                string sOther_Cond = "";
                string sCure_Use = "";
                string sDosage = "";

                // cf_num counts numbered entries on the treatment sheet. The "@" starting values
                // cannot equal a real GM_SEQ, so row 0 never counts as continuing a previous
                // group. sPre_GM_SEQ tracks the previous row for the treatment branch, and
                // sPre_GM_SEQ2 does the same for the prescription branch.
                int cf_num = 1;
                string sPre_GM_SEQ = "@";
                string sPre_GM_SEQ2 = "@";

                // Running amount for the prescription detail entry being built. A grouped entry
                // sums JINE over all its rows, and the value is reset after each detail row is
                // written.
                decimal decOther_Amt = 0m;


                // Prescriptions from a department listed in PrintCF.Ped_Div print with the
                // pediatric category, unless a special-drug category replaces it later.
                if (PrintCF.Ped_Div.IndexOf(sOrd_Div) > -1)
                    sCf_Leibie = "儿科";

                // blnZld becomes true once any row's method is a treatment method. It controls the
                // infusion warning and whether the treatment sheet prints.
                bool blnZld = false;
                string sMtrl_Psn_Detl = "";
                decimal decAmt = 0m;
                // decAmt totals the prescription form. decJmsyTotAmt totals only the treatment
                // rows and becomes the treatment sheet's AMT.
                decimal decJmsyTotAmt = 0m;
                for (int j = 0; j < dsDrug.Tables[0].Rows.Count; j++)
                {
                    string sMthd_Cde = dsDrug.Tables[0].Rows[j]["MTHD_CDE"].ToString();
                    string sStor_Cond = GetStorCond(dsDrug.Tables[0].Rows[j]["PRC_CDE"].ToString());
                    // GetCureFlg is called again for the same code just below, to choose the
                    // treatment branch.
                    if (GetCureFlg(sMthd_Cde) == "Y")
                        blnZld = true;

                    // The label text combines per-dose amount, method, frequency and the raw DAYS
                    // value. Unlike the usage lines, it does not use the CalcDays result.
                    if (GetMthdPrnFlg(sMthd_Cde) == "Y")
                    {
                        DataRow newRow = MedLblDt.NewRow();
                        newRow["PAT_NM"] = GetPatNm(dsDrug.Tables[0].Rows[j]["CHT_ID"].ToString()); //病人姓名
                        newRow["BED_CDE"] = ""; //病床号
                        newRow["MED_NO"] = "";  //病人病理号
                        newRow["MTHD_NM"] = "用法：每次" + dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString() + "," + dsDrug.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"] + "共" + dsDrug.Tables[0].Rows[j]["DAYS"].ToString() + "天"; //用法
                        newRow["PRC_CDE"] = dsDrug.Tables[0].Rows[j]["PRC_CDE"].ToString();
                        newRow["DLVY_QTY"] = "共" + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString();
                        newRow["STOR_COND"] = sStor_Cond;
                        newRow["SELF_FLG"] = dsDrug.Tables[0].Rows[j]["SELF_PROV_FLG"].ToString();
                        MedLblDt.Rows.Add(newRow);
                    }

                    // CalcDays turns frequency and ordered days into the day count printed on both
                    // forms. Int16.Parse throws if DAYS is empty, non-numeric or above 32767,
                    // which aborts the whole method through the catch.
                    int iDays = CalcDays(dsDrug.Tables[0].Rows[j]["FREQ_CDE"].ToString(), Int16.Parse(dsDrug.Tables[0].Rows[j]["DAYS"].ToString()));

                    // Treatment rows get numbered usage lines. Rows with a blank GM_SEQ each stand
                    // alone, and consecutive rows that share a GM_SEQ form one numbered entry.
                    // Example with GM_SEQ "", "5", "5", "": sId becomes "1", "2", " ", "3". Row 1
                    // reads "dosage|x days", and row 2 reads "dosage|各1,method,freq".
                    if (GetCureFlg(sMthd_Cde) == "Y")     //治疗标志
                    {
                        //非多药相同给药途径
                        if (dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString() == "")
                        {
                            // A stand-alone row after the first takes the next number. Row 0 keeps
                            // the initial "1".
                            if (j > 0)
                            {
                                cf_num += 1;
                                sId = System.Convert.ToString(cf_num);
                            }
                            sCure_Use = "    " + dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString() + "," + dsDrug.Tables[0].Rows[j]["MTHD_NM"]
                                + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"] + "," + "共" + iDays.ToString() + "天";
                        }
                        else
                        {
                            // Per-drug dosage is padded to 10 columns and closed with "|" so
                            // grouped lines align on the sheet.
                            sDosage = dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString();
                            sDosage = "    " + PadRight_1(sDosage, 10, "") + "|";

                            if (j > 0)
                            {
                                // A GM_SEQ different from the previous row opens a new group,
                                // which takes the next number.
                                if (dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString() != sPre_GM_SEQ)
                                {
                                    // This is a one-row group: the next row has a different
                                    // GM_SEQ, or this is the last row. It gets the full method,
                                    // frequency and day count. The else branch starts a multi-row
                                    // group with only "dosage|x days".
                                    if ((j < dsDrug.Tables[0].Rows.Count - 1
                                         && dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString() != dsDrug.Tables[0].Rows[j + 1]["GM_SEQ"].ToString())
                                        || j == dsDrug.Tables[0].Rows.Count - 1)
                                    {
                                        sCure_Use = sDosage
                                            + dsDrug.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"] + ",共" + iDays.ToString() + "天";
                                        cf_num += 1;
                                        sId = System.Convert.ToString(cf_num);
                                    }
                                    else
                                    {
                                        cf_num += 1;
                                        sId = System.Convert.ToString(cf_num);
                                        sCure_Use = sDosage + "x" + iDays.ToString();
                                    }
                                }
                                else
                                {
                                    // A row continuing a group is left unnumbered. The group's
                                    // last row, detected by end of data or a different next
                                    // GM_SEQ, adds the shared method and frequency after "各1,".
                                    sId = " ";
                                    if (j == dsDrug.Tables[0].Rows.Count - 1)
                                    {
                                        sCure_Use = sDosage + "各1," + dsDrug.Tables[0].Rows[j]["MTHD_NM"]
                                            + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"];
                                    }
                                    else if (dsDrug.Tables[0].Rows[j + 1]["GM_SEQ"].ToString() != sPre_GM_SEQ)
                                        sCure_Use = sDosage + "各1," + dsDrug.Tables[0].Rows[j]["MTHD_NM"]
                                            + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"];
                                    else
                                        sCure_Use = sDosage + "x" + iDays.ToString();
                                }
                            }
                            else
                            {
                                // Row 0 restarts numbering at 1. It uses the same one-row versus
                                // multi-row choice as the new-group case above.
                                if ((j < dsDrug.Tables[0].Rows.Count - 1
                                     && dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString() != dsDrug.Tables[0].Rows[j + 1]["GM_SEQ"].ToString())
                                    || j == dsDrug.Tables[0].Rows.Count - 1)
                                {
                                    sCure_Use = sDosage + dsDrug.Tables[0].Rows[j]["MTHD_NM"].ToString()
                                        + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"] + ",共" + iDays.ToString() + "天";
                                    sId = "1";
                                    cf_num = 1;
                                }
                                else
                                {
                                    sId = "1";
                                    cf_num = 1;
                                    sCure_Use = sDosage + "x" + iDays.ToString();
                                }
                            }
                        }

                        //治疗单是按医嘱全部
                        DataRow newRow2 = MedPayDtlDt.NewRow();
                        // Every treatment row gets its own line on the treatment sheet, even
                        // within a group. Only the number column is blank for continuation rows.
                        newRow2["SEQ"] = sId;
                        newRow2["YAOPIN"] = sId + " " + dsDrug.Tables[0].Rows[j]["YAOPIN"].ToString();
                        newRow2["DLVY_QTY"] = dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString();
                        newRow2["RTL_PRC"] = double.Parse(dsDrug.Tables[0].Rows[j]["RTL_PRC"].ToString());
                        newRow2["JINE"] = double.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());
                        newRow2["PS_USE"] = sCure_Use;
                        newRow2["REMARKS"] = dsDrug.Tables[0].Rows[j]["REMARKS"].ToString() + sStor_Cond;
                        newRow2["SKIN_TEST"] = dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString();
                        // Only treatment rows feed the treatment-sheet total.
                        decJmsyTotAmt = decJmsyTotAmt + decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());

                        MedPayDtlDt.Rows.Add(newRow2);
                    }
                    // Updated for every row, treatment or not. The next row's group test therefore
                    // compares against this row even if this row was not a treatment row.
                    sPre_GM_SEQ = dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString();

                    string sDrug_Nm = dsDrug.Tables[0].Rows[j]["YAOPIN"].ToString();
                    //非多药相同给药途径
                    if (dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString() == "")
                    {
                        // A stand-alone drug becomes one detail entry. Its usage line carries
                        // dosage, method, frequency and days, and its amount is this row's JINE
                        // alone.
                        sOther_Cond = "用法: " + dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString() + ","
                            + dsDrug.Tables[0].Rows[j]["MTHD_NM"] + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"]
                            + "," + "共" + iDays.ToString() + "天";

                        sMtrl_Psn_Detl = sDrug_Nm + "    " + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                            + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                        decOther_Amt = decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());

                        // The stand-alone drug is complete, so queued labels print now. The buffer
                        // is cleared whether or not PrnLbl reported failure, so a failed batch is
                        // not retried with the next drug.
                        if (GetMthdPrnFlg(sMthd_Cde) == "Y"
                            && (sPrn_bottled == "P" || PrintCF.IsPrnLab == "Y"))     //打印药品标签
                        {
                            string ErrInfo = "";
                            if (PrnLbl(MedLblDt, out ErrInfo) == -1)
                                MessageBox.Show(ErrInfo + " 打印标签失败！");

                            MedLblDt.Rows.Clear();
                        }
                    }
                    else //多药相同给药途径
                    {
                        // For a group, the shared usage line has only method and frequency,
                        // because each drug line carries its own dosage.
                        sOther_Cond = "用法: " + dsDrug.Tables[0].Rows[j]["MTHD_NM"] + "," + dsDrug.Tables[0].Rows[j]["FREQ_NM"];
                        if (j > 0)
                        {
                            // Start of a new group after row 0. The first line is built and the
                            // amount restarts from this row.
                            if (dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString() != sPre_GM_SEQ2)
                            {
                                sMtrl_Psn_Detl = PadRight_1(bSubstring(sDrug_Nm, 44), 46, " ")
                                    + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                    + "|    " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                    + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                    + "  " + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                                decOther_Amt = decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());
                                sPre_GM_SEQ2 = dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString();
                                // If the group is only this row, the line is rebuilt in the
                                // 36-column layout with "|x" and days, and labels print. Otherwise
                                // the else path continues the loop, so no detail row is written
                                // until the group ends.
                                if ((j < dsDrug.Tables[0].Rows.Count - 1 && sPre_GM_SEQ2 != dsDrug.Tables[0].Rows[j + 1]["GM_SEQ"].ToString())
                                        || j == dsDrug.Tables[0].Rows.Count - 1)
                                {
                                    sMtrl_Psn_Detl = PadRight_1(bSubstring(sDrug_Nm, 34), 36, " ")
                                        + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                        + "|x" + iDays.ToString() + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                        + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                        + "  " + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                                    if (GetMthdPrnFlg(sMthd_Cde) == "Y"
                                        && (sPrn_bottled == "P" || PrintCF.IsPrnLab == "Y"))     //打印药品标签
                                    {
                                        string ErrInfo = "";
                                        if (PrnLbl(MedLblDt, out ErrInfo) == -1)
                                            MessageBox.Show(ErrInfo + " 打印标签失败！");

                                        MedLblDt.Rows.Clear();
                                    }
                                }
                                else
                                    continue;
                            }
                            else
                            {
                                // The last data row closes its group. The line gets "|x" and days,
                                // its amount is added to the running sum, and the labels print.
                                if (j == dsDrug.Tables[0].Rows.Count - 1)//如果是最后一行
                                {
                                    sDrug_Nm = PadRight_1(bSubstring(sDrug_Nm, 34), 36, " ")
                                        + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                        + "|x" + iDays.ToString() + "  " + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                        + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                        + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                                    sMtrl_Psn_Detl = sMtrl_Psn_Detl + "\r\n" + sDrug_Nm;
                                    decOther_Amt = decOther_Amt + decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());

                                    if (GetMthdPrnFlg(sMthd_Cde) == "Y"
                                        && (sPrn_bottled == "P" || PrintCF.IsPrnLab == "Y"))     //打印药品标签
                                    {
                                        string ErrInfo = "";
                                        if (PrnLbl(MedLblDt, out ErrInfo) == -1)
                                            MessageBox.Show(ErrInfo + " 打印标签失败！");

                                        MedLblDt.Rows.Clear();
                                    }
                                }
                                else if (dsDrug.Tables[0].Rows[j + 1]["GM_SEQ"].ToString() != sPre_GM_SEQ2)
                                {
                                    // The next row starts another group, so this row closes the
                                    // current one in the same way as the last-row case.
                                    sDrug_Nm = PadRight_1(bSubstring(sDrug_Nm, 34), 36, " ")
                                        + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                        + "|x" + iDays.ToString() + "  " + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                        + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                        + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                                    sMtrl_Psn_Detl = sMtrl_Psn_Detl + "\r\n" + sDrug_Nm;
                                    decOther_Amt = decOther_Amt + decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());

                                    if (GetMthdPrnFlg(sMthd_Cde) == "Y"
                                        && (sPrn_bottled == "P" || PrintCF.IsPrnLab == "Y"))     //打印药品标签
                                    {
                                        string ErrInfo = "";
                                        if (PrnLbl(MedLblDt, out ErrInfo) == -1)
                                            MessageBox.Show(ErrInfo + " 打印标签失败！");

                                        MedLblDt.Rows.Clear();
                                    }
                                }
                                else
                                {
                                    // A middle row of a group. Its line and amount are appended,
                                    // and continue skips writing the detail row until the closing
                                    // row.
                                    sDrug_Nm = PadRight_1(bSubstring(sDrug_Nm, 34), 36, " ")
                                        + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                        + "|    " + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                        + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                        + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                                    sMtrl_Psn_Detl = sMtrl_Psn_Detl + "\r\n" + sDrug_Nm;
                                    decOther_Amt = decOther_Amt + decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());
                                    sPre_GM_SEQ2 = dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString();
                                    continue;
                                }
                            }
                        }
                        else
                        {
                            // Row 0 with a GM_SEQ. It starts the first group and follows the same
                            // single-row versus continue logic as the new-group case.
                            sMtrl_Psn_Detl = PadRight_1(bSubstring(sDrug_Nm, 34), 36, " ")
                                + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                + "|    " + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                            decOther_Amt = decimal.Parse(dsDrug.Tables[0].Rows[j]["JINE"].ToString());
                            sPre_GM_SEQ2 = dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString();
                            if ((j < dsDrug.Tables[0].Rows.Count - 1 && sPre_GM_SEQ2 != dsDrug.Tables[0].Rows[j + 1]["GM_SEQ"].ToString())
                                || j == dsDrug.Tables[0].Rows.Count - 1)
                            {
                                sMtrl_Psn_Detl = PadRight_1(bSubstring(sDrug_Nm, 34), 36, " ")
                                    + PadLeft_1(dsDrug.Tables[0].Rows[j]["DOSAGE1"].ToString(), 10, " ")
                                    + "|x" + iDays.ToString() + "  " + dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString()
                                    + "  " + dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " "
                                    + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                                if (GetMthdPrnFlg(sMthd_Cde) == "Y"
                                    && (sPrn_bottled == "P" || PrintCF.IsPrnLab == "Y"))     //打印药品标签
                                {
                                    string ErrInfo = "";
                                    if (PrnLbl(MedLblDt, out ErrInfo) == -1)
                                        MessageBox.Show(ErrInfo + " 打印标签失败！");

                                    MedLblDt.Rows.Clear();
                                }
                            }
                            else
                                continue;
                        }
                    }
                    // Reached only by rows that complete a detail entry. This records the group
                    // just closed.
                    sPre_GM_SEQ2 = dsDrug.Tables[0].Rows[j]["GM_SEQ"].ToString();

                    DataRow CLinicalItem = MedOPDDtlDt.NewRow();
                    // The SEQ prefix is whatever the treatment branch last set. For a closing row
                    // that passed through the treatment branch as a continuation row, sId is a
                    // single space, so the prefix is " ."; non-treatment rows reuse the last
                    // value, initially "1".
                    CLinicalItem["SEQ"] = sId + ".";
                    CLinicalItem["YAOPIN"] = sMtrl_Psn_Detl + "\r\n" + sOther_Cond;
                    // Cleared so the next entry starts from an empty text.
                    sMtrl_Psn_Detl = "";
                    CLinicalItem["DLVY_QTY"] = dsDrug.Tables[0].Rows[j]["DLVY_QTY"].ToString();
                    string sItem_cde = dsDrug.Tables[0].Rows[j]["PRC_CDE"].ToString();
                    // The unit price comes from the current row, which for a group is its closing
                    // row.
                    double dTotPrc = double.Parse(dsDrug.Tables[0].Rows[j]["RTL_PRC"].ToString());
                    double dTransPrc = dTotPrc;
                    // When GetDrugExec returns "N", the retail price is converted by CalcTrans
                    // with the arguments "1" and "3". A failed conversion stops the method with
                    // -1, and nothing is printed.
                    string sPackExec = Imd_Class.GetDrugExec("O", sItem_cde, "0");
                    if (sPackExec == "N")
                    {
                        if (CalcTrans(sItem_cde, "1", "3", dTotPrc, out dTransPrc) == -1)
                        {
                            MessageBox.Show(GetPrc_Nm(sItem_cde) + ",转换包装零售价失败！");
                            return -1;
                        }
                    }
                    CLinicalItem["TOT_PRC"] = dTransPrc;
                    // For a group this is the sum of the JINE values of all its rows, not only the
                    // current row's.
                    CLinicalItem["JINE"] = decOther_Amt;
                    decAmt = decAmt + decOther_Amt;
                    CLinicalItem["PS_USE"] = sOther_Cond;
                    CLinicalItem["REMARKS"] = dsDrug.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + dsDrug.Tables[0].Rows[j]["REMARKS"].ToString();
                    MedOPDDtlDt.Rows.Add(CLinicalItem);  //医生站处方明细
                    decOther_Amt = 0m;
                }

                //医生处方金额（保留2为小数）
                rMedOPDPDDt["AMT"] = Math.Round(decAmt, 2);
                // Math.Round on decimal uses banker's rounding by default: 12.345 becomes 12.34,
                // and 12.355 becomes 12.36.
                rMedPayDt["AMT"] = Math.Round(decJmsyTotAmt, 2);

                string sInj_Wc = "0";

                // Defaults to 0 infusions when the count is empty. GetJmsy runs twice, once to
                // test and once to read.
                if (GetJmsy(sDt_Seq, sPs_Seq) != "")
                {
                    sInj_Wc = GetJmsy(sDt_Seq, sPs_Seq);
                }

                rMedPayDt["JMSY"] = "本院输" + sInj_Wc + "次";
                rMedPayDt["PISHI"] = sPishi;

                // The infusion safety warning appears only when the config switch is on and at
                // least one treatment row was found.
                if (PrintCF.sIsShowJmdzTs == "Y")
                {
                    if (blnZld == true)
                    {
                        sJmdz_Ts = "为了您的输液安全，输液时请不要离开输液室，防止意外！";
                    }
                }


                rMedPayDt["JMDZ_TS"] = sJmdz_Ts;
                // Header rows are added last, so AMT, JMSY, PISHI and JMDZ_TS are already set when
                // they enter their tables.
                MedOPDPDDt.Rows.Add(rMedOPDPDDt);   //医生站处方头档
                MedPayPDDt.Rows.Add(rMedPayDt);   //治疗费


                // The printer name is read from the Printer/Omd_Obgsm entry of the ini file.
                string sPrinter_name_OPD = Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", iniFilePath);
                if (string.IsNullOrEmpty(sPrinter_name_OPD))
                {
                    // A missing printer name does not stop printing unless the user cancels.
                    if (MessageBox.Show("Omd.ini未设置对应打印机,是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information)
                        != System.Windows.Forms.DialogResult.OK)
                        return -1;
                }

                string sError = "";
                if (!string.IsNullOrEmpty(sPrinter_name_OPD))
                {
                    if(!Share.Global.SearchPrinter(sPrinter_name_OPD,ref sError))
                    {
                        if (MessageBox.Show(sError + ",是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information)
                            != System.Windows.Forms.DialogResult.OK)
                            return -1;
                        // A configured printer that cannot be found also lets the user continue,
                        // and the name is then cleared.
                        sPrinter_name_OPD = "";
                    }
                }

                string prntype = "1";
                string itemcde = "";
                // Only the first drug row decides the form type. An empty drug list passes an
                // empty code to GetSpecDrug.
                if (dsDrug.Tables[0].Rows.Count > 0)
                {
                    itemcde = dsDrug.Tables[0].Rows[0]["PRC_CDE"].ToString();
                }

                // Type "2" is for narcotic or first-class psychotropic drugs, type "3" for
                // second-class psychotropics, and type "1" otherwise. A special category here
                // replaces a pediatric category set earlier.
                string sSpec_Drug = GetSpecDrug(itemcde);
                if (sSpec_Drug == PrintCF.smz_drug || sSpec_Drug == PrintCF.sfir_durg)
                {
                    sCf_Leibie = "麻醉\r\n精一";
                    sCf_Title = "麻醉药品、第一类精神药品处方笺";
                    prntype = "2";
                }
                else if (sSpec_Drug == PrintCF.ssec_drug)
                {
                    sCf_Leibie = "精二\r\n处方";
                    sCf_Title = "第二类精神药品处方笺";
                    prntype = "3";
                }

                // Prints the prescription with the unit name and title on two lines, using the
                // header and merged detail tables.
                if (PrintCF.IsPrnXyCf == "Y")
                {
                    PrintCF.PrintPrescription(prntype, Imd_Class.UnitName + "\r\n" + sCf_Title, sCf_Leibie, MedOPDPDDt, MedOPDDtlDt, msg, false, false, true);
                }

                if (PrintCF.IsPrnZld == "Y")
                {
                    if (blnZld == true)
                    {
                        // Type "4" prints the treatment sheet from its own tables. It prints only
                        // when the switch is on and a treatment row exists.
                        PrintCF.PrintPrescription("4", Imd_Class.UnitName + "治疗单", sCf_Leibie, MedPayPDDt, MedPayDtlDt, msg, false, false, true);
                    }
                }
                // 0 means both switches were evaluated without an abort, even if neither printed
                // anything.
                return 0;
            }
            catch (Exception error)
            {
                MessageBox.Show(error.Message);
                return -1;
            }
        }
        #endregion
    }

}
