/*
 * Drives the inpatient report entry points of Imd_Class, the green-channel herbal print and
 * PrintCF.PrintDialog. Each either prints to PDFs in PdfDir or shows a frmMed_Rep window. Reports
 * come out as text listing the report name, parameters and rows, so assertions search that text.
 * Base seeds print batch P1 with two stopped orders for two patients. Run executes a job, closes
 * any frmMed_Rep it opens and returns whitespace-collapsed text from the view or the PDFs.
 * PageSize tells landscape from portrait with pdfinfo.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    //水晶报表（替身：报表名、参数和各行的清单）打印到cups-pdf或显示在frmMed_Rep
    public class ReportTests : TestBase
    {
        //病区、病人、医生、药品，打印号P1的两行
        static void Base()
        {
            // Clear runs on every table these tests touch before seeding, so row counts such as
            // "(2 rows)" stay exact.
            Clear("MDI_PRN_REC", "IPM_DEPT", "REG_CHT_PAT", "MST_STAF", "INV_DRUG_DICT", "INV_STK_QTY", "IPM_BED", "MST_DIV", "MDI_PIVA_DLVY", "MDI_DLVY", "OPD_PRESC", "OPD_PRESC_5",
                "INV_HERBAL_DICT", "MST_MOTHOD", "SKIN_TEST_REC", "FEE_LIST");
            Sql("insert into IPM_DEPT(DEPT_CDE,DEPT_NM) values('W1','内一病区')");
            Sql("insert into REG_CHT_PAT(CHT_ID,PAT_NM,BIRT_DT,SEX,PAT_ADDR,HOME_TEL) values('C1','张三',date '1980-01-01','1','幸福路1号','138'),('C2','李四',date '1990-01-01','2','长江路2号','139')");
            Sql("insert into MST_STAF(USR_ID,STAFF_CODE,STAFF_NAME) values('U1','0101','王医生')");   //医嘱的ORD_DOC_CDE是USR_ID
            Sql("insert into INV_DRUG_DICT(PRC_CDE,GEN_NM,SPEC,PROD_AREA,UNIT,PRICE) values('A1','阿莫西林胶囊','0.25g','甲药厂','盒',12.5),('D1','葡萄糖注射液','250ml','乙药厂','瓶',4.5)");
            // The LOC_NO1 values appear in the listing, for example "A-01,,," for A1.
            Sql("insert into INV_STK_QTY(STK_NO,PRC_CDE,LOC_NO1,GM_FLG) values('S1','A1','A-01','N'),('S1','D1','B-02','Y')");
            // Batch P1 rows: C1 gets A1, 2 at 12.5 (25 in the listing), and C2 gets D1, 3 at 4.5
            // (13.5 in the sum report).
            Sql("insert into MDI_PRN_REC(PRN_SEQ,CHT_ID,DEPT_CDE,BED_CDE,PRC_CDE,STK_NO,ORD_SEQ,SELF_FLG,RTL_PRC,PRC_QTY,DLVY_QTY,DLVY_UNIT,DOSAGE,DAYS,METHOD,ORD_DOC_CDE,ORD_TYPE,STATUS,DC_DT)"
                + " values('P1','C1','W1','01','A1','S1',1,'N',12.5,2,2,'盒',1,3,'口服','U1','1','停',sysdate),('P1','C2','W1','02','D1','S1',1,'N',4.5,3,3,'瓶',1,1,'静滴','U1','1','停',sysdate)");
        }

        //打印或显示报表的结果：bShowD为true时关闭frmMed_Rep并返回它显示的清单，否则返回iCount个PDF的文字（空白合并为一个空格）
        static string Run(bool bShowD, Func<int> job, int iCount = 1)
        {
            // PDFs from an earlier run would break the exact count below.
            ClearPdf();
            string sView = null;
            int iRet = -1;
            // Forms other than frmMed_Rep are declined. For frmMed_Rep it takes the text of
            // repView's first child and closes the window. If no such form opens, sView stays null
            // and the show branch throws in Regex.Replace.
            WhileModal(() => iRet = job(), f => { if (f.Name != "frmMed_Rep") return false; sView = f.Controls.Find("repView", true)[0].Controls[0].Text; f.Close(); return true; });
            // Every job here must report success with 0.
            Assert.Equal(0, iRet);
            if (bShowD)
                return Regex.Replace(sView, @"\s+", " ");
            string sText = PdfText(iCount);
            // The pause gives a surplus PDF time to appear so the exact count can catch it.
            Thread.Sleep(1500);
            Assert.Equal(iCount, Directory.GetFiles(PdfDir, "*.pdf").Length);
            return Regex.Replace(sText, @"\s+", " ");    //PDF里长行会折行
        }

        //PDF页面是横向还是竖向（pdfinfo: "Page size: 595 x 419 pts"）
        static string PageSize()
        {
            string f = Directory.GetFiles(PdfDir, "*.pdf").Single();
            Process p = Process.Start(new ProcessStartInfo("pdfinfo", "\"" + f + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
            string s = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // "Page size: 595 x 419 pts" splits after the colon into "595", "x", "419", "pts".
            // Width a[0] 595 is greater than height a[2] 419, so the page is landscape.
            string[] a = s.Split('\n').First(l => l.StartsWith("Page size")).Split(':')[1].Trim().Split(' ');
            return double.Parse(a[0]) > double.Parse(a[2]) ? "横" : "竖";
        }

        [Fact]
        public void UcamList_PrintsCopiesAndShowsTheSameListing_TitleBySType()
        {
            Base();
            string sMess;
            // A copy count of 2 must produce two PDFs.
            string sPdf = Run(false, () => Imd_Class.Imd_Ucam_List("P1", "领药单", false, 2, out sMess), 2);
            Assert.Contains("Report: MDI_UCAM_LIST", sPdf);
            Assert.Contains("danwei = 示例人民医院领药单", sPdf);
            Assert.Contains("prn_seq = P1", sPdf);
            Assert.Contains("张三", sPdf);
            // The drug column joins name, spec and maker with backslashes.
            Assert.Contains("阿莫西林胶囊\\0.25g\\甲药厂", sPdf);
            // Amount 25 is quantity 2 × price 12.5.
            Assert.Contains("2盒 | 25 | 口服", sPdf);
            Assert.Contains("A-01,,,", sPdf);
            string sView = Run(true, () => Imd_Class.Imd_Ucam_List("P1", "领药单", true, 1, out sMess));
            Assert.Contains("C1 | 01 | 张三 | 1 | 阿莫西林胶囊\\0.25g\\甲药厂 | 2盒 | 25 | 口服 | W1 | 内一病区 | 王医生 | A-01,,,", sView);

            Assert.Contains("| W1 | 手术室 |", Run(true, () => Imd_Class.Imd_Ucam_List("P1", "手术室领药单", true, 1, out sMess)));
            // This overload takes a type code instead of the title. "2" labels the department as
            // operating theatre, and "5" prefixes the ward name.
            Assert.Contains("| W1 | 手术室 |", Run(true, () => Imd_Class.Imd_Ucam_List("P1", "", "2", true, 1, out sMess)));
            Assert.Contains("| W1 | 放射用药 内一病区 |", Run(true, () => Imd_Class.Imd_Ucam_List("P1", "", "5", true, 1, out sMess)));
            sView = Run(true, () => Imd_Class.Imd_Ucam_List("P1", "领药单", "1", true, 1, out sMess));
            Assert.Contains("| W1 | 内一病区 |", sView);
            Assert.Contains("Table MDI_UCAM_LIST (2 rows)", sView);
            // An unknown batch still returns 0 and shows an empty table.
            Assert.Contains("Table MDI_UCAM_LIST (0 rows)", Run(true, () => Imd_Class.Imd_Ucam_List("NONE", "领药单", true, 1, out sMess)));
        }

        [Fact]
        public void UcqmtList_StopOrders()
        {
            Base();
            string sMess;
            // Only C2's stopped IV line is checked: patient, drug and the doctor looked up via
            // USR_ID.
            string sPdf = Run(false, () => Imd_Class.Imd_Ucqmt_List("P1", false, out sMess));
            Assert.Contains("Report: MDI_UCQMT_LIST", sPdf);
            Assert.Contains("李四", sPdf);
            Assert.Contains("葡萄糖注射液", sPdf);
            Assert.Contains("王医生", sPdf);
        }

        [Fact]
        public void UnsmList_PricesPerPatient()
        {
            Base();
            string sMess;
            string sPdf = Run(false, () => Imd_Class.Imd_Unsm_List("P1", false, out sMess));
            Assert.Contains("Report: MDI_UNSM_LIST", sPdf);
            Assert.Contains("danwei = 示例人民医院", sPdf);
            // Per-patient price and amount for C1's A1 line: 12.5 and 25.
            Assert.Contains("| 12.5 | 25 |", sPdf);
            Assert.Contains("长江路2号", sPdf);
        }

        [Fact]
        public void StsmList_SkinTestNotice()
        {
            Base();
            string sMess;
            string sPdf = Run(false, () => Imd_Class.Imd_Stsm_List("P1", false, out sMess));
            Assert.Contains("Report: MDI_STSM_LIST", sPdf);
            // The skin-test notice names the drug with a test-solution suffix.
            Assert.Contains("阿莫西林胶囊 皮试液", sPdf);
        }

        [Fact]
        public void UdomList_PrinterFromIniOnlyWhenParameterIsY()
        {
            Base();
            string sMess;
            string sPdf = Run(false, () => Imd_Class.Imd_Udom_List("P1", false, out sMess));
            Assert.Contains("Report: MDI_UDOM_LIST", sPdf);
            // The birth date appears with dots as separators.
            Assert.Contains("1980.01.01", sPdf);
            Assert.Contains("| 12.5 | /盒 | 25 |", sPdf);
            // With UDOM_LIST_PRN at its default the page is portrait. With "Y" it switches to the
            // ini printer, and the finally restores "N".
            Assert.Equal("竖", PageSize());
            Sql("update SYS_PARM set PARM_VALUE='Y' where PARM_NAME='UDOM_LIST_PRN'");
            try
            {
                Run(false, () => Imd_Class.Imd_Udom_List("P1", false, out sMess));
                Assert.Equal("横", PageSize());    //Omd.ini的打印机，A5横向
            }
            finally { Sql("update SYS_PARM set PARM_VALUE='N' where PARM_NAME='UDOM_LIST_PRN'"); }
        }

        [Fact]
        public void UdomCure_DischargeTreatmentSheet()
        {
            Base();
            // Bed 01 is occupied by C1 under doctor U1 in division NK, which supplies the "内科 |
            // 王医生" pair.
            Sql("insert into IPM_BED(BED_CDE,DATESEQ,CHT_ID,DOC2,DIV_CDE) values('01','R9','C1','U1','NK')");
            Sql("insert into MST_DIV(DIV_CODE,DIV_NAME) values('NK','内科')");
            string sMess;
            string sPdf = Run(false, () => Imd_Class.Imd_Udom_Cure("P1", "01", out sMess));
            Assert.Contains("Report: ZMED_OPD_PD", sPdf);
            Assert.Contains("出院带药", sPdf);
            Assert.Contains("内科 | 王医生", sPdf);
            Assert.Contains("葡萄糖注射液", sPdf);
            Assert.Equal("横", PageSize());
            // A bed with no occupant returns -1 with a non-empty message.
            Assert.Equal(-1, Imd_Class.Imd_Udom_Cure("P1", "NONE", out sMess));   //床位无人：代码取第0行失败
            Assert.NotEqual("", sMess);
        }

        [Fact]
        public void PivaList_BatchesLinesAndBackFlag_AndSum()
        {
            Base();
            //新医嘱（-1批）今日00:01开始，早于还药时间；第1批的两行同组
            Sql("insert into MDI_PIVA_DLVY(MED_SEQ,DT_SEQ,ORD_SEQ,CHT_ID,PRC_CDE,STK_NO,DEPT_CDE,BED_CDE,ORD_DOC_CDE,GM_FLG,GM_SEQ,BATCH_NO,BATCH_SEQ,STRT_DT,DOSAGE,PRES_UNIT,DLVY_QTY,DLVY_UNIT,SELF_FLG,BACK_FLG,BILL_NO,MTHD_CDE)"
                + " values('1','R1',1,'C1','A1','S1','W1','01','U1','N',null,-1,1,cast(curdate() as datetime)+interval 1 minute,1,'粒',2,'盒','N','N','B1','KF'),"
                + "('2','R2',1,'C2','D1','S1','W1','02','U1','Y',1,1,1,sysdate,1,'瓶',1,'瓶','N','N','B1','JD'),"
                + "('3','R2',2,'C2','A1','S1','W1','02','U1','Y',1,1,1,sysdate,1,'粒',1,'盒','N','N','B1','JD')");
            string sMess;
            // Bill B1 holds one batch -1 line and a two-line group in batch 1. With return time
            // 23:59, the batch -1 order starting at 00:01 today is earlier, so it is flagged; with
            // "00:00" it is not.
            string sView = Run(true, () => Imd_Class.Imd_Prn_Piva_List("B1", "23:59", true, 1, out sMess));
            Assert.Contains("Report: MDI_PIVA_BILL", sView);
            Assert.Contains("1 | W1 | -1 | 内一病区 | 新医嘱 | Y | C1 | 张三", sView);     //还药
            // Row numbers restart at 1 when the batch changes, and a group's later rows leave the
            // patient columns blank.
            Assert.Contains("1 | W1 | 1 | 内一病区 | 第1批 | N | C2 | 李四", sView);      //批次换了，行号从1起
            Assert.Contains(" | W1 | 1 | 内一病区 | 第1批 | | | |", sView);            //同组的第二行
            Assert.Contains("新医嘱 | N | C1", Run(true, () => Imd_Class.Imd_Prn_Piva_List("B1", "00:00", true, 1, out sMess)));
            Assert.Contains("Report: MDI_PIVA_BILL", Run(false, () => Imd_Class.Imd_Prn_Piva_List("B1", "00:00", false, 1, out sMess)));

            // The sum report totals D1 for ward W1: 3 bottles × 4.5 = 13.5.
            string sPdf = Run(false, () => Imd_Class.Imd_Prn_Sum("P1", "冲配小计", false, out sMess));
            Assert.Contains("Report: MDI_PIVA_SUM", sPdf);
            Assert.Contains("danwei = 示例人民医院冲配小计", sPdf);
            Assert.Contains("W1 | 内一病区 | 葡萄糖注射液\\250ml\\乙药厂 | 3瓶 | 13.5", sPdf);
        }

        [Fact]
        public void GreenChannelHerbal_PrintsZyPsCopiesOnlyWhenIsPrnZyCf()
        {
            Base();
            // One herbal prescription G1/1 with decoction method JF. H1 has unit weight 1; H2 is
            // added later without one.
            Sql("insert into OPD_PRESC(REG_SEQ,PS_SEQ,ORD_SEQ,CHT_ID,DAYS,HBL_DECOCT_NUM,ORD_MTHD_CDE,DIG_NM,CLN_DT,ORD_DOC_CDE,ORD_DIV_CDE) values('G1',1,1,'C1',7,7,'JF','气虚',sysdate,'U1','NK')");
            Sql("insert into MST_MOTHOD(MTHD_CDE,MTHD_NM) values('JF','水煎服')");
            Sql("insert into INV_HERBAL_DICT(PRC_CDE,UNIT_WEIGHT) values('H1',1)");
            Sql("insert into OPD_PRESC_5(REG_SEQ,PS_SEQ,ORD_SEQ,ITEM_NM,ITEM_CDE,QUANTITY,DOSG_UNT,ORD_TOT_PRC,TOXIC_DOC) values('G1',1,1,'黄芪','H1',0.5,'g',0.3,'U1')");
            PrintCF.Ps_Qty = "2";
            PrintCF.HerbalPrintFlag = "Y";
            string sPdf = Run(false, () => Omd_Class.PrnCf_Green_Zy("S1", "G1", "1", "%"), 2);
            Assert.Contains("Report: MED_OPD_PD_ZY", sPdf);
            Assert.Contains("IsGreen = 绿色通道处方", sPdf);
            Assert.Contains("黄芪 王医生 | 0.5g", sPdf);   //Oracle把0.5写成.5，SQL自己补0
            Assert.Contains("| 0.15 |", sPdf);
            Assert.Contains("张三", sPdf);
            // Prescription number 9 does not exist, so the call returns -1.
            CloseMessages(() => Assert.Equal(-1, Omd_Class.PrnCf_Green_Zy("S1", "G1", "9", "%")));   //无此处方号
            // With HerbalPrintFlag "N" the call still returns 0 but must leave no PDF after three
            // seconds.
            PrintCF.HerbalPrintFlag = "N";
            try
            {
                ClearPdf();
                Assert.Equal(0, Omd_Class.PrnCf_Green_Zy("S1", "G1", "1", "%"));
                Thread.Sleep(3000);
                Assert.Empty(Directory.GetFiles(PdfDir, "*.pdf"));
            }
            finally { PrintCF.HerbalPrintFlag = "Y"; }

            //中药字典里没有的药（重量为空）照样打印
            Sql("insert into OPD_PRESC_5(REG_SEQ,PS_SEQ,ORD_SEQ,ITEM_NM,ITEM_CDE,QUANTITY,DOSG_UNT,ORD_TOT_PRC,TOXIC_DOC) values('G1',1,2,'当归','H2',10,'g',0.5,'U1')");
            // H2 has no INV_HERBAL_DICT row, yet it still prints with its quantity.
            Assert.Contains("当归 王医生 | 10g", Run(false, () => Omd_Class.PrnCf_Green_Zy("S1", "G1", "1", "%"), 2));
        }

        static Control[] All(Control c)
        {
            // Depth-first flattening: each control comes before its descendants, so nested dialog
            // controls can be searched.
            return c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k))).ToArray();
        }

        [Fact]
        public void PrintDialog_PrintsWithTheChosenCopies()
        {
            Base();
            // The report object is built directly, with only the danwei parameter set.
            Med_Rep.MDI_PIVA_SUM.MDI_PIVA_SUM cr = new Med_Rep.MDI_PIVA_SUM.MDI_PIVA_SUM();
            cr.SetParameterValue("danwei", "对话框打印");
            ClearPdf();
            WhileModal(() => PrintCF.PrintDialog(cr), f =>
            {
                // Sets the copies field to 2 and confirms with OK.
                All(f).OfType<NumericUpDown>().Single().Value = 2;
                All(f).OfType<Button>().First(b => b.Text == "OK").PerformClick();
                return true;
            });
            string sPdf = PdfText();
            // Each printed copy carries the danwei line once, so two occurrences mean two copies.
            Assert.Equal(2, sPdf.Split(new[] { "danwei = 对话框打印" }, StringSplitOptions.None).Length - 1);
        }
    }
}
