/*
 * Static helpers for the inventory module that wrap database lookups and pick-list dialogs. Scalar
 * lookups build an Oracle SELECT from escaped arguments, run it through
 * Share.dbAccess.ExecuteDataset and read the first row of the first table. Most of them fall back
 * to "", 0 or -1 when nothing comes back. The search methods fill a Share.frmFind.SFindCode with
 * SQL, grid layout and initial text, then show a Share.frmFind; they return 0 with the chosen row
 * or -1 with null. AutoStor and AutoApvm create a new document from an existing one: they insert a
 * master row numbered by GetTxnNo, then copy its detail lines with INSERT ... SELECT. The class
 * keeps no state of its own; user id, connection, server date and dialog height come from
 * Share.Global.
 */
using System;
using Sybase.DataWindow;

namespace Omd_Class
{
    /// <summary>
    /// Has only static members; the public constructor makes an instance that holds nothing.
    /// </summary>
    public class inv_share
    {
        public inv_share()
        {
        }

        /// <summary>
        /// Fixed library file name, returned the same on every read.
        /// </summary>
        public static string g_Inv_Pbl
        {
            get { return "inv_pbl.pbl"; }
        }

        /// <summary>
        /// Makes a value fit inside a single-quoted SQL literal by doubling each single quote, so
        /// "a'b" becomes "a''b", and turns null into an empty string instead of throwing. The
        /// scalar lookups and the two Auto methods pass their arguments through it. The pick-list
        /// methods below put their text in as it is, so callers there pass ready-made SQL
        /// fragments.
        /// </summary>
        private static string EscSql(string s)
        {
            return s == null ? "" : s.Replace("'", "''");
        }

        /// <summary>
        /// Looks up the child DataWindow by its upper-cased name, binds it to the connection from
        /// Share.Global.GetDB and retrieves it with sFind as the single retrieval argument.
        /// </summary>
        public static void SetDwChild(DataWindowControl DW, string sChildName, string sFind)
        {
            DataWindowChild Child;
            Child = DW.GetChild(sChildName.ToUpper());
            // Retrieve runs against whatever transaction the child holds, so binding it has to
            // come first.
            Child.SetTransaction(Share.Global.GetDB());
            Child.Retrieve(sFind);
        }

        //得到药剂类型
        public static string sGet_Prc_Type(string sStk_No)
        {
            // Reads the PRC_TYPE of one stock. Any exception is swallowed and returned as "",
            // including the one Rows[0] throws when no row matches, so an unknown stock number and
            // a database error look the same to the caller.
            try
            {
                string sSql = @"select PRC_TYPE from INV_STOCK where STK_NO='{0}'";
                sSql = string.Format(sSql, EscSql(sStk_No));

                System.Data.DataSet ds =
                    Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_STOCK");

                return ds.Tables[0].Rows[0]["PRC_TYPE"].ToString();                              
            }
            catch
            {
                return "";
            }
        }
        
        //库存数量_最小包装
        public static double GetStkQty(string sStk_No, string sPrc_Cde)
        {
            string sSql = "";
            // An empty sStk_No sums ON_HAND_QTY over every stock for the item; otherwise only that
            // stock is summed. Nvl turns the null Sum of zero matching rows into 0, so an item
            // with no stock rows reports 0. A null sStk_No is not equal to "", so it takes the
            // second branch with an empty literal.
            if (sStk_No == "")
            {
                sSql = @"select Nvl(Sum(ON_HAND_QTY),0) ON_HAND_QTY From INV_STK_QTY Where Prc_Cde='{0}'";
                sSql = string.Format(sSql, EscSql(sPrc_Cde));
            }
            else
            {
                sSql = @"select Nvl(Sum(ON_HAND_QTY),0) ON_HAND_QTY From INV_STK_QTY Where Prc_Cde='{0}' and Stk_No='{1}'";
                sSql = string.Format(sSql, EscSql(sPrc_Cde), EscSql(sStk_No));
            }

            System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_STK_QTY");
            if (ds.Tables[0].Rows.Count == 0) return -1;
            else return Convert.ToDouble(ds.Tables[0].Rows[0]["ON_HAND_QTY"].ToString());
        }

       //库存数量_包
        public static double GetStkPkgQty(string sStk_No, string sPrc_Cde)
        {
            // Runs the same summing query as GetStkQty, then passes the total to
            // Omd_Class.CalcTrans with the codes "3" and "1". GetDrugByPrcCde_Cp passes the same
            // pair to mdi.CALCTRANS for its stock column.
            string sSql = "";
            double dbOn_Hand_Qty = 0;
            double dbQty = 0;
            if (sStk_No == "")
            {
                sSql = @"select Nvl(Sum(ON_HAND_QTY),0) ON_HAND_QTY From INV_STK_QTY Where Prc_Cde='{0}'";
                sSql = string.Format(sSql, EscSql(sPrc_Cde));
            }
            else
            {
                sSql = @"select Nvl(Sum(ON_HAND_QTY),0) ON_HAND_QTY From INV_STK_QTY Where Prc_Cde='{0}' and Stk_No='{1}'";
                sSql = string.Format(sSql, EscSql(sPrc_Cde), EscSql(sStk_No));
            }

            System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_STK_QTY");
            // An empty result counts as 0 here, not -1 as in GetStkQty.
            if (ds.Tables[0].Rows.Count == 0)
                dbOn_Hand_Qty = 0;
            else
                dbOn_Hand_Qty = Convert.ToDouble(ds.Tables[0].Rows[0]["ON_HAND_QTY"].ToString());

            // A -1 from CalcTrans is reported as 0, so callers cannot tell a failed conversion
            // from an empty stock.
            if (Omd_Class.CalcTrans(sPrc_Cde, "3", "1", dbOn_Hand_Qty, out dbQty) == -1)
                dbQty = 0;

            return dbQty;
        }

        //从ＵＳＫＳＴＫ_ＱＴＹ取得药剂在该科室的单价
        public static double GetInPrc(string sStk_No, string sPrc_Cde)
        {
            // Latest purchase price of one item in one stock. Nvl maps a null price to 0, and a
            // missing row or any error also yields 0 through the catch. Unlike GetStkQty, an empty
            // stock number is not widened to all stocks.
            try
            {
                string sSql = "select nvl(LATEST_IN_PRC,0) LATEST_IN_PRC From inv_stk_qty " +
                    "Where PRC_CDE='" + EscSql(sPrc_Cde) + "' and STK_NO='" + EscSql(sStk_No) + "'";
                System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "DD");
                return double.Parse(ds.Tables[0].Rows[0]["LATEST_IN_PRC"].ToString());
            }
            catch
            {
                return 0;
            }
        }

        //从ＵＳＫＳＴＫ_ＱＴＹ取得药剂大包在该科室的单价
        public static double GetPkgInPrc(string sStk_No, string sPrc_Cde)
        {
            try
            {
                // Multiplies the unit price from GetInPrc by the factor Omd_Class.GetPrcQty
                // returns for the item with code "1", then rounds to four decimals; for example 20
                // × 0.125 gives 2.5. Math.Round here sends a midpoint to the even digit. An
                // exception from either call gives 0.
                double dbBigQty = Omd_Class.GetPrcQty(sPrc_Cde, "1");
                return Math.Round(dbBigQty * GetInPrc(sStk_No, sPrc_Cde), 4);
            }
            catch
            {
                return 0;
            }
        }

        //检查药品是否已经安排库存分布
        public static bool IsStkQty(string sPrc_Cde)
        {
            // True when the item appears in either inv_stk_qty or inv_stor_dtl. Both queries
            // always run, even when the first already finds rows, and both datasets are disposed
            // on either path before returning.
            string sSql = "select 1 from inv_stk_qty where prc_cde='" + EscSql(sPrc_Cde) + "'";
            System.Data.DataSet dsStk_Qty =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "inv_stk_qty");
             sSql= "select 1 from inv_stor_dtl where prc_cde='" + EscSql(sPrc_Cde) + "'";
             System.Data.DataSet dsStor_Dtl =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "inv_stor_dtl");
            if (dsStk_Qty.Tables[0].Rows.Count > 0 || dsStor_Dtl.Tables[0].Rows.Count >0)
            {
                dsStk_Qty.Dispose();
                dsStor_Dtl.Dispose();
                return true;
            }
            else
            {
                dsStk_Qty.Dispose();
                dsStor_Dtl.Dispose();
                return false;
            }
        }
       
        public static string GET_TWO_UNIT_QTY_C(string sPrc_Cde, double sQty)
        {
            try
            {
                // Asks the database function mdi.GET_TWO_UNIT_QTY_C to render a quantity as text
                // and returns that text as is. sQty is written into the statement by
                // string.Format, so its digits follow the current culture's format. Any exception
                // gives the string "0".
                string sSql = "select mdi.GET_TWO_UNIT_QTY_C('{0}',{1}) qty from dual";
                sSql = string.Format(sSql, EscSql(sPrc_Cde), sQty);
                System.Data.DataSet ds =
                    Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "dd");
                string sReturn = ds.Tables[0].Rows[0]["qty"].ToString();
                ds.Dispose();
                return sReturn;
            }
            catch
            {
                return "0";
            }
        }

        public static string GetMedClassNm(string sPrc_Cde)
        {
            // Joins the item's VW_MST_PRC2 row to INV_MED_CLASS on the full MED_CLAS_CODE and
            // returns the first class name, or "" when the item or its class is missing.
            // GetDrugByPrcCde instead matches only the first character of the class code.
            string sSql = @"select MED_CLAS_NM from INV_MED_CLASS a,VW_MST_PRC2 b " +
                " where PRC_CDE='{0}' and a.MED_CLAS_CDE=b.MED_CLAS_CDE ";
            sSql = string.Format(sSql, EscSql(sPrc_Cde));

            System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_MED_CLASS");
            if (ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0]["MED_CLAS_NM"].ToString();
            else return "";
        }


        public static string GetMedClasNmByCde(string sMed_Clas_Cde)
        {
            // Same lookup keyed directly by class code; returns "" when no class has that code.
            string sSql = @"select MED_CLAS_NM from INV_MED_CLASS  where MED_CLAS_CDE='{0}' ";
            sSql = string.Format(sSql, EscSql(sMed_Clas_Cde));

            System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_MED_CLASS");
            if (ds.Tables[0].Rows.Count > 0)
                return ds.Tables[0].Rows[0]["MED_CLAS_NM"].ToString();
            else return "";
        }

        public static string GetSysDictNm(string sParent_Id, string sDict_Cde)
        {
            // Reads a dictionary entry in two steps: the subquery finds the dict_id of the entry
            // whose dict_cde equals sParent_Id, and the outer query picks its child with dict_cde
            // sDict_Cde. So sParent_Id is a parent code, not an id; SearchTxnNo uses the same
            // shape with TIC_STAT. No match gives ""; errors are not caught here.
            string sSql = @"select dict_cde,dict_value from sys_dict " +
                " where parent_id=(select dict_id from sys_dict where dict_cde='{0}') and dict_cde='{1}'";
            sSql = string.Format(sSql, EscSql(sParent_Id), EscSql(sDict_Cde));

            System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "sys_dict");
            if (ds.Tables[0].Rows.Count == 0) return "";
            else return ds.Tables[0].Rows[0]["dict_value"].ToString();
        }

        //获取单据号
        public static string GetTxnNo(string sTxn_Type, string sTbl_Nm, string sCol_Nm)
        {
            // The document number is the prefix, plus the server date as yyyyMMdd, plus the
            // GetMaxId value left-padded with zeros to four digits; a max id of 7 gives the tail
            // "0007". Values of five or more digits are kept whole, so the number just gets
            // longer.
            return sTxn_Type + Share.Global.GetSysdate().ToString("yyyyMMdd")
                + Share.Global.GetMaxId(sTbl_Nm, sCol_Nm).ToString().PadLeft(4, '0');
        }

        //从ＵＳＫＳＴＫ取得科室部分属性
        public static int GetInv_Stock(string sStk_No, out System.Data.DataRow dr)
        {
            // Returns 0 with the stock's first matching row in dr, or -1 with dr null when the
            // stock number is unknown.
            string sSql = @"select PRC_TYPE, STK_NM, STK_TYPE, STATUS, N_STK_FLAG from INV_STOCK where STK_NO='" +
                EscSql(sStk_No) + "'";
            System.Data.DataSet ds =
                Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_STOCK");
            if (ds.Tables[0].Rows.Count == 0) { dr = null; return -1; }
            dr = ds.Tables[0].Rows[0];
            return 0;
        }

        //查询申请部门信息
        public static int GetInvIns(string s, string sStk_Type, out System.Data.DataRow Row)
        {
            // Every pick-list method follows this pattern. SqlStr is the base query, and OrderBy
            // is kept as a separate clause. Fields lists grid columns as COLUMN,caption,width
            // entries, each closed by ';'; FindString and FieldName list columns in the same
            // style. FieldValue is the initial text. FindCode shows the dialog: false gives -1
            // with a null row, true gives 0 with v.Row.
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // sStk_Type goes into IN (...) as is, so it must already be a comma-separated list of
            // quoted codes such as '1','2'; an empty string leaves "in ()", which Oracle rejects.
            v.SqlStr = @"select DEP_CDE,DEP_NM,SPELL_CODE from INV_INS where STK_TYPE in (" + sStk_Type + ") ";
            v.TableName = "INV_INS";
            v.Fields = "DEP_CDE,代码,50,;DEP_NM,部门名称,100,;SPELL_CODE,检索码,50,;";
            v.FindString = "DEP_CDE,代码,50,;DEP_NM,部门名称,100,;SPELL_CODE,检索码,50,;";
            v.FieldName = "DEP_CDE,DEP_NM,SPELL_CODE,";
            v.FormText = "查询申请部门信息";
            v.SectionName = "INV_INS";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 30;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = s;
            v.OrderBy = " Order By DEP_CDE";
            // Width is fixed for each dialog and height follows Share.Global.Height; columns are
            // then sized to their contents.
            Find.Size = new System.Drawing.Size(300, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        //查询科室
        public static int GetMstDiv(string s, string sNh_Div_Type, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // sNh_Div_Type is compared with LIKE, so a pattern such as '%' lists every type while
            // a plain code matches exactly.
            v.SqlStr = @"select DIV_CODE, DIV_NAME,SPELL_CODE from MST_DIV where NH_DIV_TYPE like '" + sNh_Div_Type + "' ";
            v.TableName = "INV_INS";
            v.Fields = "DIV_CODE,代码,50,;DIV_NAME,科室名称,100,;SPELL_CODE,检索码,50,;";
            v.FindString = "DIV_CODE,代码,50,;DIV_NAME,科室名称,100,;SPELL_CODE,检索码,50,;";
            v.FieldName = "DIV_CODE,DIV_NAME,SPELL_CODE,";
            v.FormText = "查询科室信息";
            v.SectionName = "";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 30;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = s;
            v.OrderBy = " Order By DIV_NAME";
            Find.Size = new System.Drawing.Size(300, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        //查询科室库别
        public static int GetInvStk(string s, string sStk_Type, string sPrc_Type, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // Limits the list to stocks the current user has a row for in INV_USR_RIGHT, with
            // STATUS '0', a type in the caller's quoted list and a PRC_TYPE matching the LIKE
            // pattern sPrc_Type.
            v.SqlStr = @"select STK_NO,STK_NM from INV_STOCK " +
                " where STK_NO in (select STK_NO from INV_USR_RIGHT where USR_ID='" + Share.Global.g_UserId + "') " +
                "   and STK_TYPE in (" + sStk_Type + ") and PRC_TYPE like '" + sPrc_Type + "' and STATUS='0'";
            v.TableName = "INV_STOCK";
            v.Fields = "STK_NO,代码,50,;STK_NM,部门名称,100,;";
            v.FindString = "STK_NO,代码,50,;STK_NM,部门名称,100,;";
            v.FieldName = "STK_NO,STK_NM,";
            v.FormText = "查询库别信息";
            v.SectionName = "INV_STOCK";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 30;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = s;
            v.OrderBy = " Order By STK_TYPE";
            Find.Size = new System.Drawing.Size(300, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        //////
        ///根据输入值查找　药剂
        //////
        public static int FindPrcNm(string sFindValue, string sPrc_Type, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // Excludes items whose code starts with 'A', and RowNum caps the base query at 30
            // rows. The name column joins GEN_NM, SPEC and PROD_AREA with backslashes, matching
            // the caption's three parts.
            v.SqlStr =
                @"select PRC_CDE,GEN_NM||'\'||SPEC||'\'||PROD_AREA PRC_NM,to_char(PKG_PRC) PKG_PRC,SPEL_CDE,SPEL_CDE2 From VW_MST_PRC2 " +
                "where PRC_TYPE like '" + sPrc_Type + "' and substr(prc_cde,1,1)<>'A' and RowNum<=30 ";
            v.TableName = "VW_MST_PRC2";
            v.Fields = "PRC_NM,药品名称\\规格\\厂家,200,;PKG_PRC,单价,50,;SPEL_CDE,拼音码,50,;SPEL_CDE2,拼音码2,50,;PRC_CDE,计价代码,50,;";
            v.FindString = "SPEL_CDE,拼音码,50,;SPEL_CDE2,拼音码2,50,;";
            v.FieldName = "SPEL_CDE,FV_CDE,";
            v.FormText = "查找药品信息";
            v.SectionName = "";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "SPEL_CDE;SPEL_CDE2;FV_CDE;";
            v.EmptyNoQry = false;
            // Search text is upper-cased; each drug search below that takes search text does the
            // same.
            v.FieldValue = sFindValue.ToUpper();
            v.OrderBy = " Order By DC_FLG,PRO_CODE,PROD_AREA,SPEC ";
            Find.Size = new System.Drawing.Size(600, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        /////
        ///广泛应用于药品信息查询－包括库存信息
        ////
        public static int GetDrugByPrcCde_Cp(string s, string sPrc_type, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // QTY totals the item's rows across every stock, each converted by mdi.CALCTRANS with
            // '3','1'. prc_type must match exactly. Discontinued items stay in the list with their
            // DC_FLG shown, and OrderBy groups them by DC_FLG first.
            v.SqlStr =
                @"select PRC_NM||'\'||SPEC||'\'||PROD_AREA PRC_NM,       OTH_NM,       (select sum(mdi.CALCTRANS(PRC_CDE,'3','1',ON_HAND_QTY)) from INV_STK_QTY where PRC_CDE=a.PRC_CDE) QTY,       PKG_UNIT,To_Char(PKG_PRC) PKG_PRC,       a.PRC_CDE,SPEL_CDE,SPEL_CDE2,FV_CDE,DC_FLG   from VW_MST_PRC2 a  where prc_type = '" + sPrc_type + "'";
            v.TableName = "VW_MST_PRC2";
            v.Fields = "PRC_CDE,代码,30,;PRC_NM,药品名称\\规格\\厂家,200,;OTH_NM,商品名,50,;QTY,库存数量,40,;PKG_UNIT,包装单位,20,;PKG_PRC,单价,40,;DC_FLG,停用,30,;";
            v.FindString = "SPEL_CDE,拼音码,;SPEL_CDE2,拼音码2,;FV_CDE,五笔码,;";
            v.FieldName = "SPEL_CDE,SPEL_CDE2,FV_CDE,";
            v.FormText = "查询药品信息";
            v.SectionName = "vw_mst_prc2";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "SPEL_CDE;SPEL_CDE2;FV_CDE;";
            v.EmptyNoQry = false;
            v.FieldValue = s.ToUpper();
            v.OrderBy = " Order By DC_FLG,PRO_CODE,PROD_AREA,SPEC ";
            Find.Size = new System.Drawing.Size(700, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        /////
        ///广泛应用于药品信息查询－包括库存信息
        ////
        public static int GetDrugByPrcCde(string s, string sStk_No, string sPrc_type, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // MED_CLAS_NM is looked up by the first character of the item's class code; Oracle
            // treats a substr start of 0 as 1. QTY_C is the on-hand quantity in sStk_No as text
            // from mdi.GET_TWO_UNIT_QTY_C, and it is null when the item has no row in that stock.
            // Only items with DC_FLG 'N' and an exactly matching prc_type are listed.
            v.SqlStr =
                @"select (select MED_CLAS_NM from INV_MED_CLASS where MED_CLAS_CDE = substr(a.MED_CLAS_CDE,0,1)) MED_CLAS_NM,        PRC_NM||'\'||SPEC||'\'||PROD_AREA PRC_NM,       OTH_NM,       (select mdi.GET_TWO_UNIT_QTY_C(PRC_CDE,ON_HAND_QTY) from INV_STK_QTY where PRC_CDE=a.PRC_CDE and STK_NO='" +
                    sStk_No + "') QTY_C,       PKG_UNIT,To_Char(PKG_PRC) PKG_PRC,       a.PRC_CDE,SPEL_CDE,SPEL_CDE2,fv_cde   from VW_MST_PRC2 a  where a.DC_FLG = 'N' AND prc_type = '" +
                    sPrc_type + "' ";
            v.TableName = "VW_MST_PRC2";
            v.Fields = "MED_CLAS_NM, 类别,80,;PRC_NM,药品名称\\规格\\厂家,200,;OTH_NM,商品名,50,;QTY_C,库存数量,40,;PKG_PRC,单价,40,;";
            v.FindString = "SPEL_CDE,拼音码,;SPEL_CDE2,拼音码2,;fv_cde,五笔码,;";
            v.FieldName = "SPEL_CDE,SPEL_CDE2,FV_CDE,";
            v.FormText = "查询药品信息";
            v.SectionName = "vw_mst_prc2";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "SPEL_CDE;SPEL_CDE2;FV_CDE;";
            v.EmptyNoQry = false;
            v.FieldValue = s.ToUpper();
            // Within equal PRO_CODE, PROD_AREA and SPEC, rows sort by the QTY_C text descending,
            // and items with no row in the stock come last.
            v.OrderBy = " Order By PRO_CODE ASC,PROD_AREA ASC,SPEC ASC, QTY_C DESC nulls last";
            Find.Size = new System.Drawing.Size(700, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        /////
        ///广泛应用于药品信息查询－包括库房、库存信息
        ////
        public static int GetDrugByPrcCde(string s, string sInStk_No, string sOutStk_No, string sPrc_type, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // Same listing as the three-argument overload but without the class column and with
            // two stock columns: In_Qty_C for sInStk_No and Out_Qty_C for sOutStk_No. Each is null
            // when the item has no row in that stock.
            v.SqlStr =
                @"select PRC_NM||'\'||SPEC||'\'||PROD_AREA PRC_NM,       OTH_NM,       (select mdi.GET_TWO_UNIT_QTY_C(PRC_CDE,ON_HAND_QTY) from INV_STK_QTY where PRC_CDE=a.PRC_CDE and STK_NO='" +
                    sInStk_No + "') In_Qty_C,       (select mdi.GET_TWO_UNIT_QTY_C(PRC_CDE,ON_HAND_QTY) from INV_STK_QTY where PRC_CDE=a.PRC_CDE and STK_NO='" +
                    sOutStk_No + "') Out_Qty_C,       PKG_UNIT,To_Char(PKG_PRC) PKG_PRC,       a.PRC_CDE,SPEL_CDE,SPEL_CDE2,fv_cde   from VW_MST_PRC2 a  where a.DC_FLG = 'N' AND prc_type = '" +
                    sPrc_type + "' ";
            v.TableName = "vw_mst_prc2";
            v.Fields = "PRC_NM,药品名称\\规格\\厂家,200,;OTH_NM,商品名,50,;In_Qty_C,入科室库存数量,40,;Out_Qty_C,出科室库存数量,40,;PKG_PRC,单价,40,;";
            v.FindString = "SPEL_CDE,拼音码,;SPEL_CDE2,拼音码2,;fv_cde,五笔码,;";
            v.FieldName = "SPEL_CDE,SPEL_CDE2,fv_cde,";
            v.FormText = "查询药品信息";
            v.SectionName = "vw_mst_prc2";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "SPEL_CDE;SPEL_CDE2;FV_CDE;";
            v.EmptyNoQry = false;
            v.FieldValue = s.ToUpper();
            v.OrderBy = " Order By PRO_CODE,PROD_AREA,SPEC";
            Find.Size = new System.Drawing.Size(700, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        public static int GetDrugBySql(string s, string sCon, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // sCon is the whole WHERE condition and is appended as is, so it must be non-empty SQL
            // such as DC_FLG='N'. No prc_type or DC_FLG filter is added here.
            v.SqlStr = @"select SPEL_CDE,PRC_CDE,PRC_NM,PRICE,PKG_PRC,UNIT,SPEL_CDE,FV_CDE,GEN_NM,SPEC,PROD_AREA,PRES_UNIT,PRC_UNIT,PKG_UNIT,BIG_PKG from VW_MST_PRC2 where " + sCon;
            v.TableName = "vw_mst_prc2";
            v.Fields = "SPEL_CDE,拼音码,50,;PRC_NM,商品名,50,;GEN_NM,通用名,60,;SPEC,规格,50,;PROD_AREA,产地,60,;PKG_UNIT,包装单位,50,;";
            v.FindString = "SPEL_CDE,拼音码,;PRC_NM,商品名,;GEN_NM,通用名,;SPEC,规格,;PROD_AREA,产地,;PKG_UNIT,包装单位,;";
            v.FieldName = "SPEL_CDE,PRC_NM,GEN_NM,SPEC,PROD_AREA,PKG_UNIT,";
            v.FormText = "查询药品信息";
            v.SectionName = "vw_mst_prc2";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "SPEL_CDE;SPEL_CDE2;FV_CDE;";
            v.EmptyNoQry = false;
            v.FieldValue = s.ToUpper();
            v.OrderBy = " Order By PRO_CODE,PROD_AREA,SPEC";
            Find.Size = new System.Drawing.Size(700, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        //广泛应用于药品库存信息查询
        public static int GetStorDrugByPrcCde(string Prc_Cde, string Stk_No, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // Lists the batches of one item in one stock. QTY turns the on-hand quantity into
            // packages rounded to two places, e.g. 25 / 10 = 2.5 and 10 / 3 = 3.33; a PKG_QTY of 0
            // makes Oracle raise a divisor error. No initial search text is set, and rows come in
            // batch order.
            v.SqlStr =
                @"select BATCH_NO,to_char(IN_PRC) IN_PRC,round(ON_HAND_QTY/PKG_QTY,2) QTY,b.PKG_UNIT,       to_char(PROD_DT,'yyyymmdd') PROD_DT,to_char(VLD_DT,'yyyymmdd') VLD_DT,a.PKG_IN_PRC   from INV_STK_QTY_DTL a, VW_MST_PRC2 b  where a.PRC_CDE=b.PRC_CDE and STK_NO = '" +
                    Stk_No + "' and a.PRC_CDE = '" + Prc_Cde + "'";
            v.TableName = "INV_STK_QTY_DTL";
            v.Fields = "BATCH_NO,批号,50,;IN_PRC,进价,40,;QTY,库存数量,50,;PKG_UNIT,单位,30,;PROD_DT,生产日期,60,;VLD_DT,有效期,60,;";
            v.FindString = "BATCH_NO,批号,;";
            v.FieldName = "BATCH_NO,";
            v.FormText = "查询药品库存信息";
            v.SectionName = "INV_STK_QTY_DTL";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = "";
            v.OrderBy = " Order By BATCH_NO";
            Find.Size = new System.Drawing.Size(500, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        //广泛应用于药品库存信息查询
        public static int GetStorDrugValidByPrcCde(string Prc_Cde, string Stk_No, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // Same batch list, limited to batches still valid. trunc on both sides compares whole
            // days, so a batch whose VLD_DT is today is still listed. QTY is not rounded here, and
            // ordering by VLD_DT puts the soonest-expiring batch first. Both retail (PKG_PRC) and
            // purchase (PKG_IN_PRC) package prices are shown.
            v.SqlStr =
                @"select BATCH_NO,to_char(PKG_IN_PRC) PKG_IN_PRC,to_char(PKG_PRC) PKG_PRC,ON_HAND_QTY/PKG_QTY QTY,b.PKG_UNIT,       to_char(PROD_DT,'yyyymmdd') PROD_DT,to_char(VLD_DT,'yyyymmdd') VLD_DT   from INV_STK_QTY_DTL a, VW_MST_PRC2 b  where a.PRC_CDE=b.PRC_CDE and STK_NO = '" +
                Stk_No + "' and a.PRC_CDE = '" + Prc_Cde + "' and trunc(VLD_DT)>=trunc(sysdate) ";
            v.TableName = "INV_STK_QTY_DTL";
            v.Fields = "BATCH_NO,批号,50,;PKG_PRC,零售价,40,;PKG_IN_PRC,进价,40,;QTY,库存数量,50,;PKG_UNIT,单位,30,;PROD_DT,生产日期,60,;VLD_DT,有效期,60,;";
            v.FindString = "BATCH_NO,批号,;";
            v.FieldName = "BATCH_NO,";
            v.FormText = "查询药品库存信息";
            v.SectionName = "INV_STK_QTY_DTL";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = "";
            v.OrderBy = " Order By VLD_DT";
            Find.Size = new System.Drawing.Size(500, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        //广泛应用于药理分类信息查询
        public static int GetMedClas(string s, out System.Data.DataRow Row)
        {
            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // Lists every class with its parent code and price type, ordered by CLAS_SEQ, a column
            // the select list does not include.
            v.SqlStr = @"select MED_CLAS_CDE,MED_CLAS_NM,UP_CLAS_CDE,PRC_TYPE from inv_med_class where 1=1 ";
            v.TableName = "inv_med_class";
            v.Fields = "MED_CLAS_CDE,药理分类,100,;MED_CLAS_NM,药理说明,100,;UP_CLAS_CDE,上级药理代码,100,;PRC_TYPE,计价类别,100,;";
            v.FindString = "MED_CLAS_CDE,药理分类,;MED_CLAS_NM,药理说明,;UP_CLAS_CDE,上级药理代码,;PRC_TYPE,计价类别,;";
            v.FieldName = "MED_CLAS_CDE,MED_CLAS_NM,UP_CLAS_CDE,PRC_TYPE,";
            v.FormText = "查找药理分类信息";
            v.SectionName = "";
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 30;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = s.ToUpper();
            v.OrderBy = " Order By CLAS_SEQ";
            Find.Size = new System.Drawing.Size(400, Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        public static int SearchTxnNo(string sTxn_Type, string sStk_Type, string sTxn_No,
            string sStrt, string sEnd, out System.Data.DataRow Row)
        {
            string sTable = "";
            string sNO = "";
            string sDT = "";
            string sExtra = "";
            // Maps the type code "1" to "7" to a master table with its number and date columns.
            // Only types "2" and "5" also name a stock column in sExtra, which is what enables the
            // stock filter below. Any other code leaves every name empty, so the statement names
            // no table.
            switch (sTxn_Type)
            {
                case "1":
                    sTable = "INV_CLAM_MSTR";
                    sNO = "CLAM_NO";
                    sDT = "CLAM_DT";
                    break;
                case "2":
                    sTable = "INV_STOR_MSTR";
                    sNO = "STOR_NO";
                    sDT = "STOR_DT";
                    sExtra = "STOR_STK_NO";
                    break;
                case "3":
                    sTable = "INV_RTN_MSTR";
                    sNO = "RTN_NO";
                    sDT = "RTN_DT";
                    break;
                case "4":
                    sNO = "LOAN_NO";
                    sDT = "LOAN_DT";
                    sTable = "INV_LOAN_MSTR";
                    break;
                case "5":
                    sTable = "INV_SCRAP_MSTR";
                    sNO = "SCRAP_NO";
                    sDT = "SCRAP_DT";
                    sExtra = "SCRAP_STK_NO";
                    break;
                case "6":
                    sTable = "INV_ALLO_MSTR";
                    sNO = "APLY_NO";
                    sDT = "APLY_DT";
                    break;
                case "7":  //寄售
                    sTable = "INV_ZP_MSTR";
                    sNO = "ZP_NO";
                    sDT = "ZP_DT";
                    break;
            }

            string sWhere;
            // Dates compare as yyyymmdd strings, so sStrt and sEnd must be eight-digit texts.
            // BETWEEN includes both ends, so sStrt equal to sEnd selects that one day, and an
            // empty bound matches nothing.
            sWhere = " where to_char(" + sDT + ",'yyyymmdd') between '" + sStrt + "' and '" + sEnd + "' ";
            // Applies only when a stock type is given and the document type has a stock column. It
            // keeps documents whose stock has that type and appears in the current user's
            // INV_USR_RIGHT rows.
            if (sStk_Type != "" && sExtra != "")
                sWhere = sWhere + " and "
                    + sExtra + " in (select STK_NO from INV_STOCK where STK_TYPE = '" + sStk_Type
                    + @"'  
                  And Stk_No In (Select Stk_No From Inv_Usr_Right
                   Where USR_ID='" + Share.Global.g_UserId + @"') )";

            Share.frmFind.SFindCode v = new Share.frmFind.SFindCode();
            Share.frmFind Find = new Share.frmFind();
            // NO and TXN_DT are aliases used by Fields and OrderBy, while FindString and FieldName
            // use the real number column. STATE shows its dictionary text under parent code
            // TIC_STAT, the same two-step lookup as GetSysDictNm. TXN_DT is a fixed-width
            // yyyy-mm-dd string, so sorting it descending puts the newest documents first.
            v.SqlStr = @"select " + sNO + @" NO,to_char(" + sDT + @",'yyyy-mm-dd') TXN_DT,
       (select DICT_VALUE from SYS_DICT where PARENT_ID=(select DICT_ID from SYS_DICT where DICT_CDE='TIC_STAT')
                                           and DICT_CDE=a.STATE) STATE
   from " + sTable + @" a" + sWhere;
            v.TableName = sTable;
            v.Fields = "NO,单号,100,;TXN_DT,日期,60,;STATE,状态,50,;";
            v.FindString = sNO + ",单号,;";
            v.FieldName = sNO + ",";
            v.FormText = "查询单号信息";
            v.SectionName = sTable;
            v.m_typecode = "";
            v.IsNotOrder = false;
            v.IsLocate = true;
            v.RecordNO = 1;
            v.Resize = false;
            v.RowCount = 50;
            v.OrMordStr = "";
            v.EmptyNoQry = false;
            v.FieldValue = sTxn_No;
            v.OrderBy = " Order By TXN_DT DESC";
            Find.Size = new System.Drawing.Size(300,  Share.Global.Height);
            Find.dataGV.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            if (Find.FindCode(ref v) == false) { Row = null; return -1; }
            else { Row = v.Row; return 0; }
        }

        public static int AutoStor(string sType, string sNo, out string sMess)
        {
            sMess = "";
            // Only type "0" does anything: it turns purchase order sNo into a storage receipt. Any
            // other sType returns 0 with an empty sMess, so sMess is what tells success from no
            // action.
            if (sType == "0") //ＡＵＴＯ　验收自动验收入库 
            {
                string sSql = @"select STK_NO, VNDR_CDE, PRC_TYPE from INV_PO_MSTR where PO_NO='" + EscSql(sNo) + "'";
                System.Data.DataSet ds = Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_PO_MSTR");
                // An unknown order number returns -1 with a message before any number is taken or
                // row written.
                if (ds.Tables[0].Rows.Count == 0)
                {
                    sMess = "未找到单号信息！";
                    return -1;
                }
                // The new receipt number, prefix ST, is taken before the insert. The master row
                // copies stock, vendor and price type from the order, with state T, the server
                // date and the current user as staff.
                string sTxn_No = GetTxnNo("ST", "INV_STOR_MSTR", "STOR_NO");
                string sStk_No = ds.Tables[0].Rows[0]["STK_NO"].ToString();
                string sVndr_Cde = ds.Tables[0].Rows[0]["VNDR_CDE"].ToString();
                string sPrc_Type = ds.Tables[0].Rows[0]["PRC_TYPE"].ToString();
                sSql = @"insert into INV_STOR_MSTR(STOR_NO, STOR_STK_NO, STOR_DT, VNDR_CDE, STATE, STAF_CDE, PRC_TYPE)
                    values('{0}','{1}',sysdate,'{2}','{3}','{4}','{5}') ";
                sSql = string.Format(sSql, sTxn_No, sStk_No, sVndr_Cde, "T",
                    Share.Global.g_UserId, sPrc_Type);
                // A -1 from ExecuteNonQuery is taken as failure. The master has to exist before
                // its lines are copied, so this return comes before the detail insert.
                if (Share.dbAccess.ExecuteNonQuery(System.Data.CommandType.Text, sSql) == -1)
                {
                    sMess = "新增验收入库主表失败！";
                    return -1;
                }
                ds.Dispose();
                // Copies each order line under the new number, keeping LINE and taking PO_QTY as
                // the received quantity, and fills the package, quality and exam fields with fixed
                // text and server dates. DISC_RATE is IN_PRC divided by the item's TRAD_PRC, e.g.
                // 8 / 10 = 0.8; Decode gives 0 instead when TRAD_PRC is 0.
                sSql = @"insert into INV_STOR_DTL(STOR_NO,
                          LINE ,
                          PRC_CDE ,
                          STOR_QTY ,
                          RTL_PRC ,
                          IN_PRC ,
                          UNIT ,
                          PKG_DESC ,
                          QLY_DESC ,
                          RC_DT, 
                          EXAM_RSLT,
                          EXAM_DT,
                          FILE_NO,
                          UNIT_TYPE,
                          DISC_RATE,
                          TRAD_PRC)
                   select '{0}', 
                        LINE,
                        PRC_CDE,
                        PO_QTY,
                        RTL_PRC,
                        IN_PRC,
                        UNIT,
                        '完好', 
                        '完好', 
                        sysdate, 
                        '合格', 
                        sysdate,
                        FILE_NO,
                        UNIT_TYPE,
                        Decode((select TRAD_PRC from VW_MST_PRC2 where PRC_CDE=a.PRC_CDE),0,0,
                                IN_PRC/(select TRAD_PRC from VW_MST_PRC2 where PRC_CDE=a.PRC_CDE)),
                        (select TRAD_PRC from VW_MST_PRC2 where PRC_CDE=a.PRC_CDE)
                   from INV_PO_DTL a
                  where PO_NO='{1}'";
                sSql = string.Format(sSql, sTxn_No, EscSql(sNo));
                if (Share.dbAccess.ExecuteNonQuery(
                    System.Data.CommandType.Text, sSql) == -1)
                {
                    sMess = "新增验收入库明细表失败！";
                    return -1;
                }
                // On success sMess carries the new receipt number rather than a message.
                sMess = sTxn_No;
            }
            return 0;
        }

        public static int AutoApvm(string sType, string sNo, out string sMess)
        {
            sMess = "";
            string sSql;
            System.Data.DataSet ds;
            // Type "0" turns requisition sNo from INV_CLAM_MSTR into a purchase order, and type
            // "1" does the same for storage receipt sNo. Any other type returns 0 with an empty
            // sMess.
            if (sType == "0")//ＡＵＴＯ　请领单自动转化为请购单
            {
                // CLAM_DT is read as 'yyyymmdd hh24miss' text so the insert below can date the
                // order with the requisition's time to the second, not the current time.
                sSql = @"select OUT_STK_NO, PRC_TYPE, to_char(CLAM_DT,'yyyymmdd hh24miss') CLAM_DT from INV_CLAM_MSTR where CLAM_NO='" + EscSql(sNo) + "'";
                ds = Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_CLAM_MSTR");
                if (ds.Tables[0].Rows.Count == 0)
                {
                    sMess = "未找到单号信息！";
                    return -1;
                }
                string sPO_No;
                string sStk_No;
                string sPrc_Type;
                string sDate;
                sPO_No = GetTxnNo("PO", "INV_PO_MSTR", "PO_NO");
                sStk_No = ds.Tables[0].Rows[0]["OUT_STK_NO"].ToString();
                sPrc_Type = ds.Tables[0].Rows[0]["PRC_TYPE"].ToString();
                sDate = ds.Tables[0].Rows[0]["CLAM_DT"].ToString();
                // Placeholders are out of order: {5} is the date, the last argument to
                // string.Format, while {0} to {4} are number, stock, state T, user and price type.
                // The order's stock is the requisition's OUT_STK_NO.
                sSql = @"insert into INV_PO_MSTR(PO_NO, PO_DT, STK_NO, STATE, USR_ID, PRC_TYPE)
                    values('{0}',to_date('{5}','yyyymmdd hh24miss'),'{1}','{2}','{3}','{4}') ";
                sSql = string.Format(sSql, sPO_No, sStk_No, "T", Share.Global.g_UserId, sPrc_Type, sDate);
                if (Share.dbAccess.ExecuteNonQuery(System.Data.CommandType.Text, sSql) == -1)
                {
                    sMess = "新增请购单主表失败！";
                    return -1;
                }
                ds.Dispose();
                // Only lines with a non-zero CLAM_ATUL_QTY are copied, keeping their LINE values,
                // so the order can have gaps where lines were skipped. CLAM_ATUL_QTY becomes
                // PO_QTY, and FILE_NO comes from the item's VW_MST_PRC2 row.
                sSql = @"insert into INV_PO_DTL(PO_NO,
                          LINE ,
                          PRC_CDE ,
                          PO_QTY ,
                          RTL_PRC ,
                          IN_PRC ,
                          UNIT ,
                          FILE_NO,
                          UNIT_TYPE)
                   select '{0}', 
                        LINE,
                        PRC_CDE,
                        CLAM_ATUL_QTY,
                        RTL_PRC,
                        IN_PRC,
                        UNIT,
                        (select FILE_NO from VW_MST_PRC2 where PRC_CDE=a.PRC_CDE),
                        UNIT_TYPE
                   from INV_CLAM_DTL a
                  where CLAM_ATUL_QTY <> 0 
                    and CLAM_NO='{1}'";
                sSql = string.Format(sSql, sPO_No, EscSql(sNo));
                if (Share.dbAccess.ExecuteNonQuery(System.Data.CommandType.Text, sSql) == -1)
                {
                    sMess = "新增请购单明细表失败！";
                    return -1;
                }
                sMess = sPO_No;
            }
            else if (sType == "1")//ＡＵＴＯ　验收单自动转化为请购单
            {
                // Copies the receipt's stock, vendor and price type; unlike type "0", the order is
                // dated with the server's sysdate.
                sSql = @"select STOR_STK_NO, VNDR_CDE,PRC_TYPE from INV_STOR_MSTR where STOR_NO='" + EscSql(sNo) + "'";
                ds = Share.dbAccess.ExecuteDataset(System.Data.CommandType.Text, sSql, "INV_STOR_MSTR");
                if (ds.Tables[0].Rows.Count == 0)
                {
                    sMess = "未找到单号信息！";
                    return -1;
                }
                string sPO_No;
                string sStk_No;
                string sPrc_Type;
                string sVNDR;
                sPO_No = GetTxnNo("PO", "INV_PO_MSTR", "PO_NO");
                sStk_No = ds.Tables[0].Rows[0]["STOR_STK_NO"].ToString();
                sPrc_Type = ds.Tables[0].Rows[0]["PRC_TYPE"].ToString();
                sVNDR = ds.Tables[0].Rows[0]["VNDR_CDE"].ToString();
                sSql = @"insert into INV_PO_MSTR(PO_NO, PO_DT, STK_NO, STATE, USR_ID, PRC_TYPE,VNDR_CDE)
                    values('{0}',sysdate,'{1}','{2}','{3}','{4}','{5}') ";
                sSql = string.Format(sSql, sPO_No, sStk_No, "T", Share.Global.g_UserId, sPrc_Type, sVNDR);
                if (Share.dbAccess.ExecuteNonQuery(System.Data.CommandType.Text, sSql) == -1)
                {
                    sMess = "新增请购单主表失败！";
                    return -1;
                }
                ds.Dispose();
                // Every receipt line is copied with STOR_QTY as PO_QTY; there is no zero-quantity
                // filter here.
                sSql = @"insert into INV_PO_DTL(PO_NO,
                          LINE ,
                          PRC_CDE ,
                          PO_QTY ,
                          RTL_PRC ,
                          IN_PRC ,
                          UNIT ,
                          FILE_NO,
                          UNIT_TYPE)
                   select '{0}', 
                        LINE,
                        PRC_CDE,
                        STOR_QTY,
                        RTL_PRC,
                        IN_PRC,
                        UNIT,
                        (select FILE_NO from VW_MST_PRC2 where PRC_CDE=a.PRC_CDE),
                        UNIT_TYPE
                   from INV_STOR_DTL a
                  where STOR_NO='{1}'";
                sSql = string.Format(sSql, sPO_No, EscSql(sNo));
                if (Share.dbAccess.ExecuteNonQuery(System.Data.CommandType.Text, sSql) == -1)
                {
                    sMess = "新增请购单明细表失败！";
                    return -1;
                }
                sMess = sPO_No;
            }
            // Reached after a successful conversion or for an unrecognised sType; only sMess tells
            // the two apart.
            return 0;
        }
    }
}
