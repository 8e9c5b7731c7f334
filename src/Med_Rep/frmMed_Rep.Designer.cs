namespace Med_Rep
{
    partial class frmMed_Rep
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.repView = new CrystalDecisions.Windows.Forms.CrystalReportViewer();
            this.SuspendLayout();
            // 
            // repView
            // 
            this.repView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.repView.Location = new System.Drawing.Point(0, 0);
            this.repView.Name = "repView";
            this.repView.Size = new System.Drawing.Size(784, 561);
            this.repView.TabIndex = 0;
            // 
            // frmMed_Rep
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(784, 561);
            this.Controls.Add(this.repView);
            this.Name = "frmMed_Rep";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "报表预览";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.ResumeLayout(false);

        }

        #endregion

        public CrystalDecisions.Windows.Forms.CrystalReportViewer repView;
    }
}
