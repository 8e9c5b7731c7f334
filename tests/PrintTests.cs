/*
 * Exercises the outpatient prescription print entry points against seeded database rows. It then
 * checks the PDFs left in PdfDir, the PRN_FLG written back, and the private static fields PrintCF
 * keeps from its latest PrintPrescription call. Each test seeds lookups and PrintCF switches with
 * Base, adds prescriptions with Cf, and calls ClearPdf before every print, so the exact PDF count
 * that Pdfs checks belongs to that print alone. Since page text is partly lost, assertions lean on
 * titles, page counts, the attached PrintPage handler name and a rendered grayscale image.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    //门诊处方打印（PrintDocument → cups-pdf）。Mono的libgdiplus在毫米单位下把矩形里的文字画在未换算的位置并按矩形裁掉，
    //处方头和药品行因此不在PDF里；标题（单位名+处方类别）可读，类别框、皮试人员等从PrintCF交给打印事件的表里读
    public class PrintTests : TestBase
    {
        //病人、医生、科室、用法（口服打标签，静滴为治疗）、药品（B1麻醉MZ，C1精二JS2，H1中药）
        static void Base()
        {
            // Every table these tests read or write is passed to Clear before seeding, so counts,
            // head/body lookups and PRN_FLG checks see only this test's rows.
            Clear("REG_CHT_PAT", "MST_STAF", "INV_INS", "MST_MOTHOD", "INV_DRUG_DICT", "INV_HERBAL_DICT", "MDO_OPD_PD", "MDO_OPD_DTL", "MDO_OPD_PD_HIST", "MDO_OPD_DTL_HIST",
                "OPD_PRESC", "OPD_DRUG", "SKIN_TEST_REC", "FEE_LIST", "REG_TICKET", "MST_FREQUENCY");
            Sql("insert into REG_CHT_PAT(CHT_ID,PAT_NM,BIRT_DT,SEX,HOME_TEL,PAT_ADDR) values('C1','张三',date '1980-01-01','1','13800000001','幸福路1号')");
            Sql("insert into MST_STAF(USR_ID,STAFF_NAME) values('U1','李医生'),('U2','王皮试')");
            Sql("insert into INV_INS(DEP_CDE,DEP_NM) values('NK','内科'),('ER01','儿科')");
            // The first test relies on this split: the KF line yields a label file at Lpt, and the
            // JD line yields an injection sheet.
            Sql("insert into MST_MOTHOD(MTHD_CDE,MTHD_NM,PRN_FLG,CURE_FLG) values('KF','口服','Y','N'),('JD','静滴','N','Y')");
            Sql("insert into MST_FREQUENCY(FREQ_CDE,FREQ_NM) values('TID','每日三次')");
            // PRICE feeds Cf's TOT_PRC. For example, D1 at 4.5 with quantity 3 gives the 13.5
            // asserted in the first test.
            Sql("insert into INV_DRUG_DICT(PRC_CDE,GEN_NM,SPEC,PRICE,SPEC_DRUG,OUTP_PACK_EXEC) values('A1','阿莫西林胶囊','0.25g',12.5,null,'Y'),"
                + "('B1','吗啡注射液','10mg',3.2,'MZ','Y'),('C1','地西泮片','2.5mg',0.8,'JS2','Y'),('D1','葡萄糖注射液','250ml',4.5,null,'Y'),('H1','黄芪','g',0.3,null,'Y')");
            Sql("insert into INV_HERBAL_DICT(PRC_CDE,UNIT_WEIGHT) values('H1',1)");
            // These are static switches that outlive a test, so Base sets all four back to "Y"
            // every time.
            PrintCF.IsPrnXyCf = PrintCF.IsPrnZld = PrintCF.IsPrnLab = PrintCF.HerbalPrintFlag = "Y";
            // The herbal tests expect two pages per print from this copy count.
            PrintCF.Ps_Qty = "2";
            // ER01 is listed here, which is what lets the department rule in the paediatric test
            // pick the paediatric category.
            PrintCF.Ped_Div = "ER01,ER02";
        }

        //领药号sMed的处方iPs（sTbl为""或"_HIST"），每行"药品,用法,数量"
        static void Cf(string sTbl, string sMed, int iPs, params string[] aLine)
        {
            // The head row is inserted only once per medicine number, so repeated Cf calls with
            // the same sMed add further prescriptions (PS_SEQ) under one head.
            if (Value("select count(*) from MDO_OPD_PD" + sTbl + " where MED_NO='" + sMed + "'") == "0")
                Sql("insert into MDO_OPD_PD" + sTbl + "(MED_NO,STK_NO,DT_SEQ,CHT_ID,PAT_NM,SEX,FEE_TM,FEE_STAF_CDE,HBL_MTHD_NM) values('" + sMed + "','S1','R1','C1','张三','1',sysdate,'U1','水煎')");
            // REG_SEQ is always 'R1', whatever sTbl is, so current and history prescriptions share
            // the same OPD_PRESC registration.
            Sql("insert into OPD_PRESC(REG_SEQ,PS_SEQ,ORD_SEQ,CHT_ID,DIG_NM,CLN_DT,ORD_DOC_CDE,ORD_DIV_CDE) values('R1'," + iPs + ",1,'C1','上呼吸道感染',sysdate,'U1','NK')");
            for (int i = 0; i < aLine.Length; i++)
            {
                // a[0] is the drug code, a[1] the method code and a[2] the quantity, which is
                // spliced into the SQL as a bare number.
                string[] a = aLine[i].Split(',');
                // Insert-select from INV_DRUG_DICT: a drug code missing from the dictionary
                // inserts nothing. ORD_SEQ runs 1, 2, … in argument order, and TOT_PRC is PRICE
                // times quantity, so "A1,KF,2" gives 25.
                Sql("insert into MDO_OPD_DTL" + sTbl + "(MED_NO,STK_NO,DT_SEQ,PS_SEQ,ORD_SEQ,CHT_ID,PRC_CDE,MTHD_CDE,MTHD_NM,FREQ_NM,DAYS,DOSAGE,PRES_UNIT,RTL_PRC,DLVY_QTY,DLVY_UINT,TOT_PRC,EXCEP_QUANTITY,ORD_DIV_CDE)"
                    + " select '" + sMed + "','S1','R1'," + iPs + "," + (i + 1) + ",'C1',PRC_CDE,'" + a[1] + "',(select MTHD_NM from MST_MOTHOD where MTHD_CDE='" + a[1] + "'),'每日三次',3,1,'粒',PRICE,"
                    + a[2] + ",'盒',PRICE*" + a[2] + ",'1粒','NK' from INV_DRUG_DICT where PRC_CDE='" + a[0] + "'");
            }
        }

        //最近一次PrintPrescription交给打印事件的值
        static object Last(string sField)
        {
            // Reads a private static field by reflection. If the field is renamed, GetField
            // returns null and this line throws.
            return typeof(PrintCF).GetField(sField, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        //等iCount个PDF，确认没有多出的，返回文字（每页以\f结束）
        static string Pdfs(int iCount)
        {
            // After PdfText returns, the 1.5 s pause gives any extra job time to land, so the
            // exact-count assertion can catch it. The failure message lists the files and the
            // extracted text.
            string sText = PdfText(iCount);
            System.Threading.Thread.Sleep(1500);
            string[] aFile = Directory.GetFiles(PdfDir, "*.pdf");
            Assert.True(iCount == aFile.Length, string.Join(",", aFile) + sText);
            return sText;
        }

        //最近一次PrintPrescription挂在PrintDocument上的打印事件
        static string Handler()
        {
            // Reads the PrintPage event's backing delegate from the PrintDocument stored in
            // m_pdoPrint. With several handlers attached, Method names only the last one.
            return ((Delegate)typeof(System.Drawing.Printing.PrintDocument).GetField("PrintPage", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Last("m_pdoPrint"))).Method.Name;
        }

        //打出的PDF第一页的灰度图
        static string Picture()
        {
            // pdftoppm without an output root writes the page image to stdout. At 50 dpi in gray
            // it is small enough to compare two renderings as base64 strings. Single() requires
            // exactly one PDF.
            Process p = Process.Start(new ProcessStartInfo("pdftoppm", "-r 50 -gray -singlefile \"" + Directory.GetFiles(PdfDir, "*.pdf").Single() + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
            MemoryStream ms = new MemoryStream();
            // Stdout is drained before WaitForExit so the child cannot block on a full pipe.
            p.StandardOutput.BaseStream.CopyTo(ms);
            p.WaitForExit();
            return Convert.ToBase64String(ms.ToArray());
        }

        static int Pages(string sText)
        {
            // Each page ends with a form feed, so the count of '\f' equals the page count.
            return sText.Count(c => c == '\f');
        }

        [Fact]
        public void DispenseSlip_PrintsPrescriptionSheetAndLabels_SetsPrintFlag()
        {
            Base();
            // One prescription with an oral A1 line (quantity 2) and an IV D1 line (quantity 3).
            Cf("", "M1", 1, "A1,KF,2", "D1,JD,3");
            ClearPdf();
            int iRet = 0;
            // CloseMessages returns the text of any message shown, so "" below means no message
            // appeared.
            string sMsg = CloseMessages(() => iRet = PrintCF.PrintDispenseSlip("S1", "M1", "N", ""));
            Assert.Equal(0, iRet);
            // Two PDFs are expected: the prescription sheet and the injection sheet.
            string sPdf = Pdfs(2);
            Assert.Contains("示例人民医院", sPdf);
            Assert.Contains("普通处方笺", sPdf);
            Assert.Contains("门诊注射单", sPdf);
            Assert.Equal("", sMsg);
            Assert.True(File.Exists(Lpt));   //口服药的标签走PrnLbl
            Assert.Equal("Y", Value("select PRN_FLG from MDO_OPD_PD where MED_NO='M1'"));
            // The last PrintPrescription call was the injection sheet, so its body holds only D1:
            // quantity 3 plus unit gives "3盒", and 4.5 × 3 gives 13.5.
            DataTable dtHead = (DataTable)Last("m_dtHead"), dtBody = (DataTable)Last("m_dtBody");
            Assert.Equal("张三", dtHead.Rows[0]["PAI_NM"]);
            Assert.Equal("上呼吸道感染", dtHead.Rows[0]["DIG_NAME"]);
            Assert.Contains("葡萄糖注射液", dtBody.Rows[0]["YAOPIN"].ToString());
            Assert.Equal("3盒", dtBody.Rows[0]["DLVY_QTY"]);
            Assert.Equal(13.5, dtBody.Rows[0]["JINE"]);

            // An unknown medicine number returns -1 and shows that message.
            Assert.Equal("无此领药号！", CloseMessages(() => iRet = PrintCF.PrintDispenseSlip("S1", "NONE", "N", "")));
            Assert.Equal(-1, iRet);
        }

        [Fact]
        public void DispenseSlip_LayoutByDrugClass_CategoryAndSkinTestNotCarriedOver_SecondPage()
        {
            Base();
            // Three prescriptions under M2: narcotic IV, second-class psychotropic oral, and
            // ordinary IV.
            Cf("", "M2", 1, "B1,JD,1");
            Cf("", "M2", 2, "C1,KF,1");
            Cf("", "M2", 3, "D1,JD,1");
            // The skin-test staff record is attached to prescription 1, order 1, the narcotic
            // line. The assertion on PISHI checks that this value is gone by the last sheet
            // printed.
            Sql("insert into SKIN_TEST_REC(DATESEQ,PS_SEQ,ORD_SEQ,STATUS,CNL_FLAG,REC_STAFF1) values('R1',1,1,'N','N','U2')");
            ClearPdf();
            Assert.Equal(0, PrintCF.PrintDispenseSlip("S1", "M2", "N", "P"));
            // Five PDFs: three prescription sheets plus the IV-related sheets.
            string sPdf = Pdfs(5);
            // The sheets must come out in order: narcotic first, then psychotropic, then ordinary.
            Assert.True(sPdf.IndexOf("一类精神药品处方笺") < sPdf.IndexOf("二类精神药品处方笺"));
            Assert.True(sPdf.IndexOf("二类精神药品处方笺") < sPdf.IndexOf("普通处方笺"));
            Assert.Equal("普通\r\n处方", Last("m_strLeibie"));     //第3张的类别框不是上一张的“精二”
            Assert.Equal("", ((DataTable)Last("m_dtHead")).Rows[0]["PISHI"]);   //第1张的皮试人员不带到第3张的注射单

            //一页51行，多出的行打到第二页
            Sql("insert into MDO_OPD_DTL select MED_NO,STK_NO,DT_SEQ,PS_SEQ,ORD_SEQ+s.n,GM_SEQ,CHT_ID,FEE_ID,PRC_CDE,DOSAGE,PRES_UNIT,MTHD_CDE,MTHD_NM,FREQ_CDE,FREQ_NM,DAYS,RTL_PRC,PRC_UNIT,SELF_TQTY,"
                + "DLVY_UINT,DLVY_QTY,TOT_PRC,MED_NOTE,ORD_DT,SKIN_TEST,AUDT_FLG,SPEC_DRUG,PKG_PRC,PAY_FLG,TRANS_ID,EXCEP_QUANTITY,ORD_DOC_CDE,ORD_DIV_CDE,SELF_FLG"
                + " from MDO_OPD_DTL, (select seq n from seq_1_to_51) s where MED_NO='M2' and PS_SEQ=2");
            ClearPdf();
            Assert.Equal(0, PrintCF.PrintDispenseSlip("S1", "M2", "N", "P"));
            sPdf = Pdfs(5);
            Assert.Equal(6, Pages(sPdf));
        }

        [Fact]
        public void DispenseSlip_LabelsOnly_Cancelled_Paediatric()
        {
            Base();
            Cf("", "M3", 1, "A1,KF,1", "D1,JD,1");
            ClearPdf();
            // Mode "L" prints labels only; success is judged by the label file appearing.
            string sMsg = CloseMessages(() => Assert.Equal(0, PrintCF.PrintDispenseSlip("S1", "M3", "N", "L")));   //只打标签
            Assert.True(File.Exists(Lpt));
            // Deleted so that the cancelled run below can be checked for not writing a label.
            if (File.Exists(Lpt)) File.Delete(Lpt);
            // Cancelled flag "Y": one prescription PDF with the cancellation footer, no label, no
            // injection sheet, and PRN_FLG set to 'R' rather than 'Y'.
            sMsg = CloseMessages(() => Assert.Equal(0, PrintCF.PrintDispenseSlip("S1", "M3", "Y", "")));   //作废：不打标签、不打注射单
            Assert.Equal("", sMsg);
            Assert.False(File.Exists(Lpt));
            Assert.Contains("普通处方笺", Pdfs(1));
            Assert.Equal("此处方已作废，请药剂人员处置", Last("m_strFootDeputyRigth"));
            Assert.Equal("R", Value("select PRN_FLG from MDO_OPD_PD where MED_NO='M3'"));

            //儿科：Ped_Ps为1按年龄（不满15岁），为2按开单科室
            Sql("update REG_CHT_PAT set BIRT_DT=curdate()-interval 3650 day");
            // 3650 days is about ten years, under fifteen, so with Ped_Ps at 1 the age rule yields
            // the paediatric category. Two PDFs because M3 still has its IV line.
            ClearPdf();
            Assert.Equal(0, PrintCF.PrintDispenseSlip("S1", "M3", "N", "P"));
            Pdfs(2);
            Assert.Equal("儿科\r\n处方", Last("m_strLeibie"));
            // Birth date goes back to adult so the next check rests only on ORD_DIV_CDE ER01,
            // which is in Ped_Div.
            Sql("update REG_CHT_PAT set BIRT_DT=date '1980-01-01'");
            Sql("update OPD_PRESC set ORD_DIV_CDE='ER01'");
            // SYS_PARM is shared, so the finally puts Ped_Ps back to 1 even if an assertion fails.
            Sql("update SYS_PARM set PARM_VALUE='2' where PARM_NAME='Ped_Ps'");
            try
            {
                ClearPdf();
                Assert.Equal(0, PrintCF.PrintDispenseSlip("S1", "M3", "N", "P"));
                Pdfs(2);
                Assert.Equal("儿科\r\n处方", Last("m_strLeibie"));
            }
            finally { Sql("update SYS_PARM set PARM_VALUE='1' where PARM_NAME='Ped_Ps'"); }
        }

        [Fact]
        public void HistorySlip_PrintsFromHistoryTables()
        {
            Base();
            // Both prescriptions go into the _HIST tables under one medicine number. PS 1 mixes
            // the psychotropic C1 with IV D1.
            Cf("_HIST", "202405010001", 1, "C1,KF,2", "D1,JD,1");
            Cf("_HIST", "202405010001", 2, "A1,KF,1");
            ClearPdf();
            Assert.Equal(0, PrintCF.PrnCf_Hist_2("S1", "202405010001", "N", "P"));
            // Three PDFs: two prescription sheets and one injection sheet for the D1 line.
            string sPdf = Pdfs(3);
            Assert.Contains("二类精神药品处方笺", sPdf);
            Assert.Contains("门诊注射单", sPdf);
            // The head keeps only the last four characters of the history medicine number.
            Assert.Equal("0001", ((DataTable)Last("m_dtHead")).Rows[0]["MED_NO"]);
            Assert.Equal("普通\r\n处方", Last("m_strLeibie"));   //第2张不带上一张的“精二”
            // The print flag is written to the history head table, not MDO_OPD_PD.
            Assert.Equal("Y", Value("select PRN_FLG from MDO_OPD_PD_HIST where MED_NO='202405010001'"));
            Assert.Equal("无此领药号！", CloseMessages(() => Assert.Equal(-1, PrintCF.PrnCf_Hist_2("S1", "NONE", "N", ""))));
        }

        [Fact]
        public void HerbalPrescription_PrintsZyPsCopies_CurrentAndHistory()
        {
            Base();
            // Ten grams of H1 at 0.3 gives TOT_PRC 3.0, which is the AMT asserted below.
            Cf("", "M5", 1, "H1,KF,10");
            Cf("_HIST", "202405010005", 1, "H1,KF,10");
            ClearPdf();
            Assert.Equal(0, PrintCF.PrintHerbalPrescription("S1", "M5", "N"));
            // Ps_Qty "2" from Base makes two pages.
            Assert.Equal(2, Pages(Pdfs(2)));
            DataTable dtBody = (DataTable)Last("m_dtBody");
            Assert.Contains("黄芪", dtBody.Rows[0]["YAOPIN"].ToString());
            Assert.Equal(3.0, Convert.ToDouble(dtBody.Rows[0]["AMT"]));
            Assert.Equal("Y", Value("select PRN_FLG from MDO_OPD_PD where MED_NO='M5'"));
            ClearPdf();
            Assert.Equal(0, PrintCF.PrnCf_Hist_Zy_1("S1", "202405010005", "N"));
            Assert.Equal(2, Pages(Pdfs(2)));

            //中药字典里没有的药（重量为空）照样打印
            Sql("delete from INV_HERBAL_DICT");
            // With INV_HERBAL_DICT empty the unit weight is null. Both current and history prints
            // must still return 0, show no message and give two PDFs.
            ClearPdf();
            Assert.Equal("", CloseMessages(() => Assert.Equal(0, PrintCF.PrintHerbalPrescription("S1", "M5", "N"))));
            Pdfs(2);
            ClearPdf();
            Assert.Equal("", CloseMessages(() => Assert.Equal(0, PrintCF.PrnCf_Hist_Zy_1("S1", "202405010005", "N"))));
            Pdfs(2);
        }

        [Fact]
        public void GreenChannel_PrintsPrescriptionAndTreatmentSheet()
        {
            Base();
            // Green-channel data comes from REG_TICKET and OPD_DRUG rather than the dispensing
            // tables.
            Sql("insert into REG_TICKET(REG_TICKET_ID,CHT_ID,NAME,SEX,VIEW_TYPE,BIRT_DT) values('G1','C1','张三','1','E',date '1980-01-01')");
            Sql("insert into OPD_PRESC(REG_SEQ,PS_SEQ,ORD_SEQ,CHT_ID,DIG_NM,CLN_DT,ORD_DOC_CDE,ORD_DIV_CDE) values('G1',1,1,'C1','急性胃炎',sysdate,'U1','NK')");
            Sql("insert into OPD_DRUG(REG_SEQ,PS_SEQ,ORD_SEQ,CHT_ID,ITEM_CDE,QUANTITY,DOSG_UNT,MTHD_CDE,PD_QTY,PD_UNT,SELF_PRC,ORD_TOT_PRC,FREQ_CDE,DAYS,DC_FLG,EXEC_FLG,ORD_TYPE,STK_NO)"
                + " values('G1',1,1,'C1','A1',1,'粒','KF',2,'盒',12.5,25,'TID',3,'N','N','1','S1'),('G1',1,2,'C1','D1',1,'瓶','JD',1,'瓶',4.5,4.5,'TID',1,'N','N','1','S1')");
            ClearPdf();
            int iRet = -1;
            // "%" is passed as the last argument and "1" selects prescription PS_SEQ 1.
            string sMsg = CloseMessages(() => iRet = Omd_Class.PrnCf_Green("S1", "G1", "1", "%"));
            Assert.Equal(0, iRet);
            Assert.True(File.Exists(Lpt));
            string sPdf = Pdfs(2);
            Assert.Contains("普通处方笺", sPdf);
            Assert.Contains("治疗单", sPdf);
            DataTable dtHead = (DataTable)Last("m_dtHead");
            Assert.Equal("急性胃炎", dtHead.Rows[0]["DIG_NAME"]);
            // AMT is a decimal 4.5, matching only the D1 line, so the head here belongs to the
            // treatment sheet.
            Assert.Equal(4.5m, dtHead.Rows[0]["AMT"]);
        }

        //调用方自备的表：各版式
        static DataTable Tbl(string sCols, params string[] aRow)
        {
            // Every column is a string. Values are split on commas, so a value cannot contain one,
            // and a row with more values than columns makes Rows.Add throw.
            DataTable dt = new DataTable();
            foreach (string s in sCols.Split(','))
                dt.Columns.Add(s);
            foreach (string s in aRow)
                dt.Rows.Add(s.Split(','));
            return dt;
        }

        [Fact]
        public void PrintPrescription_EachLayout_AndPreview()
        {
            Base();
            DataTable dtHead = Tbl("MED_NO,PAT_NM,PAI_NM,SEX,AGE,FEE_TYPE,DIV_NM,CHT_ID,CHI_ID,FEE_DT,CLN_DT,ORD_DIV_NM,ADDRESS,PHONE,DIG_NM,DIG_NAME,AMT,DAYS,DECOCT_AMT,MTHD_NM,ORD_DOC_NM,WEIGHT,WEIGHT1,OEI_FLG,RECEIVABLES,PISHI,JMSY,JMDZ_TS",
                "M9,张三,张三,男,44岁,自费,内科,C1,C1,2024-05-01,2024-05-01,内科,幸福路1号,138,感冒,感冒,25.00,3,0.00,水煎,李医生,,,,王收费,,本院输0次,");
            DataTable dtBody = Tbl("YAOPIN,MED_QTY,MTHD_NM,DLVY_QTY,RTL_PRC,JINE,PS_USE,SKIN_TEST,REMARKS", "阿莫西林胶囊,2,口服,2盒,12.5,25,每日三次,,");
            // iniFilePath is written with backslashes, which are mapped to the platform separator.
            // The original text is kept for the finally.
            string sIni = Omd_Class.iniFilePath.Replace('\\', Path.DirectorySeparatorChar), sOld = File.ReadAllText(sIni);
            try
            {
                foreach (string sGs in new[] { "1", "2" })
                {
                    // Only the literal "ChufangGs=1" is replaced, so the "2" pass depends on the
                    // ini containing exactly that entry.
                    File.WriteAllText(sIni, sOld.Replace("ChufangGs=1", "ChufangGs=" + sGs));
                    ClearPdf();
                    // Type "0" selects the herbal layout; ChufangGs picks between its two
                    // handlers.
                    Assert.Equal(0, PrintCF.PrintPrescription("0", "中药处方", "", dtHead, dtBody, "", false, false, false));
                    Assert.Equal(1, Pages(Pdfs(1)));     //中药版式的文字都被裁掉，只看页数和挂上的打印事件
                    Assert.Equal(sGs == "2" ? "PrintDraw_Zy_2" : "PrintDraw_Zy", Handler());
                }
            }
            finally { File.WriteAllText(sIni, sOld); }
            // Types 1 to 4 map, by index sType-1, onto the handlers in the array below. For
            // example, "3" must attach DrawPsychotropicPrescriptionPage.
            foreach (string sType in new[] { "1", "2", "3", "4" })
            {
                ClearPdf();
                Assert.Equal(0, PrintCF.PrintPrescription(sType, "示例人民医院\r\n处方笺", "普通\r\n处方", dtHead, dtBody, "", false, false, sType == "1"));
                Assert.Equal(1, Pages(Pdfs(1)));
                Assert.Equal(new[] { "DrawPrescriptionPage", "DrawNarcoticPrescriptionPage", "DrawPsychotropicPrescriptionPage", "PrintDraw_Zl" }[int.Parse(sType) - 1], Handler());
            }
            //Is_Xy_Glzgs只管西药处方显不显示关联组个数，治疗单的版式不随它变
            string sZl = Picture(), sGlzgs = PrintCF.Is_Xy_Glzgs;
            // sZl holds the type-4 image rendered with the old setting. The same type printed with
            // "Y" must render byte-identical.
            PrintCF.Is_Xy_Glzgs = "Y";
            try
            {
                ClearPdf();
                Assert.Equal(0, PrintCF.PrintPrescription("4", "示例人民医院\r\n处方笺", "普通\r\n处方", dtHead, dtBody, "", false, false, false));
                Pdfs(1);
                Assert.True(sZl == Picture(), "治疗单换了版式");
            }
            finally { PrintCF.Is_Xy_Glzgs = sGlzgs; }

            //预览：显示PrintPreviewDialog，不打印
            ClearPdf();
            string sTitle = "";
            // The callback keeps waiting while the PrintingDialog is visible. Once it is gone, it
            // records the modal form's type name and closes it.
            WhileModal(() => PrintCF.PrintPrescription("1", "预览", "", dtHead, dtBody, "", false, true, false), f =>
            {
                if (Application.OpenForms.Cast<Form>().Any(o => o.GetType().Name == "PrintingDialog" && o.Visible))
                    return true;    //预览页还在生成
                sTitle = f.GetType().Name;
                f.Close();
                return true;
            });
            Assert.Equal("PrintPreviewDialog", sTitle);
            // The 2 s pause lets any print job that the preview might have started reach PdfDir
            // before checking it is empty.
            System.Threading.Thread.Sleep(2000);
            Assert.Empty(Directory.GetFiles(PdfDir, "*.pdf"));
        }
    }
}
