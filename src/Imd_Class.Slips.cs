/*
 * Prints ward pharmacy slips in two ways. Two slips are drawn as text and rule lines straight onto
 * a PosPrinter image, with the second copy being the same layout pushed down by a fixed pixel
 * offset. Two others fill DataTables from MDI_PRN_REC queries and hand them to Crystal report
 * classes from Med_Rep for preview or printing. Every method reports the same way: 0 on success,
 * -1 on failure, with the reason in the sMess out parameter; exceptions are caught, not thrown.
 * The printer model, printer name and unit header come from the Printer section of the ini file at
 * Omd_Class.iniFilePath and from UnitName.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using Med_Rep;

namespace Omd_Class
{
    public partial class Imd_Class
    {
        //药房 中药领药单打印------------------准备 start---------------
        public static int PrintDecoctionReceipt(string sCht_Id, string sPat_Nm, string sPat_Addr,
           string sBED_CDE, string sDecoct_Prc,
            string sDECOCT_NUM, string sGtm, string sLabHone, out string sMess)
        {
            // Draws two identical copies of a herbal decoction pickup slip from the strings passed
            // in: the stub at the top and the customer copy below it. Nothing is queried, so an
            // empty argument just leaves its field blank above the rule line. Returns 0 when Print
            // succeeds; otherwise it returns -1 with the message from Print or from the caught
            // exception.
            try
            {
                sMess = "";
                // topspace is the y of the first data row and rowspace the step between rows, so
                // row k sits at 200 + 60k. For example, the address row (k = 2) is drawn at y =
                // 320.
                int topspace, rowspace;
                topspace = 200;
                rowspace = 60;
                // PosPrinter gets the port, two sizing values and the model from the
                // Printer/prnModel ini key. All drawing below goes to its ImageGraphics and only
                // reaches the printer when Print is called at the end.
                PosPrinter pp = new PosPrinter("LPT1", 80, 160, Share.Global.ReadIniData("Printer", "prnModel", "", Omd_Class.iniFilePath));
                // The customer copy adds 640 to every y, so its title lands at 60 + 640 = 700.
                int pagespace = 640;//1页纸内容下移像素
                // Each underline is drawn linespace below its text's y. For example, the address
                // rule is at 320 + 27 = 347 on the stub and at 987 on the customer copy.
                int linespace = 27;//1行距离
                // Pen width shared by every underline on both copies.
                float wd = 0.3F;
                pp.ImageGraphics.DrawString(UnitName, new Font("宋体", 24), Brushes.Black, 160F, 60F);
                pp.ImageGraphics.DrawString("中药领用单", new Font("宋体", 24), Brushes.Black, 180F, 110F);
                // The copy label is a vertical column of characters, made by separating them with
                // line breaks, and is drawn in the left margin beside the data rows.
                pp.ImageGraphics.DrawString("一\r\n\r\n存\r\n\r\n根", new Font("宋体", 22), Brushes.Black, 20F, 180F);
                // Each field is a label-plus-value string followed by a rule whose start x sits
                // past the label text. Lengthening a label means moving that rule's first point as
                // well.
                pp.ImageGraphics.DrawString("病历号" + sCht_Id, new Font("宋体", 22), Brushes.Black, 100F, topspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(180, topspace + linespace), new Point(310, topspace + linespace));
                // The right-hand column (bed, dose count) starts at x 330 and its rules run from
                // 380 to 500, sharing the row y with the left field.
                pp.ImageGraphics.DrawString("床位 " + sBED_CDE, new Font("宋体", 23), Brushes.Black, 330F, topspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(380, topspace + linespace), new Point(500, topspace + linespace));
                pp.ImageGraphics.DrawString("姓名  " + sPat_Nm, new Font("宋体", 22), Brushes.Black, 100F, topspace + rowspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(160, topspace + rowspace + linespace), new Point(310, topspace + rowspace + linespace));
                pp.ImageGraphics.DrawString("贴数 " + sDECOCT_NUM, new Font("宋体", 22), Brushes.Black, 330F, topspace + rowspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(380, topspace + rowspace + linespace), new Point(500, topspace + rowspace + linespace));
                pp.ImageGraphics.DrawString("地址  " + sPat_Addr, new Font("宋体", 22), Brushes.Black, 100F, topspace + 2 * rowspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(160, topspace + 2 * rowspace + linespace), new Point(500, topspace + 2 * rowspace + linespace));
                pp.ImageGraphics.DrawString("煎药费   " + sDecoct_Prc, new Font("宋体", 22), Brushes.Black, 100, topspace + 3 * rowspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(180, topspace + 3 * rowspace + linespace), new Point(500, topspace + 3 * rowspace + linespace));
                pp.ImageGraphics.DrawString("取药时间  " + sGtm, new Font("宋体", 22), Brushes.Black, 100, topspace + 4 * rowspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(200, topspace + 4 * rowspace + linespace), new Point(500, topspace + 4 * rowspace + linespace));
                // sLabHone is drawn with no label prefix, so whatever caption it needs must
                // already be in the string.
                pp.ImageGraphics.DrawString(sLabHone, new Font("宋体", 22), Brushes.Black, 100, topspace + 5 * rowspace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(220, topspace + 5 * rowspace + linespace), new Point(500, topspace + 5 * rowspace + linespace));
				//第二联
                pp.ImageGraphics.DrawString(UnitName, new Font("宋体", 24), Brushes.Black, 160F, 60F+ pagespace);
                pp.ImageGraphics.DrawString("中药领用单", new Font("宋体", 24), Brushes.Black, 180F, 110F+ pagespace);
                // Only the vertical copy label differs from the stub.
                pp.ImageGraphics.DrawString("二\r\n\r\n顾\r\n客\r\n联", new Font("宋体", 22), Brushes.Black, 20F, 180F + pagespace);
                pp.ImageGraphics.DrawString("病历号" + sCht_Id, new Font("宋体", 22), Brushes.Black, 100F, topspace+ pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(180, topspace + linespace+ pagespace), new Point(310, topspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString("床位 " + sBED_CDE, new Font("宋体", 23), Brushes.Black, 330F, topspace+ pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(380, topspace + linespace+ pagespace), new Point(500, topspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString("姓名  " + sPat_Nm, new Font("宋体", 22), Brushes.Black, 100F, topspace + rowspace+ pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(160, topspace + rowspace + linespace + pagespace), new Point(310, topspace + rowspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString("贴数 " + sDECOCT_NUM, new Font("宋体", 22), Brushes.Black, 330F, topspace + rowspace + pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(380, topspace + rowspace + linespace+ pagespace), new Point(500, topspace + rowspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString("地址  " + sPat_Addr, new Font("宋体", 22), Brushes.Black, 100F, topspace + 2 * rowspace + pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(160, topspace + 2 * rowspace + linespace+ pagespace), new Point(500, topspace + 2 * rowspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString("煎药费   " + sDecoct_Prc, new Font("宋体", 22), Brushes.Black, 100, topspace + 3 * rowspace+ pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(180, topspace + 3 * rowspace + linespace+ pagespace), new Point(500, topspace + 3 * rowspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString("取药时间  " + sGtm, new Font("宋体", 22), Brushes.Black, 100, topspace + 4 * rowspace+ pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(200, topspace + 4 * rowspace + linespace+ pagespace), new Point(500, topspace + 4 * rowspace + linespace+ pagespace));
                pp.ImageGraphics.DrawString(sLabHone, new Font("宋体", 22), Brushes.Black, 100, topspace + 5 * rowspace+ pagespace);
                pp.ImageGraphics.DrawLine(new Pen(Brushes.Black, wd), new Point(220, topspace + 5 * rowspace + linespace+ pagespace), new Point(500, topspace + 5 * rowspace + linespace+ pagespace));
                // Print returning -1 ends the method with Print's own message in sMess; any other
                // return value counts as success.
                if (pp.Print(out sMess) == -1) return -1;
                return 0;
            }
            catch (System.Exception exp)
            {
                // Any exception raised while building the image or printing is reported as -1 with
                // its message.
                sMess = exp.Message;
                return -1;
            }
        }
        //药房 中药领药单打印------------------准备 end---------------

        //------------------------皮试单打印-------------------------
        public static int Imd_Prn_Skin(string sPrn_Seq, out string sMess)
        {
            // Prints two copies of a skin-test solution slip for the MDI_PRN_REC record under
            // sPrn_Seq. The preparer, preparation time and validity fields are printed as labels
            // with nothing after them.
            sMess = "";
            
            try
            {
                // PAT_NM and PRC_NM come from scalar subqueries, and PRC_NM appends a fixed suffix
                // to the generic drug name. The escaped sPrn_Seq sits inside a quoted literal.
                string sql = "select CHT_ID,(Select Pat_Nm From REG_CHT_PAT Where CHT_ID=a.CHT_ID) PAT_NM," +
                    "       BED_CDE, (Select GEN_NM||'    皮试液' Prc_Nm From vw_mst_prc2 Where PRC_CDE=A.PRC_CDE) PRC_NM," +
                    "       DC_DT CHK_DT" +
                    "   from MDI_PRN_REC a" +
                    "  where PRN_SEQ='" + EscapeSqlLiteral(sPrn_Seq) + "'";
                // Only the first returned row is used. If sPrn_Seq matches nothing, Rows[0] throws
                // and the catch returns -1 with that exception's message.
                DataTable dt = Share.dbAccess.ExecuteDataTable(System.Data.CommandType.Text, sql);

                // Values go through ToString, so a database null prints as an empty string rather
                // than failing.
                string BedCde = dt.Rows[0]["BED_CDE"].ToString();
                string ChtId = dt.Rows[0]["CHT_ID"].ToString();
                string PatNm = dt.Rows[0]["PAT_NM"].ToString();
                string PrcNm = dt.Rows[0]["PRC_NM"].ToString();
                string ChkDt = dt.Rows[0]["CHK_DT"].ToString();

                // The lower block's rows sit at initY + k*rowspace: submit time at 335, then 399,
                // 463 and 527 for the three label-only fields.
                int rowspace, initY;
                initY = 335;
                rowspace = 64;
                // Same printer setup as the decoction slip, using the Printer/prnModel ini key.
                PosPrinter pp = new PosPrinter("LPT1", 80, 160, Share.Global.ReadIniData("Printer", "prnModel", "", Omd_Class.iniFilePath));
                int pagespace = 640;//1页纸内容下移像素
                // The header, patient line and drug name use fixed y values (65, 165, 255) rather
                // than initY, so moving the lower block leaves them where they are.
                pp.ImageGraphics.DrawString(UnitName+"皮试液清单", new Font("宋体", 20), Brushes.Black, 160F, 65F);
                pp.ImageGraphics.DrawString("床号："+BedCde, new Font("宋体", 18), Brushes.Black, 20F, 165F);
                pp.ImageGraphics.DrawString("病历号：" + ChtId, new Font("宋体", 18), Brushes.Black, 200F, 165F);
                pp.ImageGraphics.DrawString("姓名：" + PatNm, new Font("宋体", 18), Brushes.Black, 440F, 165F);
                pp.ImageGraphics.DrawString(PrcNm, new Font("宋体", 18), Brushes.Black, 80F, 255F);
                pp.ImageGraphics.DrawString("提交时间：" + ChkDt, new Font("宋体", 18), Brushes.Black, 20F, initY);
                pp.ImageGraphics.DrawString("配置者  ：", new Font("宋体", 18), Brushes.Black, 20F, initY+ rowspace);
                pp.ImageGraphics.DrawString("配置时间：", new Font("宋体", 18), Brushes.Black, 20F, initY + 2* rowspace);
                pp.ImageGraphics.DrawString("皮试有效期：", new Font("宋体", 18), Brushes.Black, 20F, initY + 3* rowspace);
				//第二联
                pp.ImageGraphics.DrawString(UnitName + "皮试液清单", new Font("宋体", 20), Brushes.Black, 160F, 65F+ pagespace);
                pp.ImageGraphics.DrawString("床号：" + BedCde, new Font("宋体", 18), Brushes.Black, 20F, 165F+ pagespace);
                pp.ImageGraphics.DrawString("病历号：" + ChtId, new Font("宋体", 18), Brushes.Black, 200F, 165F+ pagespace);
                pp.ImageGraphics.DrawString("姓名：" + PatNm, new Font("宋体", 18), Brushes.Black, 440F, 165F+ pagespace);
                pp.ImageGraphics.DrawString(PrcNm, new Font("宋体", 18), Brushes.Black, 80F, 255F+ pagespace);
                pp.ImageGraphics.DrawString("提交时间：" + ChkDt, new Font("宋体", 18), Brushes.Black, 20F, initY+ pagespace);
                pp.ImageGraphics.DrawString("配置者  ：", new Font("宋体", 18), Brushes.Black, 20F, initY + rowspace+ pagespace);
                pp.ImageGraphics.DrawString("配置时间：", new Font("宋体", 18), Brushes.Black, 20F, initY + 2 * rowspace+ pagespace);
                pp.ImageGraphics.DrawString("皮试有效期：", new Font("宋体", 18), Brushes.Black, 20F, initY + 3 * rowspace+ pagespace);

                // A Print result of -1 returns immediately, with Print's message already in sMess.
                if (pp.Print(out sMess) == -1) return -1;
                dt.Dispose();
                return 0;
        }
            catch (System.Exception exp)
            {
                // Covers the empty-result case above as well as drawing or printing errors.
                sMess = exp.Message;
                return -1;
            }
        }
        //------------------------皮试单打印-------------------------

        //-----------------存根联 ------------------------
        public static int Imd_Udom_List(string sPrn_Seq, bool bShowD, out string sMess)
        {
            // Builds a stub list with one report row per MDI_PRN_REC record under sPrn_Seq
            // (patient, drug, price, amount, ordering doctor). It then previews the list in
            // frmMed_Rep when bShowD is true and prints it otherwise. Item numbers restart for
            // each patient.
            sMess = "";

            try
            {
                //创建参数set数据集
                DataTable dt = new DataTable("MDI_UDOM_LIST");
                // The column names here are the fields copied in the loop below, and this table is
                // what the report receives through SetDataSource. All columns are strings except
                // AMT, which holds a double.
                dt.Columns.Clear();
                dt.Columns.Add(new DataColumn("CHT_ID", System.Type.GetType("System.String")));//病历号
                dt.Columns.Add(new DataColumn("BED_CDE", System.Type.GetType("System.String")));//床号
                dt.Columns.Add(new DataColumn("PAT_NM", System.Type.GetType("System.String")));//姓名
                dt.Columns.Add(new DataColumn("SEX", System.Type.GetType("System.String")));//性别
                dt.Columns.Add(new DataColumn("BIRTHDAY", System.Type.GetType("System.String")));//出生日期
                dt.Columns.Add(new DataColumn("ADDR", System.Type.GetType("System.String")));//地址
                dt.Columns.Add(new DataColumn("YAOPIN", System.Type.GetType("System.String")));//药品
                dt.Columns.Add(new DataColumn("DLVY_QTY", System.Type.GetType("System.String")));//数量
                dt.Columns.Add(new DataColumn("PRICE", System.Type.GetType("System.String")));//药品单价
                dt.Columns.Add(new DataColumn("UNIT", System.Type.GetType("System.String")));//单位
                dt.Columns.Add(new DataColumn("AMT", System.Type.GetType("System.Double")));//金额
                dt.Columns.Add(new DataColumn("METHOD", System.Type.GetType("System.String")));//用法
                dt.Columns.Add(new DataColumn("NOTE", System.Type.GetType("System.String")));//备注
                dt.Columns.Add(new DataColumn("DEPT_NM", System.Type.GetType("System.String")));//科室
                dt.Columns.Add(new DataColumn("ORD_DOC_NM", System.Type.GetType("System.String")));//医生
                dt.Columns.Add(new DataColumn("LINE", System.Type.GetType("System.String")));//序号子段不需要查询


                // The join on CHT_ID drops records whose patient is missing from REG_CHT_PAT. The
                // CHT_ID ordering keeps each patient's rows together, which the numbering loop
                // needs. YAOPIN is generic name, spec and production area joined by backslashes,
                // prefixed with ▲ when SELF_FLG is 'Y'. AMT is RTL_PRC*PRC_QTY, while RTL_PRC
                // itself is rounded to 2 places.
                string sql = "select a.CHT_ID," +
                    "        b.PAT_NM," +
                    "        decode(SEX,'1','男','2','女','其他') SEX," +
                    "        to_char(BIRT_DT,'yyyy.MM.dd') BIRTHDAY," +
                    "        b.PAT_ADDR ADDR," +
                    "       (select DEPT_NM from IPM_DEPT where DEPT_CDE=a.DEPT_CDE) DEPT_NM," +
                    "        BED_CDE," +
                    "        PRC_CDE,"+
                    "        Decode(SELF_FLG,'Y','▲','')||(Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN," +
                    "       Round(RTL_PRC,2) RTL_PRC," +
                    "      (Select UNIT From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) UNIT," +
                    "        RTL_PRC*PRC_QTY AMT," +
                    "        DLVY_QTY||DLVY_UNIT DLVY_QTY," +
                    "        ORD_DOC_CDE," +
                    "        METHOD," +
                    "        '' NOTE" +
                    "   from MDI_PRN_REC a, REG_CHT_PAT b " +
                    "where PRN_SEQ = '{0}'    and a.CHT_ID = b.CHT_ID " +
                    " order by a.CHT_ID";

                // The escaped print sequence replaces {0} inside the quoted literal in the WHERE
                // clause.
                sql = string.Format(sql, EscapeSqlLiteral(sPrn_Seq));
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sql, "MDI_PRN_REC");

                // inum counts items within the current patient. sCht_Id starts at '@', so unless a
                // CHT_ID is literally '@', the first row starts numbering at 1. Example: CHT_IDs
                // A, A, B give LINE values 1, 2, 1.
                int inum = 1;
                string sCht_Id = "@";
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    DataRow dr_0 = ds.Tables[0].Rows[i];
                    string sCht_New = dr_0["CHT_ID"].ToString();
                    if (sCht_Id != sCht_New)  //第1次出现
                        inum = 1;

                    DataRow dr = dt.NewRow();
                    dr["CHT_ID"] = dr_0["CHT_ID"].ToString();
                    dr["SEX"] = dr_0["SEX"].ToString();
                    dr["PAT_NM"] = dr_0["PAT_NM"].ToString();
                    dr["BIRTHDAY"] = dr_0["BIRTHDAY"].ToString();
                    dr["ADDR"] = dr_0["ADDR"].ToString();
                    dr["DEPT_NM"] = dr_0["DEPT_NM"].ToString();
                    dr["BED_CDE"] = dr_0["BED_CDE"].ToString();
                    dr["YAOPIN"] = dr_0["YAOPIN"].ToString();
                    // AMT here and PRICE below go through double.Parse on their text form. A null
                    // or non-numeric value throws, and the outer catch then returns -1 for the
                    // whole list.
                    dr["AMT"] = double.Parse(dr_0["AMT"].ToString());
                    dr["DLVY_QTY"] = dr_0["DLVY_QTY"].ToString();
                    // The ordering doctor's code is turned into a display name by GetUsr_Info with
                    // the STAFF_NAME field, once per row.
                    dr["ORD_DOC_NM"] = Omd_Class.GetUsr_Info(dr_0["ORD_DOC_CDE"].ToString(), "STAFF_NAME");
                    dr["METHOD"] = dr_0["METHOD"].ToString();
                    dr["NOTE"] = dr_0["NOTE"].ToString();
                    dr["PRICE"] = double.Parse(dr_0["RTL_PRC"].ToString());
                    dr["UNIT"] = "/"+dr_0["UNIT"].ToString();
                    dr["LINE"] = inum.ToString();
                    dt.Rows.Add(dr);

                    // Counting up after the add and remembering this row's ID lets the next row
                    // either continue the count or reset it in the check at the top of the loop.
                    inum++;
                    sCht_Id = sCht_New;
                }


                // dt is wrapped in a new DataSet, which is what SetDataSource receives; the table
                // keeps its name MDI_UDOM_LIST.
                DataSet dsPrn = new DataSet();
                dsPrn.Tables.Add(dt);

                Med_Rep.MDI_UDOM_LIST.MDI_UDOM_LIST rptDoc = new Med_Rep.MDI_UDOM_LIST.MDI_UDOM_LIST();
                // The inner try makes both the preview and print paths, and any failure in them,
                // close and dispose the report and the dataset before returning.
                try
                {
                    rptDoc.SetDataSource(dsPrn);
                    // The danwei parameter gets UnitName, the same header text the drawn slips
                    // use.
                    rptDoc.SetParameterValue("danwei", UnitName);
                    // With bShowD the report is only shown in a modal preview; this method sends
                    // nothing to a printer in that case.
                    if (bShowD)
                    {
                        frmMed_Rep frm = new frmMed_Rep();
                        frm.repView.ReportSource = rptDoc;
                        frm.ShowDialog();
                        frm.Dispose();
                    }
                    else
                    {
                        // When sUdomListPrinterNm is 'Y', the printer comes from the
                        // Printer/Omd_Obgsm ini key, with landscape A5. Otherwise the printer name
                        // is left unchanged, and the paper size is taken from the system default
                        // printer's page settings.
                        if (sUdomListPrinterNm == "Y")
                        {
                            rptDoc.PrintOptions.PrinterName = Share.Global.ReadIniData("Printer", "Omd_Obgsm","",Omd_Class.iniFilePath);             //按照科室打印机
                            rptDoc.PrintOptions.PaperOrientation = CrystalDecisions.Shared.PaperOrientation.Landscape;
                            rptDoc.PrintOptions.PaperSize = CrystalDecisions.Shared.PaperSize.PaperA5;
                        }
                        else
                        {
                            System.Drawing.Printing.PrintDocument printDoc = new System.Drawing.Printing.PrintDocument();
                            // The default printer's paper kind is cast by its numeric value into
                            // Crystal's PaperSize, so the intended size is only picked when the
                            // two enumerations' numbers line up.
                            rptDoc.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)printDoc.DefaultPageSettings.PaperSize.RawKind;
                            rptDoc.PrintOptions.PaperOrientation = CrystalDecisions.Shared.PaperOrientation.DefaultPaperOrientation;
                        }
                        // Prints one collated copy.
                        rptDoc.PrintToPrinter(1, true, 0, 0);
                    }
                    rptDoc.Close();
                    rptDoc.Dispose();
                    dsPrn.Dispose();
                }
                catch (System.Exception exp)
                {
                    // On failure the report and dataset are still closed and disposed before
                    // returning -1.
                    sMess = exp.Message;
                    rptDoc.Close();
                    rptDoc.Dispose();
                    dsPrn.Dispose();
                    return -1;
                }
                return 0;
            }
            catch (System.Exception exp)
            {
                // Catches failures that happen before the report object exists, such as the query
                // or a parse error in the row loop. These return -1 without touching the report.
                sMess = exp.Message;
                return -1;
            }
        }

        /// <summary>
        /// Prints a prescription for the patient in bed sBed_Cde: one header row built from IPM_BED
        /// and REG_CHT_PAT, and detail rows from the MDI_PRN_REC records under sPrn_Seq, grouped by
        /// GM_SEQ. Unlike Imd_Udom_List it has no preview; it always uses the Omd_Obgsm ini
        /// printer, landscape, A5.
        /// </summary>
        public static int Imd_Udom_Cure(string sPrn_Seq, string sBed_Cde, out string sMess)
        {
            // rptDoc is declared outside the try and starts as null, so the catch can tell whether
            // the report was created before the failure.
            Med_Rep.ZMED_OPD_PD.ZMED_OPD_PD rptDoc = null;
            try
            {
                sMess = "";
                // sPsUsername ends as the staff name from the last detail row whose
                // GetSkinTestStaf result is non-empty, and feeds the report's pishi parameter. It
                // stays empty if no row yields one.
                string sPsUsername = "";
                //创建参数set数据集
                DataTable dtPrn_1 = new DataTable("MED_OPD_PD");
                // Header table: it receives exactly one row, built from the bed query.
                dtPrn_1.Columns.Clear();
                dtPrn_1.Columns.Add(new DataColumn("MED_NO", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("CHI_ID", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("PAI_NM", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("SEX", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("AGE", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("OEI_FLG", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("FEE_TYPE", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("WEIGHT", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("PHONE", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("ADDRESS", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("RECEIVABLES", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("CLN_DT", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("ORD_DIV_NM", System.Type.GetType("System.String")));
                dtPrn_1.Columns.Add(new DataColumn("ORD_DOC_NM", System.Type.GetType("System.String")));
                DataTable dtPrn_2 = new DataTable("MED_OPD_DTL");
                dtPrn_2.Columns.Clear();
                // Detail table: one row per MDI_PRN_REC record in query order. RTL_PRC and JINE
                // are doubles and the rest are strings.
                dtPrn_2.Columns.Add(new DataColumn("SEQ", System.Type.GetType("System.String")));
                dtPrn_2.Columns.Add(new DataColumn("YAOPIN", System.Type.GetType("System.String")));
                dtPrn_2.Columns.Add(new DataColumn("DLVY_QTY", System.Type.GetType("System.String")));
                dtPrn_2.Columns.Add(new DataColumn("RTL_PRC", System.Type.GetType("System.Double")));
                dtPrn_2.Columns.Add(new DataColumn("JINE", System.Type.GetType("System.Double")));
                dtPrn_2.Columns.Add(new DataColumn("PS_USE", System.Type.GetType("System.String")));
                dtPrn_2.Columns.Add(new DataColumn("REMARKS", System.Type.GetType("System.String")));
                
                //打印参数
                string str = "select a.DATESEQ, a.CHT_ID, CTACT_TEL, DOC2, PAT_NM, age(BIRT_DT) AGE," +
                    "       Decode(SEX,'1','男','2','女','未知') SEX," +
                    "        PAT_ADDR," +
                    "       (select DICT_VALUE from SYS_DICT where DICT_CDE=a.INSU_TYPE" +
                    "                           and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE," +
                    "       (select DIV_NAME from MST_DIV where DIV_CODE=a.DIV_CDE) DIV_NM" +
                    "   from IPM_BED a, REG_CHT_PAT b" +
                    "  where a.BED_CDE='{0}'" +
                    "    and a.CHT_ID=b.CHT_ID";
                // Only Rows[0] of the bed query is read. An unoccupied bed, or a patient missing
                // from REG_CHT_PAT, gives no rows, so the read throws and the catch returns -1.
                // FEE_TYPE is the SYS_DICT value under the INSU_TYPE parent entry.
                str = string.Format(str, EscapeSqlLiteral(sBed_Cde));
                DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, str, "IPM_BED");
                // DATESEQ from the bed row is kept for the per-item GetSkinTestStaf calls in the
                // detail loop.
                string sDateseq = ds.Tables[0].Rows[0]["DATESEQ"].ToString();

                DataRow dr = dtPrn_1.NewRow();
                // MED_NO, WEIGHT, RECEIVABLES and CLN_DT are sent empty, and OEI_FLG is a fixed
                // label rather than a queried value.
                dr["MED_NO"] = "";
                dr["CHI_ID"] = ds.Tables[0].Rows[0]["CHT_ID"].ToString();
                dr["PAI_NM"] = ds.Tables[0].Rows[0]["PAT_NM"].ToString();
                dr["SEX"] = ds.Tables[0].Rows[0]["SEX"].ToString();
                dr["AGE"] = ds.Tables[0].Rows[0]["AGE"].ToString();
                dr["OEI_FLG"] = "出院带药";
                dr["FEE_TYPE"] = ds.Tables[0].Rows[0]["FEE_TYPE"].ToString();
                dr["WEIGHT"] = "";
                dr["PHONE"] = ds.Tables[0].Rows[0]["CTACT_TEL"].ToString();
                dr["ADDRESS"] = ds.Tables[0].Rows[0]["PAT_ADDR"].ToString();
                dr["RECEIVABLES"] = "";
                dr["CLN_DT"] = "";
                dr["ORD_DIV_NM"] = ds.Tables[0].Rows[0]["DIV_NM"].ToString();
                // The doctor shown is DOC2 from the bed row, turned into a name by GetUsr_Info.
                dr["ORD_DOC_NM"] = Omd_Class.GetUsr_Info(ds.Tables[0].Rows[0]["DOC2"].ToString(), "STAFF_NAME");
                dtPrn_1.Rows.Add(dr);
                
                // JINE is 0 for SELF_FLG 'Y' items and PRC_QTY*RTL_PRC otherwise, and DOSAGE comes
                // back as EXCEP_QUANTITY. Ordering by GM_SEQ then ORD_SEQ keeps a group's rows
                // adjacent, which the loop needs because it only compares each row with its
                // neighbours.
                string str1 = "Select CHT_ID, DEPT_CDE, RTL_PRC, ORD_SEQ, DAYS," +
                    "       DLVY_QTY||DLVY_UNIT DLVY_QTY," +
                    "        METHOD, NOTE," +
                    "        DOSAGE EXCEP_QUANTITY," +
                    "        decode(SELF_FLG,'Y',0,PRC_QTY*RTL_PRC) JINE," +
                    "       (Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where PRC_CDE=a.PRC_CDE) YAOPIN," +
                    "       GM_SEQ" +
                    "  from MDI_PRN_REC a" +
                    " where PRN_SEQ='{0}'" +
                    " order by GM_SEQ,ORD_SEQ";
                str1 = string.Format(str1, EscapeSqlLiteral(sPrn_Seq));
                DataSet ds1 = Share.dbAccess.ExecuteDataset(CommandType.Text, str1, "MDI_PRN_REC");
                // iSeq is the running group number and sSeq its printed form, which is blank on
                // continuation rows. sPs_Use is the usage text for the current row.
                string sSeq = "1";
                int iSeq = 1;
                string sPs_Use = "";
                string sDosage = "";

                // sOld_Gm_Seq holds the previous row's GM_SEQ. '@' is only a starting value, since
                // row 0 never reaches a comparison against it.
                string sOld_Gm_Seq = "@";
                for (int i = 0; i < ds1.Tables[0].Rows.Count; i++)
                {
                    // Rows with an empty GM_SEQ stand alone. Each one after row 0 takes the next
                    // number, and its usage is just METHOD.
                    if (ds1.Tables[0].Rows[i]["GM_SEQ"].ToString() == "")    //methor
                    {
                        if (i > 0)
                        {
                            iSeq++;
                            sSeq = Convert.ToString(iSeq);
                        }
                        sPs_Use = "  " + ds1.Tables[0].Rows[i]["METHOD"].ToString();
                    }
                    else
                    {
                        // For grouped rows, the usage starts with two spaces, then the dosage
                        // passed through PadRight_1 with 10 and a space, then a '|' separator.
                        sDosage = ds1.Tables[0].Rows[i]["EXCEP_QUANTITY"].ToString();
                        sDosage = "  " + Omd_Class.PadRight_1(sDosage, 10, " ") + "|";
                        if (i > 0)
                        {
                            // A GM_SEQ different from the previous row's opens a new group: the
                            // next number, with usage "dosage x DAYS".
                            if (ds1.Tables[0].Rows[i]["GM_SEQ"].ToString() != sOld_Gm_Seq)
                            {
                                iSeq++;
                                sSeq = Convert.ToString(iSeq);
                                sPs_Use = sDosage + "x" + ds1.Tables[0].Rows[i]["DAYS"].ToString();
                            }
                            else
                            {
                                // Continuation rows print no number. The group's last row (the
                                // final row overall, or one whose next row has another GM_SEQ)
                                // gets the fixed '各1,' text plus NOTE, while middle rows repeat
                                // "dosage x DAYS". Example: GM_SEQ 5, 5, 5, 7 gives numbers 1,
                                // blank, blank, 2, and only the third row carries NOTE.
                                sSeq = "";
                                if (i == (ds1.Tables[0].Rows.Count - 1))
                                {
                                    sPs_Use = sDosage + "各1," + ds1.Tables[0].Rows[i]["NOTE"].ToString();
                                }
                                else
                                {
                                    // sOld_Gm_Seq still holds the previous row's value here, which
                                    // equals the current group because this branch only runs when
                                    // the two match.
                                    if (ds1.Tables[0].Rows[i + 1]["GM_SEQ"].ToString() != sOld_Gm_Seq)
                                    {
                                        sPs_Use = sDosage + "各1," + ds1.Tables[0].Rows[i]["NOTE"].ToString();
                                    }
                                    else
                                    {
                                        sPs_Use = sDosage + "x" + ds1.Tables[0].Rows[i]["DAYS"].ToString();
                                    }
                                }
                            }
                        }
                        else
                        {
                            // A grouped first row starts group 1 with "dosage x DAYS".
                            sSeq = "1";
                            iSeq = 1;
                            sPs_Use = sDosage + "x" + ds1.Tables[0].Rows[i]["DAYS"].ToString();
                        }
                    }

                    DataRow dr1 = dtPrn_2.NewRow();
                    dr1["SEQ"] = sSeq;
                    dr1["YAOPIN"] = ds1.Tables[0].Rows[i]["YAOPIN"].ToString();
                    dr1["DLVY_QTY"] = ds1.Tables[0].Rows[i]["DLVY_QTY"].ToString();
                    // double.Parse on RTL_PRC and JINE means a null price in any record throws and
                    // fails the whole print with -1.
                    dr1["RTL_PRC"] = double.Parse(ds1.Tables[0].Rows[i]["RTL_PRC"].ToString());
                    dr1["JINE"] = double.Parse(ds1.Tables[0].Rows[i]["JINE"].ToString());
                    dr1["PS_USE"] = sPs_Use;
                    dr1["REMARKS"] = "";
                    dtPrn_2.Rows.Add(dr1);

                    //加皮试医生
                    string ssOrdSeq = ds1.Tables[0].Rows[i]["ORD_SEQ"].ToString();
                    
                        // Called for every detail row, whatever the item. A later row that returns
                        // a staff ID replaces the name found earlier.
                        string Prn_ID = Omd_Class.GetSkinTestStaf(sDateseq, ssOrdSeq, "1");
                        if (Prn_ID != "")
                            sPsUsername = Omd_Class.GetUsr_Info(Prn_ID, "STAFF_NAME");
                    
                    // Saving this row's GM_SEQ after all the checks is what lets the next
                    // iteration tell whether it continues the group.
                    sOld_Gm_Seq = ds1.Tables[0].Rows[i]["GM_SEQ"].ToString();
                }

                // The report is created only after both tables are filled, so a failure in the
                // queries or loops leaves rptDoc null.
                rptDoc = new Med_Rep.ZMED_OPD_PD.ZMED_OPD_PD();
                DataSet dsPrn = new DataSet();
                dsPrn.Tables.Add(dtPrn_1);
                dsPrn.Tables.Add(dtPrn_2);

                rptDoc.SetDataSource(dsPrn);
                rptDoc.SetParameterValue("danwei", UnitName);
                rptDoc.SetParameterValue("leibie", "");
                // printtime carries only the clock time from Share.Global.GetSysdate, formatted
                // HH:mm:ss after a fixed prefix.
                rptDoc.SetParameterValue("printtime", "打印时间:" + Share.Global.GetSysdate().ToString("HH:mm:ss"));
                rptDoc.SetParameterValue("pishi", sPsUsername);
                rptDoc.SetParameterValue("jmsy", "");

                // No ini switch or preview here: the Omd_Obgsm printer, landscape orientation and
                // A5 paper are always used.
                rptDoc.PrintOptions.PrinterName = Share.Global.ReadIniData("Printer", "Omd_Obgsm", "", Omd_Class.iniFilePath);             //按照科室打印机
                rptDoc.PrintOptions.PaperOrientation = CrystalDecisions.Shared.PaperOrientation.Landscape;
                rptDoc.PrintOptions.PaperSize = CrystalDecisions.Shared.PaperSize.PaperA5;
                rptDoc.PrintToPrinter(1, true, 0, 0);

                rptDoc.Close();
                rptDoc.Dispose();
                dsPrn.Dispose();
                return 0;
            }
            catch (System.Exception exp)
            {
                sMess = exp.Message;
                // rptDoc is non-null only when the failure came at or after report creation, and
                // only then is it closed and disposed.
                if (rptDoc != null)
                {
                    rptDoc.Close();
                    rptDoc.Dispose();
                }
                return -1;
            }
        }
    }
}
