/*
 * Reads and updates outpatient dispensing data in an Oracle database through the shared dbAccess
 * helper. It covers drug lookups from vw_mst_prc2, binding the stock rooms a user may work in to
 * combo boxes, money totals from the prescription detail tables, filling list views,
 * dispensing-window counters and a queue on an LED display table. Most methods build SQL text from
 * EscapeSqlLiteral-wrapped values, catch every exception and return "", 0 or -1 instead of
 * throwing. Prep is the main write path: it reads the header with GetOpd_Pd, marks the current and
 * history rows through PrepFlg, and for current records rebuilds the LED rows with GetLoc and
 * InsertLed. Several methods choose a table or its _HIST copy from sType, but GetOpd_Dtl and
 * GetOpd_Pd test for "0" while GetMedAmt and GetTotAmt test for "1".
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using Share;
using Oracle.DataAccess.Client;
namespace Omd_Class
{
    public partial class Omd_Class
    {
        //获取通用名
        /// <summary>
        /// 根据通用编码获取通用名
        /// </summary>
        /// <param name="sPrc_Cde">通用编码</param>
        /// <returns>通用名</returns>
        public static string GenNmByPrc(string sPrc_Cde)
        {
            // Only the first row returned is read. An unknown code leaves Rows empty, so Rows[0]
            // throws and the catch turns that, or any database error, into "".
            try
            {
                string sSql = "Select GEN_NM From vw_mst_prc2 Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["GEN_NM"].ToString();
            }
            catch
            {
                return "";
            }
        }
        //获取规格
        /// <summary>
        /// 根据通用编码获获取药品规格
        /// </summary>
        /// <param name="sPrc_Cde">通用编码</param>
        /// <returns>药品规格</returns>
        public static string GetSpec(string sPrc_Cde)
        {
            // Works like GenNmByPrc: first matching row, "" when the code is missing or the query
            // fails.
            try
            {
                string sSql = "Select SPEC From vw_mst_prc2 Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["SPEC"].ToString();
            }
            catch
            {
                return "";
            }
        }
        //获取产地
        /// <summary>
        /// 根据通用编码获取药品产地
        /// </summary>
        /// <param name="sPrc_Cde">通用编码</param>
        /// <returns>药品产地</returns>
        public static string GetProd(string sPrc_Cde)
        {
            // Works like GetSpec but returns PROD_AREA.
            try
            {
                string sSql = "Select PROD_AREA From vw_mst_prc2 Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["PROD_AREA"].ToString();
            }
            catch
            {
                return "";
            }
        }
        //获取完整药品名
        /// <summary>
        /// 根据通用编码获取药品名 通用名 + 规格 + 产地
        /// </summary>
        /// <param name="sPrc_Cde">通用编码</param>
        /// <returns>药品全名</returns>
        public static string GetPrc_Nm(string sPrc_Cde)
        {
            try
            {
                // Oracle || joins the three columns, and the C# "\\" puts one backslash into the
                // SQL literal. A name "A", spec "10mg" and origin "B" come back as "A\10mg\B".
                // Oracle treats a null column as an empty string in ||, so a missing spec gives
                // "A\\B".
                string sSql = "Select GEN_NM||'\\'||SPEC||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["Prc_Nm"].ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// Builds the same text as GetPrc_Nm but puts "*", BIG_PKG_QTY and BIG_PKG_UNIT after the
        /// spec. Spec "10mg", quantity 24 and unit "box" give "A\10mg*24box\B". A missing code or a
        /// query error returns "".
        /// </summary>
        public static string GetPrc_Nm_Big(string sPrc_Cde)
        {
            try
            {
                string sSql = "Select GEN_NM||'\\'||SPEC||'*'||BIG_PKG_QTY||BIG_PKG_UNIT||'\\'||PROD_AREA Prc_Nm From vw_mst_prc2 Where Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["Prc_Nm"].ToString();
            }
            catch
            {
                return "";
            }
        }
        //获取单位
        /// <summary>
        /// 根据通用编码获取单位
        /// </summary>
        /// <param name="sPrc_Cde">通用编码</param>
        /// <param name="sColunm">查询结果列</param>
        /// <returns>单位</returns>
        public static string GetUnit(string sPrc_Cde, string sColunm)
        {
            // All five unit columns are fetched in one query, and sColunm picks one of them. A
            // name outside those five makes the DataRow indexer throw, which is caught and
            // returned as "", the same result as an unknown drug code.
            try
            {
                string sSql = "Select PKG_UNIT,DLVY_PKG_UNIT,BIG_PKG_UNIT,PRC_UNIT,PRES_UNIT From vw_mst_prc2 Where Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0][sColunm].ToString();
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 设置药库药房下拉控件（选择）
        /// <param name="cbb">药库药房下拉框</param>
        /// <param name="sUserId">用户编码</param>
        /// <param name="sPrc_Type">1药品2卫材</param>
        /// </summary>
        public static int SetComboBox(ComboBox cbb, string sUserId, string sPrc_Type)
        {
            // Passes stock type "2" to the four-argument overload, so only rows whose Stk_Type
            // matches "2" are listed.
            return (SetComboBox(cbb, sUserId, sPrc_Type, "2"));
        }
        /// <summary>
        ///  设置药库药房下拉控件（选择）
        /// </summary>
        /// <param name="cbb">药库药房下拉框</param>
        /// <param name="sUserId">用户编码</param>
        /// <param name="sPrc_Type">1药品2卫材</param>
        /// <param name="sStk_Type">1药库2药房</param>
        /// <returns>0成功-1失败</returns>
        public static int SetComboBox(ComboBox cbb, string sUserId, string sPrc_Type, string sStk_Type)
        {
            try
            {
                // Stk_Type and PRC_TYPE are compared with LIKE, so "%" in either argument matches
                // all values. A stock is listed only if it is active (STATUS '0'), has PRC_TYPE 1
                // to 3, and the user has an Inv_Usr_Right row for that Stk_No. The display text is
                // the name, a space, then the number.
                string sSql = "Select Stk_No,Stk_Nm||' '||Stk_No Stk_Nm " +
                        "  From Inv_Stock  Where Stk_Type Like '" + EscapeSqlLiteral(sStk_Type) + "' " +
                        "   And Stk_No In (Select Stk_No From Inv_Usr_Right " +
                        "                   Where USR_ID='" + EscapeSqlLiteral(sUserId) + "'And PRC_TYPE Like '" + EscapeSqlLiteral(sPrc_Type) + "')" +
                        "    And PRC_TYPE in ('1','2','3') " +
                        "   And STATUS='0' " +
                        " Order by PRC_TYPE, Stk_Type ";
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                // With no rows, the method returns -1 before touching cbb, so the control keeps
                // its old DataSource.
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                // After binding, SelectedValue gives Stk_No and the list shows Stk_Nm.
                cbb.DataSource = dt;
                cbb.DisplayMember = "Stk_Nm";
                cbb.ValueMember = "Stk_No";
                return 0;
            }
            catch
            {
                return -1;
            }
        }


        //医生划价和退药
        public static int SetComboBox(ComboBox cbb, string sUserId, string sPrc_Type, string sStk_Type, string sArea, string sOei)
        {
            try
            {
                // Adds one filter to the four-argument overload: the stock must have an
                // INV_STOCK_AREA row whose AREA_CDE matches sArea by LIKE and whose OEI_FLG is in
                // sOei. sOei goes into the IN (...) list unchanged, so the caller must pass a
                // ready SQL list of quoted values, such as '1','2'.
                string sSql = "Select Stk_No,Stk_Nm||' '||Stk_No Stk_Nm " +
                        "  From Inv_Stock  Where Stk_Type Like '" + EscapeSqlLiteral(sStk_Type) + "' " +
                        "   And Stk_No In (Select Stk_No From Inv_Usr_Right " +
                        "                Where USR_ID='" + EscapeSqlLiteral(sUserId) + "'And PRC_TYPE Like '" + EscapeSqlLiteral(sPrc_Type) + "')" +
                        "    And Stk_No in (Select STOCK_NO From INV_STOCK_AREA " +
                        "                   Where AREA_CDE like '" + EscapeSqlLiteral(sArea) + "' And OEI_FLG in (" + sOei + "))" +
                        "    And PRC_TYPE in ('1','2','3') " +
                        "   And STATUS='0' " +
                        " Order by PRC_TYPE, Stk_Type ";
                // Returns -1 on no rows or any exception; returns 0 once cbb is bound.
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                cbb.DataSource = dt;
                cbb.DisplayMember = "Stk_Nm";
                cbb.ValueMember = "Stk_No";
                return 0;
            }
            catch
            {
                return -1;
            }
        }



        public static int SetComboBox_All(ComboBox cbb, string sUserId, string sPrc_Type, string sStk_Type)
        {
            try
            {
                // A Dual row with Stk_No '%' and text 全部 is joined by UNION ALL ahead of the real
                // stocks. Its PRC_TYPE and Stk_Type of '0' make it sort first in the outer ORDER
                // BY, since real rows have PRC_TYPE 1 to 3. Choosing it gives SelectedValue "%",
                // which matches any value when used in a LIKE comparison.
                string sSql = "Select Stk_No, Stk_Nm From (" +
                        "Select '%' Stk_No,'全部' Stk_Nm,'0' PRC_TYPE,'0' Stk_Type From Dual Union All " +
                        "Select Stk_No,Stk_Nm||' '||Stk_No Stk_Nm,PRC_TYPE, Stk_Type   From Inv_Stock  Where Stk_Type Like '" + EscapeSqlLiteral(sStk_Type) + "' " +
                        "   And Stk_No In (Select Stk_No From Inv_Usr_Right " +
                        "                   Where USR_ID='" + EscapeSqlLiteral(sUserId) + "'And PRC_TYPE Like '" + EscapeSqlLiteral(sPrc_Type) + "')" +
                        "    And PRC_TYPE in ('1','2','3') " +
                        "   And STATUS='0' " +
                        ") Order by PRC_TYPE, Stk_Type ";
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                cbb.DataSource = dt;
                cbb.DisplayMember = "Stk_Nm";
                cbb.ValueMember = "Stk_No";
                return 0;
            }
            catch
            {
                return -1;
            }
        }
        //医技划价和退药
        public static int SetComboBox_All(ComboBox cbb, string sUserId, string sPrc_Type, string sStk_Type, string sArea, string sOei)
        {
            try
            {
                // Same as the four-argument SetComboBox_All plus the area and OEI_FLG filter of
                // the matching SetComboBox overload. The outer select keeps PRC_TYPE and Stk_Type,
                // so the bound table has four columns. sOei must again be a ready SQL list.
                string sSql = "Select Stk_No, Stk_Nm, PRC_TYPE, Stk_Type From (" +
                        "Select '%' Stk_No,'全部' Stk_Nm,'0' PRC_TYPE,'0' Stk_Type From Dual " +
                        " Union All " +
                        "Select Stk_No,Stk_Nm||' '||Stk_No Stk_Nm,PRC_TYPE, Stk_Type   From Inv_Stock  Where Stk_Type Like '" + EscapeSqlLiteral(sStk_Type) + "' " +
                        "   And Stk_No In (Select Stk_No From Inv_Usr_Right " +
                        "                Where USR_ID='" + EscapeSqlLiteral(sUserId) + "'And PRC_TYPE Like '" + EscapeSqlLiteral(sPrc_Type) + "')" +
                        "    And Stk_No in (Select STOCK_NO From INV_STOCK_AREA " +
                        "                   Where AREA_CDE like '" + EscapeSqlLiteral(sArea) + "' And OEI_FLG in (" + sOei + "))" +
                        "    And PRC_TYPE in ('1','2','3') " +
                        "   And STATUS='0' " +
                        ") Order by PRC_TYPE, Stk_Type ";
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                cbb.DataSource = dt;
                cbb.DisplayMember = "Stk_Nm";
                cbb.ValueMember = "Stk_No";
                return 0;
            }
            catch
            {
                return -1;
            }
        }


        /// 设置药库药房下拉控件（包括历史库）
        /// <param name="cbb">药库药房下拉框</param>
        /// <param name="sUserId">用户编码</param>
        /// <param name="sPrc_Type">1药品2卫材</param>
        /// <returns>0成功-1失败</returns>
        public static int SetComboBox_1(ComboBox cbb, string sUserId, string sPrc_Type, string sStk_Type)
        {
            try
            {
                // Matches SetComboBox except that it has no PRC_TYPE in ('1','2','3') condition,
                // so active stocks of any PRC_TYPE the user has rights to are listed.
                string sSql = "Select Stk_No,Stk_Nm||' '||Stk_No Stk_Nm " +
                        "  From Inv_Stock  Where Stk_Type Like '" + EscapeSqlLiteral(sStk_Type) + "' " +
                        "   And Stk_No In (Select Stk_No From Inv_Usr_Right " +
                        "                   Where USR_ID='" + EscapeSqlLiteral(sUserId) + "'And PRC_TYPE Like '" + EscapeSqlLiteral(sPrc_Type) + "')" +
                        "    And STATUS='0' " +
                        " Order by PRC_TYPE, Stk_Type ";
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                cbb.DataSource = dt;
                cbb.DisplayMember = "Stk_Nm";
                cbb.ValueMember = "Stk_No";
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// 设置药库药房下拉控件（包括自制药库）
        /// <param name="cbb">药库药房下拉框</param>
        /// <param name="sUserId">用户编码</param>
        /// <returns>0成功-1失败</returns>
        public static int SetComboBoxN(ComboBox cbb, string sUserId, string sStk_Type)
        {
            try
            {
                // Rights are matched on PRC_TYPE, not Stk_No. The user sees every active stock
                // whose PRC_TYPE appears in any of their Inv_Usr_Right rows, even stocks not
                // listed there. There is no ORDER BY, so row order depends on the database.
                string sSql = "Select Stk_No,Stk_Nm||' '||Stk_No Stk_Nm " +
                        "From Inv_Stock  Where Stk_Type Like '" + EscapeSqlLiteral(sStk_Type) + "' " +
                        "  And PRC_TYPE In (Select PRC_TYPE From Inv_Usr_Right Where USR_ID='" + EscapeSqlLiteral(sUserId) + "') " +
                        "   And PRC_TYPE in ('1','2','3') " +
                        "  And STATUS='0'";
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                cbb.DataSource = dt;
                cbb.DisplayMember = "Stk_Nm";
                cbb.ValueMember = "Stk_No";
                return 0;
            }
            catch
            {
                return -1;
            }
        }


        /// <summary>
        /// 设置退药退费原因下拉框
        /// </summary>
        /// <param name="cbb">下拉框</param>
        /// <param name="sTxn_Type_Cde">事务类型编码</param>
        /// <returns>0成功-1失败</returns>
        public static int SetRtnCombo(ComboBox cbb, string sTxn_Type_Cde)
        {
            try
            {
                // Lists the reasons stored for one transaction type: RESN_NM is shown and RESN_CDE
                // is the value. An unknown type returns -1 and leaves cbb unchanged.
                string sSql = "select RESN_CDE,RESN_NM from  INV_TXN_RSN  where TXN_TYPE_CDE = '" + EscapeSqlLiteral(sTxn_Type_Cde) + "'";
                DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
                if (dt.Rows.Count == 0)
                {
                    return -1;
                }
                cbb.DataSource = dt;
                cbb.DisplayMember = "RESN_NM";
                cbb.ValueMember = "RESN_CDE";
                return 0;
            }
            catch
            {
                return -1;
            }
        }
        /// <summary>
        /// 获取一种药品发药总金额
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sMed_No">领药号</param>
        /// <param name="sType">1历史，其他非历史</param>
        /// <returns>总金额</returns>
        public static double GetMedAmt(string sStk_No, string sMed_No, string sType)
        {
            try
            {
                // Any sType other than "1" reads the current table.
                string sTableName = "MDO_OPD_DTL";
                if (sType == "1") sTableName = "MDO_OPD_DTL_HIST";
                string sSql = "select sum(Round(TOT_PRC, 2)) amt from {0} where med_no='{1}' and stk_no='{2}'";
                sSql = string.Format(sSql, sTableName, EscapeSqlLiteral(sMed_No), EscapeSqlLiteral(sStk_No));
                DataSet ds = dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "MDO_OPD_DTL");
                // With no matching lines, SUM returns NULL, DBNull.ToString() gives "", and
                // double.Parse throws; the catch returns 0. So "no lines" and "query failed" both
                // come back as 0.
                double dAmt = double.Parse(ds.Tables[0].Rows[0]["amt"].ToString());
                return Math.Round(dAmt, 2);
            }
            catch
            {
                return 0;
            }
        }

        public static double GetTotAmt(string sStk_No, string sPrep_Flg, string sDlvy_Flg, string sCnl_Flg,
          string sStrt_Dt, string sEnd_Dt, string sType)
        {
            try
            {
                // sType "1" switches both the detail table and the header table to their _HIST
                // copies together, so the EXISTS check always looks at the same pair.
                string sTableName = "MDO_OPD_DTL";
                string sTableName1 = "MDO_OPD_PD";
                if (sType == "1")
                {
                    sTableName1 = "MDO_OPD_PD_HIST";
                    sTableName = "MDO_OPD_DTL_HIST";
                }
                // Sums unrounded TOT_PRC for detail lines whose med_no and stk_no have a header
                // row matching the flags, stock and FEE_DT range. prep_flg and dlvy_flg use LIKE,
                // so "%" accepts any value, while CNL_FLG must match exactly. Only the whole sum
                // is rounded, in C#.
                string sSql = "select sum(TOT_PRC) amt from {0} a " +
                      " where Exists (select 1 From {1} " +
                        "                where prep_flg like '{2}' and dlvy_flg like '{3}' and CNL_FLG='{4}' and stk_no='{5}' " +
                        "                  and FEE_DT between {6} and {7} " +
                        "                  and med_no=a.med_no and stk_no=a.stk_no" +
                        ")";
                // sStrt_Dt and sEnd_Dt go in unquoted after BETWEEN, so callers must pass complete
                // SQL date expressions, not bare text.
                sSql = string.Format(sSql, sTableName, sTableName1, EscapeSqlLiteral(sPrep_Flg), EscapeSqlLiteral(sDlvy_Flg), EscapeSqlLiteral(sCnl_Flg), EscapeSqlLiteral(sStk_No), sStrt_Dt, sEnd_Dt);

                DataSet ds = dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "MDO_OPD_DTL");
                // An empty match gives NULL, then a parse error, then 0 from the catch, as in
                // GetMedAmt.
                double dAmt = double.Parse(ds.Tables[0].Rows[0]["amt"].ToString());
                return Math.Round(dAmt, 2);
            }
            catch
            {
                return 0;
            }
        }
        public static void Fill_lvOpd_Pd_Dtl(ListView lv, string sStk_No, string sDt_Seq, string sMed_No, string sType, out double dAmt)
        {
            // The list is cleared and dAmt reset before the empty check, so an empty sMed_No
            // leaves an empty view and a total of 0.
            lv.Items.Clear();
            dAmt = 0;
            if (sMed_No == "")
            {
                return;
            }
            // sPs_Seq is "" here, so every prescription under this med number is loaded. A query
            // error is not caught and reaches the caller.
            DataSet ds = GetOpd_Dtl(sStk_No, sDt_Seq, sMed_No, "", sType);
            Color Col;
            Col = new Color();
            Font font = new System.Drawing.Font("宋体", 10, System.Drawing.FontStyle.Regular);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                string sPrc_Cde = ds.Tables[0].Rows[i]["PRC_CDE"].ToString();
                ListViewItem LvItem = new ListViewItem();
                LvItem.SubItems.Clear();
                // Rows with SELF_FLG "Y" are pink: the item back colour is set, and Col is passed
                // to each added subitem. Col is reset to white on every other row.
                string sSelf_Flg = ds.Tables[0].Rows[i]["SELF_FLG"].ToString();
                if (sSelf_Flg == "Y")
                {
                    Col = Color.Pink;
                    LvItem.BackColor = Col;
                }
                else
                    Col = Color.White;
                // Without this, the subitems would ignore the colours and fonts passed to
                // SubItems.Add and take the item's style.
                LvItem.UseItemStyleForSubItems = false;
                LvItem.SubItems[0].Text = GetPrc_Nm(sPrc_Cde);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["EXCEP_QUANTITY"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["MTHD_NM"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["FREQ_CDE"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["DAYS"].ToString(), Color.Black, Col, font);
                // The dispensed quantity and unit are joined into one cell and drawn in red bold,
                // so they stand out from the other columns.
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["DLVY_QTY"].ToString() + ds.Tables[0].Rows[i]["DLVY_UINT"].ToString(), Color.Red, Col, new Font("宋体", 10, FontStyle.Bold));
                // The unit price starts as RTL_PRC. When GetDrugExec returns "N", CalcTrans
                // converts it between units "1" and "3" into dDlvy_Prc. If that conversion returns
                // -1, GetPrc(sPrc_Cde, "1") supplies the price instead. A null RTL_PRC makes
                // double.Parse throw, and this method does not catch it.
                double dRtl_Prc = double.Parse(ds.Tables[0].Rows[i]["RTL_PRC"].ToString());
                double dDlvy_Prc = dRtl_Prc;
                string sExec = Imd_Class.GetDrugExec("O", sPrc_Cde, "0");
                if (sExec == "N")
                {
                    if (CalcTrans(sPrc_Cde, "1", "3", dRtl_Prc, out dDlvy_Prc) == -1)
                    {
                        dDlvy_Prc = Imd_Class.GetPrc(sPrc_Cde, "1");
                    }
                }
                LvItem.SubItems.Add(dDlvy_Prc.ToString("0.00"), Color.Black, Col, font);
                // The cell shows TOT_PRC rounded to two places, but dAmt adds the unrounded value.
                // Rows of 3.456 and 1.1 show 3.46 and 1.10, while dAmt is 4.556.
                LvItem.SubItems.Add(decimal.Parse(ds.Tables[0].Rows[i]["TOT_PRC"].ToString()).ToString("0.00"), Color.Black, Col, font);
                dAmt = dAmt + double.Parse(ds.Tables[0].Rows[i]["TOT_PRC"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["LOC_NO"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(sSelf_Flg, Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["ORD_DT"].ToString(), Color.Black, Col, font);
                // A blank cell is added when the row is not marked SPEC_DRUG. This keeps the
                // column positions fixed, so the indexes named below stay correct.
                if (ds.Tables[0].Rows[i]["SPEC_DRUG"].ToString() == "Y")
                    LvItem.SubItems.Add(inv_share.GetMedClassNm(sPrc_Cde), Color.Black, Col, font);
                else
                    LvItem.SubItems.Add("", Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["AUDT_FLG"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["PS_SEQ"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["GM_SEQ"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["ORD_DOC_CDE"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["ORD_DIV_CDE"].ToString(), Color.Black, Col, font);
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["PRC_CDE"].ToString(), Color.Black, Col, font);
                // Subitem positions are 0 name through 14 GM_SEQ, then 15 ORD_DOC_CDE, 16
                // ORD_DIV_CDE and 17 PRC_CDE. Naming these three lets callers find them by key.
                // Adding or removing a cell before them shifts the numbers, and these three lines
                // must change with it.
                LvItem.SubItems[15].Name = "ORD_DOC_CDE";
                LvItem.SubItems[16].Name = "ORD_DIV_CDE";
                LvItem.SubItems[17].Name = "PRC_CDE";
                lv.Items.Add(LvItem);
            }
        }
        public static void Fill_lvOpd_Pd_Dtl_Zy(ListView lv, string sStk_No, string sDt_Seq, string sMed_No, string sType)
        {
            // An empty sMed_No returns right after clearing, so the two column widths below are
            // not changed on that path.
            lv.Items.Clear();
            if (sMed_No == "")
            {
                return;
            }
            DataSet ds = GetOpd_Dtl(sStk_No, sDt_Seq, sMed_No, "", sType);
            for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
            {
                ListViewItem LvItem = new ListViewItem();
                LvItem.SubItems.Clear();
                // The first cell is a 1-based running number, not a database field.
                LvItem.SubItems[0].Text = (i + 1).ToString();
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["PS_SEQ"].ToString());
                LvItem.SubItems.Add(GetPrc_Nm(ds.Tables[0].Rows[i]["PRC_CDE"].ToString()));//药品名
                // Dose and prescription unit are joined into one cell, for example "2" and "g"
                // give "2g".
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["DOSAGE"].ToString() + ds.Tables[0].Rows[i]["PRES_UNIT"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["MTHD_NM"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["DAYS"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["DLVY_QTY"].ToString() + ds.Tables[0].Rows[i]["DLVY_UINT"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["RTL_PRC"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["TOT_PRC"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["LOC_NO"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["SELF_FLG"].ToString());

                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["ORD_DT"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["ORD_DOC_CDE"].ToString());
                LvItem.SubItems.Add(ds.Tables[0].Rows[i]["ORD_DIV_CDE"].ToString());
                lv.Items.Add(LvItem);
            }
            // Columns 12 and 13 hold ORD_DOC_CDE and ORD_DIV_CDE. Setting their width to zero
            // keeps the data in each item but hides it. The ListView must already have at least 14
            // columns, or this indexer throws.
            lv.Columns[12].Width = 0;
            lv.Columns[13].Width = 0;
        }

        //根据领药窗口编码获取领药窗口名称
        /// <summary>
        /// 根据领药窗口编码获取领药窗口名称
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sCntr_No">领药窗口编码</param>
        /// <returns>领药窗口名称</returns>
        public static string GetCntr_Nm(string sStk_No, string sCntr_No)
        {
            try
            {

                // A window is found by both window number and stock, because the same window
                // number can occur in different stocks. A missing pair or a query error returns
                // "".
                string sSql = "Select PD_CNTR_NM From MED_PD_CNTR " +
                        "Where PD_CNTR_NO = '" + EscapeSqlLiteral(sCntr_No) + "' And Stk_No = '" + EscapeSqlLiteral(sStk_No) + "'";
                DataSet dsCntr = dbAccess.ExecuteDataset(CommandType.Text, sSql, "MED_PD_CNTR");
                return dsCntr.Tables[0].Rows[0]["PD_CNTR_NM"].ToString();
            }
            catch
            {
                return "";
            }
        }


        //修改领药窗口叫号标志
        /// <summary>
        /// 修改领药窗口叫号标志
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sCntr_No">窗口编码</param>
        /// <param name="sFlg">0启用1停用</param>
        /// <returns>0成功-1失败</returns>
        public static int UpdOn_Flg(string sStk_No, string sCntr_No, string sFlg)
        {
            // Sets Use_Flg for one window of one stock. Exceptions are not caught here.
            string sSql = "Update Med_Pd_Cntr Set Use_Flg='" + EscapeSqlLiteral(sFlg) + "' " +
          "Where Pd_Cntr_No='" + EscapeSqlLiteral(sCntr_No) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
            // Only a -1 from ExecuteNonQuery counts as failure. Any other result, including zero
            // rows for an unknown window, returns 0.
            if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql,
          new OracleParameter[0]) == -1)
            {
                return -1;
            }
            return 0;
        }
        //修改领药窗口排队人数
        /// <summary>
        /// 修改领药窗口排队人数
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sCntr_No">窗口编码</param>
        /// <param name="sType">P预处理，其他调剂</param>
        /// <param name="sFlg">+-</param>
        /// <returns>0成功-1失败</returns>
        public static int Upd_Cntr_Qty(string sStk_No, string sCntr_No, string sType, string sFlg)
        {
            // sType "P" selects QUE_PREP_QTY; every other value selects QUE_PD_QTY. The first
            // assignment only sets a default.
            string sTxn = "QUE_PREP_QTY";
            if (sType == "P")
            {//预处理
                sTxn = "QUE_PREP_QTY";
            }
            else
            {//调剂
                sTxn = "QUE_PD_QTY";
            }
            // sFlg becomes the arithmetic operator. "+" gives "QUE_PD_QTY = QUE_PD_QTY+1" and "-"
            // subtracts one. Because the change is done inside a single UPDATE, the database
            // applies it to the stored value rather than to a value read earlier.
            string sSql = "Update MED_PD_CNTR Set " + sTxn + " = " + sTxn + sFlg + "1 " +
              "Where PD_CNTR_NO = '" + EscapeSqlLiteral(sCntr_No) + "' And STK_NO = '" + EscapeSqlLiteral(sStk_No) + "'";
            if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql,
          new OracleParameter[0]) == -1)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 根据药品属性和领药单号 获取发药详细数据
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sDt_Seq">批号</param>
        /// <param name="sMed_No">领药号</param>
        /// <param name="sType">0非历史1历史</param>
        /// <returns>处方详细事记录</returns>
        public static DataSet GetOpd_Dtl(string sStk_No, string sDt_Seq, string sMed_No, string sPs_Seq, string sType)
        {
            string sTableName = "Mdo_Opd_Dtl_Hist";
            string sTxt = "";
            // A non-empty sPs_Seq adds a condition ending in "And", so the WHERE clause reads
            // "Ps_Seq = 'x' And Med_No = ...". An empty sPs_Seq returns every prescription under
            // the med number.
            if (sPs_Seq != "")
            {
                sTxt = " Ps_Seq = '" + EscapeSqlLiteral(sPs_Seq) + "' And ";
            }
            // Only "0" selects the current table; any other sType reads the history table.
            if (sType == "0")
            {
                sTableName = "Mdo_Opd_Dtl";
            }
            else
            {
                sTableName = "Mdo_Opd_Dtl_Hist";
            }
            // The LOC_NO scalar subquery joins four location columns from INV_STK_QTY with commas.
            // No stock row gives NULL, and more than one matching row makes Oracle raise an error.
            // Ordering by PS_SEQ, GM_SEQ and ORD_SEQ keeps each prescription's lines together and
            // in order.
            string sSql = "Select CHT_ID, DT_SEQ, STK_NO, MED_NO, PS_SEQ, FEE_ID, GM_SEQ, PRC_CDE," +
                    "       DOSAGE, MTHD_NM, FREQ_NM, DAYS, RTL_PRC, PRC_UNIT, SELF_TQTY," +
                    "       DLVY_UINT, DLVY_QTY, PRES_UNIT, TOT_PRC, MED_NOTE," +
                    "       to_char(ORD_DT,'yyyy-mm-dd hh24:mi:ss') ORD_DT, SKIN_TEST," +
                    "       AUDT_FLG, SPEC_DRUG, PKG_PRC, ORD_SEQ, MTHD_CDE, PAY_FLG, TRANS_ID, EXCEP_QUANTITY," +
                    "       FREQ_CDE, ORD_DOC_CDE, ORD_DIV_CDE, SELF_FLG," +
                    "      (Select LOC_NO1||','||LOC_NO2||','||LOC_NO3||','||LOC_NO4 From INV_STK_QTY " +
                    "         Where PRC_CDE=A.PRC_CDE And STK_NO=a.STK_NO) LOC_NO" +
                    "  From " + sTableName + " a " +
                    " Where " + sTxt + " Med_No = '" + EscapeSqlLiteral(sMed_No) + "'" +
                    "   And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "' " +
                    "   And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' " +
                    " Order By PS_SEQ, GM_SEQ, ORD_SEQ";
            // The DataSet table is named after the source table. Callers here read it as
            // Tables[0], so the name does not affect them.
            return dbAccess.ExecuteDataset(CommandType.Text, sSql, sTableName);
        }

        /// <summary>
        /// Same optional Ps_Seq prefix as GetOpd_Dtl, but it reads every column of MDO_OPD_DTL_BACH
        /// and does not filter on Dt_Seq. It reads only the current table, with no history copy.
        /// </summary>
        public static DataSet GetOpd_Dtl_Bach(string sStk_No, string sMed_No, string sPs_Seq)
        {
            string sTxt = "";
            if (sPs_Seq != "")
            {
                sTxt = " Ps_Seq = '" + EscapeSqlLiteral(sPs_Seq) + "' And ";
            }
            string sSql = "Select * From MDO_OPD_DTL_BACH Where " + sTxt + " Med_No = '" + EscapeSqlLiteral(sMed_No) + "' And STK_NO = '" + EscapeSqlLiteral(sStk_No) + "'";
            return dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_OPD_DTL_BACH");
        }
        /// <summary>
        /// 根据药品属性和领药单号 获取发药策略数据
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sDt_Seq">批次</param>
        /// <param name="sMed_No">领药号</param>
        /// <param name="sType">0非历史1历史</param>
        /// <returns>发药策略记录</returns>
        public static DataSet GetOpd_Pd(string sStk_No, string sDt_Seq, string sMed_No, string sType)
        {
            // Only "0" selects the current header table, as in GetOpd_Dtl.
            string sTableName = "Mdo_Opd_Pd_Hist";
            if (sType == "0")
            {
                sTableName = "Mdo_Opd_Pd";
            }
            else
            {
                sTableName = "Mdo_Opd_Pd_Hist";
            }
            // SEX is decoded to 男, 女 or 未知. FEE_TYPE is replaced by its SYS_DICT value under the
            // INSU_TYPE parent. PRN_FLG becomes a printed or not-printed label. FEE_DT is returned
            // unformatted, and Prep joins that string with a med number to build the history key.
            // FEE_TM is also given as FEE_DT_C in yyyymmdd hh24miss form.
            string sSql = " Select DT_SEQ,DECOCT_NUM,HBL_MTHD_NM,PREP_CNTR_NO,PD_CNTR_NO,CHT_ID,PAT_NM,Decode(SEX,'1','男','2','女','未知') SEX,AGE," +
                    "       (select DICT_VALUE from SYS_DICT where DICT_CDE=a.FEE_TYPE " +
                    "                           and PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='INSU_TYPE')) FEE_TYPE," +
                    "       FEE_DT,DIG_NM,Decode(PRN_FLG,'Y','已打印','未打印') PRN_FLG,PREP_STAF_CDE,OEI_FLG," +
                    "       To_Char(PREP_DT,'YYYY\\MM\\DD hh24:mi:ss') PREP_DT,DLVY_STAF_CDE,To_Char(DLVY_DT,'YYYY\\MM\\DD hh24:mi:ss') DLVY_DT,CNL_FLG,DLVY_FLG, " +
                    "        to_char(FEE_TM,'yyyymmdd hh24miss') FEE_DT_C" +
                    "  From " + sTableName + " a " +
                    " Where MED_NO = '" + EscapeSqlLiteral(sMed_No) + "' " +
                    "   And DT_SEQ = '" + EscapeSqlLiteral(sDt_Seq) + "' And STK_NO = '" + EscapeSqlLiteral(sStk_No) + "'";
            return dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_OPD_PD");
        }
        /// <summary>
        /// 返回发药机
        /// </summary>
        /// <param name="sCntr_No">领药窗口</param>
        /// <returns>发药机</returns>
        public static string GetLoc(string sStk_No, string sCntr_No)
        {
            try
            {
                // Reads the LOC column for a window of a stock. A missing row or an error returns
                // "", which InsertLed treats as "nothing to update".
                string strSql = "select LOC from MED_PD_CNTR where PD_CNTR_NO='" + EscapeSqlLiteral(sCntr_No) + "' and STK_NO='" + EscapeSqlLiteral(sStk_No) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, strSql, "dd");
                return ds.Tables[0].Rows[0]["LOC"].ToString();
            }
            catch
            {
                return "";
            }
        }
        public static int InsertLed(string sPd_Cntr_No, string sLoc, out string sMess)
        {
            sMess = "";
            try
            {
                // With no location there is no display to refresh, so the method reports success
                // without touching XS_LED.
                if (string.IsNullOrEmpty(sLoc))
                    return 0;
                // Removes rows after the first for this location. SEQ 1 is kept, and the queue is
                // rewritten from SEQ 2.
                string sSql = "delete from XS_LED where LOC='" + EscapeSqlLiteral(sLoc) + "' and SEQ>1";
                if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql, new OracleParameter[0]) == -1)
                {
                    sMess = "删除XS_LED记录失败！";
                    return -1;
                }
                // Picks at most 8 entries for the window that are prepared but not yet delivered
                // or cancelled. ROWNUM is applied outside the ordered inline view, so these are
                // the 8 lowest med numbers taken as numbers. Each entry is the med number padded
                // with zeros to four characters, a space, then the patient name; 37 becomes "0037
                // " plus the name.
                sSql = "select LPAD(MED_NO,4,'0')||' '||PAT_NM INFO from (" +
               "       select MED_NO, PAT_NM from MDO_OPD_PD " +
               "        where PD_CNTR_NO='" + EscapeSqlLiteral(sPd_Cntr_No) + "' and PREP_FLG='Y' and DLVY_FLG='N' and CNL_FLG='N' " +
               "       order by to_number(MED_NO)" +
               "       ) where ROWNUM<=8";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "dd");
                int iSeq = 2;
                // Entries go onto display rows in pairs. An even index inserts a new row at iSeq;
                // the following odd index pads that row's text to 16 characters with RPAD, which
                // also cuts longer text, appends its own text, then moves iSeq on. Five entries
                // fill SEQ 2 with entries 0 and 1, SEQ 3 with 2 and 3, and SEQ 4 with entry 4
                // alone.
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string sInfo = ds.Tables[0].Rows[i]["INFO"].ToString();
                    if (i % 2 == 0)
                    {
                        sSql = "insert into XS_LED(LOC, SEQ, INFO, COLOR, FLASH, DISFLAG)" +
                            "values ('" + EscapeSqlLiteral(sLoc) + "'," + iSeq + ",'" + EscapeSqlLiteral(sInfo) + "','3','0','Y')";
                    }
                    else
                    {
                        sSql = "update XS_LED set INFO=RPAD(INFO,16,' ')||'" + EscapeSqlLiteral(sInfo) + "' where LOC='" +
                            EscapeSqlLiteral(sLoc) + "' and seq=" + iSeq + "";
                        iSeq += 1;
                    }
                    // The first failed statement stops the loop with -1. Rows already written stay
                    // as they are.
                    if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql, new OracleParameter[0]) == -1)
                    {
                        sMess = "修改XS_LED记录失败！";
                        return -1;
                    }
                }
                return 0;
            }
            catch (Exception err)
            {
                // Any exception is returned as its message in sMess with -1.
                sMess = err.Message;
                return -1;
            }
        }
        /// <summary>
        /// 发药
        /// </summary>
        /// <param name="sStk_No">药库</param>
        /// <param name="sDt_Seq">批号</param>
        /// <param name="sMed_No">领药号</param>
        /// <param name="sPrep_Staf">发药人员</param>
        /// <param name="sType">0非历史1历史</param>
        /// <param name="sMess">返回值</param>
        /// <returns>返回值0成功-1失败</returns>
        public static int Prep(string sStk_No, string sDt_Seq, string sMed_No, string sPrep_Staf, string sType, out string sMess)
        {
            sMess = "";
            // A query error here is not caught and reaches the caller.
            DataSet dsPd = GetOpd_Pd(sStk_No, sDt_Seq, sMed_No, sType);
            // A med number with no header row is treated as already done and returns 0 without
            // changing anything.
            if (dsPd.Tables[0].Rows.Count == 0)
                return 0;
            // A cancelled record is skipped quietly when working from history ("1"). For current
            // records it returns -1 with a message.
            if (dsPd.Tables[0].Rows[0]["CNL_FLG"].ToString() == "Y")
            {
                if (sType == "1")
                {
                    return 0;
                }
                else
                {
                    sMess = "该领药号已作废！";
                    return -1;
                }
            }
            string sMed_No_New = sMed_No;
            string sMed_No_Hist = sMed_No;
            // Both the current and the history rows are marked, and they use different keys. For
            // current input, the history key is the header's FEE_DT string followed by the med
            // number. For history input, the current key is the number minus its first 8
            // characters: a 12-character key keeps its last 4. A history key shorter than 8
            // characters makes Substring throw, and this method does not catch it. Other sType
            // values use sMed_No unchanged for both.
            if (sType == "0")
            {
                string sFeeDt = dsPd.Tables[0].Rows[0]["FEE_DT"].ToString();
                sMed_No_Hist = sFeeDt + sMed_No;
            }
            else if (sType == "1")
            {
                sMed_No_New = sMed_No.Substring(8);
            }
            // The current row is marked first. If that fails, the history call is skipped.
            if (PrepFlg(sStk_No, sMed_No_New, sPrep_Staf, "Y", "0") == -1)
            {
                sMess = "修改标志，发药人员时间失败！";
                return -1;
            }
            if (PrepFlg(sStk_No, sMed_No_Hist, sPrep_Staf, "Y", "1") == -1)
            {
                sMess = "修改标志，发药人员时间失败！";
                return -1;
            }
            // The LED queue is rebuilt only for current records, because this prepared entry
            // changes the waiting list for its window.
            if (sType == "0")
            {
                string sPd_Cntr_No = dsPd.Tables[0].Rows[0]["PD_CNTR_NO"].ToString();
                // An LED failure shows a message box, but Prep still returns 0, and sMess then
                // holds the LED error text.
                if (InsertLed(sPd_Cntr_No, GetLoc(sStk_No, sPd_Cntr_No), out sMess) == -1)
                    MessageBox.Show(sMess);
            }
            return 0;
        }

        /// <summary>
        /// 根据通用编码获取项目编码
        /// </summary>
        /// <param name="sPrc_Cde">通用编码</param>
        /// <returns>项目编码</returns>
        public static string GetItem(string sPrc_Cde)
        {
            // Returns ITEM_CDE from the first matching row, or "" when the code is unknown or the
            // query fails.
            try
            {
                string sSql = "select ITEM_CDE from vw_mst_prc2 where prc_cde='" + EscapeSqlLiteral(sPrc_Cde) + "'";
                DataSet ds = dbAccess.ExecuteDataset(CommandType.Text, sSql, "vw_mst_prc2");
                return ds.Tables[0].Rows[0]["ITEM_CDE"].ToString();
            }
            catch
            {
                return "";
            }
        }
    }
}
