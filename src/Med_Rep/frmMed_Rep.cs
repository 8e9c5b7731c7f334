using System.Windows.Forms;

namespace Med_Rep
{
    /// <summary>
    /// 报表预览：the caller sets repView.ReportSource and calls ShowDialog().
    /// </summary>
    public partial class frmMed_Rep : Form
    {
        public frmMed_Rep()
        {
            InitializeComponent();
        }
    }
}
