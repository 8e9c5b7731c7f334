/*
 * Draws each page of the psychotropic prescription form with GDI+ in response to a PrintDocument
 * PrintPage event: the header, the footer and a numbered list of drug lines. Page numbering and
 * the read position in the body table live in static fields of PrintCF, so the handler relies on
 * that shared state persisting between PrintPage events. Header values come from the first row of
 * m_dtHead and drug lines from the "YAOPIN" column of m_dtBody. The handler sets
 * ppeDraw.HasMorePages to tell the print system whether to raise PrintPage again.
 */
using System;
using System.Drawing.Printing;
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Windows.Forms;

namespace Omd_Class
{
    public partial class PrintCF
    {
        #region " PrintCF "

        /// <summary>
        /// PrintPage handler for one page, so it must be attached to a PrintDocument whose print
        /// loop calls it repeatedly. Each call recomputes the remaining page count from
        /// m_intCompleteRecord, which is the next row of m_dtBody to print and is carried from one
        /// call to the next. The handler then draws the full header and footer and as many drug
        /// rows as fit on the page, and either returns with HasMorePages true or clears it.
        /// m_dtHead must have at least one row, because every header field reads Rows[0].
        /// </summary>
        private static void DrawPsychotropicPrescriptionPage(object sender, PrintPageEventArgs ppeDraw)
        {
            // m_intLavePage is the number of body rows not yet printed. Example: 12 rows with 5
            // already printed leaves 7.
            m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
            // With nothing left, the page count is 0. Even so, the while loop below still runs
            // once (0 <= 0), so a header and footer with no drug rows is still drawn.
            if (m_intLavePage > 0)
            {
                // Ceiling division of remaining rows by rows per page. m_intRecordNumber must be
                // non-zero here, or the % and / throw DivideByZeroException.
                if (m_intLavePage % m_intRecordNumber == 0)
                {
                    m_intPrintPage = m_intLavePage / m_intRecordNumber;
                }
                else
                {
                    // A partly filled last page adds one. Example: 7 remaining at 5 per page gives
                    // 7 % 5 = 2, not 0, so 7 / 5 + 1 = 2 pages.
                    m_intPrintPage = m_intLavePage / m_intRecordNumber + 1;
                }
            }
            else
            {
                m_intPrintPage = 0;
            }

            // The page counter is local to this event call and is reset every time. Progress
            // across pages is kept only in m_intCompleteRecord.
            m_intCurrentPage = 0;

            // With m_intCurrentPage just set to 0, this branch uses the total row count
            // m_intDataRowCount, not the remaining count.
            if ((m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) >= m_intRecordNumber)
            {
                m_intCurrentPageRecord = m_intRecordNumber;
            }
            else
            {
                // Reached only when the total is below m_intRecordNumber, so the modulo returns
                // the total itself. Example: 3 rows at 5 per page gives 3, and 0 rows gives 0.
                m_intCurrentPageRecord = (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) % m_intRecordNumber;
            }

            // One StringFormat is reused for every string on the page. Each block sets Alignment
            // again before drawing, because an earlier block may have changed it.
            StringFormat sfmLeftFormat = new StringFormat();
            sfmLeftFormat.LineAlignment = StringAlignment.Center;
            // LineLimit makes DrawString show only whole lines that fit in the layout rectangle,
            // so each rectangle's Height decides how many lines appear.
            sfmLeftFormat.FormatFlags = StringFormatFlags.LineLimit;

            Rectangle rectLeftPosition = new Rectangle();
            String strCellInformation;
            // These are millimetre offsets, because PageUnit is set to Millimeter below.
            // intTopPosition places the No row 20 mm below the print top. intFootHeight puts the
            // footer block 50 mm above the print height. intIncrement is the 2 mm gap between
            // header rows. intBodyRowSpace is the extra 1 mm between drug rows.
            int intTopPosition = 20;
            int intBodyTopPosition = 65;
            int intFootHeight = 50;
            int intIncrement = 2;
            int intBodyRowSpace = 1;
            int intStringWidth;
            int intX;
            double dblRowOffset;

            // The using covers the whole loop, so the StringFormat is disposed both after the loop
            // ends and on each early return inside it.
            using (sfmLeftFormat)
            while (m_intCurrentPage <= m_intPrintPage)
            {
                // Every coordinate and size that follows is in millimetres, and so are the values
                // returned by MeasureString and GetHeight on this Graphics.
                ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;

                #region {绿色}

                strCellInformation = "";
                intStringWidth = 0;
                intX = 0;
                // When gGreen is set, a label is drawn in the top-left corner at the print origin
                // in the header font. Otherwise only the locals are cleared.
                if (gGreen)
                {
                    strCellInformation = "绿色通道";
                    intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                    sfmLeftFormat.Alignment = StringAlignment.Near;
                    rectLeftPosition.Width = intStringWidth;
                    // GetHeight gives the font's line spacing in the current unit. It is rounded
                    // up so the single-line rectangle is never shorter than the text.
                    m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                    rectLeftPosition.Height = m_intHeadHeight;
                    rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                    rectLeftPosition.Y = (int)Math.Ceiling(m_douPrintTop);
                    ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                }

                #endregion

                #region {标题}

                // The title is centred inside a rectangle sized exactly to its measured text. Its
                // horizontal placement is therefore set by X, not by the alignment.
                sfmLeftFormat.Alignment = StringAlignment.Center;
                m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle_1).Width;
                rectLeftPosition.Width = (int)Math.Ceiling(m_douTitleWidth);
                m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle_1).Height;
                rectLeftPosition.Height = (int)Math.Ceiling(m_douTitleHeight);
                // Adding 0.5 before the int cast rounds the halved gap to the nearest millimetre.
                // Example: print width 140 and title width 60.3 give ceil 61, (140 − 61) / 2 =
                // 39.5, + 0.5 = 40.
                rectLeftPosition.X = (int)(((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2) + 0.5);
                rectLeftPosition.Y = (int)Math.Ceiling(m_douPrintTop);
                ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle_1, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                #endregion

                #region {图片+类别} {加载图片+类别}

                // A 17 × 17 mm frame is drawn 115 mm right of the left margin at the print top.
                // m_strLeibie is drawn 1 mm inside it. Y is not reassigned for this text, so it
                // keeps the print-top Y set for the title.
                ppeDraw.Graphics.DrawRectangle(m_penHead, (float)(m_douPrintLeft + 115), (float)m_douPrintTop, 17, 17);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strLeibie, m_fonLeibie).Width;
                rectLeftPosition.Width = (int)Math.Ceiling(m_douTitleWidth);
                m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strLeibie, m_fonLeibie).Height;
                rectLeftPosition.Height = (int)Math.Ceiling(m_douTitleHeight);
                rectLeftPosition.X = (int)(m_douPrintLeft + 116);
                ppeDraw.Graphics.DrawString(m_strLeibie, m_fonLeibie, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                #endregion

                #region {单号}

                // The No row starts the header rows, 20 mm below the print top. Every later header
                // row is placed relative to this rectangle's Y.
                strCellInformation = "No：";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth; 
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                rectLeftPosition.Y = (int)Math.Ceiling(m_douPrintTop + intTopPosition);
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                // intX marks where the label ends, so the value drawn next starts right after it
                // on the same line.
                intX = rectLeftPosition.X + intStringWidth;

                // The leading space separates the value from its label. The value rectangle keeps
                // the label's Y, so both sit on one line.
                strCellInformation = " " + m_dtHead.Rows[0]["MED_NO"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;                
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                // The underline runs from the start of the value, at the bottom of the text line
                // (Y + header height), for a fixed 30 mm. This does not depend on how long the
                // value is.
                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 30, (rectLeftPosition.Y + m_intHeadHeight));
                
                #endregion

                #region {头部-姓名-性别-年龄-费别}

                //姓名
                strCellInformation = "姓名";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                // Each header row sits one header-line height plus intIncrement (2 mm) below the
                // row before it. Example: with a 4 mm line height and No at top + 20, the name row
                // is at top + 26.
                rectLeftPosition.Y = rectLeftPosition.Y + m_intHeadHeight + intIncrement;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["PAI_NM"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                // The name underline is a fixed 25 mm. The next label starts 3 mm past its end,
                // computed from the underline start (intStringWidth) rather than from the value's
                // measured width.
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 25, (rectLeftPosition.Y + m_intHeadHeight));

                //性别
                intX = intStringWidth + 3 + 25;
                // The same pattern repeats for the rest of the row: label, value, fixed-length
                // underline, then a 3 mm gap. The sex and age fields use 15 mm underlines.
                strCellInformation = "性别";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["SEX"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 15, (rectLeftPosition.Y + m_intHeadHeight));

                //年龄
                intX = intStringWidth + 3 + 15;
                strCellInformation = "年龄";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["AGE"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 15, (rectLeftPosition.Y + m_intHeadHeight));

                //费别
                intX = intStringWidth + 3 + 15;
                strCellInformation = "费别";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["FEE_TYPE"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;              
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                // The last field on a row underlines to the right edge at the print width instead
                // of a fixed length, so the row's underlines reach the right side of the page.
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                #endregion

                #region {头部-病历号码-科别}

                //病历号码
                strCellInformation = "病历号码";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                // The second header row moves down by the same line height plus 2 mm. Its first
                // field's underline is 40 mm, and the second field's label starts 43 mm past the
                // value start.
                rectLeftPosition.Y = rectLeftPosition.Y + m_intHeadHeight + intIncrement;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["CHI_ID"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 40, (rectLeftPosition.Y + m_intHeadHeight));

                //科别
                intX = intStringWidth + 3 + 40;
                strCellInformation = "科别";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["ORD_DIV_NM"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width); 
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                #endregion

                #region {头部-地址-电话}

                //地址
                strCellInformation = "地址";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                rectLeftPosition.Y = rectLeftPosition.Y + m_intHeadHeight + intIncrement;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["ADDRESS"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                // The first field on the third row gets a 67 mm underline. The next label
                // therefore starts 70 mm after where that value begins.
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 67, (rectLeftPosition.Y + m_intHeadHeight));

                //电话
                intX = intStringWidth + 3 + 67;
                strCellInformation = "电话";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["PHONE"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;              
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                #endregion

                #region {头部-开方日期}

                //开方日期
                strCellInformation = "开方日期";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                // This row's label is indented 50 mm from the left margin instead of starting at
                // the margin like the other header rows.
                rectLeftPosition.X = (int)m_douPrintLeft + 50;
                rectLeftPosition.Y = rectLeftPosition.Y + m_intHeadHeight + intIncrement;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["CLN_DT"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                #endregion

                #region {头部-诊断}

                //诊断
                strCellInformation = "临床(初步)诊断";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                // The last header row, whose underline runs to the print width. Its Y is the base
                // from which the "Rp" line and the drug list are positioned.
                rectLeftPosition.Y = rectLeftPosition.Y + m_intHeadHeight + intIncrement;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["DIG_NM"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));


                #endregion

                #region {药品列表}

                strCellInformation = "Rp";
                // "Rp" is drawn in m_fonTitle. m_intHeadHeight is set to that font's height here,
                // and the next Y step uses that height rather than the header font's.
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonTitle).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                // This moves down by only one title-font line height with no intIncrement, so "Rp"
                // sits directly under the last header row.
                rectLeftPosition.Y = rectLeftPosition.Y + m_intHeadHeight;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonTitle, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                // Drug rows begin 10 mm below the top of the "Rp" rectangle. This replaces the
                // starting value of intBodyTopPosition.
                intBodyTopPosition = rectLeftPosition.Y + 10;

                #endregion

                #region {医生收费药剂-配药-复核-注意事项}

                // The footer is drawn before any drug rows and is anchored to m_douPrintHeight.
                // Its position is the same on every page, whatever the number of items. The 40 ×
                // 25 mm box at the left margin frames the fee lines drawn inside it.
                ppeDraw.Graphics.DrawRectangle(m_penHead, (float)m_douPrintLeft, (float)m_douPrintHeight - intFootHeight, 40, 25);
                // Footer rows are placed as offsets from F = ceil(print height) − 50. The doctor
                // row is at F, the drug-fee row at F+5 and the injection-fee row at F+12.
                rectLeftPosition.Y = (int)Math.Ceiling(m_douPrintHeight) - intFootHeight;
                strCellInformation = "医    师：";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                // The doctor label sits 80 mm right of the margin, outside the 40 mm box. The
                // underline after the name runs to the print width.
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 80;                
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                rectLeftPosition.Y = (int)Math.Ceiling(m_douPrintHeight) - intFootHeight + 5;
                strCellInformation = "药  费：";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                // The fee labels are inset 3 mm into the box. Their values get fixed 18 mm
                // underlines.
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 3;               
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;

                strCellInformation = " " + m_dtHead.Rows[0]["AMT"].ToString();
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = intX;                
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                intStringWidth = intX;
                // intStringWidth here is the start of the amount value, so this underline runs 18
                // mm from there.
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 18, (rectLeftPosition.Y + m_intHeadHeight));

                strCellInformation = "收费";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                // This label sits 55 mm from the margin, to the right of the box, on the same Y as
                // the drug-fee row.
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 55;                
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                strCellInformation = "注射费：";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 3;
                // The injection-fee row is 7 mm below the drug-fee row, at F+12. It has a label
                // and an underline but no value.
                rectLeftPosition.Y = rectLeftPosition.Y + 7;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;
                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, intStringWidth + 18, (rectLeftPosition.Y + m_intHeadHeight));

                strCellInformation = "盖章";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 55;                
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                // The Y offsets are relative, so their order matters. The dispensing line is at
                // F+9 (F+12 − 3). The reviewing line is at F+19 (+3 back to F+12, then +7).
                rectLeftPosition.Y = rectLeftPosition.Y - 3;
                strCellInformation = "配药药师：";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 80;                
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;
                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                rectLeftPosition.Y = rectLeftPosition.Y + 3;
                strCellInformation = "复核药师：";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 80;
                rectLeftPosition.Y += 7;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                intX = rectLeftPosition.X + intStringWidth;
                intStringWidth = intX;
                ppeDraw.Graphics.DrawLine(m_penHead, intStringWidth, rectLeftPosition.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), (rectLeftPosition.Y + m_intHeadHeight));

                // The notice has an embedded line break, so it is two lines.
                strCellInformation = "注意：请勿遗失，处方当日有效。\r\n超过7天用量，请注明理由";
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;
                // The height comes from MeasureString, which covers both lines, not from
                // GetHeight, which gives one line. With LineLimit, a one-line height would hide
                // the second line.
                m_intHeadHeight = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Height);
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                // The notice starts at F+29, back at the left margin.
                rectLeftPosition.Y += 10;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                // m_strFootDeputyRigth is drawn in the title font at F+34, directly below the
                // notice's start offset.
                strCellInformation = m_strFootDeputyRigth;
                intStringWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonTitle).Width);
                sfmLeftFormat.Alignment = StringAlignment.Near;
                rectLeftPosition.Width = intStringWidth;                
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                rectLeftPosition.Height = m_intHeadHeight;
                rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft);
                rectLeftPosition.Y += 5;
                ppeDraw.Graphics.DrawString(strCellInformation, m_fonTitle, m_sbrDraw, rectLeftPosition, sfmLeftFormat);

                #endregion

                #region {逐条记录}

                // dblRowOffset holds the total measured height of the drug rows already drawn on
                // this page, so a tall item pushes the ones after it down.
                dblRowOffset = 0;
                // Rows are read from m_dtBody at m_intCompleteRecord, not at i. That makes the
                // page continue where the previous PrintPage call stopped, while i only numbers
                // the items on this page.
                for (int i = 0; i < m_intCurrentPageRecord; i++)
                {
                    rectLeftPosition.X = (int)Math.Ceiling(m_douPrintLeft) + 4;
                    // The Y of item i is body top + heights of earlier items + i × 1 mm. Example:
                    // body top 90 with two earlier 4.2 mm items puts the third at ceil(90 + 8.4 +
                    // 2) = 101.
                    rectLeftPosition.Y = (int)Math.Ceiling(intBodyTopPosition + dblRowOffset + i * intBodyRowSpace);
                    strCellInformation = (i + 1).ToString() + ".";
                    // The item number ("1.", "2.", …) restarts at 1 on every page. It sits 4 mm
                    // inside the margin in an 8 mm-wide rectangle.
                    rectLeftPosition.Width = 8;
                    rectLeftPosition.Height = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                    sfmLeftFormat.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                    // Drug text starts 4 mm right of the number's X, which is 8 mm from the
                    // margin.
                    rectLeftPosition.X = rectLeftPosition.X + 4;
                    strCellInformation = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                    // The text rectangle is as wide as the print width and as tall as the
                    // unconstrained measured height of the text.
                    rectLeftPosition.Width = (int)m_douPrintWidth;
                    rectLeftPosition.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Height);
                    sfmLeftFormat.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(strCellInformation, m_fonHead, m_sbrDraw, rectLeftPosition, sfmLeftFormat);
                    // The offset grows by the item's measured height. The next item starts below
                    // it, plus the fixed 1 mm row space.
                    dblRowOffset += ppeDraw.Graphics.MeasureString(strCellInformation, m_fonHead).Height;

                    // The shared index moves forward right after a row is drawn, so the next call
                    // starts at the first undrawn row.
                    m_intCompleteRecord += 1;

                    // After the final row, printing stops and the index goes back to 0. A later
                    // print job then starts from the first row again.
                    if (m_intCompleteRecord >= m_intDataRowCount)
                    {
                        ppeDraw.HasMorePages = false;
                        m_intCompleteRecord = 0;
                        return;
                    }
                }

                #endregion

                // When the item loop runs out without reaching the last row, this page is counted
                // as done.
                m_intCurrentPage = m_intCurrentPage + 1;

                // Once the local counter reaches the computed page count, HasMorePages is cleared
                // without returning. The while condition then decides whether the loop body runs
                // again.
                if (m_intCurrentPage >= m_intPrintPage)
                {
                    ppeDraw.HasMorePages = false;
                }
                else
                {
                    // Returning with HasMorePages set makes the PrintDocument raise PrintPage
                    // again. That next call recomputes the page count from the updated
                    // m_intCompleteRecord.
                    ppeDraw.HasMorePages = true;
                    return;
                }
            }
        }

        #endregion

    }
}
