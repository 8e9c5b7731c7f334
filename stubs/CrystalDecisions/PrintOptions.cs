// Stand-in for Crystal Reports' CrystalDecisions.CrystalReports.Engine.PrintOptions:
// the printer, paper and orientation ReportDocument.PrintToPrinter uses.
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class PrintOptions
    {
        private string _printerName = "";

        /// <summary>Printer to print to; empty means the default printer.</summary>
        public string PrinterName
        {
            get { return _printerName; }
            set { _printerName = value ?? ""; }
        }

        /// <summary>Paper to print on; DefaultPaperSize keeps the printer's own.</summary>
        public CrystalDecisions.Shared.PaperSize PaperSize { get; set; }

        /// <summary>Orientation; DefaultPaperOrientation keeps the printer's own.</summary>
        public PaperOrientation PaperOrientation { get; set; }
    }
}
