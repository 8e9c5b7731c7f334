/*
 * Shows one drug's leaflet text in read-only boxes and, separately, turns a drawn label image into
 * printer commands sent over a raw port handle. On Load the form reads _prc_cde, queries
 * INV_DRUG_DICT through Share.dbAccess, and then either fills or clears every box in one pass.
 * PosPrinter keeps one white Bitmap and its Graphics; callers draw on them, then call Print, which
 * picks a sender by model string. Each sender opens the port, writes setup commands, a raster
 * header, the 1-bit image packed by ImageData and a closing command, then closes the handle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Text;

using System.Runtime.InteropServices;

using Microsoft.Win32;

namespace Omd_Class
{
	/// <summary>
	/// Summary description for frmDrugInfo.
	/// </summary>
	public class frmDrugInfo : System.Windows.Forms.Form
	{

		private System.Windows.Forms.Panel panel1;

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox MANUAL_DATE;
		private System.Windows.Forms.Label label60;
		private System.Windows.Forms.TextBox STOR_COND;
		private System.Windows.Forms.Label label58;
		private System.Windows.Forms.TextBox OVERDOSE;
		private System.Windows.Forms.Label label52;
		private System.Windows.Forms.TextBox RECIPROCITY;
		private System.Windows.Forms.Label label57;
		private System.Windows.Forms.TextBox SPEC_COND;
		private System.Windows.Forms.Label label50;
		private System.Windows.Forms.TextBox NOTES;
		private System.Windows.Forms.Label label51;
		private System.Windows.Forms.TextBox MED_DYN;
		private System.Windows.Forms.Label label48;
		private System.Windows.Forms.TextBox ADVERSE;
		private System.Windows.Forms.Label label49;
		private System.Windows.Forms.TextBox USAGE;
		private System.Windows.Forms.Label label47;
		private System.Windows.Forms.TextBox SUIT_DIS;
		private System.Windows.Forms.Label label46;
		private System.Windows.Forms.Label label45;
		private System.Windows.Forms.TextBox TOXICITY;
		private System.Windows.Forms.Label label44;
		private System.Windows.Forms.TextBox PROPERTIES;
		private System.Windows.Forms.Label label42;
		private System.Windows.Forms.Button btnExit;

		/// <summary>
		/// Key matched against PRC_CDE. It must be set before the form is shown, because it is read
		/// only in Load.
		/// </summary>
		public string _prc_cde="";
		private System.Windows.Forms.TextBox TABOO;
        private TextBox COMPOSITION;
        private Label label1;
        public frmDrugInfo()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.MANUAL_DATE = new System.Windows.Forms.TextBox();
			this.label60 = new System.Windows.Forms.Label();
			this.STOR_COND = new System.Windows.Forms.TextBox();
			this.label58 = new System.Windows.Forms.Label();
			this.OVERDOSE = new System.Windows.Forms.TextBox();
			this.label52 = new System.Windows.Forms.Label();
			this.RECIPROCITY = new System.Windows.Forms.TextBox();
			this.label57 = new System.Windows.Forms.Label();
			this.SPEC_COND = new System.Windows.Forms.TextBox();
			this.label50 = new System.Windows.Forms.Label();
			this.NOTES = new System.Windows.Forms.TextBox();
			this.label51 = new System.Windows.Forms.Label();
			this.MED_DYN = new System.Windows.Forms.TextBox();
			this.label48 = new System.Windows.Forms.Label();
			this.ADVERSE = new System.Windows.Forms.TextBox();
			this.label49 = new System.Windows.Forms.Label();
			this.USAGE = new System.Windows.Forms.TextBox();
			this.label47 = new System.Windows.Forms.Label();
			this.SUIT_DIS = new System.Windows.Forms.TextBox();
			this.label46 = new System.Windows.Forms.Label();
			this.TABOO = new System.Windows.Forms.TextBox();
			this.label45 = new System.Windows.Forms.Label();
			this.TOXICITY = new System.Windows.Forms.TextBox();
			this.label44 = new System.Windows.Forms.Label();
			this.PROPERTIES = new System.Windows.Forms.TextBox();
			this.label42 = new System.Windows.Forms.Label();
			this.btnExit = new System.Windows.Forms.Button();
			this.COMPOSITION = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(223)))), ((int)(((byte)(247)))));
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.COMPOSITION);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.MANUAL_DATE);
			this.panel1.Controls.Add(this.label60);
			this.panel1.Controls.Add(this.STOR_COND);
			this.panel1.Controls.Add(this.label58);
			this.panel1.Controls.Add(this.OVERDOSE);
			this.panel1.Controls.Add(this.label52);
			this.panel1.Controls.Add(this.RECIPROCITY);
			this.panel1.Controls.Add(this.label57);
			this.panel1.Controls.Add(this.SPEC_COND);
			this.panel1.Controls.Add(this.label50);
			this.panel1.Controls.Add(this.NOTES);
			this.panel1.Controls.Add(this.label51);
			this.panel1.Controls.Add(this.MED_DYN);
			this.panel1.Controls.Add(this.label48);
			this.panel1.Controls.Add(this.ADVERSE);
			this.panel1.Controls.Add(this.label49);
			this.panel1.Controls.Add(this.USAGE);
			this.panel1.Controls.Add(this.label47);
			this.panel1.Controls.Add(this.SUIT_DIS);
			this.panel1.Controls.Add(this.label46);
			this.panel1.Controls.Add(this.TABOO);
			this.panel1.Controls.Add(this.label45);
			this.panel1.Controls.Add(this.TOXICITY);
			this.panel1.Controls.Add(this.label44);
			this.panel1.Controls.Add(this.PROPERTIES);
			this.panel1.Controls.Add(this.label42);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(656, 517);
			this.panel1.TabIndex = 0;
			// 
			// MANUAL_DATE
			// 
			this.MANUAL_DATE.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.MANUAL_DATE.Location = new System.Drawing.Point(127, 481);
			this.MANUAL_DATE.Name = "MANUAL_DATE";
			this.MANUAL_DATE.ReadOnly = true;
			this.MANUAL_DATE.Size = new System.Drawing.Size(182, 21);
			this.MANUAL_DATE.TabIndex = 77;
			// 
			// label60
			// 
			this.label60.AutoSize = true;
			this.label60.Location = new System.Drawing.Point(14, 484);
			this.label60.Name = "label60";
			this.label60.Size = new System.Drawing.Size(113, 12);
			this.label60.TabIndex = 76;
			this.label60.Text = "说明书最后修改日期";
			// 
			// STOR_COND
			// 
			this.STOR_COND.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.STOR_COND.Location = new System.Drawing.Point(80, 452);
			this.STOR_COND.Name = "STOR_COND";
			this.STOR_COND.ReadOnly = true;
			this.STOR_COND.Size = new System.Drawing.Size(562, 21);
			this.STOR_COND.TabIndex = 75;
			// 
			// label58
			// 
			this.label58.AutoSize = true;
			this.label58.Location = new System.Drawing.Point(14, 455);
			this.label58.Name = "label58";
			this.label58.Size = new System.Drawing.Size(53, 12);
			this.label58.TabIndex = 74;
			this.label58.Text = "储存条件";
			// 
			// OVERDOSE
			// 
			this.OVERDOSE.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.OVERDOSE.Location = new System.Drawing.Point(336, 387);
			this.OVERDOSE.Multiline = true;
			this.OVERDOSE.Name = "OVERDOSE";
			this.OVERDOSE.ReadOnly = true;
			this.OVERDOSE.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.OVERDOSE.Size = new System.Drawing.Size(306, 53);
			this.OVERDOSE.TabIndex = 73;
			// 
			// label52
			// 
			this.label52.AutoSize = true;
			this.label52.Location = new System.Drawing.Point(334, 371);
			this.label52.Name = "label52";
			this.label52.Size = new System.Drawing.Size(53, 12);
			this.label52.TabIndex = 72;
			this.label52.Text = "药物过量";
			// 
			// RECIPROCITY
			// 
			this.RECIPROCITY.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.RECIPROCITY.Location = new System.Drawing.Point(16, 387);
			this.RECIPROCITY.Multiline = true;
			this.RECIPROCITY.Name = "RECIPROCITY";
			this.RECIPROCITY.ReadOnly = true;
			this.RECIPROCITY.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.RECIPROCITY.Size = new System.Drawing.Size(306, 53);
			this.RECIPROCITY.TabIndex = 71;
			// 
			// label57
			// 
			this.label57.AutoSize = true;
			this.label57.Location = new System.Drawing.Point(14, 371);
			this.label57.Name = "label57";
			this.label57.Size = new System.Drawing.Size(53, 12);
			this.label57.TabIndex = 70;
			this.label57.Text = "相互作用";
			// 
			// SPEC_COND
			// 
			this.SPEC_COND.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.SPEC_COND.Location = new System.Drawing.Point(336, 309);
			this.SPEC_COND.Multiline = true;
			this.SPEC_COND.Name = "SPEC_COND";
			this.SPEC_COND.ReadOnly = true;
			this.SPEC_COND.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.SPEC_COND.Size = new System.Drawing.Size(306, 53);
			this.SPEC_COND.TabIndex = 69;
			// 
			// label50
			// 
			this.label50.AutoSize = true;
			this.label50.Location = new System.Drawing.Point(334, 293);
			this.label50.Name = "label50";
			this.label50.Size = new System.Drawing.Size(53, 12);
			this.label50.TabIndex = 68;
			this.label50.Text = "特殊用药";
			// 
			// NOTES
			// 
			this.NOTES.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.NOTES.Location = new System.Drawing.Point(16, 309);
			this.NOTES.Multiline = true;
			this.NOTES.Name = "NOTES";
			this.NOTES.ReadOnly = true;
			this.NOTES.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.NOTES.Size = new System.Drawing.Size(306, 53);
			this.NOTES.TabIndex = 67;
			// 
			// label51
			// 
			this.label51.AutoSize = true;
			this.label51.Location = new System.Drawing.Point(14, 293);
			this.label51.Name = "label51";
			this.label51.Size = new System.Drawing.Size(53, 12);
			this.label51.TabIndex = 66;
			this.label51.Text = "注意事项";
			// 
			// MED_DYN
			// 
			this.MED_DYN.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.MED_DYN.Location = new System.Drawing.Point(337, 84);
			this.MED_DYN.Multiline = true;
			this.MED_DYN.Name = "MED_DYN";
			this.MED_DYN.ReadOnly = true;
			this.MED_DYN.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.MED_DYN.Size = new System.Drawing.Size(306, 53);
			this.MED_DYN.TabIndex = 65;
			// 
			// label48
			// 
			this.label48.AutoSize = true;
			this.label48.Location = new System.Drawing.Point(335, 68);
			this.label48.Name = "label48";
			this.label48.Size = new System.Drawing.Size(65, 12);
			this.label48.TabIndex = 64;
			this.label48.Text = "药代动力学";
			// 
			// ADVERSE
			// 
			this.ADVERSE.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.ADVERSE.Location = new System.Drawing.Point(16, 233);
			this.ADVERSE.Multiline = true;
			this.ADVERSE.Name = "ADVERSE";
			this.ADVERSE.ReadOnly = true;
			this.ADVERSE.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.ADVERSE.Size = new System.Drawing.Size(306, 53);
			this.ADVERSE.TabIndex = 63;
			// 
			// label49
			// 
			this.label49.AutoSize = true;
			this.label49.Location = new System.Drawing.Point(14, 217);
			this.label49.Name = "label49";
			this.label49.Size = new System.Drawing.Size(53, 12);
			this.label49.TabIndex = 62;
			this.label49.Text = "不良反应";
			// 
			// USAGE
			// 
			this.USAGE.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.USAGE.Location = new System.Drawing.Point(336, 158);
			this.USAGE.Multiline = true;
			this.USAGE.Name = "USAGE";
			this.USAGE.ReadOnly = true;
			this.USAGE.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.USAGE.Size = new System.Drawing.Size(306, 53);
			this.USAGE.TabIndex = 61;
			// 
			// label47
			// 
			this.label47.AutoSize = true;
			this.label47.Location = new System.Drawing.Point(334, 142);
			this.label47.Name = "label47";
			this.label47.Size = new System.Drawing.Size(53, 12);
			this.label47.TabIndex = 60;
			this.label47.Text = "用法用量";
			// 
			// SUIT_DIS
			// 
			this.SUIT_DIS.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.SUIT_DIS.Location = new System.Drawing.Point(16, 158);
			this.SUIT_DIS.Multiline = true;
			this.SUIT_DIS.Name = "SUIT_DIS";
			this.SUIT_DIS.ReadOnly = true;
			this.SUIT_DIS.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.SUIT_DIS.Size = new System.Drawing.Size(306, 53);
			this.SUIT_DIS.TabIndex = 59;
			// 
			// label46
			// 
			this.label46.AutoSize = true;
			this.label46.Location = new System.Drawing.Point(14, 142);
			this.label46.Name = "label46";
			this.label46.Size = new System.Drawing.Size(41, 12);
			this.label46.TabIndex = 58;
			this.label46.Text = "适应症";
			// 
			// TABOO
			// 
			this.TABOO.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.TABOO.Location = new System.Drawing.Point(337, 233);
			this.TABOO.Multiline = true;
			this.TABOO.Name = "TABOO";
			this.TABOO.ReadOnly = true;
			this.TABOO.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.TABOO.Size = new System.Drawing.Size(306, 53);
			this.TABOO.TabIndex = 57;
			// 
			// label45
			// 
			this.label45.AutoSize = true;
			this.label45.Location = new System.Drawing.Point(334, 217);
			this.label45.Name = "label45";
			this.label45.Size = new System.Drawing.Size(29, 12);
			this.label45.TabIndex = 56;
			this.label45.Text = "禁忌";
			// 
			// TOXICITY
			// 
			this.TOXICITY.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.TOXICITY.Location = new System.Drawing.Point(16, 84);
			this.TOXICITY.Multiline = true;
			this.TOXICITY.Name = "TOXICITY";
			this.TOXICITY.ReadOnly = true;
			this.TOXICITY.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.TOXICITY.Size = new System.Drawing.Size(306, 53);
			this.TOXICITY.TabIndex = 55;
			// 
			// label44
			// 
			this.label44.AutoSize = true;
			this.label44.Location = new System.Drawing.Point(14, 68);
			this.label44.Name = "label44";
			this.label44.Size = new System.Drawing.Size(53, 12);
			this.label44.TabIndex = 54;
			this.label44.Text = "药理毒理";
			// 
			// PROPERTIES
			// 
			this.PROPERTIES.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.PROPERTIES.Location = new System.Drawing.Point(49, 35);
			this.PROPERTIES.Name = "PROPERTIES";
			this.PROPERTIES.ReadOnly = true;
			this.PROPERTIES.Size = new System.Drawing.Size(593, 21);
			this.PROPERTIES.TabIndex = 53;
			// 
			// label42
			// 
			this.label42.AutoSize = true;
			this.label42.Location = new System.Drawing.Point(14, 38);
			this.label42.Name = "label42";
			this.label42.Size = new System.Drawing.Size(29, 12);
			this.label42.TabIndex = 52;
			this.label42.Text = "性状";
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(569, 523);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(75, 23);
			this.btnExit.TabIndex = 1;
			this.btnExit.Text = "离开";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// COMPOSITION
			// 
			this.COMPOSITION.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(193)))));
			this.COMPOSITION.Location = new System.Drawing.Point(49, 7);
			this.COMPOSITION.Name = "COMPOSITION";
			this.COMPOSITION.ReadOnly = true;
			this.COMPOSITION.Size = new System.Drawing.Size(593, 21);
			this.COMPOSITION.TabIndex = 79;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(14, 10);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(29, 12);
			this.label1.TabIndex = 78;
			this.label1.Text = "成分";
			// 
			// frmDrugInfo
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(223)))), ((int)(((byte)(247)))));
			this.ClientSize = new System.Drawing.Size(656, 554);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmDrugInfo";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "药品说明书";
			this.Load += new System.EventHandler(this.frmDrugInfo_Load);
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Closing discards nothing, since every box on the form is read-only.
		/// </summary>
		private void btnExit_Click(object sender, System.EventArgs e)
		{
            this.Close();
		}

        private void frmDrugInfo_Load(object sender, System.EventArgs e)
        {
            // An empty key skips the query and leaves every box blank. A null key passes this
            // check, and the concatenation below turns it into an empty literal in the WHERE
            // clause.
            if (_prc_cde == "") return;
            // Single quotes in the key are doubled so the value stays inside the SQL string
            // literal; for example, O'B becomes O''B. The database formats MANUAL_DATE as
            // yyyy-mm-dd, so the box shows a date-only string.
            String sqlstr = "select PROPERTIES, TOXICITY, MED_DYN, SUIT_DIS, USAGE, SPEC_COND, \r\n"+
"       RECIPROCITY, ADVERSE, OVERDOSE, NOTES, STOR_COND, \r\n" +
"       to_char(MANUAL_DATE,'yyyy-mm-dd') MANUAL_DATE, TABOO,COMPOSITION \r\n" +
"  from INV_DRUG_DICT \r\n" +
" where PRC_CDE='" + (_prc_cde == null ? null : _prc_cde.Replace("'", "''")) + "'";
            DataSet ds = Share.dbAccess.ExecuteDataset(CommandType.Text, sqlstr, "INV_DRUG_DICT");
            // Zero rows and more than one row are both treated as no match. Every box is cleared
            // so no text from an earlier record remains.
            if (ds.Tables[0].Rows.Count != 1)
            {
                PROPERTIES.Clear();
                TOXICITY.Clear();
                MED_DYN.Clear();
                SUIT_DIS.Clear();
                USAGE.Clear();
                SPEC_COND.Clear();
                RECIPROCITY.Clear();
                ADVERSE.Clear();
                OVERDOSE.Clear();
                NOTES.Clear();
                STOR_COND.Clear();
                MANUAL_DATE.Clear();
                TABOO.Clear();
                COMPOSITION.Clear();

                ds.Dispose();
                return;
            }
            DataRow dr = ds.Tables[0].Rows[0];
            // ToString turns a DBNull column into an empty string, so null columns show as blank
            // boxes instead of throwing.
            PROPERTIES.Text=dr["PROPERTIES"].ToString();
            TOXICITY.Text = dr["TOXICITY"].ToString();
            MED_DYN.Text = dr["MED_DYN"].ToString();
            SUIT_DIS.Text = dr["SUIT_DIS"].ToString();
            USAGE.Text = dr["USAGE"].ToString();
            SPEC_COND.Text = dr["SPEC_COND"].ToString();
            RECIPROCITY.Text = dr["RECIPROCITY"].ToString();
            ADVERSE.Text = dr["ADVERSE"].ToString();
            OVERDOSE.Text = dr["OVERDOSE"].ToString();
            NOTES.Text = dr["NOTES"].ToString();
            STOR_COND.Text = dr["STOR_COND"].ToString();
            MANUAL_DATE.Text = dr["MANUAL_DATE"].ToString();
            TABOO.Text = dr["TABOO"].ToString();
            COMPOSITION.Text = dr["COMPOSITION"].ToString();
            ds.Dispose();
        }
	}
	/// <summary>
	/// Draws at 8 dots per label unit, so w=40 and h=30 give a 320x240 bitmap.
	/// </summary>
	public class PosPrinter
    {
        private const int OPEN_EXISTING = 3;

        private string _prnModel = "EZ1100P";
        private string prnPort = "LPT1";

        /// <summary>
        /// Opens the port name, such as LPT1, as a file so that raw bytes can be written to it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern IntPtr CreateFile(string lpFileName, int dwDesiredAccess, int dwShareMode,int lpSecurityAttributes, int dwCreationDisposition, int dwFlagsAndAttributes, int hTemplateFile);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "WriteFile", SetLastError = true)]
        private static extern bool WriteFile(int hFile, Byte[] lpBuffer, int nNumberOfBytesToWriter, out int lpNumberOfBytesWriten, out OVERLAPPED lpOverLapped);

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "CloseHandle")]
        private static extern bool CloseHandle(int hObject);

        private FileStream fs;
        private int iOffset;
        private int _labelWidth, _labelHeight;
        private Bitmap _image;
        private int _imageWidth, _imageHeight;
        private Graphics _imageGraphics;
        private int _pageGap = 4; // 卷筒标签有效打印距离

        /// <summary>
        /// Set by Open and used by Write and Close; it holds a live handle only during a single
        /// Print call.
        /// </summary>
        IntPtr iHandle;
        [StructLayout(LayoutKind.Sequential)]
        struct OVERLAPPED
        {
            int Internal;
            int InternalHigh;
            int Offset;
            int OffSetHigh;
            int hEvent;
        }

        public Bitmap Image
        {
            get { return _image; }
        }

        /// <summary>
        /// Anything drawn through this Graphics before Print runs ends up in the raster that is
        /// sent.
        /// </summary>
        public Graphics ImageGraphics
        {
            get { return _imageGraphics; }
        }
        /// <summary>
        /// Rotates 90 degrees about (X, Y) so the text runs down the label from that point. The
        /// transform replaces any earlier one and stays on the shared Graphics, so later draws
        /// through it, DrawBound included, use the same rotation.
        /// </summary>
        public void DrawString(string s, Font font, Brush brush, int X, int Y)
        {
            PointF p = new PointF(X, Y);
            System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();
            transform.RotateAt(90, p, System.Drawing.Drawing2D.MatrixOrder.Append);
            ImageGraphics.Transform = transform;

            ImageGraphics.DrawString(s, font, brush, X, Y);

        }
        #region -------Printer's function's-------
        bool Open()
        {
            // Share mode 0 asks for exclusive access, and OPEN_EXISTING requires the port to exist
            // already. A failure returns the invalid handle value -1, which becomes an exception.
            iHandle = CreateFile(prnPort, 0x40000000, 0, 0, OPEN_EXISTING, 0, 0); /** GENERIC_WRITE */
            if (iHandle.ToInt32() == -1)
            {
                throw new Exception("端口打开错误！");
            }
            return true;
        }
        bool Write(string MyString)
        {
            if (iHandle.ToInt32() == 1)
            {
                throw new Exception("端口未打开！");
            }

            int lpNumberOfBytesWriten;
            OVERLAPPED lpOverLapped;
            // Command text is encoded with the system ANSI code page, so any non-ASCII characters
            // depend on the machine's locale.
            Byte[] bByte = System.Text.Encoding.Default.GetBytes(MyString);
            bool bSuccess = WriteFile(iHandle.ToInt32(), bByte, bByte.Length, out lpNumberOfBytesWriten, out lpOverLapped);

            if (!bSuccess)
            {
                // WriteFile is imported with SetLastError, so the Win32 error code can be added to
                // the message.
                throw new Exception("写入指令错误！" + Marshal.GetLastWin32Error().ToString());
            }


            return bSuccess;
        }
        bool Write(byte[] mybyte)
        {
            if (iHandle.ToInt32() == 1)
            {
                throw new Exception("端口未打开！");
            }
            int lpNumberOfBytesWriten;
            OVERLAPPED lpOverLapped;
            // Raw bytes such as the packed raster go straight to WriteFile with no encoding step.
            bool bSuccess = WriteFile(iHandle.ToInt32(), mybyte, mybyte.Length, out lpNumberOfBytesWriten, out lpOverLapped);
            if (!bSuccess)
            {
                throw new Exception("写入指令错误！");
            }
            return bSuccess;
        }
        bool Close()
        {
            return CloseHandle(iHandle.ToInt32());
        }
        #endregion
        /// <summary>
        /// Both sizes are multiplied by 8 to get dots, so the image width is always a multiple of 8
        /// and each row packs into whole bytes. The fill is white because ImageData treats only
        /// pure white as background.
        /// </summary>
        public PosPrinter(string prnPort, int w, int h)
        {
            this.prnPort = prnPort;
            _labelWidth = w;
            _labelHeight = h;
            _imageWidth = w * 8;
            _imageHeight = h * 8;
            Rectangle rtImage = new Rectangle(0, 0, _imageWidth, _imageHeight);
            _image = new Bitmap(rtImage.Width, rtImage.Height);
            _imageGraphics = Graphics.FromImage(_image);
            _imageGraphics.FillRectangle(Brushes.White, rtImage);
        }
        /// <summary>
        /// Same setup as the other constructor, plus the model string that Print dispatches on.
        /// Without it, the field's default model is used.
        /// </summary>
        public PosPrinter(string prnPort, int w, int h, string prnModel)
        {
            this.prnPort = prnPort;
            _labelWidth = w;
            _labelHeight = h;
            _imageWidth = w * 8;
            _imageHeight = h * 8;
            Rectangle rtImage = new Rectangle(0, 0, _imageWidth, _imageHeight);
            _image = new Bitmap(rtImage.Width, rtImage.Height);
            _imageGraphics = Graphics.FromImage(_image);
            _imageGraphics.FillRectangle(Brushes.White, rtImage);
            _prnModel = prnModel;
        }
        /// <summary>
        /// Model matching ignores case through ToUpper. Returns 0 on success, or -1 for an unknown
        /// model or any send failure, with the reason in sMess.
        /// </summary>
        public int Print(out string sMess)
        {
            switch (_prnModel.ToUpper())
            {
                case "EZ1100P":
                    return Print_EZ1100P(out sMess);
                case "INTERMECPC4":
                    return Print_IntermecPC4(out sMess);
                case "ARGOXR400":
                    return Print_ArgoxR400(out sMess);
            }
            sMess = "没有指定打印机型号";
            return -1;
        }
        /// <summary>
        /// Draws a box inset by iPos at the top-left and by 2*iPos at the bottom-right; for a
        /// 320x240 image and iPos 5, the corners are (5,5) and (310,230).
        /// </summary>
        public void DrawBound(int iPos)
        {
            using (Pen pen = new Pen(Color.Black))
            {
                _imageGraphics.DrawLine(pen, new Point(iPos, iPos), new Point(_imageWidth - 2 * iPos, iPos));
                _imageGraphics.DrawLine(pen, new Point(iPos, _imageHeight - 2 * iPos), new Point(_imageWidth - 2 * iPos, _imageHeight - 2 * iPos));
                _imageGraphics.DrawLine(pen, new Point(iPos, iPos), new Point(iPos, _imageHeight - 2 * iPos));
                _imageGraphics.DrawLine(pen, new Point(_imageWidth - 2 * iPos, iPos), new Point(_imageWidth - 2 * iPos, _imageHeight - 2 * iPos));
            }
        }
        /// <summary>
        /// px selects polarity: with 0, white pixels become 0 bits and all others 1; with 1, the
        /// bits are inverted. Bits are shifted in most significant first, in row order, so white,
        /// black, then six whites with px 0 give 0x40, which is 64.
        /// </summary>
        private unsafe byte[] ImageData(int px)//将Image转化为byte数组命令
        {
            int iData = 0;
            // creation of bitmap data buffer 
            Byte[] data = new Byte[_imageWidth * _imageHeight / 8];
            // Locking as 32bpp ARGB gives four bytes per pixel and a stride of exactly width*4, so
            // moving the pointer by 4 per pixel walks across rows without gaps.
            System.Drawing.Imaging.BitmapData bmData = _image.LockBits(new System.Drawing.Rectangle(0, 0, _imageWidth, _imageHeight), System.Drawing.Imaging.ImageLockMode.ReadWrite, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            //The address for the scan0 
            byte* pPixel = (byte*)(void*)bmData.Scan0;
            int curByte = 0, curBit = 0;
            for (int i = 0; i < _imageHeight; i++)
            {
                for (int j = 0; j < _imageWidth; j++)
                {
                    //根据读到的值确定data的值, data有8位组成, 每一为对应一个像素.注意像素排列顺序:从上到下, 从左到右
                    if (*(pPixel) == 0xFF && *(pPixel + 1) == 0xFF && *(pPixel + 2) == 0xFF && *(pPixel + 3) == 0xFF)
                    {
                        // Reached only when all four bytes are 0xFF, an opaque pure white pixel.
                        // Grey anti-aliased text edges take the else branch and count as ink when
                        // px is 0.
                        if (px == 0) curByte *= 2; else curByte = curByte * 2 + 1;
                    }
                    else
                    {
                        if (px == 0) curByte = curByte * 2 + 1; else curByte *= 2;
                    }
                    curBit++;
                    // Each row holds a multiple of 8 dots, so a byte is stored exactly at each
                    // row's end and never mixes two rows.
                    if (curBit == 8)
                    {
                        data[iData] = (byte)curByte;
                        iData++;
                        curByte = 0;
                        curBit = 0;
                    }
                    pPixel += 4;
                }
            }
            // The bits must be unlocked before the bitmap is drawn on or locked again.
            _image.UnlockBits(bmData);
            return data;

        }
        /// <summary>
        /// Sends setup commands, then a header whose numbers are the row width in bytes
        /// (_imageWidth/8, equal to _labelWidth) and the height in dots. The image packed with px 0
        /// and an end command follow. Any exception from Open or Write is caught, the handle is
        /// closed, and -1 is returned with the message.
        /// </summary>
        private int Print_EZ1100P(out string sMess)
        {
            try
            {
                sMess = "";
                Open();
                Write("^Q" + _labelHeight.ToString() + "," + _pageGap.ToString() + "\r");
                Write("^W" + _labelWidth.ToString() + "\r");
                Write("^H10\r");
                Write("^P1\r");
                Write("^S4\r");
                Write("^AD\r");
                Write("^C1\r");
                Write("^R0\r");
                Write("~Q+0\r");
                Write("^O0\r");
                Write("^D0\r");
                Write("^E12\r");
                Write("~R90\r");
                Write("^L" + "\r");
                Write("Q1,0," + (_imageWidth / 8).ToString() + "," + _imageHeight.ToString() + "\r");
                Write(ImageData(0));
                Write("E\r");
                Close();
                return 0;
            }
            catch (System.Exception e)
            {
                sMess = e.Message;
                Close();
                return -1;
            }
        }
        /// <summary>
        /// Follows the same open, header, raster, print and close order, but packs with px 1, so
        /// white becomes 1 bits. The header ends with a comma so the raster bytes follow it
        /// directly.
        /// </summary>
        private int Print_IntermecPC4(out string sMess)
        {
            try
            {
                sMess = "";
                Open();
                Write("\r");
                Write("q" + (_labelWidth * 8).ToString() + "\r");
                Write("N\r");
                Write("GW0,12," + (_imageWidth / 8).ToString() + "," + _imageHeight.ToString() + ",");
                Write(ImageData(1));
                Write("P\r");
                Close();
                return 0;
            }
            catch (System.Exception e)
            {
                sMess = e.Message;
                Close();
                return -1;
            }
        }
        /// <summary>
        /// Sends label height, _pageGap and dot width before the raster and uses CRLF line ends. It
        /// also packs with px 1, and a CRLF after the raster separates it from the print command.
        /// </summary>
        private int Print_ArgoxR400(out string sMess)
        {
            try
            {
                sMess = "";
                Open();
                Write("\r\n");
                Write("Q" + _labelHeight.ToString() + "," + _pageGap.ToString() + "\r\n");
                Write("q" + (_labelWidth * 8).ToString() + "\r\n");
                Write("D8\r\n");
                Write("OD\r\n");
                Write("N\r\n");
                Write("GW0,12," + (_imageWidth / 8).ToString() + "," + _imageHeight.ToString() + ",");
                Write(ImageData(1));
                Write("\r\n");
                Write("P1\r\n");
                Close();
                return 0;
            }
            catch (System.Exception e)
            {
                sMess = e.Message;
                Close();
                return -1;
            }
        }
    }
}
