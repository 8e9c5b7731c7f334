/*
 * Preview dialog form whose constructor only runs the designer's InitializeComponent.
 */
using System.Windows.Forms;

namespace Med_Rep
{
    /// <summary>
    /// 报表预览：调用者设好repView.ReportSource后ShowDialog()
    /// </summary>
    public partial class frmMed_Rep : Form
    {
        public frmMed_Rep()
        {
            InitializeComponent();
        }
    }
}
