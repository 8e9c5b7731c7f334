/*
 * Prints outpatient prescription slips, an injection sheet and medicine labels for one dispensing
 * number in one stock, then records the print through Omd_Class.Print. It reads one patient header
 * row, then loops over each distinct PS_SEQ. For each one it builds a header table and a detail
 * table for the slip (tabl, tabl1) and a second pair for the injection sheet (tab2, tab21). Detail
 * rows that share a GM_SEQ are folded into one slip line block. Rows whose method needs a label
 * are buffered in Tab_Mdo and passed to PrnLbl as slip lines complete. Settings such as IsPrnXyCf,
 * IsPrnZld, IsPrnLab, ShowCf_Area and the Ped_Ps system parameter decide which outputs are
 * produced and how the text is laid out.
 */
using System;
using System.Data;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using Share;
using System.Drawing.Printing;

namespace Omd_Class
{
    public partial class PrintCF
    {
        /// <summary>
        /// Returns 0 when the loop and the final Print call finish. Returns -1 when the header
        /// query finds no row, the user cancels at a printer prompt, a price conversion fails,
        /// Print returns -1, or any exception reaches the catch. sType 'P' forces the slip and
        /// injection-sheet blocks and turns labels off. 'L' forces labels and turns both the slip
        /// and the sheet off. Any other value leaves each output to its switch.
        /// </summary>
        public static int PrintDispenseSlip(string sStk_No, string sMed_No, string sCan_Flg, string sType)
        {
            try
            {
                // Bill title and the text of the clinic-title box; the box text carries \r\n so it
                // prints on two lines. Both can be replaced per prescription for paediatric or
                // controlled-drug slips.
                string sCFBillNm = "普通处方笺";
                string sClinicTit = "普通\r\n处方";
                string sCanNote = "";
                string sPiShi = "";   //皮试主任
                string sPrn_Flg;
                // Infusion reminder for the injection sheet. It is declared before the
                // prescription loop and is not reset inside it, so once set it stays on the later
                // sheets of the same call.
                string sJmdzTs = "";

                // Only an exact 'Y' marks the dispensing number as cancelled. The note is then
                // printed on every slip and the final Print call gets 'R'. Any other value gets
                // 'Y', but labels and the injection sheet still require sCan_Flg to be exactly
                // 'N'.
                if (sCan_Flg == "Y")
                {
                    sCanNote = "此处方已作废，请药剂人员处置";
                    sPrn_Flg = "R";
                }
                else sPrn_Flg = "Y";

                #region 处方信息查询
                // Fetches the patient header for the dispensing number; only the first row is read
                // anywhere below. DAYS_SPAN is the whole number of days from birth date to fee
                // time, both truncated. FEE_TYPE is looked up in SYS_DICT under the INSU_TYPE
                // parent, and WEIGHT is always an empty string.
                string sqlcmd = @"select DT_SEQ, MED_NO,a.CHT_ID CHI_ID, a.PAT_NM PAI_NM, 
       decode(a.SEX,'1','男',2,'女','未知') SEX, AGE(b.BIRT_DT) AGE, 
       DIG_NM,
       decode(OEI_FLG,'E','急诊','') OEI_FLG,
       (select DICT_VALUE from SYS_DICT where DICT_CDE=a.FEE_TYPE 
                           and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE,
       '' WEIGHT,
       HOME_TEL PHONE,
       GETPATADDR(b.CHT_ID) ADDRESS,
       trunc(FEE_TM) - trunc(b.BIRT_DT) DAYS_SPAN, 
       (select STAFF_NAME from MST_STAF where USR_ID=a.FEE_STAF_CDE) RECEIVABLES
  from MDO_OPD_PD a, REG_CHT_PAT b
 where MED_NO='{0}'
   and STK_NO='{1}'
   and a.CHT_ID=b.CHT_ID";
                #endregion
                // Both values pass through QuoteSql before string.Format puts them between the
                // quotes. MED_NO fills {0} and STK_NO fills {1}, the reverse of the parameter
                // order.
                sqlcmd = string.Format(sqlcmd, QuoteSql(sMed_No), QuoteSql(sStk_No));

                // The result's first table holds the header rows used for every slip of this call.
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sqlcmd, "MDO_OPD_PD");   //处方信息

                // No header row means nothing prints and Omd_Class.Print is never reached.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    MessageBox.Show("无此领药号！");
                    return -1;
                }

                //小于15岁，处方笺印儿科处方
                string ped_ps = "2";
                // Ped_Ps picks the paediatric rule. '1' decides once here by age; '2' decides per
                // prescription by ordering department further down.
                ped_ps = Share.Global.GetSysParm("Ped_Ps");
                if (ped_ps == "1")
                {
                    // Convert.ToInt32 throws on an empty DAYS_SPAN, which the catch turns into -1.
                    // 5475 is 15 × 365, so a patient 3650 days old gets the 儿科 box and one 5475
                    // days old does not.
                    int iAgeDays = Convert.ToInt32(ds.Tables[0].Rows[0]["DAYS_SPAN"].ToString());
                    if (iAgeDays < 5475)
                        sClinicTit = "儿科\r\n处方";
                }

                // One slip is produced for each distinct PS_SEQ of the dispensing number, and
                // GROUP BY without ORDER BY leaves the slip order to the database. When this
                // returns no rows, no slip prints, but Print still runs at the end.
                string sqlcmd1 = @"Select PS_SEQ From MDO_OPD_DTL Where Med_No='" + QuoteSql(sMed_No) + "' And Stk_No='" + QuoteSql(sStk_No) + "' Group By PS_SEQ";
                DataSet ds1 = Share.dbAccess.ExecuteDataset(CommandType.Text, sqlcmd1, "MDO_OPD_DTL");
                string sClinicTit0 = sClinicTit;

                for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                {
                    sClinicTit = sClinicTit0;  //类别框和皮试人员不带到下一张处方
                    sPiShi = "";
                    // Slip header table, holding one row per prescription: the patient fields from
                    // ds plus the doctor, department, visit time and diagnosis of this
                    // prescription. AMT is filled only after the detail loop has summed the
                    // amounts.
                    DataTable tabl = new DataTable("MDO_OPD_PD");
                    tabl.Columns.Clear();
                    tabl.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("CHI_ID", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("PAI_NM", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("OEI_FLG", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("RECEIVABLES", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("DIG_NM", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("CLN_DT", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("ORD_DIV_NM", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                    tabl.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));

                    // Injection-sheet header with the same patient fields. It puts the diagnosis
                    // in DIG_NAME rather than DIG_NM and adds the infusion count, the skin-test
                    // staff name and the infusion reminder.
                    DataTable tab2 = new DataTable("MED_OPD_PD");
                    tab2.Columns.Clear();
                    tab2.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("CHI_ID", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("PAI_NM", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("SEX", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("AGE", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("OEI_FLG", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("FEE_TYPE", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("WEIGHT", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("PHONE", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("ADDRESS", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("RECEIVABLES", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("CLN_DT", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("ORD_DIV_NM", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("ORD_DOC_NM", Type.GetType("System.String")));
                    tab2.Columns.Add(new DataColumn("AMT", Type.GetType("System.Decimal")));
                    tab2.Columns.Add(new DataColumn("JMSY", Type.GetType("System.String")));//静脉输液次数 
                    tab2.Columns.Add(new DataColumn("PISHI", Type.GetType("System.String"))); //皮试主任
                    tab2.Columns.Add(new DataColumn("JMDZ_TS", Type.GetType("System.String")));

                    tab2.Columns.Add(new DataColumn("DIG_NAME", Type.GetType("System.String")));  //诊断

                    // Detail tables for the slip (tabl1) and the injection sheet (tab21); their
                    // columns are added further down, before any row is created in them.
                    DataTable tabl1 = new DataTable("MDO_OPD_DTL");
                    DataTable tab21 = new DataTable("MED_OPD_DTL");
                    // Label buffer. It gets one row for each detail line whose method has its
                    // label flag set. It is passed to PrnLbl and emptied only when a slip line
                    // completes and the label condition holds.
                    DataTable Tab_Mdo = new DataTable();
                    Tab_Mdo.Columns.Clear();
                    Tab_Mdo.Columns.Add(new DataColumn("PAT_NM", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("MED_NO", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("BED_CDE", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("MTHD_NM", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("PRC_CDE", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("STOR_COND", Type.GetType("System.String")));
                    Tab_Mdo.Columns.Add(new DataColumn("SELF_FLG", Type.GetType("System.String")));


                    // DT_SEQ from the header and the current PS_SEQ together key every
                    // per-prescription lookup that follows.
                    string s_ord_dt = ds.Tables[0].Rows[0]["DT_SEQ"].ToString();
                    string spsseq = ds1.Tables[0].Rows[i]["PS_SEQ"].ToString();
                    string ord_div = Omd_Class.GetOrdDiv(s_ord_dt, spsseq);
                    string dep_nm = Omd_Class.GetDepNm(ord_div);
                    string cln_dt = Omd_Class.GetClnDt(s_ord_dt, spsseq);
                    string sOrdDoc = Omd_Class.GetUsr_Info(Omd_Class.GetOrdDoc(s_ord_dt, spsseq), "STAFF_NAME");
                    string sDigNm = Omd_Class.GetPsDigNm(s_ord_dt, spsseq);  //获取处方上显示的诊断
                    // With mode '1', the per-prescription diagnosis is replaced by the
                    // registration diagnosis for DT_SEQ on both the slip and the injection sheet.
                    if (OpdDiagnosisMode == "1")  //如果处方诊断 = 挂号诊断
                        sDigNm = Omd_Class.GetOpdDigNm(s_ord_dt, "1");  //获取挂号诊断

                    DataRow r;
                    // The header row is filled now but added to tabl only after the detail loop,
                    // once AMT is known.
                    r = tabl.NewRow();
                    r["MED_NO"] = ds.Tables[0].Rows[0]["MED_NO"].ToString();    //领药号
                    r["CHI_ID"] = ds.Tables[0].Rows[0]["CHI_ID"].ToString();    //病历号
                    r["PAI_NM"] = ds.Tables[0].Rows[0]["PAI_NM"].ToString();    //姓名
                    r["SEX"] = ds.Tables[0].Rows[0]["SEX"].ToString();          //性别
                    r["AGE"] = ds.Tables[0].Rows[0]["AGE"].ToString();          //年龄
                    r["OEI_FLG"] = ds.Tables[0].Rows[0]["OEI_FLG"].ToString();  //急诊标志
                    r["FEE_TYPE"] = ds.Tables[0].Rows[0]["FEE_TYPE"].ToString();//费别
                    r["WEIGHT"] = ds.Tables[0].Rows[0]["WEIGHT"].ToString();    //体重
                    r["PHONE"] = ds.Tables[0].Rows[0]["PHONE"].ToString();      //联系电话
                    r["ADDRESS"] = ds.Tables[0].Rows[0]["ADDRESS"].ToString();  //患者地址
                    r["RECEIVABLES"] = ds.Tables[0].Rows[0]["RECEIVABLES"].ToString();  //收费员
                    r["DIG_NM"] = sDigNm;                                       //诊断
                    r["CLN_DT"] = cln_dt;                                       //就诊时间
                    r["ORD_DIV_NM"] = dep_nm;                                   //科室
                    r["ORD_DOC_NM"] = sOrdDoc;                                  //医生

                    DataRow r1;
                    r1 = tab2.NewRow();
                    r1["MED_NO"] = ds.Tables[0].Rows[0]["MED_NO"].ToString();    //领药号
                    r1["CHI_ID"] = ds.Tables[0].Rows[0]["CHI_ID"].ToString();    //病历号
                    r1["PAI_NM"] = ds.Tables[0].Rows[0]["PAI_NM"].ToString();    //姓名
                    r1["SEX"] = ds.Tables[0].Rows[0]["SEX"].ToString();          //性别
                    r1["AGE"] = ds.Tables[0].Rows[0]["AGE"].ToString();          //年龄
                    r1["OEI_FLG"] = ds.Tables[0].Rows[0]["OEI_FLG"].ToString();  //急诊标志
                    r1["FEE_TYPE"] = ds.Tables[0].Rows[0]["FEE_TYPE"].ToString();//费别
                    r1["WEIGHT"] = ds.Tables[0].Rows[0]["WEIGHT"].ToString();    //体重
                    r1["PHONE"] = ds.Tables[0].Rows[0]["PHONE"].ToString();      //联系电话
                    r1["ADDRESS"] = ds.Tables[0].Rows[0]["ADDRESS"].ToString();  //患者地址
                    r1["RECEIVABLES"] = ds.Tables[0].Rows[0]["RECEIVABLES"].ToString();  //收费员
                    r1["CLN_DT"] = cln_dt;                                       //就诊时间
                    r1["ORD_DIV_NM"] = dep_nm;                                   //科室
                    r1["ORD_DOC_NM"] = sOrdDoc;                                  //医生
                    r1["DIG_NAME"] = sDigNm;                                     //添加诊断

                    // SEQ holds the printed line number plus a dot. TOT_PRC gets the unit price,
                    // converted when needed, and JINE the summed amount of the line block.
                    tabl1.Columns.Clear();
                    tabl1.Columns.Add(new DataColumn("SEQ", Type.GetType("System.String")));
                    tabl1.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                    tabl1.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));
                    tabl1.Columns.Add(new DataColumn("TOT_PRC", Type.GetType("System.Double")));
                    tabl1.Columns.Add(new DataColumn("JINE", Type.GetType("System.Double")));
                    tabl1.Columns.Add(new DataColumn("PS_USE", Type.GetType("System.String")));
                    tabl1.Columns.Add(new DataColumn("REMARKS", Type.GetType("System.String")));
                    // Unlike tabl1, the injection detail keeps the unconverted RTL_PRC and a
                    // separate SKIN_TEST column.
                    tab21.Columns.Clear();
                    tab21.Columns.Add(new DataColumn("SEQ", Type.GetType("System.String")));
                    tab21.Columns.Add(new DataColumn("YAOPIN", Type.GetType("System.String")));
                    tab21.Columns.Add(new DataColumn("DLVY_QTY", Type.GetType("System.String")));
                    tab21.Columns.Add(new DataColumn("RTL_PRC", Type.GetType("System.Double")));
                    tab21.Columns.Add(new DataColumn("JINE", Type.GetType("System.Double")));
                    tab21.Columns.Add(new DataColumn("PS_USE", Type.GetType("System.String")));
                    tab21.Columns.Add(new DataColumn("REMARKS", Type.GetType("System.String")));
                    tab21.Columns.Add(new DataColumn("SKIN_TEST", Type.GetType("System.String")));

                    #region 处方药品查询
                    string yp;
                    // Both branches build the same detail query, except that with Cf_Show_Jbyw 'Y'
                    // the name also gets ◆ when ess_drug_new is 'Y' or 'S'. Names start with ▲ for
                    // self-supplied drugs and ※ for high-risk drugs. They continue with generic
                    // name, spec and area (YAOPIN) or generic name and spec only (YAOPIN_NOAREA),
                    // separated by single backslashes.
                    if (Cf_Show_Jbyw == "Y")
                    {
                        // Self-supplied rows get JINE 0 and 自备 in REMARKS, and DFLT_DAYS falls
                        // back to 999. ORDER BY GM_SEQ keeps the rows of one group next to each
                        // other, which the neighbour comparisons below depend on. DOSAGE1 prefixes
                        // '0' when DOSAGE is below 1, since Oracle renders 0.5 as .5.
                        yp = @"select ORD_SEQ,CHT_ID,GM_SEQ,DOSAGE,PRES_UNIT,MTHD_CDE,MTHD_NM,FREQ_CDE,FREQ_NM,DAYS,EXCEP_QUANTITY,
       PRC_CDE,SELF_FLG,
       (select nvl(DFLT_DAYS,999) from inv_drug_dict where PRC_CDE=a.PRC_CDE) DFLT_DAYS,
       Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')|| case when (SELECT ess_drug_new FROM inv_drug_dict WHERE prc_cde = a.prc_cde) in ('Y','S') then '◆' else '' end||(Select GEN_NM||'\'||SPEC||'\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,
       Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')|| case when (SELECT ess_drug_new FROM inv_drug_dict WHERE prc_cde = a.prc_cde) in ('Y','S') then '◆' else '' end||(Select GEN_NM||'\'||SPEC Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN_NOAREA,
       DLVY_QTY||DLVY_UINT DLVY_QTY,
       decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE1,
       RTL_PRC,
       decode(SELF_FLG,'Y',0,TOT_PRC) JINE,
       Decode(SKIN_TEST,'Y','未皮试','+','阳性','-','阴性','N','免皮试','') SKIN_TEST,
       (select decode(NOTE,'','',NOTE||' ') from OPD_DRUG where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ)
       ||Decode(SELF_FLG,'Y','自备','') REMARKS
  from MDO_OPD_DTL a
 where PS_SEQ={0}
    and MED_NO='{1}'
    and STK_NO='{2}'
order by GM_SEQ, ORD_SEQ";
                    }
                    else
                    {
                        // The doubled backslashes in this regular C# string emit the same single
                        // backslash as the verbatim branch, so both branches give identical name
                        // text apart from ◆.
                        yp = "select ORD_SEQ,CHT_ID,GM_SEQ,DOSAGE,PRES_UNIT,MTHD_CDE,MTHD_NM,FREQ_CDE,FREQ_NM,DAYS,EXCEP_QUANTITY,";
                        yp += " PRC_CDE,SELF_FLG,";
                        yp += " (select nvl(DFLT_DAYS,999) from inv_drug_dict where PRC_CDE=a.PRC_CDE) DFLT_DAYS,";
                        yp += " Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')||(Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN,";
                        yp += " Decode(SELF_FLG,'Y','▲','')||Decode((select HIGH_DANG_DRUG from inv_drug_dict where prc_cde=a.prc_cde),'Y','※','')||(Select GEN_NM||'\\'||SPEC Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN_NOAREA,";
                        yp += " DLVY_QTY||DLVY_UINT DLVY_QTY,";
                        yp += " decode(sign(DOSAGE-1),-1,'0','')||DOSAGE||PRES_UNIT DOSAGE1,";
                        yp += " RTL_PRC,";
                        yp += " decode(SELF_FLG,'Y',0,TOT_PRC) JINE,";
                        yp += " Decode(SKIN_TEST,'Y','未皮试','+','阳性','-','阴性','N','免皮试','') SKIN_TEST,";
                        yp += " (select decode(NOTE,'','',NOTE||' ') from OPD_DRUG where ORD_SEQ=a.ORD_SEQ and PS_SEQ=a.PS_SEQ and REG_SEQ=a.DT_SEQ)";
                        yp += " ||Decode(SELF_FLG,'Y','自备','') REMARKS";
                        yp += " from MDO_OPD_DTL a";
                        yp += " where PS_SEQ={0}";
                        yp += " and MED_NO='{1}'";
                        yp += " and STK_NO='{2}'";
                        yp += " order by GM_SEQ, ORD_SEQ";
                    }
                    #endregion

                    // PS_SEQ goes in unquoted and is compared as a number; MED_NO and STK_NO stay
                    // inside quotes.
                    yp = string.Format(yp, spsseq, QuoteSql(sMed_No), QuoteSql(sStk_No));

                    DataSet ds2 = Share.dbAccess.ExecuteDataset(CommandType.Text, yp, "MDO_OPD_DTL");    //处方药品信息
                    // Layout state for one prescription. Seq and n number the lines, out1 holds
                    // the current usage text, pz1 the slip text being built and jine1 its running
                    // amount. pz2 is the previous row's GM_SEQ for the injection layout, and pz3
                    // the current group for the slip layout.
                    string Seq = "1";
                    int n = 1;
                    string out1 = "";
                    string out2 = "";
                    string pz1 = "";
                    string pz2 = "@";
                    string pz3 = "@";
                    decimal jine1 = 0;
                    //儿科科室处方笺印儿科处方
                    if (ped_ps == "2")
                    {
                        // With Ped_Ps '2', the paediatric box is used when the ordering department
                        // code is found in Ped_Div.
                        if (Ped_Div.IndexOf(ord_div) > -1)
                            sClinicTit = "儿科\r\n处方";
                    }
                    // bIsShowJmdz becomes true once any detail row of this prescription uses an
                    // infusion method; it gates the injection sheet and the reminder. The two
                    // decimals total injection amounts and slip amounts separately.
                    bool bIsShowJmdz = false;
                    decimal decCureAmt = 0;    //静脉输液
                    decimal decCfAmt = 0;      //处方药品
                    //处方主表信息
                    for (int j = 0; j < ds2.Tables[0].Rows.Count; j++)
                    {
                        // Skin-test staff are looked up per order. The last row that has one sets
                        // sPiShi, which was cleared at the top of this prescription.
                        string ord_seq = ds2.Tables[0].Rows[j]["ORD_SEQ"].ToString();
                        string staf_cde = Omd_Class.GetSkinTestStaf(s_ord_dt, spsseq, ord_seq);
                        if (staf_cde != "")
                            sPiShi = Omd_Class.GetUsr_Info(staf_cde, "STAFF_NAME");

                        // The storage condition is appended to the injection remarks and copied to
                        // the label row.
                        string sStorCond = Omd_Class.GetStorCond(ds2.Tables[0].Rows[j]["PRC_CDE"].ToString());
                        string sMthdCode = ds2.Tables[0].Rows[j]["MTHD_CDE"].ToString(); //用法
                        // GetCureFlg 'Y' marks an infusion method; it is checked again below to
                        // add the injection-sheet row.
                        if (Omd_Class.GetCureFlg(sMthdCode) == "Y")
                            bIsShowJmdz = true;
                        if (Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y")  //设定的是否要打印标签
                        {
                            DataRow dr3;
                            dr3 = Tab_Mdo.NewRow();
                            dr3["PAT_NM"] = Omd_Class.GetPatNm(ds2.Tables[0].Rows[j]["CHT_ID"].ToString());
                            dr3["BED_CDE"] = "";
                            dr3["MED_NO"] = sMed_No;
                            // Label usage text: per-dose quantity, method, frequency, then the
                            // order note from GetNote.
                            dr3["MTHD_NM"] = "用法：每次" + ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString() + "," +
                                            ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString() + " " +
                                            Omd_Class.GetNote(s_ord_dt, spsseq, ord_seq);
                            dr3["PRC_CDE"] = ds2.Tables[0].Rows[j]["PRC_CDE"].ToString();
                            dr3["DLVY_QTY"] = "共" + ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString();
                            dr3["STOR_COND"] = sStorCond;
                            dr3["SELF_FLG"] = ds2.Tables[0].Rows[j]["SELF_FLG"].ToString();
                            Tab_Mdo.Rows.Add(dr3);
                        }
                        // Days supplied, worked out by CalcDays from the frequency code and DAYS.
                        // Int16.Parse throws on an empty or non-numeric DAYS, and the catch
                        // returns -1.
                        int days = Omd_Class.CalcDays(ds2.Tables[0].Rows[j]["FREQ_CDE"].ToString(), Int16.Parse(ds2.Tables[0].Rows[j]["DAYS"].ToString()));
                        if (Omd_Class.GetCureFlg(sMthdCode) == "Y")    //处方是静脉输液
                        {
                            #region GetCureFlg 静脉输液
                            // An ungrouped infusion row is numbered on its own, with n advancing
                            // for every such row after the first. It gets a full usage line ending
                            // in 共N天.
                            if (ds2.Tables[0].Rows[j]["GM_SEQ"].ToString() == "")
                            {
                                if (j > 0)
                                {
                                    n = n + 1;
                                    Seq = Convert.ToString(n);
                                }
                                out1 = "  " + ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString() + "," +
                                        ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString() + ",共" + days.ToString() + "天";
                            }
                            else
                            {
                                // For a grouped row, the per-dose quantity is padded to 10
                                // characters and closed with '|', so doses line up in a column on
                                // the sheet.
                                out2 = ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString();
                                out2 = "  " + Omd_Class.PadRight_1(out2, 10, " ") + "|";
                                if (j > 0)
                                {
                                    // pz2 still holds the previous row's GM_SEQ, since it is
                                    // updated after this block for every row, infusion or not. A
                                    // difference here means this row starts a new group.
                                    if (ds2.Tables[0].Rows[j]["GM_SEQ"].ToString() != pz2)
                                    {
                                        // A group of one row (the next row differs, or this is the
                                        // last row) gets the full usage line. Otherwise this is
                                        // the first of several rows and shows only 'x' and the
                                        // days.
                                        if ((j < ds2.Tables[0].Rows.Count - 1 && ds2.Tables[0].Rows[j]["GM_SEQ"].ToString() != ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString()) || j == ds2.Tables[0].Rows.Count - 1)
                                        {
                                            out1 = out2 + ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString() + ",共" + days.ToString() + "天";
                                            n = n + 1;
                                            Seq = Convert.ToString(n);
                                        }
                                        else
                                        {
                                            n = n + 1;
                                            Seq = Convert.ToString(n);
                                            out1 = out2 + "x" + days.ToString();
                                        }
                                    }
                                    else
                                    {
                                        // Continuation rows of a group print a blank number. For
                                        // three rows in group A starting at the first detail row:
                                        // the first gets Seq '1' and 'x' days, the second ' ' and
                                        // 'x' days, and the third ' ' and 各1 with method and
                                        // frequency.
                                        Seq = " ";
                                        if (j == ds2.Tables[0].Rows.Count - 1)
                                        {
                                            out1 = out2 + "各1," + ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString();
                                        }
                                        else if (ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString() != pz2)
                                        {
                                            // When the next row belongs to another group, this row
                                            // closes the group with 各1, method and frequency, the
                                            // same as the last-row case.
                                            out1 = out2 + "各1," + ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString();
                                        }
                                        else
                                        {
                                            out1 = out2 + "x" + days.ToString();
                                        }
                                    }
                                }
                                else
                                {
                                    if ((j < ds2.Tables[0].Rows.Count - 1 && ds2.Tables[0].Rows[j]["GM_SEQ"].ToString() != ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString()) || j == ds2.Tables[0].Rows.Count - 1)
                                    {
                                        out1 = out2 + ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString() + ",共" + days.ToString() + "天";
                                        n = n + 1;
                                        Seq = Convert.ToString(n);
                                    }
                                    else
                                    {
                                        // A first detail row that opens a multi-row group resets
                                        // the numbering to 1.
                                        Seq = "1";
                                        n = 1;
                                        out1 = out2 + "x" + days.ToString();
                                    }
                                }
                            }

                            #endregion

                            #region Add 静脉输液
                            DataRow dr1;
                            dr1 = tab21.NewRow();
                            dr1["SEQ"] = Seq;
                            // Is_Xy_Glzgs decides whether the injection sheet shows the production
                            // area. The slip uses ShowCf_Area instead, so the two outputs can
                            // differ.
                            if (Is_Xy_Glzgs == "Y")
                            {
                                dr1["YAOPIN"] = Seq + " " + ds2.Tables[0].Rows[j]["YAOPIN"].ToString();
                            }
                            else
                            {
                                dr1["YAOPIN"] = Seq + " " + ds2.Tables[0].Rows[j]["YAOPIN_NOAREA"].ToString();
                            }
                            dr1["DLVY_QTY"] = ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString();
                            // double.Parse and decimal.Parse throw on an empty RTL_PRC or JINE,
                            // which ends the whole call through the catch.
                            dr1["RTL_PRC"] = double.Parse(ds2.Tables[0].Rows[j]["RTL_PRC"].ToString());
                            dr1["JINE"] = double.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                            // out1 is stored here before the slip code below overwrites it with
                            // the slip usage text. This row must therefore be built before that
                            // point.
                            dr1["PS_USE"] = out1;
                            dr1["REMARKS"] = ds2.Tables[0].Rows[j]["REMARKS"].ToString() + sStorCond;
                            dr1["SKIN_TEST"] = ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString();
                            // The injection total sums every infusion row's JINE; the query has
                            // already set JINE to 0 for self-supplied drugs.
                            decCureAmt = decCureAmt + decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                            tab21.Rows.Add(dr1);
                            #endregion
                        }
                        
                        // Recorded after the injection block so that the comparisons in the next
                        // iteration see this row's group.
                        pz2 = ds2.Tables[0].Rows[j]["GM_SEQ"].ToString();
                        string YaoPin = "";
                        if (ShowCf_Area == "N")  // 是否显示处方药品产地
                        {
                            YaoPin = ds2.Tables[0].Rows[j]["YAOPIN_NOAREA"].ToString();
                        }
                        else
                        {
                            YaoPin = ds2.Tables[0].Rows[j]["YAOPIN"].ToString();
                        }
                        // An ungrouped row becomes a complete slip line by itself. bSubstring cuts
                        // the name to 54, and the quantity, skin-test and remark text follow it.
                        if (ds2.Tables[0].Rows[j]["GM_SEQ"].ToString() == "")
                        {
                            //处方药品
                            out1 = "用法: " + ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString() + "," + ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," +
                                    ds2.Tables[0].Rows[j]["FREQ_NM"].ToString() + ",共" + days.ToString() + "天";
                            pz1 = Omd_Class.bSubstring(YaoPin, 54) + "    " + ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                            jine1 = decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                            #region Add 处方药品
                            // Labels print only for a slip whose cancel flag is exactly 'N' and
                            // whose current method has its label flag set. sType must also be 'L',
                            // or label printing must be on with sType not 'P'. When the test
                            // fails, Tab_Mdo keeps its rows for a later flush within this
                            // prescription.
                            if ((sCan_Flg == "N" && Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y" && (sType == "L" || (IsPrnLab == "Y" && sType != "P"))))//作废的处方不能打印标签
                            {
                                String printLblMsg = "";
                                // A PrnLbl failure is only reported: the slip goes on and the
                                // buffer is still cleared.
                                if (Omd_Class.PrnLbl(Tab_Mdo, out printLblMsg) == -1)
                                {
                                    MessageBox.Show("领药号：" + sMed_No + "  " + printLblMsg + " 打印标签失败！");
                                }
                                Tab_Mdo.Rows.Clear();
                            }
                            #endregion
                        }
                        else
                        {
                            //处方药品
                            out1 = "用法: " + ds2.Tables[0].Rows[j]["MTHD_NM"].ToString() + "," + ds2.Tables[0].Rows[j]["FREQ_NM"].ToString();

                            if (j > 0)
                            {
                                // First row of a new group after the first detail row. pz1 starts
                                // with the name cut to 34 and padded to 36, then the dose padded
                                // left to 10 and '|    ' in place of the days. Example: for group
                                // B with drugs X then Y, X starts pz1 and the loop continues. Y
                                // then appends \r\n plus its own line ending in '|x3', and the
                                // block becomes one slip row whose JINE is X's plus Y's amount.
                                if (ds2.Tables[0].Rows[j]["GM_SEQ"].ToString() != pz3)
                                {
                                    pz1 = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|    " +
                                          ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                    jine1 = decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                                    pz3 = ds2.Tables[0].Rows[j]["GM_SEQ"].ToString();
                                    // A one-row group is finished at once with '|x' and the days.
                                    // Otherwise continue skips the slip row, leaving pz1 and jine1
                                    // to be extended by the following rows of the group.
                                    if ((j < ds2.Tables[0].Rows.Count - 1 && pz3 != ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString()) || j == ds2.Tables[0].Rows.Count - 1)
                                    {
                                        pz1 = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + days.ToString() + "  " +
                                              ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                        #region Add 处方药品
                                        if ((sCan_Flg == "N" && Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y" && (sType == "L" || (IsPrnLab == "Y" && sType != "P"))))//作废的处方不能打印标签
                                        {
                                            String printLblMsg = "";
                                            if (Omd_Class.PrnLbl(Tab_Mdo, out printLblMsg) == -1)
                                            {
                                                MessageBox.Show("领药号：" + sMed_No + "  " + printLblMsg + " 打印标签失败！");
                                            }
                                            Tab_Mdo.Rows.Clear();
                                        }
                                        #endregion
                                    }
                                    else
                                        continue;
                                }
                                else
                                {
                                    // A further row of the current group that is also the last
                                    // detail row. It appends its line with '|x' and the days, adds
                                    // its amount and completes the block.
                                    if (j == ds2.Tables[0].Rows.Count - 1)
                                    {
                                        YaoPin = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + days.ToString() + "  " +
                                              ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                        pz1 = pz1 + "\r\n" + YaoPin;
                                        jine1 = jine1 + decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                                        #region Add 处方药品
                                        if ((sCan_Flg == "N" && Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y" && (sType == "L" || (IsPrnLab == "Y" && sType != "P"))))//作废的处方不能打印标签
                                        {
                                            String printLblMsg = "";
                                            if (Omd_Class.PrnLbl(Tab_Mdo, out printLblMsg) == -1)
                                            {
                                                MessageBox.Show("领药号：" + sMed_No + "  " + printLblMsg + " 打印标签失败！");
                                            }
                                            Tab_Mdo.Rows.Clear();
                                        }
                                        #endregion
                                    }
                                    else if (ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString() != pz3)
                                    {
                                        // A further row whose successor starts another group is
                                        // handled like the last-row case and closes the block.
                                        YaoPin = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + days.ToString() + "  " +
                                              ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                        pz1 = pz1 + "\r\n" + YaoPin;
                                        jine1 = jine1 + decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                                        #region Add 处方药品
                                        if ((sCan_Flg == "N" && Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y" && (sType == "L" || (IsPrnLab == "Y" && sType != "P"))))//作废的处方不能打印标签
                                        {
                                            String printLblMsg = "";
                                            if (Omd_Class.PrnLbl(Tab_Mdo, out printLblMsg) == -1)
                                            {
                                                MessageBox.Show("领药号：" + sMed_No + "  " + printLblMsg + " 打印标签失败！");
                                            }
                                            Tab_Mdo.Rows.Clear();
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        // A middle row of a group is appended with '|    ' and its
                                        // amount is added; the loop then moves on without writing
                                        // a slip row.
                                        YaoPin = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|    " +
                                               ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                        pz1 = pz1 + "\r\n" + YaoPin;
                                        jine1 = jine1 + decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                                        pz3 = ds2.Tables[0].Rows[j]["GM_SEQ"].ToString();
                                        if ((j < ds2.Tables[0].Rows.Count - 1 && pz3 != ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString()) || j == ds2.Tables[0].Rows.Count - 1)
                                        {
                                            pz1 = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + days.ToString() + "  " +
                                                  ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                            #region Add 处方药品
                                            if ((sCan_Flg == "N" && Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y" && (sType == "L" || (IsPrnLab == "Y" && sType != "P"))))//作废的处方不能打印标签
                                            {
                                                String printLblMsg = "";
                                                if (Omd_Class.PrnLbl(Tab_Mdo, out printLblMsg) == -1)
                                                {
                                                    MessageBox.Show("领药号：" + sMed_No + "  " + printLblMsg + " 打印标签失败！");
                                                }
                                                Tab_Mdo.Rows.Clear();
                                            }
                                            #endregion
                                        }
                                        else
                                            continue;
                                    }
                                }
                            }
                            else
                            {
                                // A first detail row that starts a group gets the same layout as a
                                // new group later on. A one-row group is completed at once; a
                                // larger one continues.
                                pz1 = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|    " +
                                       ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                jine1 = decimal.Parse(ds2.Tables[0].Rows[j]["JINE"].ToString());
                                pz3 = ds2.Tables[0].Rows[j]["GM_SEQ"].ToString();
                                if ((j < ds2.Tables[0].Rows.Count - 1 && pz3 != ds2.Tables[0].Rows[j + 1]["GM_SEQ"].ToString()) || j == ds2.Tables[0].Rows.Count - 1)
                                {
                                    pz1 = Omd_Class.PadRight_1(Omd_Class.bSubstring(YaoPin, 34), 36, " ") + Omd_Class.PadLeft_1(ds2.Tables[0].Rows[j]["EXCEP_QUANTITY"].ToString(), 10, " ") + "|x" + days.ToString() + "  " +
                                          ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString() + "  " + ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                                    #region Add 处方药品
                                    if ((sCan_Flg == "N" && Omd_Class.GetMthdPrnFlg(sMthdCode) == "Y" && (sType == "L" || (IsPrnLab == "Y" && sType != "P"))))//作废的处方不能打印标签
                                    {
                                        String printLblMsg = "";
                                        if (Omd_Class.PrnLbl(Tab_Mdo, out printLblMsg) == -1)
                                        {
                                            MessageBox.Show("领药号：" + sMed_No + "  " + printLblMsg + " 打印标签失败！");
                                        }
                                        Tab_Mdo.Rows.Clear();
                                    }
                                    #endregion
                                }
                                else
                                    continue;
                            }
                        }
                        // pz3 is set to this row's group before the slip row is written, keeping
                        // the next row's comparison in step.
                        pz3 = ds2.Tables[0].Rows[j]["GM_SEQ"].ToString();
                        //处方笺详细信息
                        if (days > short.Parse(ds2.Tables[0].Rows[j]["DFLT_DAYS"].ToString()))
                        {
                            // A star marks a line whose supplied days exceed the drug's default
                            // days. For example, 14 days against DFLT_DAYS 7 gives '*', while a
                            // drug with no setting needs more than 999 days.
                            pz1 = "*" + pz1;
                        }
                        DataRow _drTmp;
                        _drTmp = tabl1.NewRow();
                        // Seq changes only inside the infusion block, so a slip row shows whatever
                        // number that block last set.
                        _drTmp["SEQ"] = Seq + ".";
                        // The slip cell stacks the drug line or lines above the usage line. pz1 is
                        // then cleared so the next block starts empty.
                        _drTmp["YAOPIN"] = pz1 + "\r\n" + out1;
                        pz1 = "";
                        _drTmp["DLVY_QTY"] = ds2.Tables[0].Rows[j]["DLVY_QTY"].ToString();
                        string prc_cde = ds2.Tables[0].Rows[j]["PRC_CDE"].ToString();
                        // The unit price comes from the row that completed the block, which for a
                        // multi-row group is its last drug.
                        double curRtlPrc = double.Parse(ds2.Tables[0].Rows[j]["RTL_PRC"].ToString());
                        double dTransRtlPrc = curRtlPrc;

                        string XnFlag = Imd_Class.GetDrugExec("O", prc_cde, "0");
                        //零售价走药品转换，转换之后的零售价作为单价显示
                        if (XnFlag == "N")
                        {
                            // Conversion runs when GetDrugExec returns 'N'. A CalcTrans failure
                            // ends the whole call with -1, so the remaining slips and the final
                            // Print call are skipped.
                            if (Omd_Class.CalcTrans(prc_cde, "1", "3", curRtlPrc, out dTransRtlPrc) == -1)
                            {
                                MessageBox.Show(Omd_Class.GetPrc_Nm(prc_cde) + ",转换包装零售价失败！");
                                return -1;
                            }
                        }
                        _drTmp["TOT_PRC"] = dTransRtlPrc;
                        // JINE is the block total, so a group prints one summed amount; decCfAmt
                        // collects these totals for the header AMT.
                        _drTmp["JINE"] = jine1;
                        decCfAmt += jine1;
                        _drTmp["PS_USE"] = out1;
                        _drTmp["REMARKS"] = ds2.Tables[0].Rows[j]["SKIN_TEST"].ToString() + " " + ds2.Tables[0].Rows[j]["REMARKS"].ToString();
                        tabl1.Rows.Add(_drTmp);
                        // jine1 is zeroed for the next block. The continue paths above skip this
                        // step, which is how a group's amount carries across its rows.
                        jine1 = 0;
                    } //处方明细信息
                    ds1.Dispose();
                    // Math.Round on a decimal rounds halves to even by default, so 12.345 prints
                    // as 12.34 and 12.355 as 12.36.
                    r["AMT"] = Math.Round(decCfAmt, 2);
                    r1["AMT"] = Math.Round(decCureAmt, 2);
                    string strCfCounter = "0"; //静脉输液的次数
                    // GetJmsy is called twice. An empty result keeps the count at 0, giving 本院输0次.
                    if (Omd_Class.GetJmsy(s_ord_dt, spsseq) != "")
                    {
                        strCfCounter = Omd_Class.GetJmsy(s_ord_dt, spsseq);
                    }
                    r1["JMSY"] = "本院输" + strCfCounter + "次";
                    //皮试主任
                    r1["PISHI"] = sPiShi;
                    // The reminder needs both the sIsShowJmdzTs setting 'Y' and at least one
                    // infusion row in this prescription.
                    if (sIsShowJmdzTs == "Y")
                    {
                        if (bIsShowJmdz)
                        {
                            sJmdzTs = "为了您的输液安全，输液时请不要离开输液室，防止意外！";
                        }
                    }

                    r1["JMDZ_TS"] = sJmdzTs;

                    // Header rows are added last, after AMT is set, so each header table holds
                    // exactly one row per pass.
                    tabl.Rows.Add(r);
                    tab2.Rows.Add(r1);
                    #region 处方打印(已处理作废的处方)

                    // The slip prints always with sType 'P', and otherwise when IsPrnXyCf is 'Y'
                    // and sType is not 'L'. A cancelled slip still prints here, carrying sCanNote.
                    if (sType == "P" || (IsPrnXyCf == "Y" && sType != "L"))
                    {

                        // The printer name comes from the Omd_Obgsm key of the Printer section in
                        // the ini file at Omd_Class.iniFilePath. An empty value, or one
                        // SearchPrinter cannot find, asks the user. Cancel returns -1 at once,
                        // skipping later slips and the final Print call.
                        String crfn_prt = Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", Omd_Class.iniFilePath);
                        if (string.IsNullOrEmpty(crfn_prt))
                        {
                            if (MessageBox.Show("Omd.ini未设置对应打印机,是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                return -1;
                        }
                        string sPrnErr = "";
                        if (!string.IsNullOrEmpty(crfn_prt) && !Share.Global.SearchPrinter(crfn_prt, ref sPrnErr))
                        {
                            if (MessageBox.Show(sPrnErr + ",是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                return -1;
                            // After the user accepts a printer that cannot be found, the name is
                            // blanked.
                            crfn_prt = "";
                        }

                        string sCfFlg = "1";
                        // The slip type is decided only from the first detail row's drug. Narcotic
                        // or first-class psychotropic gives flag '2', second-class gives '3', and
                        // anything else gives '1' with the normal bill name. An empty detail set
                        // makes Rows[0] throw, and the catch returns -1.
                        string sDrugCde = Omd_Class.GetSpecDrug(ds2.Tables[0].Rows[0]["PRC_CDE"].ToString());
                        if (sDrugCde == smz_drug || sDrugCde == sfir_durg)
                        {
                            sClinicTit = "麻醉\r\n精一";
                            sCFBillNm = "麻醉药品、第一类精神药品处方笺";
                            sCfFlg = "2";
                        }
                        else if (sDrugCde == ssec_drug)
                        {
                            sClinicTit = "精二\r\n处方";
                            sCFBillNm = "第二类精神药品处方笺";
                            sCfFlg = "3";
                        }
                        else
                        {
                            sCFBillNm = "普通处方笺";
                            sCfFlg = "1";
                        }
                        // Passes the flag, the unit name and bill title on two lines, the title
                        // box, the slip header and detail tables, and the cancel note.
                        PrintPrescription(sCfFlg, Imd_Class.UnitName + "\r\n" + sCFBillNm, sClinicTit, tabl, tabl1, sCanNote, false, false, false);
                    }

                    // Injection sheet: the same printer checks and type decision as the slip, with
                    // IsPrnZld in place of IsPrnXyCf; here the type decision only updates the
                    // title box.
                    if (sType == "P" || (IsPrnZld == "Y" && sType != "L"))
                    {
                        String crfn_prt = Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", Omd_Class.iniFilePath);
                        if (string.IsNullOrEmpty(crfn_prt))
                        {
                            if (MessageBox.Show("Omd.ini未设置对应打印机,是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                return -1;
                        }
                        string sPrnErr = "";
                        if (!string.IsNullOrEmpty(crfn_prt) && !Share.Global.SearchPrinter(crfn_prt, ref sPrnErr))
                        {
                            if (MessageBox.Show(sPrnErr + ",是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                                return -1;
                            crfn_prt = "";
                        }

                        string sCfFlg = "1";

                        string sDrugCde = Omd_Class.GetSpecDrug(ds2.Tables[0].Rows[0]["PRC_CDE"].ToString());
                        if (sDrugCde == smz_drug || sDrugCde == sfir_durg)
                        {
                            sClinicTit = "麻醉\r\n精一";
                            sCFBillNm = "麻醉药品、第一类精神药品处方笺";
                            sCfFlg = "2";
                        }
                        else if (sDrugCde == ssec_drug)
                        {
                            sClinicTit = "精二\r\n处方";
                            sCFBillNm = "第二类精神药品处方笺";
                            sCfFlg = "3";
                        }
                        else
                        {
                            sCFBillNm = "普通处方笺";
                            sCfFlg = "1";
                        }
                        if (bIsShowJmdz && sCan_Flg == "N")
                        {
                            // Printed only when some row used an infusion method and the cancel
                            // flag is exactly 'N'. It uses flag '4' and the injection header and
                            // detail tables.
                            PrintPrescription("4", Imd_Class.UnitName + "门诊注射单", sClinicTit, tab2, tab21, sCanNote, false, false, false);
                        }
                    }
                    #endregion
                }

                // Once all prescriptions are done, Print is called a single time for the whole
                // dispensing number with sPrn_Flg and '0', and its -1 is passed back.
                if (Omd_Class.Print(sStk_No, sMed_No, sPrn_Flg, "0") == -1)
                    return -1;

                return 0;
            }
            catch (Exception ex)
            {
                // Any exception, including the parse failures above, is shown and turned into -1;
                // labels and slips already sent stay printed.
                MessageBox.Show(ex.Message);
                return -1;
            }
        }
    }
}
