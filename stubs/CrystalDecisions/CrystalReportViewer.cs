// Stand-in for Crystal Reports' CrystalDecisions.Windows.Forms.CrystalReportViewer:
// shows the plain listing of the ReportDocument set as ReportSource in a read-only text box.
using System.Drawing;
using System.Windows.Forms;
using CrystalDecisions.CrystalReports.Engine;

namespace CrystalDecisions.Windows.Forms
{
    public class CrystalReportViewer : Control
    {
        private readonly TextBox _text = new TextBox();
        private object _reportSource;

        public CrystalReportViewer()
        {
            _text.Multiline = true;
            _text.ReadOnly = true;
            _text.WordWrap = false;
            _text.ScrollBars = ScrollBars.Both;
            _text.BackColor = SystemColors.Window;
            _text.Dock = DockStyle.Fill;
            Controls.Add(_text);
        }

        public object ReportSource
        {
            get { return _reportSource; }
            set
            {
                _reportSource = value;
                // Any other source, such as a report file path, gives an empty box here, whereas
                // Crystal's viewer opens that file.
                ReportDocument report = value as ReportDocument;
                _text.Lines = report == null ? new string[0] : report.BuildListing().ToArray();
            }
        }
    }
}
