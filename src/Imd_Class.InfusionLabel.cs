/*
 * Prints two kinds of paper slips on a PosPrinter at LPT1, and each method returns 0 on success or
 * -1 with the reason in sMess. PrintInfusionLabel takes the header fields from the first row of
 * the detail table and works out how many labels the order splits into. For each label it writes
 * an audit record and updates the print time before drawing that record's code as a barcode and
 * printing. Most fields are drawn twice, once at a base position and once shifted by 640, so each
 * sheet holds two copies. PrintDecoctionReceipt draws a two-part receipt with underlined fields,
 * using the same 640 offset, inside a try block that turns any exception into -1.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using Share;


namespace Omd_Class
{
    public partial class Imd_Class
    {
        //打印静脉药物标签       
        public static int PrintInfusionLabel(DataTable dtDtl, string sBack_Tm, out string sMess)
        {
            // All header values come from Rows[0], so dtDtl must hold at least one row. There is
            // no try block here, so an empty table or a missing column throws to the caller.
            sMess = "";
            // l_Page_Num is the number of labels printed and divides both the dosages and the fee.
            // l_Page_Share is only tested for zero in the fallback below.
            double l_Page_Num = 0;
            double l_Page_Share = 0;
            string l_dt_seq = dtDtl.Rows[0]["DT_SEQ"].ToString();
            string l_ord_seq = dtDtl.Rows[0]["ORD_SEQ"].ToString();
            string l_ssyy = "";

            // When IsSsyy reports the order, the 术中 marker is set, and the urgent marker below is
            // then suppressed.
            if (IsSsyy(l_dt_seq, l_ord_seq))
            {
                l_ssyy = "术中";
            }
            string cht_id = dtDtl.Rows[0]["CHT_ID"].ToString();
            string dept_nm = GetDeptNm(dtDtl.Rows[0]["DEPT_CDE"].ToString());

            string pat_nm = dtDtl.Rows[0]["PAT_NM"].ToString();
            string age = GetAge(dtDtl.Rows[0]["CHT_ID"].ToString());
            string exec_dt = dtDtl.Rows[0]["EXEC_DT"].ToString();
            string ord_type = dtDtl.Rows[0]["ORD_TYPE"].ToString();
            string med_lbl = dtDtl.Rows[0]["MED_LBL"].ToString();
            string mthd_cde = dtDtl.Rows[0]["MTHD_CDE"].ToString();
            string bed_cde = dtDtl.Rows[0]["BED_CDE"].ToString();
            string ord_doctor = Omd_Class.GetUsr_Info(dtDtl.Rows[0]["ORD_DOC_CDE"].ToString(), "STAFF_NAME");
            string sys_dt = Global.GetSysdate().ToString();
            // DateTime.Parse throws if STRT_DT is not a parseable date. run_tm is the
            // culture-formatted string, and later Substring(5) drops its first five characters.
            DateTime dRun_Tm = DateTime.Parse(dtDtl.Rows[0]["STRT_DT"].ToString());
            string run_tm = dRun_Tm.ToString();
            string back_flg = "";
            // The return flag is set when BACK_FLG is "Y", or when the batch is "-1", the start
            // day is today and the start HH:mm sorts before sBack_Tm. The string compare is
            // chronological only if sBack_Tm uses the same zero-padded HH:mm form, e.g. "09:30"
            // against "10:00" gives a negative result and sets the flag.
            if (dtDtl.Rows[0]["BACK_FLG"].ToString() == "Y" ||
                (dtDtl.Rows[0]["BATCH_NO"].ToString() == "-1" && dRun_Tm.ToString("yyyy-MM-dd") == Global.GetSysdate().ToString("yyyy-MM-dd") &&
                dRun_Tm.ToString("HH:mm").CompareTo(sBack_Tm) < 0))
                back_flg = "还药";
            string quick = "";
            // The urgent marker needs QICK_IF "Y" and no 术中 marker. So at most one of quick and
            // l_ssyy is non-empty, which lets them share one print position.
            if (dtDtl.Rows[0]["QICK_IF"].ToString() == "Y" && l_ssyy == "")
                quick = "急做";
            string freq_cde = dtDtl.Rows[0]["FREQ_CDE"].ToString();
            string sex = GetSex(dtDtl.Rows[0]["CHT_ID"].ToString());
            string jifaqingdan = "";
            // The note is fetched only when GetUpMeth maps the method to "HL" in any case. It is
            // printed on the first copy only.
            if (Omd_Class.GetUpMeth(mthd_cde).ToUpper() == "HL")
                jifaqingdan = Omd_Class.GetNote(dtDtl.Rows[0]["DT_SEQ"].ToString(), dtDtl.Rows[0]["ORD_SEQ"].ToString(), "1");

            // CHEM, TPN, the HL group and an empty method code always print a single label,
            // whatever the dosages are.
            if (mthd_cde == "CHEM" || mthd_cde == "TPN" || Omd_Class.GetUpMeth(mthd_cde).ToUpper() == "HL" || mthd_cde == "")
            {
                l_Page_Num = 1;
                l_Page_Share = 1;
            }
            else
            {
                // Only rows whose GetGm_Flg is "Y" set the page count. A later matching row
                // overwrites an earlier one, so the last match wins.
                for (int i = 0; i < dtDtl.Rows.Count; i++)
                {
                    string prc_cde = dtDtl.Rows[i]["PRC_CDE"].ToString();
                    string stk_no = dtDtl.Rows[i]["STK_NO"].ToString();
                    if (GetGm_Flg(prc_cde, stk_no) == "Y")
                    {
                        // Example: DOSAGE 750 with a GetDrugQty unit of 500 gives Ceiling(1.5) = 2
                        // labels and a share of Round(500/750, 8) = 0.66666667. double.Parse
                        // throws on a non-numeric DOSAGE.
                        double l_dose_unit = GetDrugQty(prc_cde, "0");
                        //药品折算系数 
                        double l_dosage = double.Parse(dtDtl.Rows[i]["DOSAGE"].ToString());
                        //药品数量
                        l_Page_Num = Math.Ceiling(l_dosage / l_dose_unit);
                        l_Page_Share = Math.Round(l_dose_unit / l_dosage, 8);
                    }
                }
                // When no row was flagged, both values are still 0 and this falls back to one
                // label.
                if (l_Page_Num == 0 || l_Page_Share == 0)
                {
                    l_Page_Num = 1;
                    l_Page_Share = 1;
                }
            }

            int j = 1;

            // Each pass builds a fresh PosPrinter and prints one label. j runs from 1 up to the
            // double page count.
            for (; j <= l_Page_Num; j++)
            {
                // With 2 pages the second label reads "[总2页,当前2/2]".
                String l_Page_Mess = "[总" + l_Page_Num + "页,当前" + j + "/" + l_Page_Num + "]";
                // c_up is both the x anchor that positions are subtracted from and the y shift
                // that places the second copy.
                int c_up = 640;
                PosPrinter pp = new PosPrinter("LPT1", 80, 160, Global.ReadIniData("Printer", "prnModel", "", Omd_Class.iniFilePath));

                double l_num = 0;
                pp.DrawString(UnitName + "静脉输液单", new Font("宋体", 24), Brushes.Black, c_up - 10, 100);
                pp.DrawString(UnitName + "静脉输液单", new Font("宋体", 24), Brushes.Black, c_up - 10, 100 + c_up);

                // Batch "-1" prints the 新 marker, and any other batch prints 第N批 with its number.
                if (dtDtl.Rows[0]["BATCH_NO"].ToString() == "-1")
                {
                    pp.DrawString("新", new Font("宋体", 24), Brushes.Black, c_up - 10, 520);
                    pp.DrawString("新", new Font("宋体", 24), Brushes.Black, c_up - 10, 520 + c_up);
                }
                else
                {
                    pp.DrawString("第" + dtDtl.Rows[0]["BATCH_NO"].ToString() + "批", new Font("黑体", 18), Brushes.Black, c_up - 500, 20);
                    pp.DrawString("第" + dtDtl.Rows[0]["BATCH_NO"].ToString() + "批", new Font("黑体", 18), Brushes.Black, c_up - 510, 20 + c_up);
                }
                pp.DrawString(dept_nm, new Font("楷体_GB2312", 26, FontStyle.Bold), Brushes.Black, c_up - 60, 20);
                pp.DrawString(dept_nm, new Font("楷体_GB2312", 26, FontStyle.Bold), Brushes.Black, c_up - 60, 20 + c_up);
                pp.DrawString(bed_cde, new Font("楷体_GB2312", 26), Brushes.Black, c_up - 60, 200);
                pp.DrawString(bed_cde, new Font("楷体_GB2312", 26), Brushes.Black, c_up - 60, 200 + c_up);
                pp.DrawString(pat_nm, new Font("楷体_GB2312", 26), Brushes.Black, c_up - 60, 300);
                pp.DrawString(pat_nm, new Font("楷体_GB2312", 26), Brushes.Black, c_up - 60, 300 + c_up);
                pp.DrawString(cht_id, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 70, 450);
                pp.DrawString(cht_id, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 70, 450 + c_up);
                pp.DrawString(sex, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 20);
                pp.DrawString(sex, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 20 + c_up);
                pp.DrawString(age, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 50);
                pp.DrawString(age, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 50 + c_up);
                //mthd_cde 更改为mthd_nm
                string mthd_nm = Omd_Class.GetMethod_Nm(mthd_cde);
                pp.DrawString(mthd_nm, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 150);
                pp.DrawString(mthd_nm, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 150 + c_up);
                pp.DrawString(freq_cde, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 300);
                pp.DrawString(freq_cde, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 300 + c_up);
                pp.DrawString(ord_type, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 250);
                pp.DrawString(ord_type, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 250 + c_up);
                pp.DrawString(exec_dt, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 450);
                pp.DrawString(exec_dt, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 100, 450 + c_up);

                pp.DrawString("启动:" + run_tm.Substring(5), new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 565, 390);
                pp.DrawString("启动:" + run_tm.Substring(5), new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 565, 390 + c_up);
                pp.DrawString("打印:" + sys_dt.Substring(5), new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 595, 390);
                pp.DrawString("打印:" + sys_dt.Substring(5), new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 595, 390 + c_up);

                //拼治疗卡号

                String l_GM_SEQ = "NULL";
                // If GM_SEQ is non-empty it is used, and ORD_SEQ becomes the literal text "NULL";
                // otherwise GM_SEQ stays "NULL" and ORD_SEQ is used. These strings go into the
                // audit message and into UpdatePrn_Time.
                String l_ORD_SEQ = dtDtl.Rows[0]["ORD_SEQ"].ToString();
                if (!String.IsNullOrEmpty(dtDtl.Rows[0]["GM_SEQ"].ToString()))
                {
                    l_GM_SEQ = dtDtl.Rows[0]["GM_SEQ"].ToString();
                    l_ORD_SEQ = "NULL";
                }

                // The code is the MMdd part of the system date followed by GetMaxId padded to four
                // digits. For example, id 27 gives MMdd then "0027". PadLeft never truncates, so
                // ids above 9999 make the code longer.
                String l_Audt_Dt = (Global.GetSysdate().ToString("yyyyMMdd")).Substring(4) + Global.GetMaxId("mdi_ibom_audt", "ID").ToString().PadLeft(4, '0');
                // The audit message is pipe-separated:
                // PRN_SEQ|BATCH_NO|DT_SEQ|GM_SEQ|ORD_SEQ|BATCH_SEQ.
                String l_Audt_Mess = dtDtl.Rows[0]["PRN_SEQ"].ToString() + "|" + dtDtl.Rows[0]["BATCH_NO"].ToString()
                    + "|" + dtDtl.Rows[0]["DT_SEQ"].ToString() + "|" + l_GM_SEQ + "|" + l_ORD_SEQ + "|" + dtDtl.Rows[0]["BATCH_SEQ"].ToString();
                // Both database writes sit inside the loop, so each label gets its own audit
                // record. If either write fails, a message box is shown and the method returns -1
                // with sMess still empty, and labels printed in earlier passes stay printed.
                if (InsertAudt(l_Audt_Dt, l_Audt_Mess) != 0)
                {
                    MessageBox.Show("新增静脉输液复核代码表失败！");
                    return -1;
                }
                // The total page count is passed as text, so every label of the order sends the
                // same count.
                if (UpdatePrn_Time(l_Page_Num.ToString(), dtDtl.Rows[0]["BATCH_NO"].ToString(), dtDtl.Rows[0]["DT_SEQ"].ToString(), l_GM_SEQ, l_ORD_SEQ, dtDtl.Rows[0]["BATCH_SEQ"].ToString()) != 0)
                {
                    MessageBox.Show("更新发药表审核数据失败！");
                    return -1;
                }

                // The audit code is wrapped in asterisks and drawn in the barcode font on both
                // copies. Its plain digits are drawn again further down.
                string prt_bar = "*" + l_Audt_Dt + "*";
                pp.DrawString(prt_bar, PrintCF.m_fonBarcode, Brushes.Black, c_up - 565, 10);
                pp.DrawString(prt_bar, PrintCF.m_fonBarcode, Brushes.Black, c_up - 565, 10 + c_up);


                // quick and l_ssyy are drawn at the same spot, which works because the rule above
                // allows at most one of them to be non-empty.
                pp.DrawString(quick, new Font("黑体", 25), Brushes.Black, c_up - 465, 150);
                pp.DrawString(quick, new Font("黑体", 25), Brushes.Black, c_up - 465, 150 + c_up);
                pp.DrawString(l_ssyy, new Font("黑体", 25), Brushes.Black, c_up - 465, 150);
                pp.DrawString(l_ssyy, new Font("黑体", 25), Brushes.Black, c_up - 465, 150 + c_up);
                pp.DrawString(back_flg, new Font("黑体", 25), Brushes.Black, c_up - 495, 150);
                pp.DrawString(back_flg, new Font("黑体", 25), Brushes.Black, c_up - 495, 150 + c_up);

                pp.DrawString(l_Audt_Dt, new Font("宋体", 18), Brushes.Black, c_up - 533, 20);
                pp.DrawString(l_Audt_Dt, new Font("宋体", 18), Brushes.Black, c_up - 533, 20 + c_up);

                // i is 1-based because it sets the row offset. Row 1 sits at x = 640 - 140 and row
                // 2 at 640 - 170, so each drug moves 30 units. The first copy shows PRC_NM_1 and
                // the second copy shows PRC_NM, both cut by bSubstring at 37 and prefixed with ▲
                // when SELF_FLG is "Y".
                for (int i = 1; i <= dtDtl.Rows.Count; i++)
                {
                    string self = (dtDtl.Rows[i - 1]["SELF_FLG"].ToString() == "Y") ? "▲" : "";

                    string prc_nm = dtDtl.Rows[i - 1]["PRC_NM"].ToString();
                    string prc_nm_1 = dtDtl.Rows[i - 1]["PRC_NM_1"].ToString();
                    string pres_unit = dtDtl.Rows[i - 1]["PRES_UNIT"].ToString();
                    //药品用量除以页数
                    double dosage = double.Parse(dtDtl.Rows[i - 1]["DOSAGE"].ToString());
                    // With more than one label, each label shows the dosage divided by the page
                    // count, rounded to 4 places. For example, 750 over 2 labels prints 375.
                    double page_dosage = dosage;
                    //总页数不为1的情况，将药品用量除以页数
                    if (l_Page_Num > 1)
                        page_dosage = Math.Round(dosage / l_Page_Num, 4);
                    // dosage_txt uses the default double formatting followed by the prescription
                    // unit.
                    string dosage_txt = page_dosage.ToString() + pres_unit;

                    String l_prc_cde = dtDtl.Rows[i - 1]["PRC_CDE"].ToString();
                    String l_stk_no = dtDtl.Rows[i - 1]["STK_NO"].ToString();
                    // For rows whose GetCQ_Flg is "Y", a per-label dosage below the GetDrugQty
                    // unit gets a ★ suffix. For example, 375 against a unit of 500 is marked.
                    if (GetCQ_Flg(l_prc_cde, l_stk_no) == "Y")
                    {
                        //药品折算系数 
                        double l_dose_unit = GetDrugQty(l_prc_cde, "0");
                        //药品数量
                        if (page_dosage < l_dose_unit)
                            dosage_txt = page_dosage + pres_unit + '★';
                    }
                    pp.DrawString(self + Omd_Class.bSubstring(prc_nm_1, 37), new Font("宋体", 18, FontStyle.Bold), Brushes.Black, c_up - (110 + i * 30), 20);
                    pp.DrawString(self + Omd_Class.bSubstring(prc_nm, 37), new Font("宋体", 18, FontStyle.Bold), Brushes.Black, c_up - (110 + i * 30), 20 + c_up);
                    pp.DrawString(dosage_txt, new Font("宋体", 18, FontStyle.Bold), Brushes.Black, c_up - (110 + i * 30), 520);
                    pp.DrawString(dosage_txt, new Font("宋体", 18, FontStyle.Bold), Brushes.Black, c_up - (110 + i * 30), 520 + c_up);
                    // Only rows with SELF_FLG exactly "N" add PRC_QTY times GetPrc to the fee.
                    // l_num is reset at the top of every pass, so each label recomputes the same
                    // total.
                    if (dtDtl.Rows[i - 1]["SELF_FLG"].ToString() == "N")
                        l_num = l_num + double.Parse(dtDtl.Rows[i - 1]["PRC_QTY"].ToString()) * GetPrc(dtDtl.Rows[i - 1]["PRC_CDE"].ToString(), "0");
                }

                string l_freq_nm = "";
                // A frequency name is looked up only for "CX". For any other code an empty string
                // is drawn.
                if (freq_cde == "CX")
                    l_freq_nm = GetFreq_Nm(freq_cde);
                pp.DrawString(l_freq_nm, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 465, 20);
                pp.DrawString(l_freq_nm, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 465, 20 + c_up);

                pp.DrawString(med_lbl, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 465, 20);
                pp.DrawString(med_lbl, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 460, 20 + c_up);
                // The note is drawn on the first copy only.
                pp.DrawString(jifaqingdan, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 495, 60);

                // The fee appears on the second copy only, as the total divided by the page count
                // and rounded to 2 places. For example, 90 over 2 labels prints 45.
                pp.DrawString("药费 " + Convert.ToString(Math.Round(l_num / l_Page_Num, 2)), new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 525, 250 + c_up);
                pp.DrawString(l_Page_Mess, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 525, 400);
                pp.DrawString(l_Page_Mess, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 525, 400 + c_up);
                pp.DrawString("冲配者", new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 495, 400);
                pp.DrawString("冲配者", new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 465, 400 + c_up);

                // The signature captions and the ordering doctor below are drawn only on the
                // second copy.
                pp.DrawString("排药者", new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 465, 250 + c_up);
                pp.DrawString("复核者", new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 495, 250 + c_up);
                pp.DrawString("复检者", new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 495, 400 + c_up);

                pp.DrawString(ord_doctor, new Font("宋体", 16, FontStyle.Bold), Brushes.Black, c_up - 485, 20 + c_up);
                // If the printer reports -1, the method returns with the printer's message in
                // sMess, and the remaining labels are not printed.
                if (pp.Print(out sMess) == -1)
                    return -1;
            }
            return 0;
        }
        /// <summary>
        /// 领药单打印
        /// </summary>
        /// <param name="dtl">领药单打印信息</param>
        /// <param name="Get_Time">取药时间</param>
        /// <param name="sMess">返回报错信息</param>
        /// <returns></returns>
        public static int PrintDecoctionReceipt(DataTable dtl, string Get_Time, out string sMess)
        {
            sMess = "";
            // Everything is inside the try block, so an empty table, a missing column or a drawing
            // failure all become -1 with the exception message in sMess.
            try
            {
                string cht_id = dtl.Rows[0]["CHT_ID"].ToString();
                string bed_cde = dtl.Rows[0]["BED_CDE"].ToString();
                string decoct_num = dtl.Rows[0]["DECOCT_NUM"].ToString();
                string decoct_prc = dtl.Rows[0]["DECOCT_PRC"].ToString();
                string pat_nm = dtl.Rows[0]["PAT_NM"].ToString();
                string addr = dtl.Rows[0]["ADDR"].ToString();
                string phone = "联系电话：55501234-10000";
                PosPrinter pp = new PosPrinter("LPT1", 80, 160, Global.ReadIniData("Printer", "prnModel", "", Omd_Class.iniFilePath));
                // c_up is the y of the first field row, c_left is the vertical spacing between
                // rows, c_up1 shifts the second copy down, and accmulateTop places each underline
                // below its text. For example, the address row sits at 200 + 2*60 = 320 with its
                // line at 347, and on the second copy at 960 with its line at 987.
                float pen_wid = 0.3F;
                int c_up = 200;
                int c_left = 60;
                int c_up1 = 640;
                int accmulateTop = 27;//累积高度，底部线离文字高度
                // The first copy, the stub, is drawn directly on ImageGraphics: the title, a
                // vertical side caption built from line breaks, then six labelled fields, each
                // with an underline.
                pp.ImageGraphics.DrawString(UnitName, new Font("宋体", 24), Brushes.Black, 160, 60);
                pp.ImageGraphics.DrawString("中药领用单", new Font("宋体", 24), Brushes.Black, 180, 110);
                pp.ImageGraphics.DrawString("一\r\n\r\n存\r\n\r\n根", new Font("宋体", 22), Brushes.Black, 20, 180);
                pp.ImageGraphics.DrawString("病历号" + cht_id, new Font("宋体", 22), Brushes.Black, 100, c_up);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(180, c_up + accmulateTop), new Point(310, c_up + accmulateTop));

                pp.ImageGraphics.DrawString("床位 " + bed_cde, new Font("宋体", 23), Brushes.Black, 330, c_up);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(380, c_up + accmulateTop), new Point(500, c_up + accmulateTop));

                pp.ImageGraphics.DrawString("姓名  " + pat_nm, new Font("宋体", 22), Brushes.Black, 100, c_up + c_left);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(160, c_up + c_left + accmulateTop), new Point(310, c_up + c_left + accmulateTop));
                pp.ImageGraphics.DrawString("贴数 " + decoct_num, new Font("宋体", 22), Brushes.Black, 330, c_up + c_left);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(380, c_up + c_left + accmulateTop), new Point(500, c_up + c_left + accmulateTop));

                pp.ImageGraphics.DrawString("地址  " + addr, new Font("宋体", 22), Brushes.Black, 100, c_up + 2 * c_left);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(160, c_up + 2 * c_left + accmulateTop), new Point(500, c_up + 2 * c_left + accmulateTop));

                pp.ImageGraphics.DrawString("煎药费   " + decoct_prc, new Font("宋体", 22), Brushes.Black, 100, c_up + 3 * c_left);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(180, c_up + 3 * c_left + accmulateTop), new Point(500, c_up + 3 * c_left + accmulateTop));
                pp.ImageGraphics.DrawString("取药时间  " + Get_Time, new Font("宋体", 22), Brushes.Black, 100, c_up + 4 * c_left);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(200, c_up + 4 * c_left + accmulateTop), new Point(500, c_up + 4 * c_left + accmulateTop));
                pp.ImageGraphics.DrawString(phone, new Font("宋体", 22), Brushes.Black, 100, c_up + 5 * c_left);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(220, c_up + 5 * c_left + accmulateTop), new Point(500, c_up + 5 * c_left + accmulateTop));

                //第二联
                pp.ImageGraphics.DrawString(UnitName, new Font("宋体", 24), Brushes.Black, 160, c_left + c_up1);
                // The second copy repeats the stub's layout shifted by c_up1. Its title y of
                // c_left + c_up1 = 700 equals the stub's 60 plus 640, so it stays aligned.
                pp.ImageGraphics.DrawString("中药领用单", new Font("宋体", 24), Brushes.Black, 180, 110 + c_up1);
                pp.ImageGraphics.DrawString("二\r\n\r\n顾\r\n客\r\n联", new Font("宋体", 22), Brushes.Black, 20, 180 + c_up1);

                pp.ImageGraphics.DrawString("病历号" + cht_id, new Font("宋体", 22), Brushes.Black, 100, c_up + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(180, c_up + accmulateTop + c_up1), new Point(310, c_up + accmulateTop + c_up1));

                pp.ImageGraphics.DrawString("床位 " + bed_cde, new Font("宋体", 22), Brushes.Black, 330, c_up + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(380, c_up + accmulateTop + c_up1), new Point(500, c_up + accmulateTop + c_up1));

                pp.ImageGraphics.DrawString("姓名  " + pat_nm, new Font("宋体", 22), Brushes.Black, 100, c_up + c_left + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(160, c_up + c_left + accmulateTop + c_up1), new Point(310, c_up + c_left + accmulateTop + c_up1));

                pp.ImageGraphics.DrawString("贴数 " + decoct_num, new Font("宋体", 22), Brushes.Black, 330, c_up + c_left + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(380, c_up + c_left + accmulateTop + c_up1), new Point(500, c_up + c_left + accmulateTop + c_up1));

                pp.ImageGraphics.DrawString("地址  " + addr, new Font("宋体", 22), Brushes.Black, 100, c_up + 2 * c_left + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(160, c_up + 2 * c_left + accmulateTop + c_up1), new Point(500, c_up + 2 * c_left + accmulateTop + c_up1));

                pp.ImageGraphics.DrawString("煎药费   " + decoct_prc, new Font("宋体", 22), Brushes.Black, 100, c_up + 3 * c_left + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(180, c_up + 3 * c_left + accmulateTop + c_up1), new Point(500, c_up + 3 * c_left + accmulateTop + c_up1));
                pp.ImageGraphics.DrawString("取药时间  " + Get_Time, new Font("宋体", 22), Brushes.Black, 100, c_up + 4 * c_left + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(200, c_up + 4 * c_left + accmulateTop + c_up1), new Point(500, c_up + 4 * c_left + accmulateTop + c_up1));
                pp.ImageGraphics.DrawString(phone, new Font("宋体", 22), Brushes.Black, 100, c_up + 5 * c_left + c_up1);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, pen_wid), new Point(220, c_up + 5 * c_left + accmulateTop + c_up1), new Point(500, c_up + 5 * c_left + accmulateTop + c_up1));
                // The printer's result decides the return value, and its message passes through
                // sMess.
                if (pp.Print(out sMess) == -1)
                    return -1;
                return 0;
            }
            catch (Exception e)
            {
                sMess = e.Message;
                return -1;
            }
        }
    }
}
