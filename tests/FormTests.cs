/*
 * Drives two host windows against rows seeded through the TestBase helpers. frmDrugInfo is shown
 * without blocking and its boxes are read by name. Replace runs modally through WhileModal, whose
 * callback fills the Replace window once, presses Sure and then, if the window is still open,
 * Exit; it also answers any box that has a Yes button. The Replace test reuses the same two lines
 * across four dialogs, so each case relies on the earlier ones leaving the tables as they were.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace Omd_Class.Tests
{
    public class FormTests : TestBase
    {
        /// <summary>
        /// Find also searches nested controls, and Single throws when no control or more than one
        /// has the name, so a renamed or duplicated box fails the test.
        /// </summary>
        private static string Box(Form f, string sName)
        {
            return f.Controls.Find(sName, true).Single().Text;
        }

        [Fact]
        public void DrugInfo_ShowsTheDrugsTexts_AndClearsForAnUnknownCode()
        {
            Clear("INV_DRUG_DICT");
            // USAGE is a reserved word in MariaDB, so the column is written as a double-quoted
            // identifier.
            Sql("insert into INV_DRUG_DICT(PRC_CDE,GEN_NM,\"USAGE\",TABOO,STOR_COND,MANUAL_DATE) values('D1','阿莫西林','一次2粒','青霉素过敏者禁用','密封',date '2024-05-01')");
            frmDrugInfo frm = new frmDrugInfo();
            frm._prc_cde = "D1";
            frm.Show();
            Assert.Equal("一次2粒", Box(frm, "USAGE"));
            Assert.Equal("青霉素过敏者禁用", Box(frm, "TABOO"));
            Assert.Equal("2024-05-01", Box(frm, "MANUAL_DATE"));
            frm.Close();

            frmDrugInfo frm2 = new frmDrugInfo();
            frm2._prc_cde = "NONE";
            frm2.Show();
            Assert.Equal("", Box(frm2, "USAGE"));
            frm2.Close();
        }
            [Fact]
        public void Replace_ConfirmedChangesThePendingLines_AnUnpickedCodeChangesNothing()
        {
            LookupTests.Drugs("IMD1");
            Clear("MDI_DLVY", "MDI_ORDER", "OPD_PRESC_PRICE");
            // Two lines of P1 for D1: ORD_SEQ 1 is pending (DLVY_FLG N) and ORD_SEQ 2 is already
            // dispensed (Y). Each has an order row and a price row of 9 × 2 = 18.
            foreach (string s in new[] { "1,N", "2,Y" })
            {
                string[] a = s.Split(',');
                Sql($"insert into MDI_DLVY(MED_SEQ,DT_SEQ,ORD_SEQ,PRC_CDE,DLVY_FLG,DC_FLG) values('M{a[0]}','P1',{a[0]},'D1','{a[1]}','N')");
                Sql($"insert into MDI_ORDER(DT_SEQ,ORD_SEQ,PRC_CDE) values('P1',{a[0]},'D1')");
                Sql($"insert into OPD_PRESC_PRICE(REG_SEQ,PS_SEQ,PRC_CDE,PRC_NM,RTL_PRC,QTY,TOT_AMT,PRC_TYPE,SOURCE) values('P1',{a[0]},'D1','旧',9,2,18,'1','I')");
            }
            string sAll = "select group_concat(PRC_CDE order by ORD_SEQ) from ";
            // Typing without Enter runs no search, so nothing is picked: success stays 0 and both
            // lines keep D1.
            Replace frm = Show(new Replace { OldPrc_Cde = "D1", sPiva_Flg = "N" }, "阿莫", false);
            Assert.Equal(0, frm.success);
            Assert.Equal("D1,D1", Value(sAll + "MDI_DLVY"));
            //选了药品后又改了名称、未重新查找：不按原先选的替换
            frm = Show(new Replace { OldPrc_Cde = "D1", sPiva_Flg = "N" }, "amxp", true, "阿司匹林");
            Assert.Equal(0, frm.success);
            Assert.Equal("D1,D1", Value(sAll + "MDI_ORDER"));
            //最后一个表更新失败：前两个表也不改
            Sql("create trigger MDI_DLVY_FAIL before update on MDI_DLVY for each row begin signal sqlstate '45000'; end");
            try { frm = Show(new Replace { OldPrc_Cde = "D1", sPiva_Flg = "N" }, "amxp", true); }
            finally { Sql("drop trigger MDI_DLVY_FAIL"); }
            Assert.Equal("D1,D1", Value(sAll + "MDI_ORDER"));
            Assert.Equal("D1,D1", Value("select group_concat(PRC_CDE order by PS_SEQ) from OPD_PRESC_PRICE"));

            // Only the pending ORD_SEQ 1 switches to D2; the dispensed ORD_SEQ 2 keeps D1 in every
            // table.
            frm = Show(new Replace { OldPrc_Cde = "D1", sPiva_Flg = "N" }, "amxp", true);
            Assert.Equal(1, frm.success);
            Assert.Equal("D2", frm.NewPrc_Cde);
            Assert.Equal("AD2,B,,", frm.NewLoc_No);
            Assert.Equal("D2,D1", Value(sAll + "MDI_DLVY"));
            Assert.Equal("Y", Value("select REPLACE_FLG from MDI_DLVY where ORD_SEQ=1"));
            Assert.Equal("D2,D1", Value("select group_concat(PRC_CDE order by ORD_SEQ) from MDI_ORDER"));
            // TOT_AMT is D2's price times the line's QTY: 1.5 × 2 = 3.
            Assert.Equal("D2|商D2|1.5|3", Value("select PRC_CDE||'|'||PRC_NM||'|'||RTL_PRC||'|'||TOT_AMT from OPD_PRESC_PRICE where PS_SEQ=1"));
            Assert.Equal("D1", Value("select PRC_CDE from OPD_PRESC_PRICE where PS_SEQ=2"));
        }

        //宿主显示替换窗口：输入药品（bEnter时回车查找，sEdit为查找后又改成的名称），按确定并在确认框中选"是"，未关闭时按离开
        private static Replace Show(Replace frm, string sInput, bool bEnter, string sEdit = null)
        {
            bool bDone = false;
            WhileModal(() => frm.ShowDialog(), f =>
            {
                if (f is Replace && !bDone)
                {
                    bDone = true;
                    TextBox tb = (TextBox)f.Controls.Find("tbNewPrc_Nm", true).Single();
                    tb.Text = sInput;
                    if (bEnter)
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tb, new object[] { new KeyEventArgs(Keys.Return) });
                    if (sEdit != null)
                        tb.Text = sEdit;
                    // BeginInvoke queues the clicks to run in the dialog's message loop after this
                    // callback returns. A confirmation box opened by Sure runs modally, so
                    // PerformClick returns only once that box is closed.
                    f.BeginInvoke((Action)delegate
                    {
                        ((Button)f.Controls.Find("btnSure", true).Single()).PerformClick();
                        // If Sure left the window open, as when nothing was picked, Exit closes it
                        // so that ShowDialog returns.
                        if (f.Visible)
                            ((Button)f.Controls.Find("btnExit", true).Single()).PerformClick();
                    });
                    return true;
                }
                // Any other window with a Yes button, in English or Chinese, is treated as the
                // confirmation box, and its click is queued the same way.
                Button yes = f.Controls.OfType<Button>().FirstOrDefault(b => b.Text.Contains("Yes") || b.Text.Contains("是"));
                if (yes != null)
                    f.BeginInvoke((Action)yes.PerformClick);
                return yes != null || f is Replace;
            });
            return frm;
        }
    }
}
