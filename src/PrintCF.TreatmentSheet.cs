/*
 * Draws a treatment sheet one page at a time for a PrintDocument's PrintPage event, picking one of
 * three layouts from Is_Xy_Obvetix and then Zld_IsNoAmtRtlprc. Each layout draws a patient header
 * from the first row of m_dtHead, one line per m_dtBody row, and a footer with totals, notices and
 * the print time. All three share the same pagination: the static field m_intCompleteRecord
 * carries the next body row from one call to the next, and HasMorePages tells the print system
 * whether to call again. Once the last row is drawn the counter returns to 0, so the next job
 * starts at the first row. Positions are in millimetres, and page geometry, fonts, pen and brush
 * come from class fields such as m_douPrintLeft, m_douPrintTop, m_douPrintWidth and
 * m_douPrintHeight.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Omd_Class {
    public partial class PrintCF {

        /*
         * 门诊-治疗单打印事件
         */
        private static void PrintDraw_Zl(object sender, PrintPageEventArgs ppeDraw) {
            // Is_Xy_Obvetix equal to "Y" selects a layout with a 9-point body font, plain labelled
            // header fields including weight, and price and amount columns. Otherwise
            // Zld_IsNoAmtRtlprc equal to "Y" selects an underlined header with no price or amount
            // columns, and any other value selects the same underlined header with price and
            // amount. Both tests are ordinal and case-sensitive, so "y" or null counts as not set.
            if (Is_Xy_Obvetix == "Y") {
                // The font held in m_fonBody_Zl is disposed and replaced on every page, so
                // whatever font was there before is discarded and this layout draws body text in
                // 宋体 at 9 points; the other two branches use 10 points. Because the old object is
                // disposed here, no other code may keep using that earlier Font instance after the
                // first page is drawn.
                m_fonBody_Zl.Dispose();
                m_fonBody_Zl = new Font("宋体", 9F, FontStyle.Regular);
                // Rows still to print are the total minus the rows drawn by earlier calls;
                // m_intCompleteRecord is the index of the next m_dtBody row. With 25 rows and 10
                // already printed, 15 remain.
                m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
                if (m_intLavePage > 0) {
                    // Ceiling division of the remaining rows by the page size m_intRecordNumber
                    // gives the pages still needed: 15 rows at 10 per page is 15 / 10 = 1 with
                    // remainder 5, so 2 pages, while 20 rows divide evenly into 2.
                    // m_intRecordNumber must be nonzero, or the modulo throws
                    // DivideByZeroException.
                    if (m_intLavePage % m_intRecordNumber == 0) {
                        m_intPrintPage = m_intLavePage / m_intRecordNumber;
                    }
                    else {
                        m_intPrintPage = (m_intLavePage / m_intRecordNumber) + 1;
                    }
                }
                else {
                    // With nothing left the page count is 0. The drawing loop below still runs
                    // once because its test is "greater than", so a header and footer are drawn
                    // even when there are no body rows.
                    m_intPrintPage = 0;
                }
                // Pages are counted from 0 inside each call, so m_intCurrentPage and
                // m_intPrintPage describe only what remains from this call onward, not the whole
                // job.
                m_intCurrentPage = 0;


                // Because m_intCurrentPage was just set to 0, this compares the total row count,
                // not the remaining rows, with the page size: 25 rows at 10 per page gives 10 on
                // every call, and 3 rows gives 3 % 10 = 3. With 0 rows it gives 0 and no body line
                // is drawn. On the last page the bound can exceed the rows left (10 against 5 with
                // 25 rows); the end-of-data return inside the row loop stops it there.
                if (!((m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) < m_intRecordNumber)) {
                    m_intCurrentPageRecord = m_intRecordNumber;
                }
                else {
                    m_intCurrentPageRecord = (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) % m_intRecordNumber;
                }
                // One StringFormat serves every string on the page. Vertical centring in each box
                // stays fixed, while Alignment is set again before each draw because it switches
                // between Near, Center and Far. LineLimit makes GDI+ lay out only lines that fit
                // whole in the box, so text taller than its box loses lines rather than being cut
                // mid-line.
                StringFormat sfmt = new StringFormat();
                sfmt.LineAlignment = StringAlignment.Center;
                sfmt.FormatFlags = StringFormatFlags.LineLimit;
                // A single Rectangle is reused for every item. Some items set only X and keep the
                // Y left by the item before, which is how fields on the same header line share a
                // row.
                Rectangle rect = new Rectangle();

                // The using wraps the whole loop, so the StringFormat is disposed however the loop
                // is left, including by the early return after the last row.
                using (sfmt)
                while (!(m_intCurrentPage > m_intPrintPage)) {

                    //记录GroupHeader的Left中间偏离数
                    int intDeparture = 10;
                    int intYBody = 35;
                    int intPrintRow = 20;
                    int intRowGap = 2;
                    int intRowMargin = 0;
                    // Switching the page unit to millimetres makes every number below, including
                    // MeasureString and GetHeight results, a millimetre value. Since Rectangle
                    // holds ints, positions and sizes end up in whole millimetres, mostly rounded
                    // up through Math.Ceiling.
                    ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;
                    string strRowData = "";
                    int intRowWidth = 0;
                    int intRowX = 0;

                    // When gGreen is set, a banner is drawn at the top-left corner in the head
                    // font, on the same top line as the centred title that follows.
                    if (gGreen) {
                        #region  当为绿色通道时
                        strRowData = "绿色通道";
                        //整体内容区域
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonHead).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintTop);
                        ppeDraw.Graphics.DrawString(strRowData, m_fonHead, m_sbrDraw, rect, sfmt);
                        #endregion
                    }

                    sfmt.Alignment = StringAlignment.Center;
                    // The title's measured width and height are kept in m_douTitleWidth and
                    // m_douTitleHeight, which are overwritten a few lines later with the MED_NO
                    // measure, so they hold the title size only until then.
                    m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Width;
                    rect.Width = (int)Math.Ceiling(m_douTitleWidth);
                    m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Height;
                    rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                    // The title box is exactly as wide as the rounded-up title width and is placed
                    // so the text sits in the middle of m_douPrintWidth; subtracting 0.5 before
                    // the truncating int cast lands it on a whole-millimetre X at or just left of
                    // the centred position.
                    rect.X = (int)(((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2) - 0.5);
                    rect.Y = (int)Math.Ceiling(m_douPrintTop);
                    ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle, m_sbrDraw, rect, sfmt);

                    /*------------------------------------------*/
                    strRowData = m_dtHead.Rows[0]["MED_NO"].ToString();
                    // MED_NO goes on the title line: rect.Y is not reset, so it keeps the
                    // top-margin Y set for the title, with X 150 to the right of the left margin.
                    // This X is truncated rather than rounded up, so with a fractional
                    // m_douPrintLeft it sits one millimetre left of a Math.Ceiling-based position.
                    sfmt.Alignment = StringAlignment.Near;
                    m_douTitleWidth = ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width;
                    rect.Width = (int)Math.Ceiling(m_douTitleWidth);
                    m_douTitleHeight = ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Height;
                    rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                    rect.X = (int)(m_douPrintLeft+150);
                    ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                    /*------------------------------------------*/
                    //OEI_FLG 门诊类型
                    strRowData = m_dtHead.Rows[0]["OEI_FLG"].ToString();
                    // OEI_FLG also stays on the title line, 160 past the left margin in the head
                    // font. m_intHeadHeight is refreshed from the font of each item before it sets
                    // that item's box height, so its value always belongs to the last item drawn.
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonHead).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft)+160;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonHead, m_sbrDraw, rect, sfmt);


                    /*------------------------------------------*/
                    //PAI_NM 姓名
                    strRowData = "姓名： " + m_dtHead.Rows[0]["PAI_NM"].ToString();
                    // The first patient line starts 10 below the top margin. Each value has its
                    // label joined in front, and a DBNull cell prints as an empty string through
                    // ToString, leaving only the label.
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    rect.Y = (int)Math.Ceiling(m_douPrintTop) + intDeparture;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                    //SEX 性别
                    intRowX = rect.X + 28;
                    // Fields on a line are placed by fixed steps from the X of the field before,
                    // not by measured widths: name, sex, age, fee type, weight and record number
                    // start 0, 28, 50, 79, 108 and 128 past the left margin. A longer value gets
                    // no extra room and can run into its neighbour.
                    strRowData = "性别： " + m_dtHead.Rows[0]["SEX"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    //AGE 年龄
                    intRowX = rect.X + 22;
                    strRowData = "年龄： " + m_dtHead.Rows[0]["AGE"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    //FEE_TYPE 费别
                    intRowX = rect.X + 29;
                    strRowData = "费别： " + m_dtHead.Rows[0]["FEE_TYPE"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    //WEIGHT 体重
                    intRowX = rect.X + 29;
                    strRowData = "体重： " + m_dtHead.Rows[0]["WEIGHT"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    //CHI_ID 病历号
                    intRowX = rect.X + 20;
                    // The text begins with the unit for the weight printed just before it, then
                    // the record-number label, so the weight box and this one read as one phrase
                    // across the two boxes.
                    strRowData = "公斤   门诊(住院)病历号： " + m_dtHead.Rows[0]["CHI_ID"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                    //ORD_DIV_NM 科别
                    strRowData = "科别： " + m_dtHead.Rows[0]["ORD_DIV_NM"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    // Second header line: Y moves down by the body-font height just stored in
                    // m_intHeadHeight plus the 2-mm gap. With a top margin of 5 and a font height
                    // rounding to 4, the first line sits at 15 and this one at 21.
                    rect.Y = rect.Y + m_intHeadHeight + intRowGap;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                    //PHONE 电话
                    intRowX = rect.X + 28;
                    // Second-line fields start 0, 28, 79 and 128 past the left margin for
                    // department, phone, prescription date and address, the same columns as name,
                    // sex, fee type and record number on the first line.
                    strRowData = "电话： " + m_dtHead.Rows[0]["PHONE"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    //CLN_DT 开方日期
                    intRowX = rect.X + 51;
                    strRowData = "开方日期： " + m_dtHead.Rows[0]["CLN_DT"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    //ADDRESS 地址
                    intRowX = rect.X + 49;
                    strRowData = "地址： " + m_dtHead.Rows[0]["ADDRESS"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = intRowX;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);


                    /*-------------------------------------*/
                    strRowData = "序号          药品名称\\规格\\厂家          数量 单价  金额  用量及用法                    备注";
                    // The column captions are one string whose runs of spaces stand in for column
                    // positions, so the gaps only match the body offsets in this font and size;
                    // changing the font or a body offset means re-spacing this string.
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    // The captions go 5 below the second header line (26 in the example above),
                    // their rule 5 further down across the full print width (31), and body rows
                    // start 7 below the caption's Y (33).
                    rect.Y = rect.Y + 5;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y + 5, (int)Math.Ceiling(m_douPrintWidth), rect.Y+ 5);

                    //PageHeader的高度
                    intYBody = rect.Y + 7;
                    /*-------------------------------------*/
                    //PageFooter部分
                    strRowData = "*" + m_dtHead.Rows[0]["CHI_ID"].ToString() + "*";
                    // Footer items are positioned from the bottom edge m_douPrintHeight, not from
                    // where the body ended. With a height of 140 the asterisk-bracketed CHI_ID
                    // lands at 105, the rule at 120, the totals line at 122 and the print time at
                    // 126.
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow-15;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBarcode, m_sbrDraw, rect, sfmt);

                    
                    
                    // The rule sits intPrintRow (20) above the bottom edge and spans from the left
                    // margin to m_douPrintWidth; the totals line is drawn 2 below it.
                    ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), (int)Math.Ceiling(m_douPrintHeight) - intPrintRow,  (int)Math.Ceiling(m_douPrintWidth), (int)Math.Ceiling(m_douPrintHeight) - intPrintRow);


                    // The totals line reads AMT, ORD_DOC_NM, RECEIVABLES and PISHI from the head
                    // row. The runs of spaces after the two pharmacist labels leave blank room for
                    // handwriting, and the box is sized to the measured text, so the line is drawn
                    // as one piece.
                    strRowData = "药费： " + m_dtHead.Rows[0]["AMT"].ToString() + "      医师： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "      配方药师：            复核药师：            收款： " + m_dtHead.Rows[0]["RECEIVABLES"].ToString() + "      皮试： " + m_dtHead.Rows[0]["PISHI"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow + 2;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                    /*-------------------------------------*/
                    //Group Footer部分
                    strRowData = "打印时间：" + (Share.Global.GetSysdate()).ToString("HH:mm:ss");

                    // The print time comes from Share.Global.GetSysdate and shows only hours,
                    // minutes and seconds on a 24-hour clock. Its Y is 4 below the totals line,
                    // and the next two items reuse that Y.
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft);
                    rect.Y = rect.Y + 4;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                    // m_strFootDeputyRigth sits 90 past the left margin on the print-time line,
                    // measured and drawn in the title font.
                    strRowData = m_strFootDeputyRigth;
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                    sfmt.Alignment = StringAlignment.Near;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft)+90;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                    // JMSY sits 160 past the left margin. Since the box is exactly the rounded-up
                    // text width, Far alignment shifts the text right by less than a millimetre at
                    // most.
                    strRowData = m_dtHead.Rows[0]["JMSY"].ToString();
                    intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                    sfmt.Alignment = StringAlignment.Far;
                    rect.Width = intRowWidth;
                    m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                    rect.Height = m_intHeadHeight;
                    rect.X = (int)Math.Ceiling(m_douPrintLeft)+160;
                    ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                    /*-------------------------------------*/
                    //Body部分
                    for (int intRow = 0, loopTo = m_intCurrentPageRecord; intRow < loopTo; intRow++) {
                        //对集合进行繁衍
                        rect.Y = intYBody + intRowMargin;
                        // Each row's top is the body start plus the heights of the rows above it
                        // on this page; intRowMargin is reset on every pass of the outer loop, so
                        // each new page begins again at intYBody.
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);

                        //YAOPIN
                        strRowData = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                        // The drug text gets a fixed 66-mm box, but its height is measured without
                        // a width limit, so it only allows for line breaks already in the string.
                        // Text wider than 66 mm wraps to a line the box cannot hold, and LineLimit
                        // then leaves the wrapped part undrawn.
                        rect.Width = 66;
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                        sfmt.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                        // Only the drug text's height advances the row position, so the other
                        // columns must fit in that height. Rows measuring 4.2, 4.2 and 8.4 mm
                        // round up to 5, 5 and 9, putting rows at intYBody, +5 and +10, and a
                        // fourth at +19.
                        intRowMargin = intRowMargin + (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);

                        //DLVY_QTY
                        rect.X = rect.X + 64;
                        // Quantity, unit price and amount are right-aligned in 10-mm boxes whose
                        // left edges sit 64, 72 and 82 past the left margin, so the numbers end at
                        // 74, 82 and 92.
                        strRowData =( m_dtBody.Rows[m_intCompleteRecord]["DLVY_QTY"].ToString());
                        rect.Width = 10;
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                        sfmt.Alignment = StringAlignment.Far;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                        //单价
                        rect.X = rect.X + 8;
                        // RTL_PRC is printed through the cell's ToString, so its decimals and
                        // formatting follow the stored value and column type, not any format
                        // string here.
                        strRowData = (m_dtBody.Rows[m_intCompleteRecord]["RTL_PRC"].ToString());
                        rect.Width = 10;
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                        sfmt.Alignment = StringAlignment.Far;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                        //金额
                        rect.X = rect.X + 10;
                        strRowData = (m_dtBody.Rows[m_intCompleteRecord]["JINE"].ToString());
                        rect.Width = 10;
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                        sfmt.Alignment = StringAlignment.Far;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                        //PS_USE
                        rect.X = rect.X + 8;
                        // Usage starts 90 past the left margin in a box sized to its own text, so
                        // a long usage string is not wrapped and can reach into the skin-test
                        // column at 145.
                        strRowData = m_dtBody.Rows[m_intCompleteRecord]["PS_USE"].ToString();
                        rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                        sfmt.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        
                        // SKIN_TEST is measured and drawn in m_fonBody_St, so its box fits that
                        // font rather than the body font; it starts at a fixed 145 past the left
                        // margin.
                        rect.X = rect.X + 55;
                        strRowData = m_dtBody.Rows[m_intCompleteRecord]["SKIN_TEST"].ToString();
                        rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_St).Width);
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_St).Height);
                        sfmt.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_St, m_sbrDraw, rect, sfmt);

                        // Remarks begin at the right edge of the skin-test box, so their X moves
                        // with the rounded-up width of the skin-test text.
                        rect.X = rect.X + rect.Width;
                        strRowData = m_dtBody.Rows[m_intCompleteRecord]["REMARKS"].ToString();
                        rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                        sfmt.Alignment = StringAlignment.Near;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        // The row counter lives in a static field between PrintPage calls, so the
                        // next page resumes at the next m_dtBody row. m_intDataRowCount must not
                        // exceed the rows in m_dtBody, or the indexer throws when a missing row is
                        // read.
                        m_intCompleteRecord = m_intCompleteRecord + 1;
                        // After the last row the job ends here: HasMorePages is cleared, the
                        // counter goes back to 0 for the next print, and the return skips the
                        // page-count update below. With 25 rows at 10 per page this happens on the
                        // third call, after rows 20 to 24.
                        if (!(m_intCompleteRecord < m_intDataRowCount)) {
                            ppeDraw.HasMorePages = false;
                            m_intCompleteRecord = 0;
                            return;
                        }
                    }
                    // After a full page of rows the page counter moves on. With pages still left
                    // (1 < 2 on the second call of the 25-row example) HasMorePages is set and the
                    // break ends this call, and the print system raises PrintPage again. With 0
                    // rows, 1 is not below 0, so HasMorePages is false and the loop test ends the
                    // loop.
                    m_intCurrentPage = m_intCurrentPage + 1;
                    if (!(m_intCurrentPage < m_intPrintPage)) {
                        ppeDraw.HasMorePages = false;
                    }
                    else {
                        ppeDraw.HasMorePages = true;
                        break;
                    }
                }

                //--------------------------------------------------
              
            } else {
                #region 药品无金额打印
                // Chosen when Zld_IsNoAmtRtlprc is "Y": pagination, title, MED_NO and OEI_FLG work
                // as in the branch above, but the patient header has underlined fields, the footer
                // adds notices, and the body leaves the price and amount positions empty.
                if (Zld_IsNoAmtRtlprc == "Y")
                {
                    m_fonBody_Zl.Dispose();
                    // Body text in this layout is 10 points, one larger than the first layout, and
                    // the body column offsets below are wider than there.
                    m_fonBody_Zl = new Font("宋体", 10F, FontStyle.Regular);
                    // Same remaining-row count and ceiling page count as the first layout, with
                    // the same requirement that m_intRecordNumber is nonzero.
                    m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
                    if (m_intLavePage > 0)
                    {
                        if (m_intLavePage % m_intRecordNumber == 0)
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
                        m_intPrintPage = 0;
                    }
                    m_intCurrentPage = 0;


                    if (!((m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) < m_intRecordNumber))
                    {
                        m_intCurrentPageRecord = m_intRecordNumber;
                    }
                    else
                    {
                        m_intCurrentPageRecord = (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) % m_intRecordNumber;
                    }
                    StringFormat sfmt = new StringFormat();
                    sfmt.LineAlignment = StringAlignment.Center;
                    sfmt.FormatFlags = StringFormatFlags.LineLimit;
                    Rectangle rect = new Rectangle();

                    // The StringFormat is again disposed when the loop is left by break, by the
                    // loop test, or by the return after the last row.
                    using (sfmt)
                    while (!(m_intCurrentPage > m_intPrintPage))
                    {

                        //记录GroupHeader的Left中间偏离数
                        int intDeparture = 10;
                        int intYBody = 35;
                        int intPrintRow = 20;
                        int intRowGap = 2;
                        int intRowMargin = 0;
                        ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;
                        string strRowData = "";
                        int intRowWidth = 0;
                        int intRowX = 0;

                        if (gGreen)
                        {
                            #region  当为绿色通道时
                            strRowData = "绿色通道";
                            //整体内容区域
                            intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonHead).Width);
                            sfmt.Alignment = StringAlignment.Near;
                            rect.Width = intRowWidth;
                            m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                            rect.Height = m_intHeadHeight;
                            rect.X = (int)Math.Ceiling(m_douPrintLeft);
                            rect.Y = (int)Math.Ceiling(m_douPrintTop);
                            ppeDraw.Graphics.DrawString(strRowData, m_fonHead, m_sbrDraw, rect, sfmt);
                            #endregion
                        }

                        sfmt.Alignment = StringAlignment.Center;
                        m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Width;
                        rect.Width = (int)Math.Ceiling(m_douTitleWidth);
                        m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Height;
                        rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                        rect.X = (int)(((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2) - 0.5);
                        rect.Y = (int)Math.Ceiling(m_douPrintTop);
                        ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle, m_sbrDraw, rect, sfmt);

                        /*------------------------------------------*/
                        strRowData = m_dtHead.Rows[0]["MED_NO"].ToString();
                        sfmt.Alignment = StringAlignment.Near;
                        m_douTitleWidth = ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width;
                        rect.Width = (int)Math.Ceiling(m_douTitleWidth);
                        m_douTitleHeight = ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Height;
                        rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                        rect.X = (int)(m_douPrintLeft + 150);
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                        /*------------------------------------------*/
                        //OEI_FLG 门诊类型
                        strRowData = m_dtHead.Rows[0]["OEI_FLG"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonHead).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 160;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonHead, m_sbrDraw, rect, sfmt);


                        /*------------------------------------------*/
                        strRowData = "门诊号：";
                        // This header opens with a 门诊号 label at the left margin on the first
                        // patient line, 10 below the top margin.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintTop) + intDeparture;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                        //CHI_ID 门诊号/住院号
                        strRowData = m_dtHead.Rows[0]["CHI_ID"].ToString();
                        // The CHI_ID value sits 14 past the left margin and is measured and drawn
                        // in the title font, while its box height comes from the body font's line
                        // height.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 14;
                        rect.Y = (int)Math.Ceiling(m_douPrintTop) + intDeparture;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X, rect.Y + 4, rect.X + 30, rect.Y + 4);

                        //PAI_NM 姓名
                        intRowX = rect.X + 33;
                        // Fields again step from the previous field's X rather than measured
                        // widths: number value 14, name 47, sex 76, age 96 and diagnosis 117 past
                        // the left margin.
                        strRowData = "姓名：" + m_dtHead.Rows[0]["PAI_NM"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 27, rect.Y + 4);

                        //SEX 性别
                        intRowX = rect.X + 29;
                        strRowData = "性别：" + m_dtHead.Rows[0]["SEX"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 17, rect.Y + 4);
                        //AGE 年龄
                        intRowX = rect.X + 20;
                        strRowData = "年龄：" + m_dtHead.Rows[0]["AGE"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 18, rect.Y + 4);
                        //DIG_NAME 临床诊断
                        intRowX = rect.X + 21;
                        // The diagnosis underline runs from 16 to 100 mm into its box, starting
                        // further in than the others because its label is longer, and ends 217
                        // past the left margin.
                        strRowData = "临床诊断："+m_dtHead.Rows[0]["DIG_NAME"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 16, rect.Y + 4, rect.X + 100, rect.Y + 4);

                        intRowX = rect.X + 100;
                        //ORD_DIV_NM 科别
                        strRowData = "科别：" + m_dtHead.Rows[0]["ORD_DIV_NM"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        // Second header line, moved down by the body-font height plus 2:
                        // department at the margin, fee type at 25, phone at 50, address at 99 and
                        // prescription date at 179, each with its own underline.
                        rect.Y = rect.Y + m_intHeadHeight + intRowGap;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 23, rect.Y + 4);


                        //FEE_TYPE 费别
                        intRowX = rect.X + 25;
                        strRowData = "费别：" + m_dtHead.Rows[0]["FEE_TYPE"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 24, rect.Y + 4);
                        //PHONE 电话
                        intRowX = rect.X + 25;
                        strRowData = "电话：" + m_dtHead.Rows[0]["PHONE"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 47, rect.Y + 4);
                        //ADDRESS 地址
                        intRowX = rect.X + 49;
                        strRowData = "地址：" + m_dtHead.Rows[0]["ADDRESS"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 78, rect.Y + 4);
                        //CLN_DT 开方日期
                        intRowX = rect.X + 80;
                        strRowData = "开方日期：" + m_dtHead.Rows[0]["CLN_DT"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        // The date underline starts 17 into the box, past the longer date label,
                        // and runs 21 mm.
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 17, rect.Y + 4, rect.X + 38, rect.Y + 4);


                        intRowX = rect.X + 38;

                        // A rule 6 below the second header line separates the patient fields from
                        // the captions. This rule and the other full-width rules in this layout
                        // run to 10 past m_douPrintWidth, further right than the first layout's
                        // rules.
                        ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y + 6, (int)Math.Ceiling(m_douPrintWidth + 10), rect.Y + 6);


                        /*-------------------------------------*/
                        strRowData = "序号          药品名称\\规格\\厂家          数量            用量及用法                     备注";
                        // Captions without unit price and amount; the stretch of spaces before the
                        // usage caption is where those columns stand in the priced layout.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        // Captions go 7 below the second header line, their rule 5 below that, and
                        // rows start 6 below the caption Y, one millimetre closer than in the
                        // first layout.
                        rect.Y = rect.Y + 7;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y + 5, (int)Math.Ceiling(m_douPrintWidth + 10), rect.Y + 5);

                        //PageHeader的高度
                        intYBody = rect.Y + 6;
                        /*-------------------------------------*/
                        //PageFooter部分
                        strRowData = "*" + m_dtHead.Rows[0]["CHI_ID"].ToString() + "*";
                        // Footer, again from the bottom edge: with a page height of 140 the
                        // bracketed CHI_ID is at 103, the JMDZ_TS text and the first fixed notice
                        // share 110, the second notice is at 117, the rule and the totals line at
                        // 123 and the print time at 127.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow - 17;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBarcode, m_sbrDraw, rect, sfmt);

                        //静脉药品配置中心提示
                        strRowData = m_dtHead.Rows[0]["JMDZ_TS"].ToString();
                        // JMDZ_TS comes from the head row and is both measured and drawn in
                        // m_fonJmdz, so its box fits that font.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonJmdz).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonJmdz.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow-10;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonJmdz, m_sbrDraw, rect, sfmt);

                        // This notice keeps the Y of the JMDZ_TS line and starts 20 past the left
                        // margin, so the two share a line.
                        strRowData = "                 请勿遗失该注射单,每次输液必须带上!              ";
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 20;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                        strRowData = "      (非急诊病人输液时间：8:00-18:00,夜间只接待急诊输液病人,请配合,谢谢!)";
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow - 3;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                         

                        ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y+6, (int)Math.Ceiling(m_douPrintWidth) + 10, rect.Y+6);


                        // Totals as in the first layout, but drawn at intPrintRow − 3 from the
                        // bottom, the same Y as the rule just drawn, so the rule runs along the
                        // top of this box.
                        strRowData = "药费： " + m_dtHead.Rows[0]["AMT"].ToString() + "      医师： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "      配方药师：            复核药师：            收款： " + m_dtHead.Rows[0]["RECEIVABLES"].ToString() + "      皮试： " + m_dtHead.Rows[0]["PISHI"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow + 3;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        /*-------------------------------------*/
                        //Group Footer部分
                        strRowData = "打印时间：" + (Share.Global.GetSysdate()).ToString("HH:mm:ss");

                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        // The print time is 4 below the totals line, and m_strFootDeputyRigth and
                        // JMSY share that line at 90 and 160 past the left margin.
                        rect.Y = rect.Y + 4;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                        strRowData = m_strFootDeputyRigth;
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 90;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                        strRowData = m_dtHead.Rows[0]["JMSY"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Far;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 160;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                        /*-------------------------------------*/
                        //Body部分
                        for (int intRow = 0, loopTo = m_intCurrentPageRecord; intRow < loopTo; intRow++)
                        {
                            //对集合进行繁衍
                            rect.Y = intYBody + intRowMargin;
                            rect.X = (int)Math.Ceiling(m_douPrintLeft);

                            //YAOPIN
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                            // The drug box is 70 mm wide here; the height rule and the LineLimit
                            // behaviour work as in the first layout.
                            rect.Width = 70;
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            // Only the drug text's rounded-up height moves the next row down,
                            // exactly as in the first layout.
                            intRowMargin = intRowMargin + (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);

                            //DLVY_QTY
                            rect.X = rect.X + 72;
                            // Quantity is right-aligned in a 10-mm box 72 past the left margin,
                            // ending at 82.
                            strRowData = (m_dtBody.Rows[m_intCompleteRecord]["DLVY_QTY"].ToString());
                            rect.Width = 10;
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Far;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            //单价、金额不打印，只留出位置
                            rect.X = rect.X + 10;
                            // Two 10-mm steps pass over the unit-price and amount positions
                            // without drawing, so usage lands at 99 past the left margin, the same
                            // place as in the priced layout.
                            rect.X = rect.X + 10;

                            //PS_USE
                            rect.X = rect.X + 7;
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["PS_USE"].ToString();
                            rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            // Skin test at a fixed 161 past the left margin in m_fonBody_St;
                            // remarks then follow the skin-test box.
                            rect.X = rect.X + 62;
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["SKIN_TEST"].ToString();
                            rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_St).Width);
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_St).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_St, m_sbrDraw, rect, sfmt);

                            rect.X = rect.X + rect.Width;
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["REMARKS"].ToString();
                            rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                            // The shared static counter moves to the next m_dtBody row so the next
                            // call resumes there.
                            m_intCompleteRecord = m_intCompleteRecord + 1;
                            // After the last row: HasMorePages cleared, counter reset to 0 for the
                            // next job, and an early return that skips the page update.
                            if (!(m_intCompleteRecord < m_intDataRowCount))
                            {
                                ppeDraw.HasMorePages = false;
                                m_intCompleteRecord = 0;
                                return;
                            }
                        }
                        // With pages left, HasMorePages is set and the break ends this call;
                        // PrintPage is then raised again for the next page.
                        m_intCurrentPage = m_intCurrentPage + 1;
                        if (!(m_intCurrentPage < m_intPrintPage))
                        {
                            ppeDraw.HasMorePages = false;
                        }
                        else
                        {
                            ppeDraw.HasMorePages = true;
                            break;
                        }
                    }

                    //--------------------------------------------------
                 } 
              #endregion
              else  {
                    // Default layout when neither flag is "Y": the same underlined header and
                    // footer notices as the branch above, with unit price and amount printed in
                    // the columns that branch leaves empty.
                    m_fonBody_Zl.Dispose();
                    // 10-point body font again, replacing and disposing whatever m_fonBody_Zl held
                    // before this page.
                    m_fonBody_Zl = new Font("宋体", 10F, FontStyle.Regular);
                    // Pagination identical to the other two branches: remaining rows, ceiling page
                    // count, and a per-page bound taken from the total row count.
                    m_intLavePage = m_intDataRowCount - m_intCompleteRecord;
                    if (m_intLavePage > 0) {
                        if (m_intLavePage % m_intRecordNumber == 0) {
                            m_intPrintPage = m_intLavePage / m_intRecordNumber;
                        }
                        else {
                            m_intPrintPage = (m_intLavePage / m_intRecordNumber) + 1;
                        }
                    }
                    else {
                        m_intPrintPage = 0;
                    }
                    m_intCurrentPage = 0;


                    if (!((m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) < m_intRecordNumber)) {
                        m_intCurrentPageRecord = m_intRecordNumber;
                    }
                    else {
                        m_intCurrentPageRecord = (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber) % m_intRecordNumber;
                    }
                    StringFormat sfmt = new StringFormat();
                    sfmt.LineAlignment = StringAlignment.Center;
                    sfmt.FormatFlags = StringFormatFlags.LineLimit;
                    Rectangle rect = new Rectangle();

                    using (sfmt)
                    while (!(m_intCurrentPage > m_intPrintPage)) {

                        //记录GroupHeader的Left中间偏离数
                        int intDeparture = 10;
                        int intYBody = 35;
                        int intPrintRow = 20;
                        int intRowGap = 2;
                        int intRowMargin = 0;
                        ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;
                        string strRowData = "";
                        int intRowWidth = 0;
                        int intRowX = 0;

                        if (gGreen) {
                            #region  当为绿色通道时
                            strRowData = "绿色通道";
                            //整体内容区域
                            intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonHead).Width);
                            sfmt.Alignment = StringAlignment.Near;
                            rect.Width = intRowWidth;
                            m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                            rect.Height = m_intHeadHeight;
                            rect.X = (int)Math.Ceiling(m_douPrintLeft);
                            rect.Y = (int)Math.Ceiling(m_douPrintTop);
                            ppeDraw.Graphics.DrawString(strRowData, m_fonHead, m_sbrDraw, rect, sfmt);
                            #endregion
                        }

                        sfmt.Alignment = StringAlignment.Center;
                        m_douTitleWidth = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Width;
                        rect.Width = (int)Math.Ceiling(m_douTitleWidth);
                        m_douTitleHeight = ppeDraw.Graphics.MeasureString(m_strTitleName, m_fonTitle).Height;
                        rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                        rect.X = (int)(((m_douPrintWidth - (int)Math.Ceiling(m_douTitleWidth)) / 2) - 0.5);
                        rect.Y = (int)Math.Ceiling(m_douPrintTop);
                        ppeDraw.Graphics.DrawString(m_strTitleName, m_fonTitle, m_sbrDraw, rect, sfmt);

                        /*------------------------------------------*/
                        strRowData = m_dtHead.Rows[0]["MED_NO"].ToString();
                        sfmt.Alignment = StringAlignment.Near;
                        m_douTitleWidth = ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width;
                        rect.Width = (int)Math.Ceiling(m_douTitleWidth);
                        m_douTitleHeight = ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Height;
                        rect.Height = (int)Math.Ceiling(m_douTitleHeight);
                        rect.X = (int)(m_douPrintLeft + 150);
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                        /*------------------------------------------*/
                        //OEI_FLG 门诊类型
                        strRowData = m_dtHead.Rows[0]["OEI_FLG"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonHead).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 160;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonHead, m_sbrDraw, rect, sfmt);


                        /*------------------------------------------*/
                        strRowData = "门诊号：";
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintTop) + intDeparture;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                        //CHI_ID 门诊号/住院号
                        strRowData = m_dtHead.Rows[0]["CHI_ID"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 14;
                        rect.Y = (int)Math.Ceiling(m_douPrintTop) + intDeparture;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X, rect.Y + 4, rect.X + 30, rect.Y + 4);

                        //PAI_NM 姓名
                        intRowX = rect.X + 33;
                        // Name, sex, age and diagnosis step from the number field as in the
                        // no-amount layout, at 47, 76, 96 and 117 past the left margin.
                        strRowData = "姓名：" + m_dtHead.Rows[0]["PAI_NM"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 27, rect.Y + 4);

                        //SEX 性别
                        intRowX = rect.X + 29;
                        strRowData = "性别：" + m_dtHead.Rows[0]["SEX"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 17, rect.Y + 4);
                        //AGE 年龄
                        intRowX = rect.X + 20;
                        strRowData = "年龄：" + m_dtHead.Rows[0]["AGE"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 18, rect.Y + 4);
                        //DIG_NAME 临床诊断
                        intRowX = rect.X + 21;
                        strRowData = "临床诊断："+m_dtHead.Rows[0]["DIG_NAME"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 16, rect.Y + 4, rect.X + 100, rect.Y + 4);

                        intRowX = rect.X + 100;
                        //ORD_DIV_NM 科别
                        strRowData = "科别：" + m_dtHead.Rows[0]["ORD_DIV_NM"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        // The second header line drops by the body-font height plus the 2-mm gap,
                        // with fields at 0, 25, 50, 99 and 179 past the left margin.
                        rect.Y = rect.Y + m_intHeadHeight + intRowGap;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 23, rect.Y + 4);


                        //FEE_TYPE 费别
                        intRowX = rect.X + 25;
                        strRowData = "费别：" + m_dtHead.Rows[0]["FEE_TYPE"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 24, rect.Y + 4);
                        //PHONE 电话
                        intRowX = rect.X + 25;
                        strRowData = "电话：" + m_dtHead.Rows[0]["PHONE"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 47, rect.Y + 4);
                        //ADDRESS 地址
                        intRowX = rect.X + 49;
                        strRowData = "地址：" + m_dtHead.Rows[0]["ADDRESS"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 10, rect.Y + 4, rect.X + 78, rect.Y + 4);
                        //CLN_DT 开方日期
                        intRowX = rect.X + 80;
                        strRowData = "开方日期：" + m_dtHead.Rows[0]["CLN_DT"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = intRowX;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, rect.X + 17, rect.Y + 4, rect.X + 38, rect.Y + 4);


                        intRowX = rect.X + 38;

                        ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y + 6, (int)Math.Ceiling(m_douPrintWidth + 10), rect.Y + 6);


                        /*-------------------------------------*/
                        strRowData = "序号          药品名称\\规格\\厂家          数量 单价  金额  用量及用法                    备注";
                        // The same caption string as the first layout, including the unit price
                        // and amount captions, drawn in this layout's 10-point font.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        // Captions 7 below the second header line, their rule 5 lower, and body
                        // rows from 6 below the caption Y.
                        rect.Y = rect.Y + 7;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y + 5, (int)Math.Ceiling(m_douPrintWidth + 10), rect.Y + 5);

                        //PageHeader的高度
                        intYBody = rect.Y + 6;
                        /*-------------------------------------*/
                        //PageFooter部分
                        strRowData = "*" + m_dtHead.Rows[0]["CHI_ID"].ToString() + "*";
                        // The footer positions match the no-amount layout: bracketed CHI_ID 37
                        // above the bottom edge, notices at 30 and 23, then rule, totals and print
                        // time.
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow - 17;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBarcode, m_sbrDraw, rect, sfmt);

                        //静脉药品配置中心提示
                        strRowData =m_dtHead.Rows[0]["JMDZ_TS"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonJmdz).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonJmdz.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow - 10;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonJmdz, m_sbrDraw, rect, sfmt);

                        strRowData = "                 请勿遗失该注射单,每次输液必须带上!              ";
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 20;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                        strRowData = "      (非急诊病人输液时间：8:00-18:00,夜间只接待急诊输液病人,请配合,谢谢!)";
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBarcode).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBarcode.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow - 3;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);



                        ppeDraw.Graphics.DrawLine(m_penHead, (int)Math.Ceiling(m_douPrintLeft), rect.Y + 6, (int)Math.Ceiling(m_douPrintWidth) + 10, rect.Y + 6);


                        // The totals line shares its Y with the rule above it, 17 above the bottom
                        // edge.
                        strRowData = "药费： " + m_dtHead.Rows[0]["AMT"].ToString() + "      医师： " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() + "      配方药师：            复核药师：            收款： " + m_dtHead.Rows[0]["RECEIVABLES"].ToString() + "      皮试： " + m_dtHead.Rows[0]["PISHI"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonBody_Zl.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = (int)Math.Ceiling(m_douPrintHeight) - intPrintRow + 3;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                        /*-------------------------------------*/
                        //Group Footer部分
                        strRowData = "打印时间：" + (Share.Global.GetSysdate()).ToString("HH:mm:ss");

                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft);
                        rect.Y = rect.Y + 4;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                        strRowData = m_strFootDeputyRigth;
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Near;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 90;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);

                        strRowData = m_dtHead.Rows[0]["JMSY"].ToString();
                        intRowWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonTitle).Width);
                        sfmt.Alignment = StringAlignment.Far;
                        rect.Width = intRowWidth;
                        m_intHeadHeight = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics));
                        rect.Height = m_intHeadHeight;
                        rect.X = (int)Math.Ceiling(m_douPrintLeft) + 160;
                        ppeDraw.Graphics.DrawString(strRowData, m_fonTitle, m_sbrDraw, rect, sfmt);
                        /*-------------------------------------*/
                        //Body部分
                        for (int intRow = 0, loopTo = m_intCurrentPageRecord; intRow < loopTo; intRow++) {
                            //对集合进行繁衍
                            rect.Y = intYBody + intRowMargin;
                            rect.X = (int)Math.Ceiling(m_douPrintLeft);

                            //YAOPIN
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString();
                            // The drug box is 70 mm, and the next row's position again follows
                            // only this text's rounded-up height.
                            rect.Width = 70;
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            // With three rows rounding to 5, 5 and 9 mm, the rows start at
                            // intYBody, +5 and +10 as in the worked example above.
                            intRowMargin = intRowMargin + (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);

                            //DLVY_QTY
                            rect.X = rect.X + 72;
                            // Quantity, unit price and amount sit in 10-mm right-aligned boxes at
                            // 72, 82 and 92 past the left margin, each ending where the next
                            // begins.
                            strRowData = (m_dtBody.Rows[m_intCompleteRecord]["DLVY_QTY"].ToString());
                            rect.Width = 10;
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Far;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            //单价
                            rect.X = rect.X + 10;
                            // Unit price returns in this branch at 82, in the gap the no-amount
                            // branch skips, and prints through ToString as in the first layout.
                            strRowData = (m_dtBody.Rows[m_intCompleteRecord]["RTL_PRC"].ToString());
                            rect.Width = 10;
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Far;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            //金额
                            rect.X = rect.X + 10;
                            strRowData = (m_dtBody.Rows[m_intCompleteRecord]["JINE"].ToString());
                            rect.Width = 10;
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Far;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            //PS_USE
                            rect.X = rect.X + 7;
                            // Usage at 99 and skin test at 161 past the left margin, the same
                            // positions the no-amount layout uses.
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["PS_USE"].ToString();
                            rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);

                            // SKIN_TEST uses m_fonBody_St for both its measure and its drawing.
                            rect.X = rect.X + 62;
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["SKIN_TEST"].ToString();
                            rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_St).Width);
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_St).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_St, m_sbrDraw, rect, sfmt);

                            // Remarks start at the right edge of the skin-test box, so they move
                            // with the skin-test text width.
                            rect.X = rect.X + rect.Width;
                            strRowData = m_dtBody.Rows[m_intCompleteRecord]["REMARKS"].ToString();
                            rect.Width = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Width);
                            rect.Height = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strRowData, m_fonBody_Zl).Height);
                            sfmt.Alignment = StringAlignment.Near;
                            ppeDraw.Graphics.DrawString(strRowData, m_fonBody_Zl, m_sbrDraw, rect, sfmt);
                            // The static counter advances so the next call resumes at the
                            // following m_dtBody row.
                            m_intCompleteRecord = m_intCompleteRecord + 1;
                            // After the last row: HasMorePages cleared, the counter reset to 0 so
                            // a new print starts at the first row, and an early return.
                            if (!(m_intCompleteRecord < m_intDataRowCount)) {
                                ppeDraw.HasMorePages = false;
                                m_intCompleteRecord = 0;
                                return;
                            }
                        }
                        // The page counter moves on; with pages left, HasMorePages is set and the
                        // break ends this call so PrintPage runs again for the next page.
                        m_intCurrentPage = m_intCurrentPage + 1;
                        if (!(m_intCurrentPage < m_intPrintPage)) {
                            ppeDraw.HasMorePages = false;
                        }
                        else {
                            ppeDraw.HasMorePages = true;
                            break;
                        }
                    }

                    //--------------------------------------------------
                }
            }
        }

    }
}
