/*
 * Shared helpers for database-backed Windows Forms tests. The static constructor puts Omd.ini
 * beside the host executable before any test runs. The SQL helpers go through Share.dbAccess.
 * WhileModal closes message boxes while an action runs. ClearPdf before printing lets PdfText wait
 * for, and read, only newly printed PDFs.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    //测试公共部分：造数据、读表、关闭消息框、读打印出的PDF
    [Collection("db")]
    public abstract class TestBase
    {
        //宿主程序的Omd.ini在其exe旁边；测试的宿主是testhost
        static TestBase()
        {
            string sIni = Path.Combine(Application.StartupPath, "Omd.ini");
            // The file is copied only when it is missing or its content differs from the test
            // copy.
            if (!File.Exists(sIni) || File.ReadAllText(sIni) != File.ReadAllText("Omd.ini"))
                File.Copy("Omd.ini", sIni, true);
        }

        protected static void Sql(string sSql)
        {
            // A result of -1 is treated as failure and raised with the statement text.
            if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sSql) == -1)
                throw new Exception("SQL failed: " + sSql);
        }

        protected static void Clear(params string[] aTable)
        {
            foreach (string sTable in aTable)
                Sql("delete from " + sTable);
        }

        protected static DataTable Rows(string sSql)
        {
            return Share.dbAccess.ExecuteDataTable(CommandType.Text, sSql);
        }

        protected static string Value(string sSql)
        {
            object obj = Share.dbAccess.ExecuteScalar(CommandType.Text, sSql, null);
            // A null scalar becomes an empty string; DBNull also converts to "".
            return obj == null ? "" : obj.ToString();
        }

        //在对话框出现时执行act（用计时器在同一UI线程上运行），返回所有已关闭消息框的文字
        protected static string WhileModal(Action act, Func<Form, bool> onForm)
        {
            string sText = "";
            // A Windows Forms timer ticks on the UI thread, so the handler runs only while act
            // pumps messages, such as inside a modal dialog loop.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                {
                    // When onForm returns true for a modal form, the caller has handled it and the
                    // form is skipped; any other form falls through to the message box check.
                    if (f.Modal && onForm(f))
                        continue;
                    // Message boxes are found by runtime type name, and their text is appended
                    // with newlines before they are closed.
                    if (f.GetType().Name == "MessageBoxForm")
                    {
                        //Mono的MessageBoxForm把正文放在私有字段msgbox_text里
                        sText += (sText == "" ? "" : "\n") + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                        f.Close();
                    }
                }
            };
            timer.Start();
            // The finally block stops the timer even if act throws.
            try { act(); }
            finally { timer.Stop(); timer.Dispose(); }
            return sText;
        }

        protected static string CloseMessages(Action act)
        {
            // Because the predicate is false for every form, only message boxes are closed.
            return WhileModal(act, f => false);
        }

        //标签打印机的端口：PosPrinter写到LPT1的指令落在OMD_LPT_DIR（默认/var/tmp/omd_lpt）下的LPT1文件里
        protected static string Lpt
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("OMD_LPT_DIR") ?? "/var/tmp/omd_lpt", "LPT1"); }
        }

        protected static string PdfDir
        {
            get { return Environment.GetEnvironmentVariable("OMD_PDF_DIR") ?? "/var/tmp/omd_pdf"; }
        }

        protected static void ClearPdf()
        {
            if (File.Exists(Lpt)) File.Delete(Lpt);
            foreach (string f in Directory.GetFiles(PdfDir, "*.pdf"))
                File.Delete(f);
        }

        //等待cups-pdf写出的PDF，返回全部文字
        protected static string PdfText(int iCount = 1)
        {
            string[] aFile = new string[0];
            // Polls up to 300 times at 100 ms, about 30 seconds, until at least iCount PDFs exist.
            for (int i = 0; i < 300 && aFile.Length < iCount; i++)
            {
                Thread.Sleep(100);
                aFile = Directory.GetFiles(PdfDir, "*.pdf");
            }
            Assert.True(aFile.Length >= iCount, "no PDF printed");
            Thread.Sleep(500);
            string sText = "";
            // Sorting by write time joins the text in print order; every PDF present is read, even
            // beyond iCount.
            foreach (string f in aFile.OrderBy(File.GetLastWriteTime))
            {
                // The "-" argument sends the text to standard output, which is read fully before
                // WaitForExit.
                Process p = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + f + "\" -") { RedirectStandardOutput = true, UseShellExecute = false });
                sText += p.StandardOutput.ReadToEnd();
                p.WaitForExit();
            }
            return sText;
        }
    }
}
