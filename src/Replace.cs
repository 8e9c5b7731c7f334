/*
 * Dialog that moves one drug code to another on delivery rows whose DLVY_FLG and DC_FLG are 'N',
 * together with the orders and charge lines tied to them. The caller sets OldPrc_Cde and sPiva_Flg
 * before showing it and reads success afterward: 1 after a commit, -1 after a declined
 * confirmation, a failed update or a failed search, otherwise 0. Enter or a double-click in the
 * text box runs a drug search that fills NewPrc_Cde and NewLoc_No, and the confirm button checks
 * that choice before running three updates in one transaction.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Oracle.DataAccess.Client;

namespace Omd_Class
{
    public partial class Replace : Form
    {
        /// <summary>
        /// Read once when the form is constructed and passed as the stock to every search.
        /// </summary>
        string _Imd_Stock = Imd_Class.GetImdStk();
        public string OldPrc_Cde = "";
        public string NewPrc_Cde = "";
        public string NewLoc_No = "";
        public string Item_Cde = "";
        public string sPiva_Flg = "";
        public int success = 0;
        public Replace()
        {
            InitializeComponent();
        }

        private void btnExit_Click(object sender, EventArgs e)
        {
            success = 0;
            Close();
        }

        private void btnSure_Click(object sender, EventArgs e)
        {
            // Does nothing when no search result is held or the text no longer equals the name of
            // NewPrc_Cde, so an edited name needs a new search before confirming.
            if (tbNewPrc_Nm.Text.Trim() == "" || NewPrc_Cde == "" || tbNewPrc_Nm.Text.Trim() != Omd_Class.GetPrc_Nm(NewPrc_Cde).Trim())//改了名称未重新查找
            { }
            else if (OldPrc_Cde == NewPrc_Cde)
            {
                MessageBox.Show("请选择不同药品替换！");
            }
            else if (MessageBox.Show("是否确定将药品：" + lbOldPrc_Nm.Text + "\r\n替换为：" + tbNewPrc_Nm.Text.Trim(), "替换药品", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
            {
                success = -1;
            }
            else
            {
                // sPiva_Flg "N" picks MDI_DLVY; any other value, including the empty default,
                // keeps MDI_PIVA_DLVY.
                string sTable_piva = "MDI_PIVA_DLVY";
                if (sPiva_Flg == "N")
                    sTable_piva = "MDI_DLVY";
                string sql1 = "Update "+ sTable_piva + " Set PRC_CDE=:NewPrc_Cde,REPLACE_FLG='Y'  Where PRC_CDE=:OldPrc_Cde   And DLVY_FLG='N'   And DC_FLG='N'";
                OracleParameter[] params1 = new OracleParameter[] {
                    new OracleParameter("NewPrc_Cde", NewPrc_Cde),
                    new OracleParameter("OldPrc_Cde", OldPrc_Cde) };
                string sql2 = "Update MDI_ORDER a Set PRC_CDE=:NewPrc_Cde Where Exists (Select 1 From "+ sTable_piva + " Where PRC_CDE=:OldPrc_Cde                  And DLVY_FLG='N'                  And DC_FLG='N'                   And DT_SEQ=a.DT_SEQ                   And ORD_SEQ=a.ORD_SEQ)";
                OracleParameter[] params2 = new OracleParameter[] {
                    new OracleParameter("NewPrc_Cde", NewPrc_Cde),
                    new OracleParameter("OldPrc_Cde", OldPrc_Cde) };
                // Touches only type '1', source 'I' charge lines still holding the old code and
                // matched to a pending delivery row through REG_SEQ and PS_SEQ; TOT_AMT is
                // recomputed per line, e.g. price 2.5 with QTY 4 gives 10.
                string sql4 = "Update Opd_Presc_Price a Set PRC_CDE=:NewPrc_Cde,                             PRC_NM=:NewPrc_Nm,                             RTL_PRC=:Rtl_Prc,                             TOT_AMT=:Tot_Prc*QTY  Where Exists (Select 1 From "+ sTable_piva + " Where PRC_CDE=:OldPrc_Cde1                  And DLVY_FLG='N'                  And DC_FLG='N'                   And DT_SEQ=a.REG_SEQ                   And ORD_SEQ=a.PS_SEQ)   And PRC_TYPE='1'   And PRC_CDE=:OldPrc_Cde2  And SOURCE='I'";// 更新记费表的药品代码
                // Values follow the order the placeholders appear, so the old code is given twice
                // under two names, and one looked-up price feeds both RTL_PRC and the total.
                OracleParameter[] params4 = new OracleParameter[] {
                    new OracleParameter("NewPrc_Cde", NewPrc_Cde),
                    new OracleParameter("NewPrc_Nm", Omd_Class.GetBus_Nm(NewPrc_Cde)),
                    new OracleParameter("Rtl_Prc", Imd_Class.GetPrc(NewPrc_Cde, "0")),
                    new OracleParameter("Tot_Prc", Imd_Class.GetPrc(NewPrc_Cde, "0")),
                    new OracleParameter("OldPrc_Cde1", OldPrc_Cde),
                    new OracleParameter("OldPrc_Cde2", OldPrc_Cde) };
                // sql4 and sql2 run before sql1 because both reach their rows through delivery
                // rows that still carry the old code; running sql1 first would leave their Exists
                // clauses matching nothing. A -1 from any step rolls back and skips the later
                // steps.
                OracleTransaction trans = Share.Global.conn.BeginTransaction();//三个表一起替换，有一个失败都不改
                if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sql4, params4) == -1)
                {
                    trans.Rollback();
                    success = -1;
                    MessageBox.Show("替换失败！");
                }
                else if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sql2, params2) == -1)
                {
                    trans.Rollback();
                    success = -1;
                    MessageBox.Show("替换失败！");
                }
                else if (Share.dbAccess.ExecuteNonQuery(CommandType.Text, sql1, params1) == -1)
                {
                    trans.Rollback();
                    success = -1;
                    MessageBox.Show("替换失败！");
                }
                else
                {
                    trans.Commit();
                    success = 1;
                    this.Close();
                }
            }
        }

        private void Replace_Load(object sender, EventArgs e)
        {
            lbOldPrc_Nm.Text=Omd_Class.GetPrc_Nm(OldPrc_Cde);
        }

        private void tbNewPrc_Nm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                try
                {
                    // A non-empty item code for the old drug narrows the search through FindDrug1;
                    // otherwise FindDrug searches without it.
                    Item_Cde = Omd_Class.GetItem(OldPrc_Cde);
                    Share.frmFind.SFindCode sFindCode;
                    if (Item_Cde != "")
                        sFindCode = Omd_Class.FindDrug1(_Imd_Stock, tbNewPrc_Nm.Text.Trim(), "1", Item_Cde);
                    else
                        sFindCode = Omd_Class.FindDrug(_Imd_Stock, tbNewPrc_Nm.Text.Trim(), "1");
                    // With no row returned the current selection is left as it was.
                    if (sFindCode.RowCount == 0)
                    {
                        return;
                    }
                    else
                    {
                        tbNewPrc_Nm.Text = Omd_Class.GetPrc_Nm(sFindCode.m_value[0].ToString());
                        // Column 0 of the chosen row is taken as the drug code and column 3 as
                        // NewLoc_No, which the caller can read afterward.
                        NewPrc_Cde = sFindCode.m_value[0].ToString();
                        NewLoc_No = sFindCode.m_value[3].ToString();
                    }
                }
                catch (Exception ex)
                {
                    success = -1;
                    MessageBox.Show(ex.Message, "查找失败");
                }
            }
        }

        private void tbNewPrc_Nm_DoubleClick(object sender, EventArgs e)
        {
            try
            {
                // Same lookup as pressing Enter, but with empty search text.
                Item_Cde = Omd_Class.GetItem(OldPrc_Cde);
                Share.frmFind.SFindCode sFindCode;
                if (Item_Cde != "")
                    sFindCode = Omd_Class.FindDrug1(_Imd_Stock, "", "1", Item_Cde);
                else
                    sFindCode = Omd_Class.FindDrug(_Imd_Stock, "", "1");
                if (sFindCode.RowCount == 0)
                {
                    return;
                }
                else
                {
                    tbNewPrc_Nm.Text = Omd_Class.GetPrc_Nm(sFindCode.m_value[0].ToString());
                    NewPrc_Cde = sFindCode.m_value[0].ToString();
                    NewLoc_No = sFindCode.m_value[3].ToString();
                }
            }
            catch (Exception ex)
            {
                success = -1;
                MessageBox.Show(ex.Message, "查找失败");
            }
        }
    }
}
