/*
 * Draws a paged herbal prescription slip as a PrintPage handler. Each call lays out a header of
 * patient fields from the first row of m_dtHead and a footer with the per-dose price, totals,
 * usage and signature labels. It then fills the body with medicine rows from m_dtBody, three
 * medicines side by side on each printed line. Progress across pages is kept in static fields,
 * chiefly m_intCompleteRecord, which grows by three per printed line and goes back to 0 once every
 * body row is drawn. The tables, fonts, brush, pen, margins, m_intDataRowCount and
 * m_intRecordNumber must all be set before the print document raises PrintPage. All coordinates
 * are millimetres because the graphics unit is switched at the start of each pass.
 */
using System;
using System.Drawing;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Drawing.Printing;
namespace Omd_Class
{
    //*******************************************************************
    // PrintCF 用于处方打印
    //
    //*******************************************************************
    public partial class PrintCF
    {
        /// <summary>
        /// Handles one printed page. Being static, it keeps everything that must survive between
        /// pages in static fields, and it sets HasMorePages to tell the print system whether to
        /// raise the event again.
        /// </summary>
        private static void PrintDraw_Zy(object sender, System.Drawing.Printing.PrintPageEventArgs ppeDraw)
        {
            // Counts the rows not yet printed. m_intCompleteRecord holds the number of body rows
            // drawn on earlier pages of this job, so on the first page this equals
            // m_intDataRowCount.
            m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
            if (m_intLavePage > 0)
            {
                // Divides the remaining rows by rows per page, rounding up: 50 remaining at 30 per
                // page gives 50/30 + 1 = 2 pages, while 60 gives exactly 2. m_intRecordNumber must
                // not be 0 here, or the modulo throws DivideByZeroException.
                if (m_intLavePage % m_intRecordNumber == 0)
                    m_intPrintPage = m_intLavePage / m_intRecordNumber;
                else
                    m_intPrintPage = m_intLavePage / m_intRecordNumber + 1;
            }
            else
            {
                // Nothing is left to print, so the page count is zero.
                m_intPrintPage = 0;
            }
            // The page counter restarts at 0 on every call, so the page count above is relative to
            // what remains, not to the whole job.
            m_intCurrentPage = 0;
            // Rows for this page are taken from the total m_intDataRowCount, not from the
            // remaining count, and the product term is zero because the counter was just set to 0.
            // So any job with at least m_intRecordNumber rows plans a full page each time, and the
            // exit inside the row loop stops drawing when the data runs out.
            if (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber >= m_intRecordNumber)
            {
                m_intCurrentPageRecord = m_intRecordNumber;
            }
            else
            {
                // With fewer rows than a full page, the remainder equals m_intDataRowCount itself;
                // for example, 7 rows at 30 per page gives 7.
                m_intCurrentPageRecord = (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) % m_intRecordNumber;
            }
            // One StringFormat serves every string on the page. Each step sets Alignment before
            // drawing, while the vertical centring and LineLimit set here stay in force
            // throughout.
            StringFormat drawFormat = new StringFormat();
            drawFormat.LineAlignment = StringAlignment.Center;
            // LineLimit lays out only whole lines inside a layout box, so text that would wrap
            // past a box one line high is not drawn partly outside it.
            drawFormat.FormatFlags = StringFormatFlags.LineLimit;
            // drawBounds is a struct reused for every string. Steps that set only X, Width and
            // Height keep the Y left by the step before, which is how a value lands on the same
            // line as its label.
            Rectangle drawBounds = new Rectangle();
            // The using disposes the StringFormat when the loop ends or when a return leaves the
            // method from inside it.
            using (drawFormat)
            while (m_intCurrentPage <= m_intPrintPage)
            {
                // Layout constants in millimetres. intPatternW is the offset of the first header
                // line below the top margin, intFootHeight is how far the footer starts above the
                // print height, intBodySpace is the gap between header lines, and intBodyRowSpace
                // is the gap between medicine lines.
                int intPatternW = 15;
                int intFootWidth = 38;
                int intFootHeight = 35;
                int intBodySpace = 2;
                int intBodyRowSpace = 3;
                // Switching to millimetres makes every size, margin and MeasureString result below
                // a millimetre value.
                ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;
                string strShowDrawStr = "";
                int intShowDrawStrLength = 0;
                int intCurrentPos = 0;
                //绘制绿色通道字样
                if (gGreen == true)
                {
                    strShowDrawStr = "绿色通道";
                    // Rounding the measured width up keeps the layout box no narrower than the
                    // text, so LineLimit does not push part of it onto a second line.
                    intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                    drawFormat.Alignment = StringAlignment.Near;
                    drawBounds.Width = intShowDrawStrLength;
                    // m_intHeadHeight is a shared field overwritten before nearly every string.
                    // Here it holds the head-font line height, which the record number below uses
                    // to step down when gGreen is set.
                    m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                    drawBounds.Height = m_intHeadHeight;
                    drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                    drawBounds.Y = (int)Math.Ceiling(m_douPrintTop);
                    ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                }

                //绘制标题
                drawFormat.Alignment = StringAlignment.Center;
                // The title is measured in the title font so the box can be sized to it and
                // centred.
                m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Width;
                drawBounds.Width = (int)Math.Ceiling(m_douTitleWidth);
                m_douTitleHeight = m_fonTitle.GetHeight(ppeDraw.Graphics);
                drawBounds.Height = (int)Math.Ceiling(m_douTitleHeight);
                // Centres the title across m_douPrintWidth measured from 0, not from the left
                // margin. Adding 0.5 before truncating rounds to the nearest millimetre: a width
                // of 180 and a title of 41 give 139/2 + 0.5 = 70.0, so X = 70.
                drawBounds.X = (int)((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2.0 + 0.5);
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop);
                ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle, m_sbrDraw, drawBounds, drawFormat);
                #region "数据列"
                //绘制病历号
                drawFormat.Alignment = StringAlignment.Near;
                // The record number from the first header row is drawn at the top left in the
                // title font. m_dtHead must hold at least one row, and each header field is read
                // through ToString.
                drawBounds.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(m_dtHead.Rows[0]["MED_NO"].ToString(), m_fonTitle).Width);
                m_douTitleHeight = m_fonTitle.GetHeight(ppeDraw.Graphics);
                drawBounds.Height = (int)Math.Ceiling(m_douTitleHeight);
                drawBounds.X = (int)m_douPrintLeft;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop);
                // When the green-channel label is present it occupies the top-left spot, so the
                // record number moves down by that label's height, which m_intHeadHeight still
                // holds from the branch above.
                if (gGreen == true)
                    drawBounds.Y = drawBounds.Y + m_intHeadHeight;   //画在绿色通道字样下面
                ppeDraw.Graphics.DrawString(m_dtHead.Rows[0]["MED_NO"].ToString(), m_fonTitle, m_sbrDraw, drawBounds, drawFormat);
                // Starts the first header line, intPatternW below the top margin. Each field is a
                // label, then its value starting right after the label, then an underline beneath
                // the value.
                strShowDrawStr = "姓名";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                // The next X is the end of the label, so the value follows it directly.
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                //绘制姓名                
                strShowDrawStr = " " + m_dtHead.Rows[0]["PAT_NM"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                // Only X changes for the value; its Y is kept from the label, so both share one
                // line.
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                // intCurrentPos moves back to where the value starts. The underline therefore runs
                // under the value from its first character for a fixed length, not for the value's
                // measured width.
                intCurrentPos = drawBounds.X;
                // The underline is drawn along the bottom of the text box and is 30 mm long.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, intCurrentPos + 30, drawBounds.Y + m_intHeadHeight);
                // The next field begins 3 mm after the underline's end. A name starting at X = 25
                // puts the sex label at 25 + 30 + 3 = 58, however long the name is.
                intCurrentPos = intCurrentPos + 3 + 30;

                //绘制性别
                strShowDrawStr = "性别";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                // Each label resets Y to the line's top; the values that follow rely on it.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["SEX"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The sex value gets a shorter 15 mm underline, followed by the same 3 mm gap.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, intCurrentPos + 15, drawBounds.Y + m_intHeadHeight);
                intCurrentPos = intCurrentPos + 3 + 15;

                //绘制年龄
                strShowDrawStr = "年龄";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;


                strShowDrawStr = " " + m_dtHead.Rows[0]["AGE"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The age value gets a 25 mm underline before the fee-type field.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, intCurrentPos + 25, drawBounds.Y + m_intHeadHeight);
                intCurrentPos = intCurrentPos + 3 + 25;
                //绘制费别
                strShowDrawStr = "费别";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["FEE_TYPE"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The last field on the line is underlined up to m_douPrintWidth, an absolute X
                // that is not offset by the left margin.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), drawBounds.Y + m_intHeadHeight);

                //绘制科别
                strShowDrawStr = "科别";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                // The second header line sits one head-font line plus intBodySpace below the
                // first.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + m_intHeadHeight + intBodySpace);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["DIV_NM"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, intCurrentPos + 30, drawBounds.Y + m_intHeadHeight);
                intCurrentPos = intCurrentPos + 3 + 30;

                //绘制病历号
                strShowDrawStr = "病历号";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                // Every label on the second line repeats the same Y formula, so all three fields
                // share one line.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + m_intHeadHeight + intBodySpace);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["CHT_ID"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The record value gets a 25 mm underline, then the fee-date field follows 3 mm
                // later.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, intCurrentPos + 25, drawBounds.Y + m_intHeadHeight);
                intCurrentPos = intCurrentPos + 3 + 25;


                //绘制付费日期
                strShowDrawStr = "付费日期";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + m_intHeadHeight + intBodySpace);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["FEE_DT"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The fee date is the last field on this line, so it is underlined to
                // m_douPrintWidth.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), drawBounds.Y + m_intHeadHeight);


                //绘制地址

                strShowDrawStr = "地址";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                // The third header line is two line steps below the first. With a 5 mm head font,
                // the lines sit at top + 15, top + 22 and top + 29.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + 2 * (m_intHeadHeight + intBodySpace));
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["ADDRESS"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The address value gets the longest fixed underline, 70 mm, before the phone
                // field.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, intCurrentPos + 70, drawBounds.Y + m_intHeadHeight);
                intCurrentPos = intCurrentPos + 3 + 70;


                //绘制电话
                strShowDrawStr = "电话";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + 2 * (m_intHeadHeight + intBodySpace));
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["PHONE"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                // The phone value ends the third line and is underlined to m_douPrintWidth.
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), drawBounds.Y + m_intHeadHeight);

                //临床初步诊断
                strShowDrawStr = "临床(初步)诊断";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                // The fourth header line holds the diagnosis, and its value is underlined to
                // m_douPrintWidth.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + 3 * (m_intHeadHeight + intBodySpace));
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                strShowDrawStr = " " + m_dtHead.Rows[0]["DIG_NM"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X;
                ppeDraw.Graphics.DrawLine(m_penHead, intCurrentPos, drawBounds.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), drawBounds.Y + m_intHeadHeight);


                //绘制付数

                strShowDrawStr = "每贴：  " + (decimal.Parse(m_dtHead.Rows[0]["AMT"].ToString()) / short.Parse(m_dtHead.Rows[0]["DAYS"].ToString())).ToString("0.0000") + "  元   共   ";
                // The string just built gives the price per dose as AMT divided by DAYS with four
                // decimals; AMT 84.5 and DAYS 7 give 12.0714. A DAYS of 0 throws
                // DivideByZeroException, and a non-numeric value makes Parse throw
                // FormatException.
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                // The footer block starts intFootHeight millimetres above m_douPrintHeight,
                // independent of the header and of how many medicine lines are printed.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintHeight - intFootHeight);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                // The dose count is drawn in the larger title font, between the per-dose price and
                // the total.
                strShowDrawStr = m_dtHead.Rows[0]["DAYS"].ToString();
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonTitle).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                // Placed 2 mm higher than the text around it, whose boxes use the shorter
                // head-font height.
                drawBounds.Y = ((int)Math.Ceiling(m_douPrintHeight - intFootHeight)) - 2;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonTitle, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                // AMT is parsed to decimal and printed with default formatting, while the
                // decoction fee is printed as stored.
                strShowDrawStr = "  贴   金额： " + decimal.Parse(m_dtHead.Rows[0]["AMT"].ToString()) + "  元   煎药费： " + m_dtHead.Rows[0]["DECOCT_AMT"].ToString() + " 元";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = intCurrentPos;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintHeight - intFootHeight);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                // Show_Zweight chooses which weight column ends the usage line: WEIGHT1 when it is
                // exactly "Y", WEIGHT otherwise.
                if (Show_Zweight == "Y")
                {
                    strShowDrawStr = "用法：  " + m_dtHead.Rows[0]["MTHD_NM"].ToString() + "     医生： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "       " + m_dtHead.Rows[0]["WEIGHT1"].ToString();
                }
                else
                {
                    strShowDrawStr = "用法：  " + m_dtHead.Rows[0]["MTHD_NM"].ToString() + "     医生： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "       " + m_dtHead.Rows[0]["WEIGHT"].ToString();
                }

                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                // Y grows from the previous footer string, so this line sits one head-font line
                // plus intBodySpace below it. m_intHeadHeight was reset to the head-font height
                // just above, so the title-font height of the dose count does not leak into this
                // step.
                drawBounds.Y = drawBounds.Y + m_intHeadHeight + intBodySpace;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;
                // Draws a rule 3 mm below the usage text, from the left margin to m_douPrintWidth.
                ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), drawBounds.Y + m_intHeadHeight + 3, (int)Math.Ceiling(m_douPrintWidth), drawBounds.Y + m_intHeadHeight + 3);

                //配方

                strShowDrawStr = "配方：                    核对：                      发药：";
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                // The signature labels sit 5 mm below the bottom of the usage line's box, which
                // places them below the rule drawn 3 mm under that box.
                drawBounds.Y = drawBounds.Y + m_intHeadHeight + 5;
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                intCurrentPos = drawBounds.X + intShowDrawStrLength;

                // m_strFootDeputyRigth goes 100 mm left of m_douPrintWidth and 5 mm below the
                // signature line's top. Its box is exactly its measured width, so Far alignment
                // changes little about where it lands.
                drawFormat.Alignment = StringAlignment.Far;
                drawBounds.X = (int)Math.Ceiling(m_douPrintWidth - 100);
                drawBounds.Y = drawBounds.Y + 5;
                drawBounds.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(m_strFootDeputyRigth, m_fonTitle).Width);
                drawBounds.Height = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                ppeDraw.Graphics.DrawString(m_strFootDeputyRigth, m_fonTitle, m_sbrDraw, drawBounds, drawFormat);

                //绘制处方信息行
                #region "Rp行"
                strShowDrawStr = "Rp";//记录字段长度
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonTitle).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                // m_intHeadHeight now holds the title-font height. The Rp marker's Y therefore
                // uses three steps of that height, not the head font's, and lands lower than the
                // diagnosis line whenever the title font is taller.
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + 3 * (m_intHeadHeight + intBodySpace));
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonTitle, m_sbrDraw, drawBounds, drawFormat);

                strShowDrawStr = "药品名";//记录字段长度
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                drawFormat.Alignment = StringAlignment.Near;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                // Column headings sit five head-font steps below the first header line, after
                // m_intHeadHeight is reset to the head-font height. The same heading is repeated
                // for each of three groups.
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + 5 * ((double)m_intHeadHeight + intBodySpace));
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                // The three groups start at 0, 3/9 and 6/9 of m_douPrintWidth past the left
                // margin; with a width of 180 that is 0, 60 and 120 mm.
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 3);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 6);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);

                strShowDrawStr = "数量";//记录字段长度
                intShowDrawStrLength = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strShowDrawStr, m_fonHead).Width);
                // The quantity headings start 2 mm past each group's first ninth and are
                // right-aligned in a box of their own width.
                drawFormat.Alignment = StringAlignment.Far;
                drawBounds.Width = intShowDrawStrLength;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                drawBounds.Height = m_intHeadHeight;
                drawBounds.Y = (int)Math.Ceiling(m_douPrintTop + intPatternW + 5 * ((double)m_intHeadHeight + intBodySpace));
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 1 + 2);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 4 + 2);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);
                drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 7 + 2);
                ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonHead, m_sbrDraw, drawBounds, drawFormat);


                #endregion
                #endregion

                // intCurrentPos is reused from here on as a vertical origin, 5 mm below the top of
                // the column headings.
                intCurrentPos = drawBounds.Y + 5;
                #region "绘制"
                int intPrintRow = 0;
                int intForRowCount = 0;
                // Lines needed for this page at three records per line, rounded up: 30 records
                // give 10 lines and 7 give 3.
                if (m_intCurrentPageRecord % 3 == 0)
                {
                    intForRowCount = m_intCurrentPageRecord / 3;
                }
                else
                {
                    intForRowCount = (m_intCurrentPageRecord / 3) + 1;
                }
                while (intPrintRow < intForRowCount)
                {
                    drawBounds.X = (int)Math.Ceiling(m_douPrintLeft);
                    // Line Y = origin + (row + 1) body-font heights + row gaps of intBodyRowSpace,
                    // so the first line starts one full body line below the origin. With origin
                    // 60, a 4.2 mm body font and row 2, this gives 60 + 12.6 + 6 = 78.6, rounded
                    // up to 79.
                    drawBounds.Y = ((int)Math.Ceiling((intCurrentPos + (intPrintRow + 1) * m_fonBody.GetHeight(ppeDraw.Graphics) + intPrintRow * intBodyRowSpace)));
                    // The name box is two ninths wide and extends into the quantity column, so a
                    // long name can run under the quantity.
                    drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 2);
                    drawBounds.Height = (int)Math.Ceiling(m_fonBody.GetHeight(ppeDraw.Graphics));
                    strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                    // The name passes through Omd_Class.bSubstring with a limit of 12 before it is
                    // drawn.
                    strShowDrawStr = Omd_Class.bSubstring(strShowDrawStr, 12);
                    drawFormat.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonBody, m_sbrDraw, drawBounds, drawFormat);
                    // The quantity is centred in a one-ninth box starting 2 mm past the group's
                    // first ninth, the same X as its heading.
                    drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 1 + 2);
                    drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                    strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord]["MED_QTY"].ToString();
                    drawFormat.Alignment = StringAlignment.Center;
                    ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonBody, m_sbrDraw, drawBounds, drawFormat);
                    // The usage text goes 4 mm before the group's third ninth in m_fonMthd, drawn
                    // 3 mm higher than the name.
                    drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 2 - 4);
                    drawBounds.Y = drawBounds.Y - 3;
                    drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                    strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord]["MTHD_NM"].ToString();
                    drawFormat.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonMthd, m_sbrDraw, drawBounds, drawFormat);
                    // The second slot is drawn only when the row at m_intCompleteRecord + 1
                    // exists, that is when at least two rows remain. Y is recomputed because the
                    // usage step above raised it.
                    if (m_intCompleteRecord + 2 <= m_intDataRowCount)
                    {
                        drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 3);
                        drawBounds.Y = ((int)Math.Ceiling(intCurrentPos + (intPrintRow + 1) * m_fonBody.GetHeight(ppeDraw.Graphics) + intPrintRow * intBodyRowSpace));
                        drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 2);
                        strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord + 1]["YAOPIN"].ToString();
                        strShowDrawStr = Omd_Class.bSubstring(strShowDrawStr, 12);
                        drawFormat.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonBody, m_sbrDraw, drawBounds, drawFormat);
                        drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 4 + 2);
                        drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord + 1]["MED_QTY"].ToString();
                        drawFormat.Alignment = StringAlignment.Center;
                        ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonBody, m_sbrDraw, drawBounds, drawFormat);
                        drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 5 - 4);
                        // Raises the second usage text the same 3 mm as the first.
                        drawBounds.Y = drawBounds.Y - 3;
                        drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord + 1]["MTHD_NM"].ToString();
                        drawFormat.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonMthd, m_sbrDraw, drawBounds, drawFormat);
                    }
                    // The third slot needs a row at m_intCompleteRecord + 2, so it is drawn only
                    // when at least three rows remain.
                    if (m_intCompleteRecord + 3 <= m_intDataRowCount)
                    {
                        drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 6);
                        // Y is recomputed from the line formula, undoing the 3 mm raise left by
                        // the usage text before it.
                        drawBounds.Y = ((int)Math.Ceiling(intCurrentPos + (intPrintRow + 1) * m_fonBody.GetHeight(ppeDraw.Graphics) + intPrintRow * intBodyRowSpace));
                        drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 2);
                        strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord + 2]["YAOPIN"].ToString();
                        strShowDrawStr = Omd_Class.bSubstring(strShowDrawStr, 12);
                        drawFormat.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonBody, m_sbrDraw, drawBounds, drawFormat);
                        drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 7 + 2);
                        drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord + 2]["MED_QTY"].ToString();
                        drawFormat.Alignment = StringAlignment.Center;
                        ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonBody, m_sbrDraw, drawBounds, drawFormat);
                        drawBounds.X = (int)Math.Ceiling(m_douPrintLeft + m_douPrintWidth / 9 * 8 - 4);
                        drawBounds.Y = drawBounds.Y - 3;
                        drawBounds.Width = (int)Math.Ceiling(m_douPrintWidth / 9 * 1);
                        strShowDrawStr = m_dtBody.Rows[m_intCompleteRecord + 2]["MTHD_NM"].ToString();
                        drawFormat.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strShowDrawStr, m_fonMthd, m_sbrDraw, drawBounds, drawFormat);
                    }

                    intPrintRow = intPrintRow + 1;
                    // Progress always advances by a full line of three, even when the last line
                    // held fewer, so it can pass m_intDataRowCount. With 50 rows, the line
                    // starting at 48 draws rows 48 and 49, and the counter becomes 51.
                    m_intCompleteRecord = m_intCompleteRecord + 3;
                    // Once every body row is printed the job ends, and the counter goes back to 0
                    // so a later print of the same data starts from the first row.
                    if (m_intCompleteRecord >= m_intDataRowCount)
                    {
                        ppeDraw.HasMorePages = false;
                        m_intCompleteRecord = 0;
                        return;
                    }
                }
                #endregion
                // Reached when this page's lines are all drawn without exhausting the data; for
                // example, 50 rows at 30 per page leave 20 here after the first page.
                m_intCurrentPage = m_intCurrentPage + 1;
                if (m_intCurrentPage >= m_intPrintPage)
                {
                    ppeDraw.HasMorePages = false;
                }
                else
                {
                    // Returning with HasMorePages true makes the print system raise the event
                    // again for the next page. That call recomputes the remaining count from
                    // m_intCompleteRecord and draws the header and footer anew.
                    ppeDraw.HasMorePages = true;
                    return;
                }
            }
        }
    }
}
