/*
 * Drives label and slip printing end to end: the printing code writes printer commands to the
 * port, which lands in the Lpt file, and Labels splits that file back into one bitmap per label
 * after checking each model's command header and trailer. The constructor empties the port file
 * and the related tables and seeds one patient, a ward, a doctor, a method and two drugs, with D1
 * flagged GM_FLG in stock IMD1. Tests change the Lab_Format parameter and the [Printer] keys of
 * Omd.ini, then compare row bands of the bitmaps with Band to see where the drawing differs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    //标签打印机：PosPrinter写到LPT1的指令落在TestBase.Lpt文件里
    public class LabelTests : TestBase
    {
        public LabelTests()
        {
            // Each test starts with no port file, so Labels sees only that test's output.
            if (File.Exists(Lpt)) File.Delete(Lpt);
            Clear("REG_CHT_PAT", "IPM_DEPT", "MST_STAF", "MST_MOTHOD", "INV_DRUG_DICT", "INV_STK_QTY", "MDI_PIVA_DLVY", "MDI_IBOM_AUDT", "MDI_PRN_REC");
            Sql("insert into REG_CHT_PAT(CHT_ID,PAT_NM,BIRT_DT,SEX,PAT_ADDR) values('C1','张三',date '1980-01-01','1','幸福路1号')");
            Sql("insert into IPM_DEPT(DEPT_CDE,DEPT_NM) values('W1','内科病区')");
            Sql("insert into MST_STAF(USR_ID,STAFF_NAME) values('U1','李医生')");
            Sql("insert into MST_MOTHOD(MTHD_CDE,MTHD_NM,UP_MTHD_CDE) values('IVGTT','静滴','IV')");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,PRC_NM,GEN_NM,OTH_NM,SPEC,PROD_AREA,PRICE,PKG_PRC,VLD_QTY,STOR_COND) values('D1','头孢唑林钠','头孢唑林','TBZL','0.5g','甲药厂',10,10,100,'阴凉处')");
            Sql("insert into INV_DRUG_DICT(PRC_CDE,PRC_NM,GEN_NM,OTH_NM,SPEC,PROD_AREA,PRICE,PKG_PRC,VLD_QTY,STOR_COND) values('D2','氯化钠注射液','氯化钠','NS','250ml','乙药厂',3,3,250,'常温')");
            Sql("insert into INV_STK_QTY(STK_NO,PRC_CDE,GM_FLG,CQ_FLG) values('IMD1','D1','Y','N')");
            Sql("insert into INV_STK_QTY(STK_NO,PRC_CDE,GM_FLG,CQ_FLG) values('IMD1','D2','N','N')");
        }

        //拆开端口文件：每张标签按型号核对指令头尾，返回标签图像（每行w字节，1为黑点），且图像不空白
        private static List<byte[]> Labels(string sModel, int w, int h)
        {
            // A missing port file means no labels were printed.
            byte[] a = File.Exists(Lpt) ? File.ReadAllBytes(Lpt) : new byte[0];
            // w is bytes per image row and h is the height in units of 8 rows. For EZ1100P with 50
            // and 30 the header ends Q1,0,50,240; the other two models give the width in dots, w*8
            // = 400.
            string sHead = sModel == "EZ1100P" ? "^Q" + h + ",4\r^W" + w + "\r^H10\r^P1\r^S4\r^AD\r^C1\r^R0\r~Q+0\r^O0\r^D0\r^E12\r~R90\r^L\rQ1,0," + w + "," + h * 8 + "\r"
                : sModel == "IntermecPC4" ? "\rq" + w * 8 + "\rN\rGW0,12," + w + "," + h * 8 + ","
                : "\r\nQ" + h + ",4\r\nq" + w * 8 + "\r\nD8\r\nOD\r\nN\r\nGW0,12," + w + "," + h * 8 + ",";
            string sTail = sModel == "EZ1100P" ? "E\r" : sModel == "IntermecPC4" ? "P\r" : "\r\nP1\r\n";
            List<byte[]> l = new List<byte[]>();
            // Each pass consumes a header, w*h*8 image bytes (102400 for 80 × 160) and a trailer,
            // the trailer by the loop step.
            for (int i = 0, n = w * h * 8; i < a.Length; i += sTail.Length)
            {
                // Math.Min limits the reads to the bytes left, so a truncated file fails an
                // assertion instead of throwing.
                Assert.Equal(sHead, Encoding.ASCII.GetString(a, i, Math.Min(sHead.Length, a.Length - i)));
                i += sHead.Length;
                byte[] img = new byte[n];
                Array.Copy(a, i, img, 0, Math.Min(n, a.Length - i));
                if (sModel != "EZ1100P")
                    img = img.Select(b => (byte)~b).ToArray();   //这两种型号白点为1
                i += n;
                Assert.Equal(sTail, Encoding.ASCII.GetString(a, i, Math.Min(sTail.Length, a.Length - i)));
                // A label whose image has no black dot fails.
                Assert.Contains(img, b => b != 0);
                l.Add(img);
            }
            return l;
        }

        //图像第y0至y1-1行
        private static string Band(byte[] img, int w, int y0, int y1)
        {
            // Row y covers bytes y*w to y*w+w-1; Band(img,50,53,109) spans bytes 2650 to 5449.
            return Convert.ToBase64String(img, y0 * w, (y1 - y0) * w);
        }

        //门诊标签的数据，列同PrnLbl的调用者所建
        private static DataTable Lbl(params string[] aPrc)
        {
            // One row per drug code in code order, with fixed patient and usage text and a
            // dispensed quantity of 2.
            return Rows("select '张三' PAT_NM,'M001' MED_NO,'B01' BED_CDE,'口服 一日三次 每次一片' MTHD_NM,STOR_COND,'N' SELF_FLG,PRC_CDE,2 DLVY_QTY"
                + " from INV_DRUG_DICT where PRC_CDE in ('" + string.Join("','", aPrc) + "') order by PRC_CDE");
        }

        //住院静脉输液标签的数据：MDI_PIVA_DLVY的行，加上调用者另给的列
        private static DataTable Dtl()
        {
            // Dispensing rows joined with the drug, plus fixed execution time, quick flag and
            // print sequence, the generic name as PRC_NM_1, and the patient name taken by
            // subquery.
            return Rows("select d.*,'12-10' EXEC_DT,'N' QICK_IF,'P1' PRN_SEQ,p.PRC_NM,p.GEN_NM PRC_NM_1,(select PAT_NM from REG_CHT_PAT where CHT_ID=d.CHT_ID) PAT_NM"
                + " from MDI_PIVA_DLVY d join INV_DRUG_DICT p on p.PRC_CDE=d.PRC_CDE order by d.MED_SEQ");
        }

        private static void Piva(string sPrc_Cde, double dDosage, string sMthd_Cde)
        {
            // Adds one dispensing row for patient C1 in ward W1 with the given drug, dose and
            // method; the other keys are fixed.
            Sql("insert into MDI_PIVA_DLVY(MED_SEQ,DT_SEQ,ORD_SEQ,CHT_ID,PRC_CDE,PRC_QTY,SELF_FLG,STK_NO,MTHD_CDE,DEPT_CDE,ORD_DOC_CDE,FREQ_CDE,ORD_TYPE,BATCH_NO,BATCH_SEQ,BED_CDE,STRT_DT,DOSAGE,PRES_UNIT,MED_LBL,BACK_FLG,DLVY_QTY)"
                + " values('S1','R1',1,'C1','" + sPrc_Cde + "',1,'N','IMD1','" + sMthd_Cde + "','W1','U1','QD','1',1,1,'12床',date '2026-12-10'," + dDosage + ",'mg','A','N',1)");
        }

        //临时改宿主Omd.ini的[Printer] prnModel和Lab，做完还原
        private static void WithIni(string sModel, string sLab, Action act)
        {
            string sIni = Path.Combine(Application.StartupPath, "Omd.ini");
            string sOld = File.ReadAllText(sIni);
            // ".*" stops at the line end, so each regex replaces only the rest of the line after
            // its key.
            File.WriteAllText(sIni, Regex.Replace(Regex.Replace(sOld, "prnModel=.*", "prnModel=" + sModel), "Lab=.*", "Lab=" + sLab));
            try { act(); }
            finally { File.WriteAllText(sIni, sOld); }
        }

        private static void LabFormat(string sValue)
        {
            Sql("update SYS_PARM set PARM_VALUE='" + sValue + "' where PARM_NAME='Lab_Format'");
            // The code reads the parameter from Omd_Class, so updating SYS_PARM alone would not
            // change the format used by the next print.
            Omd_Class.Lab_Format = Share.Global.GetSysParm("Lab_Format");   //宿主启动时读入
        }

        [Fact]
        public void PrnLbl_Ucam_Format0_PrintsEachDrugOnItsOwnRow()
        {
            LabFormat("0");
            string sMess;
            Assert.True(Omd_Class.PrnLbl_Ucam(Lbl("D1"), "7", out sMess) == 0, sMess);
            // The second call prints D1 and then D2 on one 50 × 30 label.
            Assert.True(Omd_Class.PrnLbl_Ucam(Lbl("D1", "D2"), "7", out sMess) == 0, sMess);
            List<byte[]> l = Labels("EZ1100P", 50, 30);
            Assert.Equal(2, l.Count);
            //第二种药画在第一种的下一行（行距56），第一种药（53至108行）不被盖住
            Assert.Equal(Band(l[0], 50, 53, 109), Band(l[1], 50, 53, 109));
        }
    
        [Fact]
        public void PrnLbl_Format1_PrintsTheShortLabel()
        {
            LabFormat("1");
            string sMess;
            Assert.True(Omd_Class.PrnLbl(Lbl("D1", "D2"), out sMess) == 0, sMess);
            // Format 1 puts both drugs on one shorter 50 × 25 label.
            Assert.Single(Labels("EZ1100P", 50, 25));
        }

        //[Printer] prnModel定型号和指令头，没有型号报错；Lab不为true时不打
        [Fact]
        public void PrinterModel_FromOmdIni_WritesItsOwnCommands()
        {
            LabFormat("1");
            string sMess = "";
            foreach (string sModel in new[] { "IntermecPC4", "ArgoxR400" })
            {
                File.Delete(Lpt);
                WithIni(sModel, "true", () => Assert.True(Omd_Class.PrnLbl(Lbl("D1"), out sMess) == 0, sMess));
                // Labels checks each model's own header and trailer.
                Assert.Single(Labels(sModel, 50, 25));
            }
            if (File.Exists(Lpt)) File.Delete(Lpt);
            // An empty model returns -1 with the message below.
            WithIni("", "true", () => Assert.Equal(-1, Omd_Class.PrnLbl(Lbl("D1"), out sMess)));
            Assert.Equal("没有指定打印机型号", sMess);
            WithIni("EZ1100P", "false", () => Assert.Equal(0, Omd_Class.PrnLbl(Lbl("D1"), out sMess)));
            // With Lab false the call still returns 0 but writes nothing to the port.
            Assert.False(File.Exists(Lpt));
        }

        [Fact]
        public void PrintInfusionLabel_PrintsTheLabel_AndRecordsTheAuditCodeAndPrintTimes()
        {
            Piva("D2", 250, "IVGTT");
            string sMess;
            Assert.True(Imd_Class.PrintInfusionLabel(Dtl(), "10:00", out sMess) == 0, sMess);
            Assert.Single(Labels("EZ1100P", 80, 160));
            // The audit row stores a code joined with |, and the dispensing row's PRN_TIME counts
            // one print.
            Assert.Equal("P1|1|R1|NULL|1|1", Value("select AUDT_CDE from MDI_IBOM_AUDT"));
            Assert.Equal("1", Value("select PRN_TIME from MDI_PIVA_DLVY"));
        }

        //贵重药（GM_FLG）的剂量按VLD_QTY分成几张标签；CHEM等用法只打一张
        [Fact]
        public void PrintInfusionLabel_SplitsTheDoseByVldQty()
        {
            string sMess;
            Piva("D1", 250, "IVGTT");
            Assert.True(Imd_Class.PrintInfusionLabel(Dtl(), "10:00", out sMess) == 0, sMess);
            // D1 is GM_FLG Y with VLD_QTY 100, so a 250 dose splits into 100, 100 and 50, which
            // gives 3 labels, 3 audit ids and PRN_TIME 3.
            Assert.Equal(3, Labels("EZ1100P", 80, 160).Count);
            Assert.Equal("3", Value("select count(distinct ID) from MDI_IBOM_AUDT where length(ID)=8"));   //月日+4位序号
            Assert.Equal("3", Value("select PRN_TIME from MDI_PIVA_DLVY"));

            if (File.Exists(Lpt)) File.Delete(Lpt);
            Sql("update MDI_PIVA_DLVY set MTHD_CDE='CHEM'");
            Assert.True(Imd_Class.PrintInfusionLabel(Dtl(), "10:00", out sMess) == 0, sMess);
            // With method CHEM, the same D1 dose gives a single label.
            Assert.Single(Labels("EZ1100P", 80, 160));
        }

        //一张标签上下两联（相隔640行）：换了病人姓名，两联变的地方相同
        [Fact]
        public void PrintInfusionLabel_DrawsTwoCopiesOnALabel()
        {
            string sMess;
            Piva("D2", 250, "IVGTT");
            DataTable dt = Dtl();
            Assert.True(Imd_Class.PrintInfusionLabel(dt, "10:00", out sMess) == 0, sMess);
            dt.Rows[0]["PAT_NM"] = "欧阳小明";
            Clear("MDI_IBOM_AUDT");
            Assert.True(Imd_Class.PrintInfusionLabel(dt, "10:00", out sMess) == 0, sMess);
            List<byte[]> l = Labels("EZ1100P", 80, 160);
            // XOR leaves only the dots that changed with the patient name.
            byte[] d = l[0].Zip(l[1], (a, b) => (byte)(a ^ b)).ToArray();
            Assert.Contains(d, b => b != 0);
            // The label is 160 × 8 = 1280 rows; the differences in rows 0 to 639 match those in
            // 640 to 1279, so both copies change in the same place.
            Assert.Equal(Band(d, 80, 0, 640), Band(d, 80, 640, 1280));
        }

        //新医嘱（BATCH_NO=-1）今天启动、启动时刻早于还药时刻，标签印"还药"（画在x 112至151、y 150至229），同BACK_FLG=Y
        [Fact]
        public void PrintInfusionLabel_MarksANewOrderStartedTodayBeforeTheBackTime()
        {
            Piva("D2", 250, "IVGTT");
            // BATCH_NO -1 with a start of today's midnight makes a new order started today.
            Sql("update MDI_PIVA_DLVY set BATCH_NO=-1,STRT_DT=curdate()");
            DataTable dt = Dtl();
            string sMess;
            foreach (string sBack_Tm in new[] { "00:00", "10:00" })
                Assert.True(Imd_Class.PrintInfusionLabel(dt, sBack_Tm, out sMess) == 0, sMess);
            dt.Rows[0]["BACK_FLG"] = "Y";
            Assert.True(Imd_Class.PrintInfusionLabel(dt, "00:00", out sMess) == 0, sMess);
            // Byte 14 of a row holds dots 112 to 119, so 5 bytes span x 112 to 151 for each of
            // rows 150 to 229. The labels are, in order, back time 00:00, back time 10:00, and
            // BACK_FLG Y at 00:00.
            string[] a = Labels("EZ1100P", 80, 160).Select(img => string.Concat(Enumerable.Range(150, 80).Select(y => Convert.ToBase64String(img, y * 80 + 14, 5)))).ToArray();
            // At 00:00 the midnight start is not earlier than the back time, so no mark; at 10:00
            // it is, and that label matches the flagged one.
            Assert.NotEqual(a[0], a[2]);
            Assert.Equal(a[2], a[1]);
        }

        //写端口失败（打印机的替身指向/dev/full，写满即错）：报错，并关上端口
        [Fact]
        public void PosPrinter_WriteFails_ReportsItAndClosesThePort()
        {
            LabFormat("0");
            Directory.CreateDirectory(Path.GetDirectoryName(Lpt));
            // The port file becomes a link to /dev/full, so writes fail with no space left.
            Process.Start("ln", "-sf /dev/full " + Lpt).WaitForExit();
            string sMess = "", sOpen = "";
            try
            {
                foreach (string sModel in new[] { "EZ1100P", "IntermecPC4", "ArgoxR400" })
                {
                    WithIni(sModel, "true", () => Assert.Equal(-1, Omd_Class.PrnLbl_Ucam(Lbl("D1"), "7", out sMess)));
                    Assert.StartsWith("写入指令错误！", sMess);
                    // Counts this process's descriptors that point at /dev/full; the expected 0
                    // for each model means the port was closed after the failed write.
                    Process p = Process.Start(new ProcessStartInfo("find", "/proc/" + Process.GetCurrentProcess().Id + "/fd -lname /dev/full") { RedirectStandardOutput = true, UseShellExecute = false });
                    sOpen += sModel + ":" + p.StandardOutput.ReadToEnd().Split('\n').Count(l => l != "") + " ";
                    p.WaitForExit();
                }
            }
            finally { File.Delete(Lpt); }
            Assert.Equal("EZ1100P:0 IntermecPC4:0 ArgoxR400:0 ", sOpen);
        }

        //固定用EZ1100P，不看Omd.ini的型号
        [Fact]
        public void PrintLabel_PrintsAnEZ1100PLabel()
        {
            Piva("D2", 250, "IVGTT");
            string sMess = "";
            // With no model in Omd.ini the call still succeeds and writes an EZ1100P header.
            WithIni("", "true", () => Assert.True(Imd_Class.PrintLabel(Dtl(), out sMess) == 0, sMess));
            Assert.Single(Labels("EZ1100P", 80, 160));
        }

        //两个重载印同样的领用单（第一联相同）
        [Fact]
        public void PrintDecoctionReceipt_BothOverloadsPrintTheSlip()
        {
            string sMess;
            DataTable dt = Rows("select CHT_ID,'12床' BED_CDE,3 DECOCT_NUM,15 DECOCT_PRC,PAT_NM,PAT_ADDR ADDR from REG_CHT_PAT");
            Assert.True(Imd_Class.PrintDecoctionReceipt(dt, "明天10点", out sMess) == 0, sMess);
            Assert.True(Imd_Class.PrintDecoctionReceipt("C1", "张三", "幸福路1号", "12床", "15", "3", "明天10点", "联系电话：55501234-10000", out sMess) == 0, sMess);
            List<byte[]> l = Labels("EZ1100P", 80, 160);
            Assert.Equal(2, l.Count);
            // The DataTable and string overloads draw the same first copy, rows 0 to 639.
            Assert.Equal(Band(l[0], 80, 0, 640), Band(l[1], 80, 0, 640));
        }

        [Fact]
        public void Imd_Prn_Skin_PrintsTheSkinTestSlip()
        {
            // The skin-test slip is built from the MDI_PRN_REC row with PRN_SEQ P1.
            Sql("insert into MDI_PRN_REC(PRN_SEQ,CHT_ID,BED_CDE,PRC_CDE,DC_DT) values('P1','C1','12床','D1',date '2026-12-10')");
            string sMess;
            Assert.True(Imd_Class.Imd_Prn_Skin("P1", out sMess) == 0, sMess);
            Assert.Single(Labels("EZ1100P", 80, 160));
        }

        [Fact]
        public void GetPixels_IsTheDisplaysPixelsPerMillimetreTimesTheLength()
        {
            Process p = Process.Start(new ProcessStartInfo("xdpyinfo") { RedirectStandardOutput = true, UseShellExecute = false });
            // Reads the screen's width in pixels and in millimetres.
            Match m = Regex.Match(p.StandardOutput.ReadToEnd(), @"dimensions:\s+(\d+)x\d+ pixels \((\d+)x\d+ millimeters\)");
            p.WaitForExit();
            // Pixels per millimetre times 50, to 6 decimals: 1000 pixels over 250 mm gives 4, so
            // 200.
            Assert.Equal(double.Parse(m.Groups[1].Value) / double.Parse(m.Groups[2].Value) * 50, PrintCF.GetPixels(50), 6);
        }
    }
}
