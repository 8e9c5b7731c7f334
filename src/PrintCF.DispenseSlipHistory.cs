/*
 * Prints the prescription slips, injection sheets and drug labels for one dispensing record read
 * from the history tables, then passes the record to Omd_Class.Print. The patient header is read
 * once, then the distinct PS_SEQ values are listed and each one is printed as its own
 * prescription. For each prescription it builds five DataTables: a header and drug lines for the
 * slip, a header and drug lines for the injection sheet, and pending label rows. One pass over the
 * drug rows, ordered by GM_SEQ, feeds both layouts. Grouped drugs merge into one slip line, are
 * bracketed on the injection sheet, and flush their labels when the group ends. Class-level values
 * such as Cf_Show_Jbyw, ShowCf_Area, Is_Xy_Glzgs and Ped_Div shape the content, while sType and
 * sCan_Flg decide which outputs print.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data;

namespace Omd_Class
{
    public partial class PrintCF
    {
        /// <summary>
        /// Returns 0 once every prescription is handled and Omd_Class.Print succeeds, otherwise -1.
        /// As the code tests sType: "L" skips both the slip and the injection sheet, "Z" skips the
        /// slip and suppresses labels, "P" suppresses labels only, and any other value prints all
        /// that applies. Labels and the injection sheet need sCan_Flg to be exactly "N".
        /// </summary>
        public static int PrnCf_Hist_2(string sStk_No, string sMed_No, string sCan_Flg,string sType)
        {
            // Every failure below lands in the catch at the end, which shows the message and
            // returns -1. This includes parse errors and Rows[0] on an empty result.
            try
            {
                // Set to true when any drug row of the current prescription uses a method whose
                // GetCureFlg is "Y". It is reset for each prescription and controls both the
                // infusion reminder and whether the injection sheet prints.
                bool bZs = false;
                // Title of the slip body; it is reassigned for each prescription from the
                // special-drug class just before printing.
                string sCfName = "普通处方笺";
                // Two-line category box text. The pediatric rules and the special-drug class
                // overwrite it, so each prescription restores it from sCfName20.
                string sCfName2 = "普通\r\n处方";
                // Stays empty unless the record is voided; it is then passed to every
                // PrintPrescription call as the void notice.
                string sGstd = "";
                // Name of the skin-test staff for the current prescription. When several drugs
                // have one, the last non-empty lookup wins.
                string sSkinStafNm = "";
                string sJmdzTs = "";
                // Status handed to Omd_Class.Print at the end: "R" for a voided record, "Y"
                // otherwise.
                string sXcPs_Flg;

                // Single quotes are doubled because both values are spliced into SQL text below,
                // and a null argument becomes an empty string. The raw sMed_No is still used
                // unchanged for label text and messages.
                string sMedNoSql = (sMed_No ?? "").Replace("'", "''");
                string sStkNoSql = (sStk_No ?? "").Replace("'", "''");

                // Only the exact value "Y" counts as voided here, while labels and the injection
                // sheet later require exactly "N". Any other value is treated as neither.
                if (sCan_Flg == "Y")
                {  //已作废处方添加作废说明
                    sGstd = "此处方已作废，请药剂人员处置";
                    sXcPs_Flg = "R";
                }
                else
                {
                    sXcPs_Flg = "Y";
                }


                //配药信息
                string sSql = @"select DT_SEQ, MED_NO,a.CHT_ID CHI_ID, a.PAT_NM PAI_NM,
       decode(a.SEX,'1','男',2,'女','未知') SEX, AGE(b.BIRT_DT) AGE,
       DIG_NM,
       decode(OEI_FLG,'E','急诊','') OEI_FLG,
       (select DICT_VALUE from SYS_DICT where DICT_CDE=a.FEE_TYPE and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE,
       '' WEIGHT,
       HOME_TEL PHONE,
       GETPATADDR(b.CHT_ID) ADDRESS,
       trunc(FEE_TM) - trunc(b.BIRT_DT) DAYS_SPAN,
       (select STAFF_NAME from MST_STAF where USR_ID=a.FEE_STAF_CDE) RECEIVABLES
  from MDO_OPD_PD_HIST a, REG_CHT_PAT b
 where MED_NO='{0}'
   and STK_NO='{1}'
   and a.CHT_ID=b.CHT_ID";
                // {0} and {1} become the escaped MED_NO and STK_NO. The query decodes sex from '1'
                // or 2 and the emergency flag from OEI_FLG 'E'. It looks up the fee type as a
                // child of the INSU_TYPE dictionary entry, and gives DAYS_SPAN as whole days
                // between the birth date and FEE_TM.
                sSql = string.Format(sSql, sMedNoSql, sStkNoSql);
                // Only the first row of this result is read later; it supplies DT_SEQ and every
                // header field for all prescriptions.
                DataSet dsPs = Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text,sSql, "MDO_OPD_PD_HIST");
                // No header row means the record is unknown: the user is told, and nothing is
                // printed or passed to Omd_Class.Print.
                if (dsPs.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("无此领药号！");
                    return -1;
                }
                string sPedFlg = "2";


                // The Ped_Ps parameter picks the pediatric rule: "1" judges by the patient's age
                // just below, "2" by the ordering department inside the loop. The initial "2" is
                // always overwritten by this lookup.
                sPedFlg = Share.Global.GetSysParm("Ped_Ps");
                if (sPedFlg == "1")
                {
                    int iAge;

                    // Convert.ToInt32 throws if DAYS_SPAN is empty, for example when FEE_TM is
                    // null, and the catch then returns -1.
                    iAge = Convert.ToInt32(dsPs.Tables[0].Rows[0]["DAYS_SPAN"].ToString());
                    // A span below 5475 days switches the box to pediatric. For example, 4000
                    // gives the pediatric box and 6000 keeps the ordinary one.
                    if (iAge < 5475) sCfName2 = "儿科\r\n处方";
                }

                //处方项目

                sSql = "Select PS_SEQ From MDO_OPD_DTL_HIST Where Med_No='" + sMedNoSql + "' And Stk_No='" + sStkNoSql + "' Group By PS_SEQ";
                // One row per distinct PS_SEQ of this record; each row is printed as a separate
                // prescription.
                DataSet dsPs_Dtl = Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text,sSql, "MDO_OPD_DTL_HIST");
                // Snapshot of the box text after the age rule, so every prescription starts from
                // the same value.
                string sCfName20 = sCfName2;

                // Each pass builds fresh tables, prints one slip and possibly an injection sheet,
                // and may print labels. A failure in a later pass does not undo prints already
                // sent.
                for (int si = 0; si < dsPs_Dtl.Tables[0].Rows.Count; si++)
                {
                    sCfName2 = sCfName20;  //类别框和皮试人员不带到下一张处方
                    sSkinStafNm = "";
                    // Header row source for the prescription slip; its AMT is the slip total taken
                    // from dTo_Jiner.
                    DataTable dtPdMain = new DataTable("MDO_OPD_PD");
                    dtPdMain.Columns.Clear();
                    dtPdMain.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));      //门诊号
                    dtPdMain.Columns.Add(new DataColumn("CHI_ID", Type.GetType("System.String")));      //病历号
                    dtPdMain.Columns.Add(new DataColumn("PAI_NM", Type.GetType("System.String")));      //姓名
                    dtPdMain.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));         //性别
                    dtPdMain.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));         //年龄
                    dtPdMain.Columns.Add(new DataColumn("OEI_FLG", Type.GetType("System.String")));      //急诊标志
                    dtPdMain.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));     //费别
                    dtPdMain.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));     //体重
                    dtPdMain.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));     //电话
                    dtPdMain.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));     //单位地址
                    dtPdMain.Columns.Add(new DataColumn("RECEIVABLES", Type.GetType("System.String")));     //收费员
                    dtPdMain.Columns.Add(new DataColumn("DIG_NM", Type.GetType("System.String")));      //诊断名称
                    dtPdMain.Columns.Add(new DataColumn("CLN_DT", Type.GetType("System.String")));      //开方时间
                    dtPdMain.Columns.Add(new DataColumn("ORD_DIV_NM", Type.GetType("System.String")));      //开方科室
                    dtPdMain.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));      //开方医生
                    dtPdMain.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));        //总价

                    // Header for the injection sheet. It repeats the patient fields and adds
                    // infusion count, skin-test staff and infusion reminder, and it carries the
                    // diagnosis under DIG_NAME rather than DIG_NM.
                    DataTable dtPdPrnMain = new DataTable("MED_OPD_PD");
                    dtPdPrnMain.Columns.Clear();
                    dtPdPrnMain.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));      //门诊号
                    dtPdPrnMain.Columns.Add(new DataColumn("CHI_ID", Type.GetType("System.String")));      //病历号
                    dtPdPrnMain.Columns.Add(new DataColumn("PAI_NM", Type.GetType("System.String")));      //姓名
                    dtPdPrnMain.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));         //性别
                    dtPdPrnMain.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));         //年龄
                    dtPdPrnMain.Columns.Add(new DataColumn("OEI_FLG", Type.GetType("System.String")));      //急诊标志
                    dtPdPrnMain.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));     //费别
                    dtPdPrnMain.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));     //体重
                    dtPdPrnMain.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));     //电话
                    dtPdPrnMain.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));     //单位地址
                    dtPdPrnMain.Columns.Add(new DataColumn("RECEIVABLES", Type.GetType("System.String")));     //收费员
                    dtPdPrnMain.Columns.Add(new DataColumn("CLN_DT", Type.GetType("System.String")));      //开方时间
                    dtPdPrnMain.Columns.Add(new DataColumn("ORD_DIV_NM", Type.GetType("System.String")));      //开方科室
                    dtPdPrnMain.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));      //开方医生
                    dtPdPrnMain.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));        //总价
                    dtPdPrnMain.Columns.Add(new DataColumn("JMSY", Type.GetType("System.String")));        //本院输液次数
                    dtPdPrnMain.Columns.Add(new DataColumn("PISHI", Type.GetType("System.String")));        //皮试
                    dtPdPrnMain.Columns.Add(new DataColumn("JMDZ_TS", Type.GetType("System.String")));        //输液提示
                    dtPdPrnMain.Columns.Add(new DataColumn("DIG_NAME", Type.GetType("System.String")));        //诊断名称

                    // dtPdPs gets one slip line per ungrouped drug or per finished GM_SEQ group.
                    // dtPrnPs gets one line per injection drug row.
                    DataTable dtPdPs = new DataTable("MDO_OPD_DTL");
                    DataTable dtPrnPs = new DataTable("MED_OPD_DTL");
                    // Pending label rows are queued for each drug whose method GetMthdPrnFlg
                    // marks. They are sent to PrnLbl and cleared when a drug or group finishes, so
                    // one call can cover every drug of a group.
                    DataTable dtLbl = new DataTable();
                    dtLbl.Columns.Clear();
                    dtLbl.Columns.Add(new DataColumn("PAT_NM", Type.GetType("System.String")));      //姓名
                    dtLbl.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));      //门诊号
                    dtLbl.Columns.Add(new DataColumn("BED_CDE", Type.GetType("System.String")));      //床位号
                    dtLbl.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));      //执行说明
                    dtLbl.Columns.Add(new DataColumn("PRC_CDE", Type.GetType("System.String")));      //物价码
                    dtLbl.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));      //发药数量
                    dtLbl.Columns.Add(new DataColumn("STOR_COND", Type.GetType("System.String")));      //储存条件
                    dtLbl.Columns.Add(new DataColumn("SELF_FLG", Type.GetType("System.String")));      //自备药标志

                    // DT_SEQ comes from the single header row and PS_SEQ from this pass. Together
                    // they key the department, doctor, date, diagnosis, skin-test, note and
                    // infusion-count lookups.
                    string sDt_Seq = dsPs.Tables[0].Rows[0]["DT_SEQ"].ToString();
                    string sPs_Seq = dsPs_Dtl.Tables[0].Rows[si]["PS_SEQ"].ToString();
                    string sOrd_Div = Omd_Class.GetOrdDiv(sDt_Seq, sPs_Seq);
                    string sOrd_Div_Nm = Omd_Class.GetDepNm(sOrd_Div);
                    string sCln_Dt = Omd_Class.GetClnDt(sDt_Seq, sPs_Seq);
                    string sOrd_Doc_Nm = Omd_Class.GetUsr_Info(Omd_Class.GetOrdDoc(sDt_Seq, sPs_Seq), "STAFF_NAME");
                    string sDig_Nm = Omd_Class.GetPsDigNm(sDt_Seq, sPs_Seq);
                    // When OpdDiagnosisMode is "1", the visit-level diagnosis from GetOpdDigNm
                    // replaces the per-prescription one on both headers.
                    if (OpdDiagnosisMode == "1")
                        sDig_Nm = Omd_Class.GetOpdDigNm(sDt_Seq, "1");


                    DataRow drNewPdMain = dtPdMain.NewRow();
                    // The first eight characters of MED_NO are dropped for display; a shorter
                    // value makes Substring throw, and the catch returns -1.
                    drNewPdMain["MED_NO"] = dsPs.Tables[0].Rows[0]["MED_NO"].ToString().Substring(8);
                    drNewPdMain["CHI_ID"] = dsPs.Tables[0].Rows[0]["CHI_ID"].ToString();
                    drNewPdMain["PAI_NM"] = dsPs.Tables[0].Rows[0]["PAI_NM"].ToString();
                    drNewPdMain["SEX"] = dsPs.Tables[0].Rows[0]["SEX"].ToString();
                    drNewPdMain["AGE"] = dsPs.Tables[0].Rows[0]["AGE"].ToString();
                    drNewPdMain["OEI_FLG"] = dsPs.Tables[0].Rows[0]["OEI_FLG"].ToString();
                    drNewPdMain["FEE_TYPE"] = dsPs.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                    drNewPdMain["WEIGHT"] = dsPs.Tables[0].Rows[0]["WEIGHT"].ToString();
                    drNewPdMain["PHONE"] = dsPs.Tables[0].Rows[0]["PHONE"].ToString();
                    drNewPdMain["ADDRESS"] = dsPs.Tables[0].Rows[0]["ADDRESS"].ToString();
                    drNewPdMain["RECEIVABLES"] = dsPs.Tables[0].Rows[0]["RECEIVABLES"].ToString();
                    drNewPdMain["DIG_NM"] = sDig_Nm;
                    drNewPdMain["CLN_DT"] = sCln_Dt;
                    drNewPdMain["ORD_DIV_NM"] = sOrd_Div_Nm;
                    drNewPdMain["ORD_DOC_NM"] = sOrd_Doc_Nm;

                    // Same patient fields as the slip header; AMT and the injection-only columns
                    // are filled after the drug loop.
                    DataRow drNewPdPrnMain = dtPdPrnMain.NewRow();
                    drNewPdPrnMain["MED_NO"] = dsPs.Tables[0].Rows[0]["MED_NO"].ToString().Substring(8);
                    drNewPdPrnMain["CHI_ID"] = dsPs.Tables[0].Rows[0]["CHI_ID"].ToString();
                    drNewPdPrnMain["PAI_NM"] = dsPs.Tables[0].Rows[0]["PAI_NM"].ToString();
                    drNewPdPrnMain["SEX"] = dsPs.Tables[0].Rows[0]["SEX"].ToString();
                    drNewPdPrnMain["AGE"] = dsPs.Tables[0].Rows[0]["AGE"].ToString();
                    drNewPdPrnMain["OEI_FLG"] = dsPs.Tables[0].Rows[0]["OEI_FLG"].ToString();
                    drNewPdPrnMain["FEE_TYPE"] = dsPs.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                    drNewPdPrnMain["WEIGHT"] = dsPs.Tables[0].Rows[0]["WEIGHT"].ToString();
                    drNewPdPrnMain["PHONE"] = dsPs.Tables[0].Rows[0]["PHONE"].ToString();
                    drNewPdPrnMain["ADDRESS"] = dsPs.Tables[0].Rows[0]["ADDRESS"].ToString();
                    drNewPdPrnMain["RECEIVABLES"] = dsPs.Tables[0].Rows[0]["RECEIVABLES"].ToString();
                    drNewPdPrnMain["CLN_DT"] = sCln_Dt;
                    drNewPdPrnMain["ORD_DIV_NM"] = sOrd_Div_Nm;
                    drNewPdPrnMain["ORD_DOC_NM"] = sOrd_Doc_Nm;
                    drNewPdPrnMain["DIG_NAME"] = sDig_Nm;

                    //整理打印药品列
                    dtPdPs.Columns.Clear();
                    // Slip line layout: YAOPIN holds the formatted drug text plus the usage line,
                    // TOT_PRC the possibly converted retail price, and JINE the line or group
                    // amount.
                    dtPdPs.Columns.Add(new DataColumn("SEQ", Type.GetType("System.String")));        //药品序列
                    dtPdPs.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));      //药品
                    dtPdPs.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));      //发药数量
                    dtPdPs.Columns.Add(new DataColumn("TOT_PRC", Type.GetType("System.Double")));       //零售价
                    dtPdPs.Columns.Add(new DataColumn("JINE", Type.GetType("System.Double")));      //金额
                    dtPdPs.Columns.Add(new DataColumn("PS_USE", Type.GetType("System.String")));        //服药方法
                    dtPdPs.Columns.Add(new DataColumn("REMARKS", Type.GetType("System.String")));      //备注

                    dtPrnPs.Columns.Clear();
                    // The injection sheet layout keeps the raw RTL_PRC and adds a SKIN_TEST
                    // column.
                    dtPrnPs.Columns.Add(new DataColumn("SEQ", Type.GetType("System.String")));        //药品序列
                    dtPrnPs.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));      //药品
                    dtPrnPs.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));      //发药数量
                    dtPrnPs.Columns.Add(new DataColumn("RTL_PRC", Type.GetType("System.Double")));       //零售价
                    dtPrnPs.Columns.Add(new DataColumn("JINE", Type.GetType("System.Double")));      //金额
                    dtPrnPs.Columns.Add(new DataColumn("PS_USE", Type.GetType("System.String")));        //服药方法
                    dtPrnPs.Columns.Add(new DataColumn("REMARKS", Type.GetType("System.String")));      //备注
                    dtPrnPs.Columns.Add(new DataColumn("SKIN_TEST", Type.GetType("System.String")));      //皮试

                    string sDrSql = "";
                    // The two queries differ only in the ◆ marker added to drug names when
                    // ess_drug_new is 'Y' or 'S'.
                    if (Cf_Show_Jbyw == "Y")
                    { //处方展示针剂溶媒
                        // Drug names are markers, then generic name, spec and (in YAOPIN only)
                        // production area, joined by backslashes; ▲ marks SELF_FLG 'Y' and ※ a
                        // high-danger drug. DOSAGE1 gets a leading '0' when DOSAGE is below 1,
                        // JINE is 0 for self-supplied drugs, and SKIN_TEST is decoded to text.
                        // REMARKS appends the order note, then 自备 for self-supplied rows.
                        sDrSql = @"select CHT_ID,GM_SEQ,ORD_SEQ,DOSAGE,PRES_UNIT,MTHD_CDE,MTHD_NM,FREQ_CDE,FREQ_NM,DAYS,EXCEP_QUANTITY,
        PRC_CDE,SELF_FLG,
       Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')||
      case when (SELECT ess_drug_new FROM inv_drug_dict WHERE prc_cde = a.prc_cde) in ('Y','S') then '◆' else '' end||(Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')||
      case when (SELECT ess_drug_new FROM inv_drug_dict WHERE prc_cde = a.prc_cde) in ('Y','S') then '◆' else '' end||(Select GEN_NM||'\'||SPEC Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN_NOAREA,

        DLVY_QTY||DLVY_UINT DLVY_QTY,
        (select DFLT_DAYS from inv_drug_dict where PRC_CDE=a.PRC_CDE) DFLT_DAYS,
        decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE1,
        RTL_PRC,
        decode(SELF_FLG,'Y',0,TOT_PRC) JINE,
        Decode(SKIN_TEST,'Y','未皮试','+','阳性','-','阴性','N','免皮试','') SKIN_TEST,
        (select decode(NOTE,'','',NOTE||' ') from OPD_DRUG where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ)
        ||Decode(SELF_FLG,'Y','自备','') REMARKS
   from MDO_OPD_DTL_HIST a
  where PS_SEQ={0}
    and MED_NO='{1}'
    and STK_NO='{2}'
  order by GM_SEQ, ORD_SEQ";
                    }
                    else
                    {
                        // Ordering by GM_SEQ then ORD_SEQ keeps the rows of one group adjacent.
                        // The loop relies on this when it compares each row's GM_SEQ with the
                        // previous and next rows.
                        sDrSql = @"select CHT_ID,GM_SEQ,ORD_SEQ,DOSAGE,PRES_UNIT,MTHD_CDE,MTHD_NM,FREQ_CDE,FREQ_NM,DAYS,EXCEP_QUANTITY,
        PRC_CDE,SELF_FLG,
       Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')||(Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')||(Select GEN_NM||'\'||SPEC Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN_NOAREA,

        DLVY_QTY||DLVY_UINT DLVY_QTY,
        (select DFLT_DAYS from inv_drug_dict where PRC_CDE=a.PRC_CDE) DFLT_DAYS,
        decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE1,
        RTL_PRC,
        decode(SELF_FLG,'Y',0,TOT_PRC) JINE,
        Decode(SKIN_TEST,'Y','未皮试','+','阳性','-','阴性','N','免皮试','') SKIN_TEST,
        (select decode(NOTE,'','',NOTE||' ') from OPD_DRUG where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ)
        ||Decode(SELF_FLG,'Y','自备','') REMARKS
   from MDO_OPD_DTL_HIST a
  where PS_SEQ={0}
    and MED_NO='{1}'
    and STK_NO='{2}'
  order by GM_SEQ, ORD_SEQ";
                    }
                    // {0} is PS_SEQ, unquoted and taken from the earlier query result; {1} and {2}
                    // are the escaped record keys.
                    sDrSql = string.Format(sDrSql, sPs_Seq, sMedNoSql, sStkNoSql);
                    DataSet dsPdPs = Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sDrSql, "MDO_OPD_DTL");

                    // sSeq and iSeq number drugs on the injection sheet; sSeq is also copied into
                    // the slip's SEQ column further down.
                    string sSeq = "1";
                    int iSeq = 1;
                    string sText1 = "";
                    string sText2 = "";
                    string sText3 = "";
                    // GM_SEQ of the previous row, used only by the injection numbering; "@" means
                    // no row has been seen yet.
                    string sGM_SEQ_OLD = "@";
                    // GM_SEQ of the latest slip line or group. A grouped row whose GM_SEQ differs
                    // from it opens a new slip group.
                    string sGM_Seq_New = "@";
                    // Amount of the slip line being built. For a group it sums JINE over every
                    // member, and it is reset after the line is added.
                    decimal dJiner = 0;

                    // With Ped_Ps "2", the box becomes pediatric when the ordering department code
                    // is found in Ped_Div.
                    if (sPedFlg == "2")
                    {
                        if (Ped_Div.IndexOf(sOrd_Div) > -1)
                            sCfName2 = "儿科\r\n处方"; //不配置,通用规则
                    }

                    string sNotes = "";
                    // Slip total, summed from each finished slip line.
                    decimal dTo_Jiner = 0;
                    // Injection sheet total, summed from the JINE of injection rows only.
                    decimal dTo_YZ_Jiner = 0;
                    bZs = false;
                    for (int sj = 0; sj < dsPdPs.Tables[0].Rows.Count; sj++)
                    {
                        string sOrd_Seq = dsPdPs.Tables[0].Rows[sj]["ORD_SEQ"].ToString();
                        // Looked up for each drug. Only a non-empty staff code replaces the stored
                        // name, so a later drug without a skin test does not erase an earlier one.
                        string sSkin_Staf = Omd_Class.GetSkinTestStaf(sDt_Seq, sPs_Seq, sOrd_Seq);
                        if (sSkin_Staf != "") sSkinStafNm = Omd_Class.GetUsr_Info(sSkin_Staf, "STAFF_NAME");
                        // The storage condition text is appended to the injection remarks and
                        // placed on the label.
                        string sStorCond = Omd_Class.GetStorCond(dsPdPs.Tables[0].Rows[sj]["PRC_CDE"].ToString());
                        string sFreq_Cde = dsPdPs.Tables[0].Rows[sj]["FREQ_CDE"].ToString();
                        string strMthdCde = dsPdPs.Tables[0].Rows[sj]["MTHD_CDE"].ToString();
                        // Any injection or infusion method in the prescription turns on bZs for
                        // the whole prescription.
                        if (Omd_Class.GetCureFlg(strMthdCde) == "Y")
                            bZs = true;
                        // The label row is queued before the slip branch decides whether the group
                        // is complete, so the flush calls below include this drug.
                        if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y")
                        {
                            DataRow drNewLbl = dtLbl.NewRow();
                            drNewLbl["PAT_NM"] = Omd_Class.GetPatNm(dsPdPs.Tables[0].Rows[sj]["CHT_ID"].ToString());
                            drNewLbl["BED_CDE"] = "";
                            // Uses the raw sMed_No rather than the escaped copy, minus its first
                            // eight characters.
                            drNewLbl["MED_NO"] = sMed_No.Substring(8);
                            // Label usage line: per-dose quantity, method and frequency, then the
                            // order note from GetNote.
                            drNewLbl["MTHD_NM"] = "用法：每次" + dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString() + " " + Omd_Class.GetNote(sDt_Seq, sPs_Seq, sOrd_Seq);
                            drNewLbl["PRC_CDE"] = dsPdPs.Tables[0].Rows[sj]["PRC_CDE"].ToString();
                            drNewLbl["DLVY_QTY"] = "共" + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString();
                            drNewLbl["STOR_COND"] = sStorCond;
                            drNewLbl["SELF_FLG"] = dsPdPs.Tables[0].Rows[sj]["SELF_FLG"].ToString();
                            dtLbl.Rows.Add(drNewLbl);
                        }
                        // DAYS is parsed as Int16, so an empty or non-numeric value throws into
                        // the catch. CalcDays turns the frequency and days into the day count
                        // shown as ",共N天" and "xN".
                        int iFreqDays = Omd_Class.CalcDays(dsPdPs.Tables[0].Rows[sj]["FREQ_CDE"].ToString(), Int16.Parse(dsPdPs.Tables[0].Rows[sj]["DAYS"].ToString()));
                        if (Omd_Class.GetCureFlg(strMthdCde) == "Y")
                        {  //只串卷注射药品
                            // Only injection rows reach this block; other rows leave sSeq
                            // unchanged and add nothing to the sheet.
                            if (dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString() == "")
                            {//不属于第几药
                                // An ungrouped row after the first advances the number; at sj 0 it
                                // keeps the initial 1.
                                if (sj > 0)
                                {
                                    iSeq = iSeq + 1;
                                    sSeq = Convert.ToString(iSeq);
                                }
                                sText2 = "  " + dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString() + ",共" + iFreqDays.ToString() + "天";   //第二行用法
                            }
                            else
                            {
                                // The quantity is padded to width 10 and closed with "|", forming
                                // a bracket column that lines up grouped drugs.
                                sText3 = dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString();
                                sText3 = "  " + Omd_Class.PadRight_1(sText3, 10, " ") + "|";
                                if (sj > 0)
                                {
                                    // Trace for injection rows with GM_SEQ A, A, B, where B is
                                    // last. Row 0 gets number 1 and "xN". Row 1 repeats A, so its
                                    // number is blank, and because the next row is B it ends with
                                    // "各1,method,freq". Row 2 is a new single group and gets the
                                    // full usage line and number 2.
                                    if (dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString() != sGM_SEQ_OLD)
                                    {
                                        // True when this row is a group on its own: the next row
                                        // has another GM_SEQ, or this is the last row. && binds
                                        // tighter than ||, so the bounds check guards only the
                                        // next-row lookup.
                                        if (sj < dsPdPs.Tables[0].Rows.Count - 1 && dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString() != dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() || sj == dsPdPs.Tables[0].Rows.Count - 1)
                                        {
                                            sText2 = sText3 + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString() + ",共" + iFreqDays.ToString() + "天";   //第二行用法
                                            iSeq = iSeq + 1;
                                            sSeq = Convert.ToString(iSeq);
                                        }
                                        else
                                        {
                                            // Opens a multi-row group: the row is numbered and
                                            // shows "xN" days on its first line.
                                            iSeq = iSeq + 1;
                                            sSeq = Convert.ToString(iSeq);
                                            sText2 = sText3 + "x" + iFreqDays;
                                        }
                                    }
                                    else
                                    {
                                        // Later members of a group get a blank number, so only the
                                        // first drug of the group is numbered.
                                        sSeq = " ";
                                        // The group's last member carries the shared method and
                                        // frequency, while members in between show "xN".
                                        if (sj == dsPdPs.Tables[0].Rows.Count - 1)
                                            sText2 = sText3 + "各1," + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString();
                                        else if (dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() != sGM_SEQ_OLD)
                                            sText2 = sText3 + "各1," + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString();
                                        else
                                            sText2 = sText3 + "x" + iFreqDays.ToString();
                                    }
                                }
                                else
                                {
                                    // First row of the result: a single-row group gets the full
                                    // usage line and advances iSeq, while a multi-row group starts
                                    // numbering at 1.
                                    if (sj < dsPdPs.Tables[0].Rows.Count - 1 && dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString() != dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() || sj == dsPdPs.Tables[0].Rows.Count - 1)
                                    { // 后边无关联项
                                        sText2 = sText3 + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString() + ",共" + iFreqDays.ToString() + "天";   //第二行用法
                                        iSeq = iSeq + 1;
                                        sSeq = Convert.ToString(iSeq);
                                    }
                                    else
                                    {
                                        sSeq = "1";
                                        iSeq = 1;
                                        sText2 = sText3 + "x" + iFreqDays;
                                    }
                                }
                            }
                            DataRow drNewPs = dtPrnPs.NewRow();
                            drNewPs["SEQ"] = sSeq;
                            // Is_Xy_Glzgs "Y" shows the production area on the injection sheet;
                            // any other value uses the name without it.
                            if (Is_Xy_Glzgs == "Y")
                            {
                                drNewPs["YAOPIN"] = sSeq + " " + dsPdPs.Tables[0].Rows[sj]["YAOPIN"].ToString();
                            }
                            else
                            {
                                drNewPs["YAOPIN"] = sSeq + " " + dsPdPs.Tables[0].Rows[sj]["YAOPIN_NOAREA"].ToString();
                            }
                            drNewPs["DLVY_QTY"] = dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString();
                            drNewPs["RTL_PRC"] = double.Parse(dsPdPs.Tables[0].Rows[sj]["RTL_PRC"].ToString());
                            // JINE is parsed as decimal and stored in a Double column; an empty
                            // value throws into the catch.
                            drNewPs["JINE"] = decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                            drNewPs["PS_USE"] = sText2; //第二行
                            drNewPs["REMARKS"] = dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString() + sStorCond;
                            drNewPs["SKIN_TEST"] = dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString();
                            // Summed for each injection row, this gives the AMT of the injection
                            // header.
                            dTo_YZ_Jiner = dTo_YZ_Jiner + decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                            dtPrnPs.Rows.Add(drNewPs);
                        }
                        // Updated for every row, injection or not, so the numbering always
                        // compares against the immediately preceding row.
                        sGM_SEQ_OLD = dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString();
                        string strMedDrgNm = "";
                        // ShowCf_Area "N" drops the production area from slip names; this switch
                        // is separate from the one used for the injection sheet.
                        if (ShowCf_Area == "N")
                        {
                            strMedDrgNm = dsPdPs.Tables[0].Rows[sj]["YAOPIN_NOAREA"].ToString();
                        }
                        else
                        {
                            strMedDrgNm = dsPdPs.Tables[0].Rows[sj]["YAOPIN"].ToString();
                        }
                        string sError = "";
                        // An ungrouped drug gets one slip line with its own full usage line.
                        // Grouped drugs collect into one line that shares method and frequency.
                        if (dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString() == "")
                        {
                            sText1 = "用法: " + dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString() + ",共" + iFreqDays.ToString() + "天";//第一行用法
                            // The name is cut by bSubstring to 54 before the quantity, skin-test
                            // text and remarks are appended.
                            sNotes = Omd_Class.bSubstring(strMedDrgNm, 54) + "    " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();  //药名
                            dJiner = decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());

                            // Labels print only for a record with sCan_Flg "N", and then only if
                            // this drug's method requires them and sType is neither "P" nor "Z".
                            if (sCan_Flg == "N")//作废处方不打标签
                            {
                                if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y" && sType != "P" && sType != "Z") //配置必打标签的方式
                                {
                                    sError = "";
                                    if (Omd_Class.PrnLbl(dtLbl, out sError) == -1)
                                    {

                                        MessageBox.Show("领药号：" + sMed_No + "  " + sError + " 打印标签失败！");
                                    }
                                    // The queue is cleared after each print attempt, whether it
                                    // succeeded or not, so a failed label is not resent with the
                                    // next drug.
                                    dtLbl.Rows.Clear();
                                }
                            }
                        }
                        else
                        {
                            // The group usage line holds only method and frequency; per-drug
                            // quantity and day count go into the bracketed name lines.
                            sText1 = "用法: " + dsPdPs.Tables[0].Rows[sj]["MTHD_NM"].ToString() + "," + dsPdPs.Tables[0].Rows[sj]["FREQ_NM"].ToString();//第一行用法
                            // Row 0 cannot continue a group, so it always opens one in the else
                            // branch further down.
                            if (sj > 0)
                            {
                                // A GM_SEQ different from sGM_Seq_New means this row opens a new
                                // group, so sNotes starts fresh.
                                if (dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString() != sGM_Seq_New)
                                {
                                    // Group line layout: name cut to 34 and padded to 36, quantity
                                    // left-padded to 10, then "|" and four spaces before quantity,
                                    // skin test and remarks. The last line of a group puts "xN"
                                    // where the spaces are.
                                    sNotes = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|" + "    " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                    dJiner = decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                                    sGM_Seq_New = dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString();
                                    // For a single-row group the line is rebuilt with "xN" days
                                    // and the slip row is written now. Otherwise the loop
                                    // continues, and the next row appends to sNotes and dJiner.
                                    if (sj < dsPdPs.Tables[0].Rows.Count - 1 && sGM_Seq_New != dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() || sj == dsPdPs.Tables[0].Rows.Count - 1)
                                    {
                                        sNotes = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + iFreqDays.ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                        if (sCan_Flg == "N")//作废处方不打标签
                                        {
                                            if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y" && sType != "P" && sType != "Z") //配置必打标签的方式
                                            {
                                                sError = "";
                                                if (Omd_Class.PrnLbl(dtLbl, out sError) == -1)
                                                {

                                                    MessageBox.Show("领药号：" + sMed_No + "  " + sError + " 打印标签失败！");
                                                }
                                                dtLbl.Rows.Clear();
                                            }
                                        }

                                    }
                                    else
                                    {//下一行是同一组
                                        // Skipping the rest of the pass keeps sNotes and dJiner
                                        // for the next member; no slip row is added yet.
                                        continue;
                                    }

                                }
                                else
                                {
                                    // The last row of the result closes the group: its line is
                                    // appended with "xN" days, its amount added, and labels
                                    // flushed.
                                    if (sj == dsPdPs.Tables[0].Rows.Count - 1)
                                    {
                                        strMedDrgNm = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + iFreqDays.ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                        sNotes = sNotes + "\r\n" + strMedDrgNm;
                                        dJiner = dJiner + decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                                        if (sCan_Flg == "N")//作废处方不打标签
                                        {
                                            if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y" && sType != "P" && sType != "Z") //配置必打标签的方式
                                            {
                                                sError = "";
                                                if (Omd_Class.PrnLbl(dtLbl, out sError) == -1)
                                                {

                                                    MessageBox.Show("领药号：" + sMed_No + "  " + sError + " 打印标签失败！");
                                                }
                                                dtLbl.Rows.Clear();
                                            }
                                        }
                                    }
                                    else if (dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() != sGM_Seq_New)
                                    {
                                        // The next row starts another group, so this member closes
                                        // the current group the same way.
                                        strMedDrgNm = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + iFreqDays.ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                        sNotes = sNotes + "\r\n" + strMedDrgNm;
                                        dJiner = dJiner + decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                                        if (sCan_Flg == "N")//作废处方不打标签
                                        {
                                            if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y" && sType != "P" && sType != "Z") //配置必打标签的方式
                                            {
                                                sError = "";
                                                if (Omd_Class.PrnLbl(dtLbl, out sError) == -1)
                                                {

                                                    MessageBox.Show("领药号：" + sMed_No + "  " + sError + " 打印标签失败！");
                                                }
                                                dtLbl.Rows.Clear();
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Middle member: its line is appended with the plain "|"
                                        // spacer and its amount added. The check that follows
                                        // fails here, because the next row shares the GM_SEQ and
                                        // this is not the last row, so the loop continues.
                                        strMedDrgNm = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|" + "    " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                        sNotes = sNotes + "\r\n" + strMedDrgNm;
                                        dJiner = dJiner + decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                                        sGM_Seq_New = dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString();
                                        if (sj < dsPdPs.Tables[0].Rows.Count - 1 && sGM_Seq_New != dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() || sj == dsPdPs.Tables[0].Rows.Count - 1)
                                        {
                                            sNotes = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + iFreqDays.ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                            if (sCan_Flg == "N")//作废处方不打标签
                                            {
                                                if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y" && sType != "P" && sType != "Z") //配置必打标签的方式
                                                {
                                                    sError = "";
                                                    if (Omd_Class.PrnLbl(dtLbl, out sError) == -1)
                                                    {

                                                        MessageBox.Show("领药号：" + sMed_No + "  " + sError + " 打印标签失败！");
                                                    }
                                                    dtLbl.Rows.Clear();
                                                }
                                            }
                                        }
                                        else
                                        {//下一行是同一组
                                            continue;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // First row of the result when grouped: it opens a group exactly
                                // as a new group does in the branch above.
                                sNotes = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|" + "    " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                dJiner = decimal.Parse(dsPdPs.Tables[0].Rows[sj]["JINE"].ToString());
                                sGM_Seq_New = dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString();
                                if (sj < dsPdPs.Tables[0].Rows.Count - 1 && sGM_Seq_New != dsPdPs.Tables[0].Rows[sj + 1]["GM_SEQ"].ToString() || sj == dsPdPs.Tables[0].Rows.Count - 1)
                                {
                                    sNotes = Omd_Class.PadRight_1(Omd_Class.bSubstring(strMedDrgNm, 34), 36, " ") + Omd_Class.PadLeft_1(dsPdPs.Tables[0].Rows[sj]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + iFreqDays.ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString() + "  " + dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();
                                    if (sCan_Flg == "N")//作废处方不打标签
                                    {
                                        if (Omd_Class.GetMthdPrnFlg(strMthdCde) == "Y" && sType != "P" && sType != "Z") //配置必打标签的方式
                                        {
                                            sError = "";
                                            if (Omd_Class.PrnLbl(dtLbl, out sError) == -1)
                                            {

                                                MessageBox.Show("领药号：" + sMed_No + "  " + sError + " 打印标签失败！");
                                            }
                                            dtLbl.Rows.Clear();
                                        }
                                    }
                                }
                                else
                                {//下一行是同一组
                                    continue;
                                }
                            }
                        }

                        //备注
                        sGM_Seq_New = dsPdPs.Tables[0].Rows[sj]["GM_SEQ"].ToString();
                        // A day count above DFLT_DAYS prefixes the line with "*"; for example,
                        // DFLT_DAYS 3 and iFreqDays 7 give "*". For a group the check uses the
                        // last member's values, and an empty DFLT_DAYS skips it.
                        if (dsPdPs.Tables[0].Rows[sj]["DFLT_DAYS"].ToString() != "" && iFreqDays > Int16.Parse(dsPdPs.Tables[0].Rows[sj]["DFLT_DAYS"].ToString()))
                        {
                            sNotes = "*" + sNotes;
                        }

                        DataRow drNew = dtPdPs.NewRow();
                        // The slip number comes from the injection numbering state in sSeq,
                        // followed by a dot.
                        drNew["SEQ"] = sSeq + ".";        //药品序列
                        // sNotes is cleared after use, so the next slip line or group starts
                        // empty.
                        drNew["YAOPIN"] = sNotes + "\r\n" + sText1;
                        sNotes = "";
                        drNew["DLVY_QTY"] = dsPdPs.Tables[0].Rows[sj]["DLVY_QTY"].ToString();//发药数量
                        string strPrcCde = dsPdPs.Tables[0].Rows[sj]["PRC_CDE"].ToString();
                        // RTL_PRC is parsed as a double and shown unchanged unless GetDrugExec
                        // returns "N".
                        double dRtlPrc = double.Parse(dsPdPs.Tables[0].Rows[sj]["RTL_PRC"].ToString());
                        double dTot_Prc = dRtlPrc;
                        string sDrugExec = Imd_Class.GetDrugExec("O", strPrcCde, "0");
                        if (sDrugExec == "N")
                        {
                            // In that case CalcTrans converts the price with arguments "1" and "3"
                            // into dTot_Prc. A failure shows the drug name and returns -1 at once,
                            // after earlier prescriptions were already printed and without calling
                            // Omd_Class.Print.
                            if (Omd_Class.CalcTrans(strPrcCde, "1", "3", dRtlPrc, out dTot_Prc) == -1)
                            {
                                MessageBox.Show(Omd_Class.GetPrc_Nm(strPrcCde) + ",转换包装零售价失败！");
                                return -1;
                            }

                        }
                        drNew["TOT_PRC"] = dTot_Prc;       //零售价
                        // Whole-group amount for grouped drugs, single amount otherwise; the next
                        // step adds it to the slip total.
                        drNew["JINE"] = dJiner;           //金额

                        dTo_Jiner = dTo_Jiner + dJiner;

                        drNew["PS_USE"] = sText1;         //服药方法
                        drNew["REMARKS"] = dsPdPs.Tables[0].Rows[sj]["SKIN_TEST"].ToString() + " " + dsPdPs.Tables[0].Rows[sj]["REMARKS"].ToString();      //备注
                        dtPdPs.Rows.Add(drNew);
                        dJiner = 0;

                    }

                    dsPs_Dtl.Dispose();
                    // Both totals are rounded to two decimals: the slip total counts every line,
                    // the injection total only injection rows.
                    drNewPdMain["AMT"] = Math.Round(dTo_Jiner, 2);
                    drNewPdPrnMain["AMT"] = Math.Round(dTo_YZ_Jiner, 2);
                    string strJmsy = "0";
                    // An empty GetJmsy result is shown as 0, giving for example "本院输0次".
                    if(Omd_Class.GetJmsy(sDt_Seq,sPs_Seq)!="")
                    {
                        strJmsy = Omd_Class.GetJmsy(sDt_Seq, sPs_Seq);
                    }
                    drNewPdPrnMain["JMSY"] = "本院输" + strJmsy + "次";
                    drNewPdPrnMain["PISHI"] = sSkinStafNm;
                    
                    // The infusion reminder needs both sIsShowJmdzTs "Y" and at least one
                    // injection row in this prescription.
                    if (sIsShowJmdzTs == "Y")
                    {
                        if (bZs) //处方是否有输液
                        {
                            sJmdzTs = "为了您的输液安全，输液时请不要离开输液室，防止意外！";
                        }
                    }
                    drNewPdPrnMain["JMDZ_TS"] = sJmdzTs;

                    dtPdMain.Rows.Add(drNewPdMain);
                    dtPdPrnMain.Rows.Add(drNewPdPrnMain);

                    //打印处方和注射单
                    if (sType != "L")  //非标签打印
                    {
                        // The printer name is read from key Omd_Obgsm in section Printer of the
                        // ini file at Omd_Class.iniFilePath.
                        string sPrnName = Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", Omd_Class.iniFilePath);   //获取处方机器名
                        // If the name is missing, OK continues without a named printer and Cancel
                        // returns -1. Cancelling happens before this prescription prints and
                        // before Omd_Class.Print runs.
                        if (string.IsNullOrEmpty(sPrnName))
                        {
                            if (System.Windows.Forms.MessageBox.Show("Omd.ini未设置对应打印机,是否继续?", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK) { }
                            else
                            {
                                return -1;
                            }
                        }
                        string prnerr = "";
                        if (!string.IsNullOrEmpty(sPrnName))
                        {
                            // If the printer is not found, the user sees prnerr and may continue
                            // or cancel with -1; continuing blanks sPrnName.
                            if (!Share.Global.SearchPrinter(sPrnName, ref prnerr))
                            {
                                if (System.Windows.Forms.MessageBox.Show(prnerr + ",是否继续?", "提示", System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Asterisk) == System.Windows.Forms.DialogResult.OK) { }
                                else
                                {
                                    return -1;
                                }
                                sPrnName = "";
                            }
                        }

                        //处方调用通用dll  处方类型：1-普通，2-麻醉，3-精二，4-注射
                        string sCfType = "1";
                        // Only the first drug row classifies the prescription; an empty drug list
                        // makes Rows[0] throw into the catch.
                        string sMedDrgCde = Omd_Class.GetSpecDrug(dsPdPs.Tables[0].Rows[0]["PRC_CDE"].ToString());
                        // A match with smz_drug or sfir_durg gives type 2 with the narcotic and
                        // first-class title; ssec_drug gives type 3. Anything else resets to
                        // ordinary type 1, so a title from the previous prescription does not
                        // carry over.
                        if (sMedDrgCde == smz_drug || sMedDrgCde == sfir_durg)
                        {
                            sCfName2 = "麻醉\r\n精一";
                            sCfName = "麻醉药品、第一类精神药品处方笺";
                            sCfType = "2";
                        }
                        else if (sMedDrgCde == ssec_drug)
                        {
                            sCfName2 = "精二\r\n处方";
                            sCfName = "第二类精神药品处方笺";
                            sCfType = "3";
                        }
                        else
                        {
                            sCfName = "普通处方笺";
                            sCfType = "1";
                        }
                        // The slip is printed from dtPdMain and dtPdPs with the type chosen above;
                        // sType "Z" skips it.
                        if (sType != "Z") //Z-只打印标签
                        {
                            PrintPrescription(sCfType, Imd_Class.UnitName + "\r\n" + sCfName, sCfName2, dtPdMain, dtPdPs, sGstd, false, false, false);
                        }
                        // The injection sheet uses type "4" with dtPdPrnMain and dtPrnPs. It
                        // prints only when an injection row exists and sCan_Flg is "N".
                        if (bZs && sCan_Flg == "N") //注射单作废处方不打印
                        {
                            PrintPrescription("4", Imd_Class.UnitName + "门诊注射单", sCfName2, dtPdPrnMain, dtPrnPs, sGstd, false, false, false);
                        }
                    }
                }

                // Runs once after all prescriptions, with the void status set at the start. With
                // no PS_SEQ rows, this is the only output.
                if (Omd_Class.Print(sStk_No, sMed_No, sXcPs_Flg, "1") == -1)
                {
                    return -1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                // Any exception is shown as its message and turned into -1; prints already sent
                // stay sent.
                MessageBox.Show(ex.Message);
                return -1;
            }

        }
    }
}
