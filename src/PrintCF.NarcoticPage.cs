/*
 * Lays out pages of a narcotic prescription form through a static handler whose signature matches
 * the PrintDocument PrintPage event. All progress lives in static fields of PrintCF.
 * m_intCompleteRecord holds the index of the next m_dtBody row to print and keeps its value
 * between page events, while the page count, page index and rows per page are recomputed at the
 * start of every call from the rows still left. Each pass of the loop draws the header from row 0
 * of m_dtHead, then the footer anchored to m_douPrintHeight, then up to m_intCurrentPageRecord
 * numbered drug lines from m_dtBody. HasMorePages tells the printing system whether to raise the
 * event again, and m_intCompleteRecord is reset to 0 once the last body row has been drawn.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;

namespace Omd_Class
{
	public partial class PrintCF //处方打印类
	{
		// 打印数DataSet处理事件
		private static void DrawNarcoticPrescriptionPage(object sender , PrintPageEventArgs ppeDraw)
		{
			//打印数据初始化

			m_intLavePage = m_intDataRowCount - m_intCompleteRecord ;
			// Remaining pages are the ceiling of remaining rows over m_intRecordNumber. With 12
			// rows left and 5 per page, 12 % 5 is 2, so the count is 12/5 + 1 = 3. With 10 rows
			// left it is exactly 2. m_intRecordNumber must be non-zero, or the modulo throws
			// DivideByZeroException.
			if (m_intLavePage > 0)
			{
				if (m_intLavePage%m_intRecordNumber == 0)
				{
					m_intPrintPage = m_intLavePage/m_intRecordNumber ;
				}
				else
				{
					m_intPrintPage = m_intLavePage/m_intRecordNumber +1 ;
				}
			}
			else
			{
				// If no rows are left, the page count is zero.
				m_intPrintPage = 0 ;
			}
			// The page index restarts at 0 on every PrintPage call. m_intCurrentPage and
			// m_intPrintPage therefore count pages relative to this call, and the absolute row
			// position is kept only in m_intCompleteRecord.
			m_intCurrentPage = 0 ;
    
			// Because m_intCurrentPage is 0 here, this compares the total m_intDataRowCount, not
			// the remaining count, with the page size. The result is the row limit for every page
			// drawn in this call.
			if (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber < m_intRecordNumber)
			{
				// This branch runs only when the total is below m_intRecordNumber, so the modulo
				// returns the total unchanged: 3 rows with 5 per page gives 3 % 5 = 3.
				m_intCurrentPageRecord = (m_intDataRowCount - m_intCurrentPage * m_intRecordNumber)%m_intRecordNumber ;
			}
			else
			{
				// Otherwise a full page of rows is allowed. The inner loop still stops early once
				// m_intCompleteRecord reaches the row count.
				m_intCurrentPageRecord = m_intRecordNumber ;
			}
            

			//设置打印对齐方式
			StringFormat sfStrFormat   =new StringFormat() ;
			// Text is centred vertically in each target rectangle. The rectangle Height, set from
			// the font or measured height before each draw, therefore decides where the text sits.
			sfStrFormat.LineAlignment  =StringAlignment.Center;
			// LineLimit lays out only lines that fit entirely inside the rectangle. A string
			// taller than the Height it is given loses its partial last line instead of spilling
			// below.
			sfStrFormat.FormatFlags    =StringFormatFlags.LineLimit;

			// 定义打印区域
			Rectangle rectPrintArea  =new Rectangle() ;
            
			//打印数据
			using (sfStrFormat)
			while (m_intCurrentPage <= m_intPrintPage)
			{					
				// 打印参数初始值
				int intHeadHeight    =20     ; //标题高度
				// intRowInterval starts at 65 but is replaced below by the position just under the
				// Rp mark, which is where drug lines begin.
				int intRowInterval  = 65     ; //记录头和尾间距
				// The footer block begins intfooterHeight millimetres above m_douPrintHeight, and
				// its rows are offset downward from that point.
				int intfooterHeight = 55     ; //打印尾高
				// This extra gap is added between header rows on top of the font height.
				int intLineInterval = 2      ; //记录行线宽
				// This gap between drug lines is multiplied by the line's index on the page.
				int intItemInterval = 1      ; //记录间距

				// 定义打印单位为毫米
  
				ppeDraw.Graphics.PageUnit = GraphicsUnit.Millimeter;

				// PageUnit is set to millimetres just above. Every literal offset, box size and
				// underline length below (115, 17, 30, 25 and so on) is therefore in millimetres,
				// and MeasureString and GetHeight also return millimetres.
				string strSingleHead = "" ;
				// intSingleHeadWidth holds the measured width of the text about to be drawn.
				// intCurrentWidth is the running X cursor where the next label or value on the
				// same row starts.
				int intSingleHeadWidth = 0 ;
				int intCurrentWidth = 0 ;
				// When gGreen is set, an extra label is drawn at the top-left corner, on the same
				// Y as the title drawn next.
				if (gGreen)
				{
					strSingleHead = "绿色通道" ;
					// The width is rounded up with Ceiling so the integer rectangle is never
					// narrower than the measured text.
					intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
					sfStrFormat.Alignment = StringAlignment.Near ;
					rectPrintArea.Width   = intSingleHeadWidth;
					// m_intHeadHeight is a shared field that is reset from the font before every
					// draw. The header rows later add it to Y, so its most recent value decides
					// the row step.
					m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
					rectPrintArea.Height  = m_intHeadHeight ;
					rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) ;
					rectPrintArea.Y= (int)Math.Ceiling(m_douPrintTop) ;
					ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);
				}
				// 打印标题
				sfStrFormat.Alignment = StringAlignment.Center;			
				// m_douTitleWidth and m_douTitleHeight are fields reused first for the title and
				// then for m_strLeibie. They hold only the most recent measurement.
				m_douTitleWidth       = ppeDraw.Graphics.MeasureString(m_strTitleName,m_fonTitle_1).Width;
				rectPrintArea.Width   = (int)Math.Ceiling(m_douTitleWidth);
				m_douTitleHeight      = ppeDraw.Graphics.MeasureString(m_strTitleName,m_fonTitle_1).Height;
				rectPrintArea.Height  = (int)Math.Ceiling(m_douTitleHeight);
				// Centres the title across m_douPrintWidth measured from X = 0, without adding
				// m_douPrintLeft, and rounds half up. A print width of 140 and a 51 mm title give
				// (140 − 51)/2 + 0.5 = 45.
				rectPrintArea.X       =(int)((m_douPrintWidth-(int)Math.Ceiling(m_douTitleWidth))/2.0+0.5); 
				// Rectangle stores ints, so the top margin is rounded up to a whole millimetre.
				// Every later position is likewise reduced to whole millimetres by Ceiling or by a
				// truncating cast.
				rectPrintArea.Y       =(int)Math.Ceiling(m_douPrintTop) ; 
				ppeDraw.Graphics.DrawString(m_strTitleName,m_fonTitle_1,m_sbrDraw,rectPrintArea,sfStrFormat);

				//画方框
				ppeDraw.Graphics.DrawRectangle(m_penHead,(float)(m_douPrintLeft+115),(float)m_douPrintTop,17,17);
				//打印内容
				sfStrFormat.Alignment = StringAlignment.Near;
				// m_strLeibie keeps the title's Y and starts 1 mm inside the 17 mm square drawn at
				// m_douPrintLeft + 115, so it sits at the top of that square.
				m_douTitleWidth       = ppeDraw.Graphics.MeasureString(m_strLeibie,m_fonLeibie).Width;
				rectPrintArea.Width   = (int)Math.Ceiling(m_douTitleWidth);
				m_douTitleHeight      = ppeDraw.Graphics.MeasureString(m_strLeibie,m_fonLeibie).Height;
				rectPrintArea.Height  = (int)Math.Ceiling(m_douTitleHeight);
				rectPrintArea.X       =(int)(m_douPrintLeft+116) ; 
				ppeDraw.Graphics.DrawString(m_strLeibie,m_fonLeibie,m_sbrDraw,rectPrintArea,sfStrFormat);
    
					//病历号
				strSingleHead = "No：" ;
				// Each header field follows one pattern: measure and draw the label, move the
				// cursor past it, draw the value with a leading space, underline from the value's
				// start, then advance the cursor by the underline length plus 3 mm.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) ;
				// The first header row sits intHeadHeight (20 mm) below m_douPrintTop. Each later
				// row adds the font height plus intLineInterval to this Y.
				rectPrintArea.Y= (int)Math.Ceiling(m_douPrintTop + intHeadHeight) ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat); 

                //病历号
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// m_dtHead must have at least one row and a MED_NO column, or the DataTable
				// indexers throw. Every header value comes from row 0 only, and a DBNull value
				// prints as the leading space alone.
				strSingleHead = " " + m_dtHead.Rows[0]["MED_NO"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 30 , rectPrintArea.Y + m_intHeadHeight);

				//病人姓名
				strSingleHead = "姓名" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) ;
				// Moves down one header row. The step is m_intHeadHeight, just recomputed from
				// m_fonHead, plus the 2 mm line interval, so changing m_fonHead also changes the
				// row spacing.
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人姓名
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// The value rectangle starts at the cursor left after the label, so label and
				// value are separated only by the value's leading space.
				strSingleHead = " " + m_dtHead.Rows[0]["PAI_NM"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 25 , rectPrintArea.Y + m_intHeadHeight);
				// The next label's X depends only on the fixed 25 mm underline and a 3 mm gap. The
				// measured width of the name does not move the following field.
				intCurrentWidth = intCurrentWidth +3 +25;

				//病人性别
				strSingleHead = "性别" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人性别
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				strSingleHead = " " + m_dtHead.Rows[0]["SEX"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 15 , rectPrintArea.Y + m_intHeadHeight);
				// The sex field advances the same way: a 15 mm underline plus a 3 mm gap.
				intCurrentWidth = intCurrentWidth +3 +15;

				//患者年龄
				strSingleHead = "年龄" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人年龄
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				strSingleHead = " " + m_dtHead.Rows[0]["AGE"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 15 , rectPrintArea.Y + m_intHeadHeight);
				// The age field advances by 15 mm plus 3 mm, which places the fee-type label that
				// closes this row.
				intCurrentWidth = intCurrentWidth +3 +15;

				//费别属性
				strSingleHead = "费别" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//费别属性
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// The fee-type underline runs to ceil(m_douPrintWidth) rather than a fixed length,
				// so this row ends at the printable width.
				strSingleHead = " " + m_dtHead.Rows[0]["FEE_TYPE"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);

				//病人ID(健康卡编号)
				strSingleHead = "病历号码" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft )  ;
				// Row three starts again at the left margin, one font height plus 2 mm below row
				// two.
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人ID
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// CHI_ID is printed after the 病历号码 label. Its 40 mm underline plus the 3 mm gap
				// fix where the 科别 label begins.
				strSingleHead = " " + m_dtHead.Rows[0]["CHI_ID"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 40 , rectPrintArea.Y + m_intHeadHeight);
				intCurrentWidth = intCurrentWidth +3 +40;

				//科别名称
				strSingleHead = "科别" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//科别名称
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// The department value closes row three, and its underline reaches the right edge.
				strSingleHead = " " + m_dtHead.Rows[0]["ORD_DIV_NM"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);

				//病人地址
				strSingleHead = "地址" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft)  ;
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人地址
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// In row four, ADDRESS gets a 67 mm underline, so the phone label starts 70 mm
				// after the start of the address value.
				strSingleHead = " " + m_dtHead.Rows[0]["ADDRESS"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 67 , rectPrintArea.Y + m_intHeadHeight);
				intCurrentWidth = intCurrentWidth +3 +67;

				//联系电话
				strSingleHead = "电话" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人电话
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				strSingleHead = " " + m_dtHead.Rows[0]["PHONE"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);

				//代办人姓名
				strSingleHead = "代办人姓名" ;
				// Row five draws labels and underlines only. No m_dtHead value is printed on it,
				// so it leaves blank underlined spaces.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) ;
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);
				
				//代办人姓名
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 40 , rectPrintArea.Y + m_intHeadHeight);
				// A 40 mm blank plus a 3 mm gap comes before the second 性别 label.
				intCurrentWidth = intCurrentWidth +3 +40;
			
				//病人性别
				strSingleHead = "性别" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人性别
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth + 14 , rectPrintArea.Y + m_intHeadHeight);
				// A 14 mm blank plus 3 mm comes before the 年龄 label, whose underline runs to the
				// right edge.
				intCurrentWidth = intCurrentWidth +3 +14;

				//患者年龄
				strSingleHead = "年龄" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人年龄
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);


				//代办人身份证号
				strSingleHead = "代办人身份证编号" ;
				// Row six holds only its label and an underline that reaches the right edge.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft)  ;
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);
				// The cursor is set after the label so the blank underline starts right where the
				// label text ends.
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);

				//开方时间
				strSingleHead = "开方日期" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				// The date row is offset 50 mm from the left margin. It uses a truncating cast
				// where the other rows use Ceiling, so a fractional margin places it up to 1 mm
				// further left.
				rectPrintArea.X       =(int)m_douPrintLeft + 50  ;
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

				//病人开方时间
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				strSingleHead = " " + m_dtHead.Rows[0]["CLN_DT"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);
				
                //临床(初步)诊断标识
				strSingleHead = "临床(初步)诊断" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) ;
				rectPrintArea.Y= rectPrintArea.Y + m_intHeadHeight + intLineInterval;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

				//临床(初步)诊断
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印临床诊断数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// DIG_NM is printed on one line from the cursor. Its rectangle is only as wide as
				// the measured text, and the underline reaches the right edge.
				strSingleHead = " " + m_dtHead.Rows[0]["DIG_NM"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);
				
				//Rp
				strSingleHead = "Rp" ;
				// Rp is measured and drawn with m_fonTitle instead of m_fonHead.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonTitle).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				// m_intHeadHeight now holds the m_fonTitle height. The step above Rp therefore
				// equals that font's height, with no intLineInterval added.
				m_intHeadHeight     = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) ;
				rectPrintArea.Y = rectPrintArea.Y + m_intHeadHeight ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonTitle , m_sbrDraw , rectPrintArea , sfStrFormat);

				// Drug lines start 10 mm below the top of the Rp rectangle, replacing the initial
				// 65 mm.
				intRowInterval = rectPrintArea.Y +10;
				//底部

				//画方框
				ppeDraw.Graphics.DrawRectangle(m_penHead ,(float)m_douPrintLeft ,(float)m_douPrintHeight - intfooterHeight ,40 ,25);
				//医生姓名

				rectPrintArea.Y = (int)m_douPrintHeight - intfooterHeight ;
				// Footer origin Y0 is (int)m_douPrintHeight − 55. The doctor line sits at Y0, 80
				// mm in from the left margin, beside the 40×25 mm box drawn at the margin from Y0.
				strSingleHead = "医    师：" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) +80  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//医生姓名
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// ORD_DOC_NM also comes from m_dtHead row 0. Its underline runs to the right edge.
				strSingleHead = " " + m_dtHead.Rows[0]["ORD_DOC_NM"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);


				//药品费
				rectPrintArea.Y =(int)Math.Ceiling(m_douPrintHeight) - intfooterHeight +5;
				// This Y uses Ceiling while the box and doctor line use truncation. With a
				// fractional page height, the drug-fee line therefore lands 6 mm below the box top
				// instead of 5. It is placed 3 mm inside the box's left side.
				strSingleHead = "药  费：" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) +3  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//药品费
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//打印数据
				sfStrFormat.Alignment = StringAlignment.Near ;
				// AMT is printed in its ToString form, with a fixed 18 mm underline.
				strSingleHead = " " + m_dtHead.Rows[0]["AMT"].ToString() ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = intCurrentWidth ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth +18 , rectPrintArea.Y + m_intHeadHeight);
				//收费
				strSingleHead = "收费";
				// 收费 is drawn on the drug-fee line at left + 55, outside the 40 mm box, with no
				// value or underline.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) + 55 ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//注射费
				strSingleHead = "注射费：" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) +3  ;
				// The injection-fee line is 7 mm below the drug-fee line, so at Y0 + 12, with a
				// blank 18 mm underline.
				rectPrintArea.Y = rectPrintArea.Y + 7 ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//注射费
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , intCurrentWidth +18 , rectPrintArea.Y + m_intHeadHeight);
				//盖章
				strSingleHead = "盖章";
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				// 盖章 shares the injection-fee Y at left + 55.
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) + 55 ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//配药药师
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;	
				// Steps back 3 mm to Y0 + 9, so the dispensing line at left + 80 falls between the
				// doctor line at Y0 and the review line.
				rectPrintArea.Y = rectPrintArea.Y - 3 ;
				strSingleHead = "配药药师：" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft) +80  ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//配药药师
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);

				//复核药师
				rectPrintArea.Y = rectPrintArea.Y +3 ;
				// The +3 here and the +7 below bring Y to Y0 + 19 for the review line.
				strSingleHead = "复核药师：" ;
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) + 80 ;
				rectPrintArea.Y =rectPrintArea.Y
					+ 7 ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);

				//复核药师
				intCurrentWidth = rectPrintArea.X + intSingleHeadWidth ;				
				//下划线
				ppeDraw.Graphics.DrawLine(m_penHead , intCurrentWidth , rectPrintArea.Y + m_intHeadHeight , (int)Math.Ceiling(m_douPrintWidth) , rectPrintArea.Y + m_intHeadHeight);


				//注意事项
				strSingleHead = "注意：请勿遗失，处方当日有效。发药时请注明药品批号\r\n批号：__________________ 批号：__________________";
				// The notice contains \r\n, so MeasureString returns the height of both lines. The
				// rectangle is therefore tall enough for LineLimit to keep the second line. It
				// starts 10 mm below the review line, at Y0 + 29.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Height) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) ;
				rectPrintArea.Y = rectPrintArea.Y +10 ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead, m_sbrDraw , rectPrintArea , sfStrFormat);
				//下面一行标志
				strSingleHead =m_strFootDeputyRigth;
				// m_strFootDeputyRigth is drawn with m_fonTitle at Y0 + 34, which is 5 mm below
				// the notice's top. This position does not depend on the notice's measured height.
				intSingleHeadWidth = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonTitle).Width) ;
				sfStrFormat.Alignment = StringAlignment.Near ;
				rectPrintArea.Width   = intSingleHeadWidth;
				m_intHeadHeight     = (int)Math.Ceiling(m_fonTitle.GetHeight(ppeDraw.Graphics)) ;
				rectPrintArea.Height  = m_intHeadHeight ;
				rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft ) ;
				rectPrintArea.Y = rectPrintArea.Y + 5 ;
				ppeDraw.Graphics.DrawString(strSingleHead , m_fonTitle, m_sbrDraw , rectPrintArea , sfStrFormat);

				//打印内容
				int intCountRow  = 0 ;
				// The row count comes from m_intCurrentPageRecord, set at the start of the call.
				// Numbering restarts at 1 on each page because intCountRow is local.
				int intRowNumber = m_intCurrentPageRecord ;
				// Sums the unrounded measured heights of drug lines already drawn on this page, so
				// a name that wraps onto several lines pushes the later lines down.
				double dblItemHeight = 0.0 ;

				while (intCountRow < intRowNumber)
				{

					//序号
					rectPrintArea.X       = (int)Math.Ceiling(m_douPrintLeft + 4) ;
					rectPrintArea.Y       = (int)Math.Ceiling(intRowInterval + dblItemHeight + intCountRow * intItemInterval );
					strSingleHead = (intCountRow + 1) + "."  ;
					// The number gets an 8 mm box, but the drug name starts only 4 mm to its
					// right, so the two rectangles overlap by 4 mm.
					rectPrintArea.Width   = 8;
					rectPrintArea.Height  = (int)Math.Ceiling(m_fonHead.GetHeight(ppeDraw.Graphics)) ;
					sfStrFormat.Alignment = StringAlignment.Near ;
					ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat);

					//药品名称
					rectPrintArea.X       = rectPrintArea.X+ 4;
					// Body rows are indexed by the shared m_intCompleteRecord, not by intCountRow,
					// so each page continues where the previous page or call stopped. m_dtBody
					// needs a YAOPIN column and at least m_intDataRowCount rows.
					strSingleHead = m_dtBody.Rows[m_intCompleteRecord]["YAOPIN"].ToString()  ;
					// The name box is m_douPrintWidth wide from an indented X. Its height is the
					// measured text height, so a wrapped name is laid out in full under LineLimit.
					rectPrintArea.Width   =(int)m_douPrintWidth;
					rectPrintArea.Height  = (int)Math.Ceiling(ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Height) ;
					sfStrFormat.Alignment = StringAlignment.Near ;
					ppeDraw.Graphics.DrawString(strSingleHead , m_fonHead , m_sbrDraw , rectPrintArea , sfStrFormat) ;
					// The same measured height used for the rectangle advances the accumulator,
					// before any rounding.
					dblItemHeight = dblItemHeight + ppeDraw.Graphics.MeasureString(strSingleHead , m_fonHead).Height ;
    
					// 记录的打印索引
					intCountRow ++ ;
					// intCountRow limits this page, while m_intCompleteRecord tracks overall
					// progress across pages and calls.
					m_intCompleteRecord ++ ;
					// Once every body row is printed, no further page is requested. The shared
					// index is reset to 0 so the next print starts at the first row, and the
					// return skips the page-end bookkeeping.
					if (m_intCompleteRecord  >= m_intDataRowCount)
					{
						ppeDraw.HasMorePages    = false ;
						m_intCompleteRecord = 0 ;
						return ;
					}
				}
				// 页面每页打印后的处理

				m_intCurrentPage ++ ;
				// Because the page index restarts at 0 each call, it is 1 here after one page.
				// Another page is requested whenever this call computed at least two pages left:
				// 12 rows at 5 per page gives 3.
				if (m_intCurrentPage >= m_intPrintPage)
				{
					// No further page event is requested.
					ppeDraw.HasMorePages = false ;
				}
				else
				{
					// Requesting another page and returning lets the printing system raise
					// PrintPage again, and that call recomputes the remaining pages from
					// m_intCompleteRecord.
					ppeDraw.HasMorePages = true ;
					return ;
				}
			}
		}
	}
}
