/*
 * Prints a medicine label for one dispensing batch by drawing text onto a PosPrinter image and
 * sending it to LPT1. PrnLbl_Ucam first checks an INI switch, then picks one of two fixed layouts
 * from Lab_Format. Each layout draws header fields from the first table row and one block per row
 * of items, then wraps the MTHD_NM text into lines below the items. It returns 0 when printing is
 * switched off, when the format is unknown, or when the print succeeds. It returns -1 with a
 * message in sMess when the print or any step fails.
 */
using System;
using System.Data;
using System.Windows.Forms;

using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using Share;
using System.Drawing;


namespace Omd_Class
{
    public partial class Omd_Class
    {
        
        /// <summary>
        /// 标签打印
        /// </summary>
        /// <param name="dt"></param>
        public static int PrnLbl_Ucam(DataTable dt, string sSeq, out string sMess)
        {
            string sFlag = "";
            sMess = "";

            // If reading the INI value throws, the switch is treated as off rather than letting
            // the exception escape.
            try
            {
                sFlag = Share.Global.ReadIniData("Printer", "Lab", "", iniFilePath);
            }
            catch
            {
                sFlag = "";
            }

            // Only the exact string "true" enables printing; anything else returns 0 with an empty
            // sMess, the same result as a successful print.
            if (sFlag != "true")
            {
                return 0;
            }



            // Lab_Format selects the layout: "0" uses 56-pixel item blocks with a spec line, "1"
            // uses 46-pixel blocks without one.
            if (Lab_Format == "0")
            {

                try
                {
                    // Header values come only from row 0. If the table is empty or a column is
                    // missing, the indexer throws and the catch below returns -1.
                    string sPat_Nm = dt.Rows[0]["PAT_NM"].ToString();
                    string sMed_No = dt.Rows[0]["MED_NO"].ToString();
                    string sBed_Cde = dt.Rows[0]["BED_CDE"].ToString();
                    // This format gives the month and day without leading zeros.
                    string sDateTime = Share.Global.GetSysdate().ToString("yyyy/M/d");
                    string sMthd_Nm = dt.Rows[0]["MTHD_NM"].ToString();
                    string sStor_Cond = dt.Rows[0]["STOR_COND"].ToString();  //保存方法

                    // The print port is fixed to LPT1, and the printer model is read from the same
                    // INI file as the on/off switch.
                    PosPrinter mlPrinter = new PosPrinter("LPT1"
                                                        , 50
                                                        , 30
                                                        , Share.Global.ReadIniData("Printer"
                                                        , "prnModel", "", iniFilePath));



                    mlPrinter.ImageGraphics.DrawString(sMed_No
                                , new Font("宋体", 18, FontStyle.Bold)
                                , Brushes.Black, 15, 0);

                    mlPrinter.ImageGraphics.DrawString(Imd_Class.UnitName
                                                , new Font("宋体", 16)
                                                , Brushes.Black, 70, 0);


                    //批号
                    mlPrinter.ImageGraphics.DrawString("批号"
                                , new Font("宋体", 16, FontStyle.Bold)
                                , Brushes.Black, 226, 0);

                    mlPrinter.ImageGraphics.DrawString(sSeq 
                            , new Font("宋体",17, FontStyle.Bold)
                            , Brushes.Black, 330, 5);


                    mlPrinter.ImageGraphics.DrawString(sPat_Nm
                                                , new Font("宋体", 17, FontStyle.Bold)
                                                , Brushes.Black, 15, 30);

                    mlPrinter.ImageGraphics.DrawString(sBed_Cde
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 104, 30);

                    mlPrinter.ImageGraphics.DrawString(sDateTime
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 216, 30);

                    mlPrinter.ImageGraphics.DrawString(sStor_Cond
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 15, 170);

                    mlPrinter.ImageGraphics.DrawString("用药前请详细阅读说明书"
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 15, 194);

                    // The fixed digit string is drawn at the bottom right, on the same line as the
                    // reading notice.
                    mlPrinter.ImageGraphics.DrawString("55501234"
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 280, 194);

                    // Every row becomes one item block, and the row count also sets where the
                    // MTHD_NM text starts below the items.
                    int iRows = dt.Rows.Count;

                    for (int i = 0; i < iRows; i++)
                    {
                        // Only an exact "Y" in SELF_FLG adds the ▲ prefix; any other value,
                        // including lower-case "y", adds nothing.
                        string str_self = dt.Rows[i]["SELF_FLG"].ToString() == "Y" ? "▲" : "";    //增项标记
                        string str_prc = dt.Rows[i]["PRC_CDE"].ToString();              //项目名称
                        string str_gen = GenNmByPrc(str_prc);                           //英文名称
                        string str_bus = GetBus_Nm(str_prc);
                        // The name line reads as the GenNmByPrc result followed by the GetBus_Nm
                        // result in parentheses.
                        str_gen = str_gen + "(" + str_bus + ")";
                        // The escaped "\\" puts a single backslash between the GetSpec and GetProd
                        // results.
                        string str_spec = GetSpec(str_prc) + "\\" + GetProd(str_prc);   //厂家
                        string str_qty = dt.Rows[i]["DLVY_QTY"].ToString();


                        // Each item block is 56 pixels tall. For i = 0 the name is at y = 53 and
                        // the spec at y = 84; for i = 1 they are at y = 109 and y = 140.
                        mlPrinter.ImageGraphics.DrawString(str_self + str_gen
                                                        , new Font("黑体", 19, FontStyle.Bold)
                                                        , Brushes.Black, 15, (53 + 56 * i));



                        // The spec/producer text is passed through bSubstring with a limit of 26
                        // before drawing.
                        mlPrinter.ImageGraphics.DrawString(bSubstring(str_spec, 26)
                                                    , new Font("宋体", 16, FontStyle.Bold)
                                                    , Brushes.Black, 15, (84 + 56 * i));

                        // The quantity is drawn at x = 300 on the same baseline as the spec line.
                        mlPrinter.ImageGraphics.DrawString(str_qty
                                                    , new Font("黑体", 18, FontStyle.Bold)
                                                    , Brushes.Black, 300, 84 + 56 * i);
                    }
                    //药物名称
                    int iterator = 1;
                    string s1, s2;
                    s1 = s2 = sMthd_Nm;
                    // This loop splits MTHD_NM into 17-character lines, slicing by position from
                    // the original string. For a 40-character text, pass 1 takes chars 0–16 and
                    // leaves 23; pass 2 takes chars 17–33 and leaves 6; pass 3 prints those 6 and
                    // ends. An empty MTHD_NM draws nothing.
                    while (s2.Length > 0)
                    {
                        if (s2.Length > 17)
                        {
                            s1 = sMthd_Nm.Substring(17 * (iterator - 1), 17);
                            s2 = sMthd_Nm.Substring(17 * iterator);
                        }
                        else
                        {
                            s1 = s2;
                            s2 = "";
                        }

                        // Lines are spaced 27 pixels apart below the item blocks. With 2 rows, the
                        // first line is at y = 30 + 112 + 27 = 169.
                        mlPrinter.ImageGraphics.DrawString(s1
                                                    , new Font("黑体", 18, FontStyle.Underline)
                                                    , Brushes.Black, 15, (30 + 56 * iRows + 27 * iterator));
                        iterator++;
                    }

                    // Print fills sMess itself. Only a return of -1 counts as failure, and any
                    // other value is reported as success.
                    if (mlPrinter.Print(out sMess) == -1)
                    {
                        return -1;
                    }

                    return 0;
                }
                catch (Exception ex)
                {
                    // Any exception from drawing, data access or the helper lookups is turned into
                    // -1, with its text in sMess.
                    sMess = ex.Message;
                    return -1;
                }

            }
            else if (Lab_Format == "1")
            {
                try
                {

                    string sPat_Nm = dt.Rows[0]["PAT_NM"].ToString();
                    string sMed_No = dt.Rows[0]["MED_NO"].ToString();
                    string sBed_Cde = dt.Rows[0]["BED_CDE"].ToString();
                    string sDateTime = Share.Global.GetSysdate().ToString("yyyy/M/d");
                    string sMthd_Nm = dt.Rows[0]["MTHD_NM"].ToString();
                    string sStor_Cond = dt.Rows[0]["STOR_COND"].ToString();  //保存方法


                    // This is the same constructor call as format 0, except the third argument is
                    // 25 instead of 30.
                    PosPrinter mlPrinter = new PosPrinter("LPT1"
                                                        , 50
                                                        , 25
                                                        , Share.Global.ReadIniData("Printer"
                                                        , "prnModel", "", iniFilePath));



                    mlPrinter.ImageGraphics.DrawString(sMed_No
                                , new Font("宋体", 18, FontStyle.Bold)
                                , Brushes.Black, 15, 0);

                    mlPrinter.ImageGraphics.DrawString(Imd_Class.UnitName
                                                , new Font("宋体", 16)
                                                , Brushes.Black, 70, 0);


                    //批号
                    mlPrinter.ImageGraphics.DrawString("批号"
                                , new Font("宋体", 16, FontStyle.Bold)
                                , Brushes.Black, 226, 0);

                    mlPrinter.ImageGraphics.DrawString(sSeq
                            , new Font("宋体", 17, FontStyle.Bold)
                            , Brushes.Black, 330, 5);


                    mlPrinter.ImageGraphics.DrawString(sPat_Nm
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 15, 30);

                    mlPrinter.ImageGraphics.DrawString(sBed_Cde
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 104, 30);

                    mlPrinter.ImageGraphics.DrawString(sDateTime
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 216, 30);


                    mlPrinter.ImageGraphics.DrawString(sStor_Cond
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 15, 147);

                    mlPrinter.ImageGraphics.DrawString("用药前请详细阅读说明书"
                                                , new Font("宋体", 16, FontStyle.Bold)
                                                , Brushes.Black, 60, 170);

                    int iRows = dt.Rows.Count;

                    for (int i = 0; i < iRows; i++)
                    {
                        string str_self = dt.Rows[i]["SELF_FLG"].ToString() == "Y" ? "▲" : "";
                        string str_prc = dt.Rows[i]["PRC_CDE"].ToString();
                        // This layout takes the item name from GetPrc_Nm instead of GenNmByPrc and
                        // draws no spec/producer line.
                        string str_gen = GetPrc_Nm(str_prc);
                        string str_bus = GetBus_Nm(str_prc);                        //缩写
                        string str_qty = dt.Rows[i]["DLVY_QTY"].ToString();

                        // The name line sits at 30 + 23·(2i+1): y = 53 for i = 0 and y = 99 for i
                        // = 1, halfway between the abbreviation lines.
                        mlPrinter.ImageGraphics.DrawString(str_self + str_gen
                                                        , new Font("宋体", 16,FontStyle.Bold)
                                                        , Brushes.Black, 15, (30 + 23 * (2 * i + 1)));

                        // The abbreviation is limited by bSubstring to 25 and drawn in parentheses
                        // at 30 + 46·(i+1): y = 76 for i = 0 and y = 122 for i = 1.
                        mlPrinter.ImageGraphics.DrawString("(" + bSubstring(str_bus, 25) + ")"
                                                    , new Font("宋体", 16, FontStyle.Bold)
                                                    , Brushes.Black, 15, (30 + 46*(i + 1)));

                        // The quantity shares the abbreviation line's y, at x = 300.
                        mlPrinter.ImageGraphics.DrawString(str_qty
                                                    , new Font("宋体", 16, FontStyle.Bold)
                                                    , Brushes.Black, 300, (30 + 46*(i + 1)));
                    }

                    //药物名称
                    int iterator = 1;
                    string s1, s2;
                    s1 = s2 = sMthd_Nm;
                    while (s2.Length > 0)
                    {
                        // The same wrapping as format 0 is used, but with 18-character lines. A
                        // 40-character text prints as 18, 18 and 4 characters.
                        if (s2.Length > 18)
                        {
                            s1 = sMthd_Nm.Substring(18 * (iterator - 1), 18);
                            s2 = sMthd_Nm.Substring(18 * iterator);
                        }
                        else
                        {
                            s1 = s2;
                            s2 = "";
                        }

                        // Lines step 23 pixels here. With 2 rows, the first line is at y = 30 + 92
                        // + 23 = 145.
                        mlPrinter.ImageGraphics.DrawString(s1
                                                    , new Font("宋体", 16, FontStyle.Bold)
                                                    , Brushes.Black, 15, (30 + 46 * iRows + 23 * iterator));
                        iterator++;
                    }

                    // As in format 0, failure is signalled only by -1 from Print, which supplies
                    // the message.
                    if (mlPrinter.Print(out sMess) == -1)
                    {
                        return -1;
                    }

                    return 0;
                }
                catch (Exception ex)
                {
                    sMess = ex.Message;
                    return -1;
                }
            }

            // A Lab_Format other than "0" or "1" prints nothing and still returns 0 with an empty
            // sMess.
            return 0;
        }

    }
}
