/*
 * Draws a prescription form for a PrintPage event, with all measurements in millimeters. Each page
 * has a header of patient fields taken from the first row of m_dtHead, an "Rp" mark, a footer with
 * doctor, fee and pharmacist lines, and a numbered list of drug lines from m_dtBody. Paging
 * depends on static fields shared across calls. m_intCompleteRecord is the index of the next body
 * row to print and survives between events, so each call recomputes the remaining page count from
 * it. The handler sets HasMorePages true to ask for another page. Once every row is drawn it sets
 * HasMorePages false and resets m_intCompleteRecord to 0.
 */
using System;
using System.Data;
using System.Drawing.Printing;
using System.Drawing;

namespace Omd_Class
{
    public partial class PrintCF
    {
        /// <summary>
        /// The signature fits PrintPageEventHandler, so the print system calls it once per page and
        /// reads HasMorePages afterwards to decide whether to call again. Data tables, fonts,
        /// brush, pen and margins come from static fields that must be set before printing starts.
        /// m_dtHead needs at least one row, or every Rows[0] below throws.
        /// </summary>
        private static void DrawPrescriptionPage(object sender, PrintPageEventArgs ppeDraw)
        {
            
            // Remaining rows are the total minus the rows already printed by earlier calls. The
            // page count is the ceiling of remaining over rows per page. For example, 25 remaining
            // with m_intRecordNumber 10 gives 25/10+1 = 3 pages, while 20 remaining gives exactly
            // 2. An m_intRecordNumber of 0 throws DivideByZeroException at the modulo.
            m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
            if (m_intLavePage > 0)
            {
                if ((m_intLavePage % m_intRecordNumber) == 0)
                {
                    m_intPrintPage = m_intLavePage / m_intRecordNumber;

                }
                else
                {
                    m_intPrintPage = (m_intLavePage / m_intRecordNumber) + 1;

                }
            }
            else
            {
                // With no rows left the page count is zero, yet the while loop below still runs
                // once, because it tests with <=.
                m_intPrintPage = 0;
            }

            // The page index restarts at 0 on every call. Pages are counted only within this call,
            // and progress across calls is carried solely by m_intCompleteRecord.
            m_intCurrentPage = 0;

            // Rows for this page are derived from the total m_intDataRowCount at page index 0.
            // When the total is at least one page, the page gets m_intRecordNumber rows. Otherwise
            // it gets the total modulo the page size, which is the total itself: 7 rows at 10 per
            // page gives 7. A total of 0 gives 0, so only the header and footer are drawn.
            if (!((m_intDataRowCount - (m_intCurrentPage * m_intRecordNumber)) < m_intRecordNumber))
            {
                m_intCurrentPageRecord = m_intRecordNumber;
            }
            else
            {
                m_intCurrentPageRecord = (m_intDataRowCount - (m_intCurrentPage * m_intRecordNumber)) % m_intRecordNumber;

            }

                      
            // One StringFormat is reused for every string. LineAlignment Center centers text
            // vertically in its box, and LineLimit lays out only whole lines that fit, so text
            // taller than its box loses its last lines instead of showing a cut line.
            StringFormat sfFmtDraw = new StringFormat();
            sfFmtDraw.LineAlignment = StringAlignment.Center;
            sfFmtDraw.FormatFlags = StringFormatFlags.LineLimit;
            // rect is a single shared layout box. Each block below overwrites only some of its
            // fields, so values left by the previous block, mainly Y, decide where the next text
            // lands.
            Rectangle rect = new Rectangle();
            

            // The using disposes the StringFormat both when the loop ends and when a return inside
            // it leaves the method.
            using (sfFmtDraw)
            while (m_intCurrentPage <= m_intPrintPage)
            {
               
                // varTop is the drop from the top margin to the "No" row. varForeY is replaced
                // later by the position measured under "Rp". varDonw is how far the footer sits
                // above m_douPrintHeight. headHSpace is added between header rows, and headVSpace
                // between drug lines.
                int varTop = 20;//No地方开始
                int varForeY = 65;//Rp开始
                int varDonw = 50;//footer
                int headHSpace = 2;//标题横向间隔
                int headVSpace = 1;//标题纵向间隔

                // From here on, widths, GetHeight and MeasureString results are in millimeters, so
                // fixed offsets such as 115, 17 or 30 are page distances in millimeters.
                ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;//设置打印单元
                
               
                String ss = "";
                int strw = 0;
                int posXStart = 0;
                
                

                // When gGreen is set, a channel label is printed at the top-left margin. The code
                // looks up FLG in reg_cht_pat by the patient's CHI_ID, doubling single quotes
                // inside the literal.
                if (gGreen)
                {
                    String flg = "";
                    String chid = m_dtHead.Rows[0]["CHI_ID"].ToString();
                    String SQL = "select FLG from reg_cht_pat where cht_id='" + chid.Replace("'", "''") + "'";

                    DataTable dt = Share.dbAccess.ExecuteDataTable(CommandType.Text, SQL);

                    // An empty result table makes Rows[0] throw here. FLG "Y" picks the first
                    // label, and any other value, including an empty one, picks the second.
                    flg = dt.Rows[0]["FLG"].ToString();

                     if (flg == "Y")
                     {
                         ss = "台侨商处方";
                     }else{
                     ss = "绿色通道";
                     }

                    // The label box is exactly as wide as the measured text and one font line
                    // high. It sits at the rounded-up left and top margins, on the same line as
                    // the centered title.
                    strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                    sfFmtDraw.Alignment = StringAlignment.Near;
                    rect.Width = strw;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    rect.Y = (int)Math.Ceiling(m_douPrintTop);



                    ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                }
                // The title is centered on m_douWidth rather than on m_douPrintWidth. For example,
                // m_douWidth 148 and a measured width of 39.2, ceiled to 40, give X = (148-40)/2 =
                // 54. Center alignment inside a box of exactly that width adds no shift.
                sfFmtDraw.Alignment = StringAlignment.Center;
                m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle_1).Width;
                rect.Width= (int)Math.Ceiling(m_douTitleWidth);
                m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle_1).Height;

                rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                rect.X = (int)((m_douWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2);
                rect.Y = (int)Math.Ceiling(m_douPrintTop);

                ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle_1, m_sbrDraw, rect, sfFmtDraw);

                // A 17 by 17 square is drawn 115 to the right of the left margin, at the top
                // margin. m_strLeibie is then placed 1 unit inside its left edge.
                ppeDraw.Graphics.DrawRectangle(m_penHead, (float)(m_douPrintLeft + 115), (float)m_douPrintTop, 17, 17);

                sfFmtDraw.Alignment = StringAlignment.Near;
                m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strLeibie, m_fonLeibie).Width;
                rect.Width= (int)Math.Ceiling(m_douTitleWidth);
                m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strLeibie, m_fonLeibie).Height;
                rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                // rect.Y is not set here, so m_strLeibie keeps the title's Y, the rounded-up top
                // margin.
                rect.X = (int)(m_douPrintLeft + 116);

                ppeDraw.Graphics.DrawString(m_strLeibie, m_fonLeibie, m_sbrDraw, rect, sfFmtDraw);



                // Every header field below follows one pattern. The label is measured and drawn,
                // and posXStart moves to its right edge. The value is then drawn there with a
                // leading space, and a fixed-length underline runs from posXStart along the bottom
                // of the line. This first row sits varTop below the rounded-up top margin.
                ss = "No：";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = (int)Math.Ceiling(m_douPrintTop) + varTop;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                ss =" "+( m_dtHead.Rows[0]["MED_NO"]).ToString();
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                // The underline is 30 long whatever the width of the medical number.
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 30, rect.Y + m_intHeadHeight);

                ss = "姓名";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                // Each new header row moves Y down by one line height plus headHSpace. For
                // example, Y 30 with a line height of 5 becomes 37.
                rect.Y = rect.Y + m_intHeadHeight + headHSpace;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["PAI_NM"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                // The name underline is a fixed 25 long, drawn on the same Y as the name text.
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 25, rect.Y + m_intHeadHeight);


                // The next label starts 3 past the end of the fixed 25-long underline, not past
                // the value's measured width. A value wider than 25 therefore runs into the
                // following label.
                posXStart = posXStart + 3 + 25;
                ss = "性别";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["SEX"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 15, rect.Y + m_intHeadHeight);

                // Sex and age both reserve 15 for the value and a 3 gap before the next label.
                posXStart = posXStart + 3 + 15;
                ss = "年龄";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["AGE"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 15, rect.Y + m_intHeadHeight);

                posXStart = posXStart + 3 + 15;
                ss = "费别";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["FEE_TYPE"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                // The last field on a row is underlined up to m_douPrintWidth, used as an absolute
                // X, instead of by a fixed length.
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                //住院号省略

                ss = "病历号码";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = rect.Y + m_intHeadHeight + headHSpace;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                // This is the same CHI_ID column used above for the FLG lookup.
                ss =" "+ ( m_dtHead.Rows[0]["CHI_ID"]).ToString();
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 40, rect.Y + m_intHeadHeight);

                // The record number reserves 40 plus a 3 gap before the department label.
                posXStart = posXStart + 3 + 40;
                ss = "科别";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["ORD_DIV_NM"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                ss = "地址";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = rect.Y + m_intHeadHeight + headHSpace;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["ADDRESS"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 67, rect.Y + m_intHeadHeight);

                // The address reserves 67 plus a 3 gap before the phone label.
                posXStart = posXStart + 3 + 67;
                ss = "电话";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["PHONE"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                ss = "开方日期";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                // Only the date row is indented, starting 50 right of the truncated left margin
                // instead of at the margin itself.
                rect.X = (int)m_douPrintLeft + 50;
                rect.Y = rect.Y + m_intHeadHeight + headHSpace;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["CLN_DT"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                ss = "临床(初步)诊断";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = rect.Y + m_intHeadHeight + headHSpace;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;

                // The diagnosis is a single line. Text wider than the remaining space wraps inside
                // a one-line box, so LineLimit keeps only its first line.
                ss = " " + m_dtHead.Rows[0]["DIG_NM"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                // "Rp" is drawn in m_fonTitle, so this step adds the title font's line height and
                // no headHSpace. m_intHeadHeight holds that title height until the footer measures
                // again.
                ss = "Rp";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonTitle).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = rect.Y + m_intHeadHeight;
                ppeDraw.Graphics.DrawString(ss, m_fonTitle, m_sbrDraw, rect, sfFmtDraw);

                

                // The drug list begins 10 below the top of the "Rp" line. This overwrites the
                // initial 65, so the list follows however tall the header came out.
                varForeY = rect.Y + 10;//当天处方记录开始打印的地方


                // A 40 by 25 box is drawn at the left margin, 50 above m_douPrintHeight, framing
                // the fee lines below it.
                ppeDraw.Graphics.DrawRectangle(m_penHead, (float)m_douPrintLeft, (float)m_douPrintHeight - varDonw, 40, 25);



                //医师
                rect.Y = (int)m_douPrintHeight - varDonw;
                // Footer positions are measured up from m_douPrintHeight, so they do not move with
                // the header. The doctor row truncates the height here, while the fee rows round
                // it up.
                ss = "医    师：";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 80;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["ORD_DOC_NM"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                // The doctor underline runs from the end of the name out to m_douPrintWidth.
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                //合计费用
                rect.Y = (int)Math.Ceiling(m_douPrintHeight) - varDonw + 5;
                // Take F = ceil(m_douPrintHeight) - 45. The rows then fall at these heights: drug
                // fee F, injection fee F+7, dispensing pharmacist F+4, reviewer F+14, notice F+24
                // and footer text F+29.
                ss = "药  费：";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 3;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                ss = " " + m_dtHead.Rows[0]["AMT"];
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = posXStart;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                // The drug fee underline is 18 long from the start of the AMT value.
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 18, rect.Y + m_intHeadHeight);

                ss = "收费";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                // This label shares the drug fee's Y but is pinned 55 from the left margin instead
                // of following the value.
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 55;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                ss = "注射费：";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 3;
                rect.Y = rect.Y + 7;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);

                posXStart = rect.X + strw;
                // The injection fee gets only a blank 18-long underline and no value from the
                // data.
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, posXStart + 18, rect.Y + m_intHeadHeight);
                ss = "盖章";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 55;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;

                // Moving up 3 puts the dispensing pharmacist row at F+4, in the right-hand column
                // at left+80, between the two fee rows.
                rect.Y = rect.Y - 3;

                ss = "配药药师：";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 80;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                // Undoing the -3 and then adding 7 puts the reviewer row at F+14.
                rect.Y = rect.Y + 3;
                ss = "复核药师：";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft) + 80;
                rect.Y = rect.Y + 7;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                posXStart = rect.X + strw;
                ppeDraw.Graphics.DrawLine(m_penHead, posXStart, rect.Y + m_intHeadHeight, (int)Math.Ceiling(m_douPrintWidth), rect.Y + m_intHeadHeight);

                // The notice starts at the left margin 10 below the reviewer row, on one line
                // measured to its full width.
                ss = "注意：请勿遗失，处方当日有效。因特殊情况，请注明理由。";
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = rect.Y + 10;
                ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);


                // m_strFootDeputyRigth goes last, 5 below the notice, in the title font.
                ss = m_strFootDeputyRigth;
                strw = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonTitle).Width);
                sfFmtDraw.Alignment = StringAlignment.Near;
                rect.Width = strw;
                m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                rect.Height = m_intHeadHeight;
                rect.X = (int)Math.Ceiling(m_douPrintLeft);
                rect.Y = rect.Y + 5;
                ppeDraw.Graphics.DrawString(ss, m_fonTitle, m_sbrDraw, rect, sfFmtDraw);
                //内文

             
                int intI = 0;
                double offsetY = 0;
                while (intI < m_intCurrentPageRecord)
                {
                    rect.X = (int)Math.Ceiling(m_douPrintLeft) + 4;
                    rect.Y = (int)Math.Ceiling(varForeY + offsetY + (intI * headVSpace));
                    // Numbering restarts at 1 on each page because it comes from intI, not from
                    // m_intCompleteRecord.
                    ss = (intI + 1).ToString() + ".";
                    rect.Width = 8;
                    rect.Height = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));


                    sfFmtDraw.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                    // The drug text starts 4 right of the number, inside the number's 8-wide box.
                    // Its own box is m_douPrintWidth wide starting from that X.
                    rect.X = rect.X + 4;

                    // m_intCompleteRecord indexes m_dtBody across every page and call, so this row
                    // follows the last one printed anywhere.
                    ss = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                    

                    

                    rect.Width = (int)m_douPrintWidth;
                    // The height is measured without a width limit. Embedded line breaks get room,
                    // but text that wraps inside the box loses its extra lines to LineLimit.
                    // offsetY grows by the same measured height.
                    rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(ss, m_fonHead).Height);

                    sfFmtDraw.Alignment = StringAlignment.Near;
                    ppeDraw.Graphics.DrawString(ss, m_fonHead, m_sbrDraw, rect, sfFmtDraw);
                    offsetY += ppeDraw.Graphics.MeasureString(ss, m_fonHead).Height;

                    intI++;
                    m_intCompleteRecord++;

                    // After the last row, no more pages are requested and the counter returns to
                    // 0, so the next print job starts at the first row. The return also ends the
                    // page loop and disposes the StringFormat.
                    if (m_intCompleteRecord >= m_intDataRowCount)
                    {
                        //打印结束
                        ppeDraw.HasMorePages = false;
                        m_intCompleteRecord = 0;
                        return;
                    }



                }

                // Reaching here means a full page was drawn while rows remain.
                m_intCurrentPage++;

                // When the index reaches the page count, HasMorePages is set false and the while
                // condition is tested again. Otherwise the code sets HasMorePages true and
                // returns, so the print system calls this handler again on a fresh page, where the
                // counts are recomputed from m_intCompleteRecord.
                if (m_intCurrentPage >= m_intPrintPage)
                {
                    ppeDraw.HasMorePages = false;//不用翻页
                }
                else
                {
                    ppeDraw.HasMorePages = true;//要求翻页
                    return;
                }

            }
            
        }
    }
}
