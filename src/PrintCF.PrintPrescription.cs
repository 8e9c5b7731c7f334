/*
 * Prints prescriptions and Crystal Reports documents. PrintDialog lets the user pick a printer,
 * paper, orientation, copies and page range, then prints the report and disposes it.
 * PrintPrescription stores its inputs in static fields and resolves the printer from the ini file.
 * It then attaches one page-drawing handler chosen by sType, sets A5 paper and margins, and
 * optionally shows page setup. Finally it saves the page geometry in millimetres and the page
 * count, then previews or prints. It returns 0 on success and -1 on cancel or error; the static
 * state stays until the next call overwrites it.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using System.Drawing.Printing;
using Med_Rep;
using Inv_Rep;
using Share;
using Omd_Class;
using CrystalDecisions;
using CrystalDecisions.CrystalReports;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;
using CrystalDecisions.Windows.Forms;
using System.Data.Common;

namespace Omd_Class
{
    public partial class PrintCF
    {
        /// <summary>
        /// Rebuilt on every PrintPrescription call; static so the print and preview paths share one
        /// document.
        /// </summary>
        private static PrintDocument m_pdoPrint;
        #region 变量
        /// <summary>
        /// Number of pages at 51 body rows per page; never below 1.
        /// </summary>
        private static int m_intPageTotal = 0;
        private static int m_intCurrentPageRecord = 0;
        private static int m_intPrintPage = 0;
        private static int m_intLavePage = 0;

        #region   变量
        /// <summary>
        /// Win32 call returning one capability value of the device context passed in.
        /// </summary>
        [DllImport("gdi32.dll")]//获取设备打印能力
        private static extern int GetDeviceCaps(IntPtr hdc, int Index);
        #endregion

        #endregion

        #region 水晶报表打印
        /// <summary>
        /// 水晶报表打印
        /// </summary>
        /// <param name="crp"></param>
        public static void PrintDialog(ReportDocument crp)
        {
            System.Windows.Forms.PrintDialog printDialog = new System.Windows.Forms.PrintDialog();
            // Enables the page-range choice whose FromPage and ToPage are passed to PrintToPrinter
            // below.
            printDialog.AllowSomePages = true;
            if (printDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                //得到打印设置属性
                crp.PrintOptions.PrinterName = printDialog.PrinterSettings.PrinterName;

                // The printer's raw paper kind number is cast straight to the Crystal Reports
                // enum, so both are assumed to share numeric values.
                crp.PrintOptions.PaperSize = (CrystalDecisions.Shared.PaperSize)printDialog.PrinterSettings.DefaultPageSettings.PaperSize.RawKind;
                if (printDialog.PrinterSettings.DefaultPageSettings.Landscape)
                    crp.PrintOptions.PaperOrientation = PaperOrientation.Landscape;//横向打印
                else
                    crp.PrintOptions.PaperOrientation = PaperOrientation.Portrait;//纵向

                // Prints collated, with the copy count and page range from the dialog.
                crp.PrintToPrinter(printDialog.PrinterSettings.Copies, true, printDialog.PrinterSettings.FromPage, printDialog.PrinterSettings.ToPage);
            }
            // Both objects are disposed even when the user cancels, so the caller cannot reuse crp
            // afterwards.
            printDialog.Dispose();
            crp.Dispose();
        }
        #endregion

        #region 处方打印
        /// <summary>
        /// 处方打印
        /// </summary>
        public static int PrintPrescription(string sType, string strTitleName, string strLeibie, DataTable dtHead, DataTable dtBody, string strFoot, bool booPaper, bool booPreview, bool booIsGreen)
        {
            // Page handlers receive only the sender and PrintPageEventArgs, so the data they draw
            // is handed over through these static fields.
            m_strTitleName = strTitleName;
            m_strFootDeputyRigth = strFoot;
            m_strLeibie = strLeibie;
            m_dtBody = dtBody;
            m_dtHead = dtHead;
            gGreen = booIsGreen;
            //获取打印机名称

            try
            {
                // Reads the printer name from section "Printer", key "Omd_Obgsm".
                string strInputPrinterName = Global.ReadIniData("Printer", "Omd_Obgsm", "", Omd_Class.iniFilePath);
                if (string.IsNullOrEmpty(strInputPrinterName))
                {
                    // With no configured printer the user may still go on with the default
                    // printer; Cancel returns -1.
                    if (MessageBox.Show("Omd.ini未设置对应打印机,是否继续?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Asterisk) != System.Windows.Forms.DialogResult.OK)
                    {
                        return -1;
                    }
                }

                //验证打印机名称 
                string sPrnErr = "";
                if (!string.IsNullOrEmpty(strInputPrinterName))
                {
                    // A configured printer that cannot be found is cleared, so printing falls back
                    // to the default printer.
                    if (Global.SearchPrinter(strInputPrinterName, ref sPrnErr) == false)
                    {
                        strInputPrinterName = "";
                    }
                }

                m_pdoPrint = new PrintDocument();
                if (strInputPrinterName != "") m_pdoPrint.PrinterSettings.PrinterName = strInputPrinterName;

                string ChufangGs = Global.ReadIniData("Zmd_Obgsm", "ChufangGs", "", Omd_Class.iniFilePath);
                // Type "0" has two layouts, chosen by the ini key ChufangGs; any sType not listed
                // attaches no handler.
                if (sType == "0")
                {
                    if (ChufangGs == "2")
                    {
                        m_pdoPrint.PrintPage += new PrintPageEventHandler(PrintDraw_Zy_2);
                    }
                    else
                    {
                        m_pdoPrint.PrintPage += new PrintPageEventHandler(PrintDraw_Zy);
                    }
                }
                else if (sType == "1") m_pdoPrint.PrintPage += new PrintPageEventHandler(DrawPrescriptionPage);
                else if (sType == "2") m_pdoPrint.PrintPage += new PrintPageEventHandler(DrawNarcoticPrescriptionPage);
                else if (sType == "3") m_pdoPrint.PrintPage += new PrintPageEventHandler(DrawPsychotropicPrescriptionPage);
                else if (sType == "4") m_pdoPrint.PrintPage += new PrintPageEventHandler(PrintDraw_Zl);
                // Both branches set the same 583 by 827 size in hundredths of an inch; only type
                // "4" is landscape.
                if (sType == "4")
                {
                    m_pdoPrint.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("A5", 583, 827);
                    m_pdoPrint.DefaultPageSettings.Landscape = true;//横向打印
                }
                else
                {
                    m_pdoPrint.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("A5", 583, 827);
                    m_pdoPrint.DefaultPageSettings.Landscape = false;//纵向打印
                }
                // Margins are in hundredths of an inch; left 5 is about 1.27 mm.
                m_pdoPrint.DefaultPageSettings.Margins.Left = 5;
                m_pdoPrint.DefaultPageSettings.Margins.Right = 10;
                m_pdoPrint.DefaultPageSettings.Margins.Top = 20;
                m_pdoPrint.DefaultPageSettings.Margins.Bottom = 10;

                PageSetupDialog psdDialog = null;

                //页面设置
                psdDialog = new PageSetupDialog();
                psdDialog.Document = m_pdoPrint;
                // The dialog's PageSettings become the document's own, so any edits in page setup
                // apply directly to the document.
                m_pdoPrint.DefaultPageSettings = psdDialog.PageSettings;
                if (booPaper)
                {
                    if (psdDialog.ShowDialog() == DialogResult.Cancel)
                    {
                        psdDialog.Dispose();
                        return -1;
                    }
                }
                psdDialog.Dispose();

                #region 坐标计算
                //以mm为单位
                //纸张的宽度
                m_douWidth = m_pdoPrint.DefaultPageSettings.Bounds.Width / 3.94;
                //纸张的长度
                m_douHeight = m_pdoPrint.DefaultPageSettings.Bounds.Height / 3.94;
                //打印边距
                m_douPrintLeft = m_pdoPrint.DefaultPageSettings.Margins.Left / 3.94;//左
                m_douPrintTop = m_pdoPrint.DefaultPageSettings.Margins.Top / 3.94;
                m_douPrintRight = m_pdoPrint.DefaultPageSettings.Margins.Right / 3.94;
                //下
                m_douPrintBottom = m_pdoPrint.DefaultPageSettings.Margins.Bottom / 3.94;
                //打印边界   //打印宽度根据纸张的宽度和左右的宽度算出
                m_douPrintWidth = m_douWidth - m_douPrintLeft - m_douPrintRight;
                // With the default margins the printable area is about 148 − 1.27 − 2.54 ≈ 144.2
                // mm wide.
                m_douPrintHeight = m_douHeight - m_douPrintTop - m_douPrintBottom;



                #endregion

                m_intDataRowCount = dtBody.Rows.Count;
                m_intRecordNumber = 51;//一页打印行数
                // Ceiling division: 120 rows gives 120 / 51 = 2 with remainder 18, so 3 pages; 102
                // rows gives exactly 2; 0 to 51 rows give 1.
                if (m_intDataRowCount > m_intRecordNumber)// 
                {
                    if (m_intDataRowCount % m_intRecordNumber == 0)
                    {
                        m_intPageTotal = m_intDataRowCount / m_intRecordNumber;
                    }
                    else
                    {
                        m_intPageTotal = m_intDataRowCount / m_intRecordNumber + 1;
                    }
                }
                else
                {
                    m_intPageTotal = 1;
                }
                // The page total doubles as the job name shown in the print queue.
                m_pdoPrint.DocumentName = m_intPageTotal.ToString();

                // 为true需要预览

                if (booPreview)
                {
                    // Shows a maximized preview, from which the user can still print.
                    PrintPreviewDialog pvDlg = null;
                    //print preview
                    pvDlg = new PrintPreviewDialog();
                    pvDlg.Document = m_pdoPrint;
                    pvDlg.WindowState = FormWindowState.Maximized;
                    pvDlg.ShowDialog();
                    pvDlg.Dispose();

                }
                else
                {
                    // Without preview the job goes straight to the chosen printer.
                    m_pdoPrint.Print();
                }
                return 0;
            }
            catch (Exception ex)
            {

                // Any error is shown to the user and reported as -1, the same code as a cancel.
                MessageBox.Show(ex.Message, "");
                return -1;
            }
        }
        #endregion
    }
}
