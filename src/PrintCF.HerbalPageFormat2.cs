/*
 * Draws one page of a herbal prescription form each time the PrintPage event fires. Patient fields
 * come from the first row of m_dtHead and fill a header block; cost totals and sign-off labels
 * fill a footer; drug rows from m_dtBody fill a grid three to a line. The shared static field
 * m_intCompleteRecord counts the body rows already drawn and carries progress from one event to
 * the next. Each call works out the remaining page count from that counter and sets HasMorePages.
 * Once every body row is drawn, the counter goes back to 0 so the next print job starts from the
 * first row.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Data.OleDb;
using System.Windows.Forms;
using Share;

namespace Omd_Class
{
    public partial class PrintCF
    {
        /// <summary>
        /// Reads m_dtHead.Rows[0] with no check, so an empty m_dtHead throws at the first header
        /// lookup. Body rows are read by index from m_intCompleteRecord up to m_intDataRowCount -
        /// 1, so m_dtBody must hold at least m_intDataRowCount rows.
        /// </summary>
        private static void PrintDraw_Zy_2(object sender, PrintPageEventArgs ppeDraw)
        {
            // Rows still to print: the total minus the rows drawn by earlier calls of this
            // handler.
            m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
            if (m_intLavePage > 0)
            {
                // This is ceiling division. With 20 remaining and 12 per page, 20 % 12 = 8, giving
                // 20 / 12 + 1 = 2 pages; with 24 remaining it is exactly 2. If rows remain and
                // m_intRecordNumber is 0, a DivideByZeroException is thrown here.
                if ((m_intLavePage % m_intRecordNumber) == 0)
                {
                    m_intPrintPage = m_intLavePage / m_intRecordNumber;
                }
                else
                {
                    m_intPrintPage = m_intLavePage / m_intRecordNumber + 1;
                }
            }
            else
            {
                // With nothing left, the page count is zero. The loop below still draws one header
                // and footer page with no drug rows, then clears HasMorePages.
                m_intPrintPage = 0;
            }           

            // The page index restarts at 0 on every call because the page count was just
            // recomputed from the remaining rows. The page drawn now is therefore always page 0 of
            // what is left.
            m_intCurrentPage = 0;
            // Rows on this page are the smaller of the remaining count and m_intRecordNumber. For
            // a short last page the modulo gives back the remaining count unchanged, e.g. 8 % 12 =
            // 8.
            if ((m_intLavePage - (m_intCurrentPage) * m_intRecordNumber) >= m_intRecordNumber)
            {
                m_intCurrentPageRecord = m_intRecordNumber;
            }
            else
            {
                m_intCurrentPageRecord = (m_intLavePage - (m_intCurrentPage) * m_intRecordNumber) % m_intRecordNumber;
            }

            // One StringFormat serves every DrawString below, and only its Alignment changes
            // between items. The using block disposes it however the method exits, including
            // through the return inside the row loop.
            StringFormat sfDraw = new StringFormat();

            // Center line alignment puts each string in the vertical middle of its rectangle.
            // LineLimit keeps a partly fitting last line from being drawn when text wraps past the
            // rectangle's height.
            sfDraw.LineAlignment = StringAlignment.Center;
            sfDraw.FormatFlags = StringFormatFlags.LineLimit;

            // recTitle is one Rectangle value reused for every header and footer item. Several
            // later positions add to its previous Y, so the blocks below must keep their order.
            Rectangle recTitle, recBody;

            recTitle = new Rectangle();

            //循环打印每页的内容
            using (sfDraw)
            while (m_intCurrentPage <= m_intPrintPage)
            {
                int iHead = 15;//信息距离表头高度
                // iFoot sets the footer's first line this many millimetres above m_douPrintHeight.
                // iMthdGap is reused as the horizontal gap before each header label and as the
                // extra space between drug rows.
                int iFoot = 35;
                int iHeadGap = 2;//表头之间间距
                int iMthdGap = 3;//用法间距

                // From here on, every integer coordinate, width and offset is in millimetres.
                // MeasureString and Font.GetHeight(Graphics) also return millimetres.
                ppeDraw.Graphics.PageUnit = System.Drawing.GraphicsUnit.Millimeter;
                string strDraw = "";
                int intWidth = 0;//临时变量
                // intLeft holds the X where the next header item starts; in the drug grid it is
                // reused as a Y base.
                int intLeft = 0;//临时变量
                #region 绿色通道              
                // The green-channel label goes at the top-left margin. When it is drawn, the
                // prescription number below is pushed down one head-font line so the two do not
                // overlap.
                if (gGreen == true)
                {
                    strDraw = "绿色通道";
                    intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                    sfDraw.Alignment = StringAlignment.Near;
                    recTitle.Width = intWidth;                   
                    // m_intHeadHeight is a shared field that holds the height of whichever font
                    // was measured last. Each block sets it again before using it, because later
                    // offsets depend on it.
                    m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                    recTitle.Height = m_intHeadHeight;
                    recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                    recTitle.Y = (int)Math.Ceiling(m_douPrintTop);
                    ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                }
                #endregion


                #region 表头
                //打印标题
                sfDraw.Alignment = StringAlignment.Center;
                // m_douTitleWidth keeps the title's measured width for the rest of the page; the
                // diagonal line under the drug rows reuses it.
                m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Width;
                recTitle.Width = (int)Math.Ceiling(m_douTitleWidth);
                m_douTitleHeight = m_fonTitle.GetHeight(ppeDraw.Graphics);
                recTitle.Height = (int)Math.Ceiling(m_douTitleHeight);
                // Centring rounds half up. For a print width of 140 and a title width of 41.3,
                // ceil gives 42 and (140 - 42) / 2 + 0.5 = 49.5, which truncates to 49. The title
                // is centred across 0 to m_douPrintWidth, without adding m_douPrintLeft.
                recTitle.X = (int)((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2.0 + 0.5);
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop);
                ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle, m_sbrDraw, recTitle, sfDraw);

                //打印处方号
                sfDraw.Alignment = StringAlignment.Near;
                // The prescription number is drawn left-aligned in the title font on the same top
                // line as the title.
                recTitle.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(m_dtHead.Rows[0]["MED_NO"].ToString(), m_fonTitle).Width);
                m_douTitleHeight = m_fonTitle.GetHeight(ppeDraw.Graphics);
                recTitle.Height = (int)Math.Ceiling(m_douTitleHeight);
                recTitle.X = (int)m_douPrintLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop);
                if (gGreen == true)
                    recTitle.Y += m_intHeadHeight;//画在绿色通道字样下面
                ppeDraw.Graphics.DrawString(m_dtHead.Rows[0]["MED_NO"].ToString(), m_fonTitle, m_sbrDraw, recTitle, sfDraw);                

                // Each header field follows one pattern: a label, then the value with a leading
                // space, then an underline. The underline starts where the value starts and runs a
                // fixed length, 30 mm for the name. The next label starts at the underline's start
                // plus iMthdGap plus that length, so label positions do not depend on how wide a
                // value is. For example, a value starting at 17 gets a line from 17 to 47, and the
                // next label starts at 50.
                strDraw = "姓名";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["PAT_NM"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                // From here intWidth holds the value's start X, not a width; the underline and the
                // next label's X are measured from it.
                intWidth = intLeft;
                // The underline sits along the bottom edge of the value's text rectangle.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, intWidth + 30, recTitle.Y + m_intHeadHeight);

                intLeft = intWidth + iMthdGap + 30;
                strDraw = "性别";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["SEX"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                // The sex field gets a 15 mm underline, so the age label starts 18 mm after the
                // value's start.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, intWidth + 15, recTitle.Y + m_intHeadHeight);

                intLeft = intWidth + iMthdGap + 15;
                strDraw = "年龄";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["AGE"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                // The age field gets a 25 mm underline before the fee-type label.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, intWidth + 25, recTitle.Y + m_intHeadHeight);

                intLeft = intWidth + iMthdGap + 25;
                strDraw = "费别";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["FEE_TYPE"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                // The last field in each header row underlines all the way to m_douPrintWidth
                // instead of a fixed length.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), recTitle.Y + m_intHeadHeight);


                strDraw = "科别";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                // The second header row sits one head-font line plus iHeadGap below the first.
                // Each later row adds one more such step: 2 times for address, 3 times for
                // diagnosis.
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + m_intHeadHeight + iHeadGap);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["DIV_NM"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                // The department field uses the same 30 mm slot as the name field above it.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, intWidth + 30, recTitle.Y + m_intHeadHeight);

                intLeft = intWidth + iMthdGap + 30;
                strDraw = "病历号";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + m_intHeadHeight + iHeadGap);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["CHT_ID"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                // The chart id field gets a 25 mm underline before the payment-date label.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, intWidth + 25, recTitle.Y + m_intHeadHeight);

                intLeft = intWidth + iMthdGap + 25;
                strDraw = "付费日期";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + m_intHeadHeight + iHeadGap);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["FEE_DT"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;  
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), recTitle.Y + m_intHeadHeight);

                strDraw = "地址";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + 2 * (m_intHeadHeight + iHeadGap));
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["ADDRESS"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                // The address field gets the widest fixed slot, 70 mm, before the phone label.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, intWidth + 70, recTitle.Y + m_intHeadHeight);

                intLeft = intWidth + iMthdGap + 70;
                strDraw = "电话";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + 2 * (m_intHeadHeight + iHeadGap));  
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["PHONE"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;             
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), recTitle.Y + m_intHeadHeight);

                // The diagnosis row has one label and one value, and its underline runs to the
                // right edge of the print area.
                strDraw = "临床(初步)诊断及证型";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + 3 * (m_intHeadHeight + iHeadGap));
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = " " + m_dtHead.Rows[0]["DIG_NM"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;            
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intWidth = intLeft;
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, recTitle.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), recTitle.Y + m_intHeadHeight);              
                #endregion


                #region 表尾
                // The per-dose price is AMT divided by DAYS, shown to four decimals; for example
                // AMT 85.6 and DAYS 7 give 12.2286. decimal.Parse and short.Parse throw
                // FormatException on non-numeric text, and a DAYS of 0 throws
                // DivideByZeroException, which aborts the page.
                strDraw = "每贴：  " +(decimal.Parse(m_dtHead.Rows[0]["AMT"].ToString()) / short.Parse(m_dtHead.Rows[0]["DAYS"].ToString())).ToString("0.0000")+ "  元   共   ";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                // The footer is placed from the print height, not from the end of the drug rows,
                // so it lands in the same spot on every page.
                recTitle.Y = (int)Math.Ceiling(m_douPrintHeight - iFoot);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                // The day count is drawn in the larger title font and raised 2 mm so it lines up
                // with the head-font text on either side.
                strDraw = m_dtHead.Rows[0]["DAYS"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonTitle).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                // For this one item m_intHeadHeight holds the title-font height; the next block
                // sets it back to the head-font height.
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintHeight - iFoot) - 2;
                ppeDraw.Graphics.DrawString(strDraw, m_fonTitle, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                // The amount is rounded to two decimal places, while the decoction fee is printed
                // exactly as stored.
                strDraw = "  剂   金额： " + Math.Round(decimal.Parse(m_dtHead.Rows[0]["AMT"].ToString()), 2)+ "  元   煎药费： " + m_dtHead.Rows[0]["DECOCT_AMT"].ToString() + " 元";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = intLeft;
                recTitle.Y = (int)Math.Ceiling(m_douPrintHeight - iFoot); 
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                // When Show_Zweight is "Y", the WEIGHT1 column is shown. Any other value,
                // including null, shows WEIGHT.
                if (Show_Zweight=="Y")
                {
                    strDraw = "医生： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "                  " + m_dtHead.Rows[0]["WEIGHT1"].ToString();
                }
                else
                {
                    strDraw = "医生： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "                   " + m_dtHead.Rows[0]["WEIGHT"].ToString();
                }                
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                // The doctor line sits one line plus iHeadGap below the cost line, measured from
                // the Y that line left in recTitle.
                recTitle.Y += (m_intHeadHeight + iHeadGap);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                // A separator runs from the left margin to the print width, 3 mm under the doctor
                // line.
                ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), recTitle.Y + m_intHeadHeight + 3, (int)Math.Ceiling(m_douPrintWidth), recTitle.Y + m_intHeadHeight + 3);

                strDraw = "审核：              配方：             核对：            发药：";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft); 
                // The sign-off labels go one line plus 5 mm further down, again relative to the
                // previous Y.
                recTitle.Y += (m_intHeadHeight + 5);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                strDraw = "注：1、本处方2日内有效。";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                // The validity note is stacked one line plus 2 mm below the sign-off labels.
                recTitle.Y += (m_intHeadHeight + 2);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                intLeft = recTitle.X + intWidth;

                sfDraw.Alignment = StringAlignment.Far;
                // m_strFootDeputyRigth is placed 100 mm left of the print width and 5 mm below the
                // note. Its rectangle is exactly as wide as the measured text, so Far alignment
                // barely moves it.
                recTitle.X = (int)Math.Ceiling(m_douPrintWidth - 100);
                recTitle.Y += 5;
                recTitle.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(m_strFootDeputyRigth, m_fonTitle).Width);
                recTitle.Height = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                ppeDraw.Graphics.DrawString(m_strFootDeputyRigth, m_fonTitle, m_sbrDraw, recTitle, sfDraw);
                #endregion

                #region 药品信息
                //表头标识
                strDraw = "Rp";
                // The Rp marker uses the title font. Its Y is worked out while m_intHeadHeight
                // still holds the head-font height from the note line, so it gets the same offset
                // as the diagnosis row.
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonTitle).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + 3 * (m_intHeadHeight + iHeadGap));
                ppeDraw.Graphics.DrawString(strDraw, m_fonTitle, m_sbrDraw, recTitle, sfDraw);

                strDraw = "药品名";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + 5 * (m_intHeadHeight + iHeadGap));
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                // The print width is split into ninths, with drug columns starting at 0, 3/9 and
                // 6/9. In each column the name spans two ninths, the quantity starts at one ninth
                // plus 2 mm, and the usage starts at two ninths minus 4 mm.
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 3);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 6);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);

                strDraw = "数量";
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                // The quantity headings are right-aligned in rectangles only as wide as the text,
                // starting 2 mm past each column's first ninth.
                sfDraw.Alignment = StringAlignment.Far;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.Y = (int)Math.Ceiling(m_douPrintTop + iHead + 5 * (m_intHeadHeight + iHeadGap));
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 1 + 2);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 4 + 2);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 7 + 2);
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);
                #endregion

                #region 一页的药品信息
                // intLeft now holds a vertical base: the column-header Y plus 5 mm. Drug row j is
                // drawn at intLeft + (j + 1) * body height + j * iMthdGap, so the first row sits
                // one body line below this base.
                intLeft = recTitle.Y + 5;
                int j = 0;//记录药品信息的行数
                                
                // The row count is this page's record count divided by 3, rounded up: 8 records
                // give 3 rows and 12 give 4.
                int iRowsNumbers = 0;
                //一页中3列回去整除的数量
                if ((m_intCurrentPageRecord % 3) == 0)
                {
                   iRowsNumbers = m_intCurrentPageRecord / 3;
                }
                else
                {
                    iRowsNumbers = m_intCurrentPageRecord / 3 + 1;
                }                

                // iMthdTop lies below the last drug row plus two head-font lines with their gaps.
                // For example, intLeft 70, body height 5, 3 rows and head height 5 give 70 + 15 +
                // 9 + 2 * (5 + 2) = 108.
                int iMthdTop = (int)Math.Ceiling(intLeft + iRowsNumbers * m_fonBody.GetHeight(ppeDraw.Graphics)+ iRowsNumbers * iMthdGap) + 2 * (m_intHeadHeight + iHeadGap);
                // The usage line comes from m_dtHead, not from a drug row, and is drawn 2 mm below
                // iMthdTop.
                strDraw = "用法：  " + m_dtHead.Rows[0]["MTHD_NM"].ToString();
                intWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strDraw, m_fonHead).Width);
                sfDraw.Alignment = StringAlignment.Near;
                recTitle.Width = intWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                recTitle.Height = m_intHeadHeight;
                recTitle.X = (int)Math.Ceiling(m_douPrintLeft);
                recTitle.Y = iMthdTop + 2;              
                ppeDraw.Graphics.DrawString(strDraw, m_fonHead, m_sbrDraw, recTitle, sfDraw);


                // This repeats the title-centring formula from the top of the page, giving the
                // title's left X from m_douTitleWidth.
                intWidth = (int)((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2.0 + 0.5);
                // A diagonal spans the title's width, rising from lower left at iMthdTop to upper
                // right near the last drug row. It crosses the blank band between the drug rows
                // and the usage line.
                ppeDraw.Graphics.DrawLine(m_penHead, intWidth, iMthdTop, intWidth + (int)Math.Ceiling(m_douTitleWidth), iMthdTop - 2 * (m_intHeadHeight + iHeadGap)+2);

                // Each pass draws up to three consecutive body rows starting at
                // m_intCompleteRecord, then moves the counter on by 3.
                while (j < iRowsNumbers)
                {
                    #region 第一列
                    recBody = new Rectangle();
                    recBody.X = (int)Math.Ceiling(m_douPrintLeft);
                    recBody.Y = (int)Math.Ceiling(intLeft + (j + 1) * m_fonBody.GetHeight(ppeDraw.Graphics)+ j * iMthdGap);
                    recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 2);
                    recBody.Height = (int)Math.Ceiling(m_fonBody.GetHeight(ppeDraw.Graphics));
                    // The first column reads without a bounds check. This holds because the row
                    // count keeps 3 * j below this page's record count, and the return below fires
                    // as soon as the counter reaches the total.
                    strDraw = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                    strDraw = Omd_Class.bSubstring(strDraw, 12);
                    sfDraw.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(strDraw, m_fonBody, m_sbrDraw, recBody, sfDraw);                    

                    recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 1 + 2);
                    recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                    strDraw = m_dtBody.Rows[m_intCompleteRecord]["MED_QTY"].ToString();
                    sfDraw.Alignment = StringAlignment.Center;
                    ppeDraw.Graphics.DrawString(strDraw, m_fonBody, m_sbrDraw, recBody, sfDraw);

                    // Each drug's own usage text is shifted 4 mm left and 3 mm up in m_fonMthd.
                    // Because recBody.Y changes here, the next column computes its Y again from
                    // scratch.
                    recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 2 - 4);
                    recBody.Y -= 3;
                    recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                    strDraw = m_dtBody.Rows[m_intCompleteRecord]["MTHD_NM"].ToString();
                    sfDraw.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(strDraw, m_fonMthd, m_sbrDraw, recBody, sfDraw);
                    #endregion

                    #region 第二列
                    // The second column is drawn only when index m_intCompleteRecord + 1 exists.
                    // With 20 rows and the counter at 18, 20 <= 20 holds, so row 19 is drawn; the
                    // third column needs 21 <= 20 and is skipped.
                    if (m_intCompleteRecord + 2 <= m_intDataRowCount)
                    {
                        recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 3);
                        recBody.Y = (int)Math.Ceiling(intLeft + (j + 1) * m_fonBody.GetHeight(ppeDraw.Graphics) + j * iMthdGap);
                        recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 2);
                        strDraw = m_dtBody.Rows[m_intCompleteRecord + 1]["YAOPIN"].ToString();
                        strDraw = Omd_Class.bSubstring(strDraw, 12);
                        sfDraw.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strDraw, m_fonBody, m_sbrDraw, recBody, sfDraw);

                        recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 4 + 2);
                        recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1); 
                        strDraw = m_dtBody.Rows[m_intCompleteRecord + 1]["MED_QTY"].ToString();
                        sfDraw.Alignment = StringAlignment.Center;
                        ppeDraw.Graphics.DrawString(strDraw, m_fonBody, m_sbrDraw, recBody, sfDraw);

                        recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 5 - 4);
                        recBody.Y -= 3;
                        recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strDraw = m_dtBody.Rows[m_intCompleteRecord + 1]["MTHD_NM"].ToString();
                        sfDraw.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strDraw, m_fonMthd, m_sbrDraw, recBody, sfDraw);
                    }
                    #endregion

                    #region 第三列
                    if (m_intCompleteRecord + 3 <= m_intDataRowCount)
                    {
                        recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 6);
                        recBody.Y = (int)Math.Ceiling(intLeft + (j + 1) * m_fonBody.GetHeight(ppeDraw.Graphics) + j * iMthdGap);
                        recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 2);
                        strDraw = m_dtBody.Rows[m_intCompleteRecord + 2]["YAOPIN"].ToString();
                        strDraw = Omd_Class.bSubstring(strDraw, 12);
                        sfDraw.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strDraw, m_fonBody, m_sbrDraw, recBody, sfDraw);

                        recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 7 + 2);
                        recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strDraw = m_dtBody.Rows[m_intCompleteRecord + 2]["MED_QTY"].ToString();
                        sfDraw.Alignment = StringAlignment.Center;
                        ppeDraw.Graphics.DrawString(strDraw, m_fonBody, m_sbrDraw, recBody, sfDraw);

                        recBody.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 8 - 4);
                        recBody.Y -= 3;
                        recBody.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strDraw = m_dtBody.Rows[m_intCompleteRecord + 2]["MTHD_NM"].ToString();
                        sfDraw.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strDraw, m_fonMthd, m_sbrDraw, recBody, sfDraw);
                    }
                    #endregion

                    // j counts drawn grid rows and is checked against iRowsNumbers before the next
                    // pass.
                    j++;

                    {
                        // The counter moves on by 3 even when the last grid row held fewer drugs,
                        // so it can overshoot the total, e.g. 18 becomes 21 with 20 rows.
                        m_intCompleteRecord += 3;//已经打印的药品信息行数
                        if (m_intCompleteRecord >= m_intDataRowCount)//如果已经打印完毕则退出
                        {
                            // Finishing the job clears HasMorePages and sets the counter back to 0
                            // so a later print starts at row 0. The return skips the page
                            // bookkeeping below.
                            ppeDraw.HasMorePages = false;
                            m_intCompleteRecord = 0;
                            return;
                        }
                    }
                }
                #endregion

                // Worked run with 20 rows and 12 per page: the first call finds 2 pages, draws 4
                // rows, leaves the counter at 12, sees page 1 < 2, and breaks with HasMorePages
                // true. The second call finds 8 remaining, draws 3 rows and ends through the
                // return at 21.
                m_intCurrentPage++;
                if (m_intCurrentPage >= m_intPrintPage)
                {
                    // This path is taken when the page ended without that return, such as when no
                    // rows remained and the page count was 0. The loop test 1 <= 0 then fails and
                    // the method ends.
                    ppeDraw.HasMorePages = false;
                }
                else
                {
                    ppeDraw.HasMorePages = true;
                    break;
                }
            }
        }
    }
}
