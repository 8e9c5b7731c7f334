// Stand-in for Crystal Reports' CrystalDecisions.CrystalReports.Engine.ReportDocument.
// There is no report layout here: a report is a plain listing (its name, its parameters and the rows
// of each data-source table), which PrintToPrinter prints and CrystalReportViewer shows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : IDisposable
    {
        private DataSet _dataSource;
        private readonly List<string> _paramNames = new List<string>();
        private readonly Dictionary<string, object> _paramValues =
            new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly PrintOptions _printOptions = new PrintOptions();

        public PrintOptions PrintOptions
        {
            get { return _printOptions; }
        }

        public void SetDataSource(DataSet dataSet)
        {
            _dataSource = dataSet;
        }

        public void SetParameterValue(string name, object val)
        {
            if (!_paramValues.ContainsKey(name))
                _paramNames.Add(name);
            _paramValues[name] = val;
        }

        /// <summary>The listing shown by the viewer and printed by PrintToPrinter.</summary>
        internal List<string> BuildListing()
        {
            List<string> lines = new List<string>();
            lines.Add("Report: " + GetType().Name);
            if (_paramNames.Count > 0)
            {
                lines.Add("");
                lines.Add("Parameters:");
                foreach (string name in _paramNames)
                    lines.Add("  " + name + " = " + CellText(_paramValues[name]));
            }
            if (_dataSource == null)
                return lines;
            foreach (DataTable table in _dataSource.Tables)
            {
                int rowCount = 0;
                foreach (DataRow row in table.Rows)
                    if (row.RowState != DataRowState.Deleted)
                        rowCount++;
                lines.Add("");
                lines.Add("Table " + table.TableName + " (" + rowCount + " rows):");
                string[] cells = new string[table.Columns.Count];
                for (int i = 0; i < cells.Length; i++)
                    cells[i] = table.Columns[i].ColumnName;
                lines.Add(string.Join(" | ", cells));
                foreach (DataRow row in table.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    for (int i = 0; i < cells.Length; i++)
                        cells[i] = CellText(row[i]);
                    lines.Add(string.Join(" | ", cells));
                }
            }
            return lines;
        }

        private static string CellText(object value)
        {
            if (value == null || value == DBNull.Value)
                return "";
            return Convert.ToString(value).Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }

        /// <summary>
        /// Prints the listing on PrintOptions.PrinterName (the default printer when empty).
        /// Pages startPageN..endPageN (0 = from the first / to the last), nCopies times,
        /// collated (all pages, then again) or not (each page nCopies times).
        /// </summary>
        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
            List<string> lines = BuildListing();
            using (PrintDocument doc = new PrintDocument())
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                doc.DocumentName = GetType().Name;
                if (_printOptions.PrinterName.Length > 0)
                    doc.PrinterSettings.PrinterName = InstalledPrinter(_printOptions.PrinterName);
                if (!doc.PrinterSettings.IsValid)
                    throw new InvalidPrinterException(doc.PrinterSettings);

                if (_printOptions.PaperSize != CrystalDecisions.Shared.PaperSize.DefaultPaperSize)
                {
                    System.Drawing.Printing.PaperSize paper = FindPaper(doc.PrinterSettings, (PaperKind)_printOptions.PaperSize);
                    if (paper != null)
                        doc.DefaultPageSettings.PaperSize = paper;
                }
                if (_printOptions.PaperOrientation != PaperOrientation.DefaultPaperOrientation)
                    doc.DefaultPageSettings.Landscape = _printOptions.PaperOrientation == PaperOrientation.Landscape;

                // The copies are drawn here, so the job itself asks for one copy.
                int copies = Math.Max(1, nCopies);
                int firstPage = Math.Max(1, startPageN);
                int lastPage = endPageN > 0 ? endPageN : int.MaxValue;
                List<int> pageStarts = null;   // first line of each page, found on the first page
                List<int> sequence = null;     // pages to print, in order (0-based)
                int printed = 0;

                doc.PrintPage += delegate (object sender, PrintPageEventArgs e)
                {
                    // Lay out in points: libgdiplus (Mono) measures and draws text in points whatever
                    // the page unit, so in the default unit (1/100 inch) text and page would not agree.
                    e.Graphics.PageUnit = GraphicsUnit.Point;
                    Rectangle m = e.MarginBounds;
                    RectangleF bounds = new RectangleF(m.X * 0.72f, m.Y * 0.72f, m.Width * 0.72f, m.Height * 0.72f);
                    if (pageStarts == null)
                    {
                        pageStarts = new List<int>();
                        for (int next = 0; next < lines.Count; next = LayOutPage(e.Graphics, font, bounds, lines, next, false))
                            pageStarts.Add(next);
                        sequence = new List<int>();
                        int last = Math.Min(lastPage, pageStarts.Count);
                        for (int c = 0; c < (collated ? copies : 1); c++)
                            for (int p = firstPage; p <= last; p++)
                                for (int k = 0; k < (collated ? 1 : copies); k++)
                                    sequence.Add(p - 1);
                    }
                    if (printed < sequence.Count)
                        LayOutPage(e.Graphics, font, bounds, lines, pageStarts[sequence[printed]], true);
                    printed++;
                    e.HasMorePages = printed < sequence.Count;
                };
                doc.Print();
            }
        }

        // The installed printer of that name (names ignore case); Mono fails on an unknown name, so check first.
        private static string InstalledPrinter(string name)
        {
            foreach (string installed in PrinterSettings.InstalledPrinters)
                if (string.Equals(installed, name, StringComparison.OrdinalIgnoreCase))
                    return installed;
            throw new ArgumentException("Printer \"" + name + "\" is not installed.", "PrinterName");
        }

        // The printer's paper of that kind; by name too ("A5"), as Mono lists most papers with RawKind 0.
        // Null (printer's default paper) when the printer has none.
        private static System.Drawing.Printing.PaperSize FindPaper(PrinterSettings settings, PaperKind kind)
        {
            foreach (System.Drawing.Printing.PaperSize size in settings.PaperSizes)
                if (size.RawKind == (int)kind)
                    return size;
            foreach (System.Drawing.Printing.PaperSize size in settings.PaperSizes)
                if (string.Equals(size.PaperName, kind.ToString(), StringComparison.OrdinalIgnoreCase))
                    return size;
            return null;
        }

        // Lays out (and draws, if asked) one page of lines from line 'from'; returns the first line of the next page.
        private static int LayOutPage(Graphics g, Font font, RectangleF bounds, List<string> lines, int from, bool draw)
        {
            float y = bounds.Top;
            int i = from;
            while (i < lines.Count)
            {
                string text = lines[i].Length == 0 ? " " : lines[i];
                SizeF size = g.MeasureString(text, font, (int)bounds.Width);
                if (i > from && y + size.Height > bounds.Bottom)
                    break;
                if (draw)
                    g.DrawString(text, font, Brushes.Black, new RectangleF(bounds.Left, y, bounds.Width, size.Height));
                y += size.Height;
                i++;
            }
            return i;
        }

        public void Close()
        {
            _dataSource = null;
            _paramNames.Clear();
            _paramValues.Clear();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
