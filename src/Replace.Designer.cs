namespace Omd_Class
{
    partial class Replace
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnSure = new System.Windows.Forms.Button();
            this.btnExit = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbNewPrc_Nm = new System.Windows.Forms.TextBox();
            this.lbOldPrc_Nm = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSure
            // 
            this.btnSure.Location = new System.Drawing.Point(118, 101);
            this.btnSure.Name = "btnSure";
            this.btnSure.Size = new System.Drawing.Size(75, 23);
            this.btnSure.TabIndex = 2;
            this.btnSure.Text = "确定";
            this.btnSure.UseVisualStyleBackColor = true;
            this.btnSure.Click += new System.EventHandler(this.btnSure_Click);
            // 
            // btnExit
            // 
            this.btnExit.Location = new System.Drawing.Point(212, 101);
            this.btnExit.Name = "btnExit";
            this.btnExit.Size = new System.Drawing.Size(75, 23);
            this.btnExit.TabIndex = 3;
            this.btnExit.Text = "离开";
            this.btnExit.UseVisualStyleBackColor = true;
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.tbNewPrc_Nm);
            this.panel1.Controls.Add(this.lbOldPrc_Nm);
            this.panel1.Controls.Add(this.label2);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(301, 93);
            this.panel1.TabIndex = 4;
            // 
            // tbNewPrc_Nm
            // 
            this.tbNewPrc_Nm.Location = new System.Drawing.Point(75, 53);
            this.tbNewPrc_Nm.Name = "tbNewPrc_Nm";
            this.tbNewPrc_Nm.Size = new System.Drawing.Size(213, 21);
            this.tbNewPrc_Nm.TabIndex = 10;
            this.tbNewPrc_Nm.DoubleClick += new System.EventHandler(this.tbNewPrc_Nm_DoubleClick);
            this.tbNewPrc_Nm.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tbNewPrc_Nm_KeyDown);
            // 
            // lbOldPrc_Nm
            // 
            this.lbOldPrc_Nm.AutoSize = true;
            this.lbOldPrc_Nm.Location = new System.Drawing.Point(73, 16);
            this.lbOldPrc_Nm.Name = "lbOldPrc_Nm";
            this.lbOldPrc_Nm.Size = new System.Drawing.Size(0, 12);
            this.lbOldPrc_Nm.TabIndex = 9;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(11, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(65, 12);
            this.label2.TabIndex = 8;
            this.label2.Text = "原始药品：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(11, 56);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(65, 12);
            this.label1.TabIndex = 7;
            this.label1.Text = "替换药品：";
            // 
            // Replace
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(301, 136);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnExit);
            this.Controls.Add(this.btnSure);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Replace";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "替换药品";
            this.Load += new System.EventHandler(this.Replace_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnSure;
        private System.Windows.Forms.Button btnExit;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox tbNewPrc_Nm;
        private System.Windows.Forms.Label lbOldPrc_Nm;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
    }
}
