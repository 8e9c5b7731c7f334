/*
 * Reads settings and single values from the database, loads ComboBoxes from query results, opens a
 * patient search dialog, and dispenses inpatient prescriptions and reverses that dispensing. Most
 * lookups build SQL text, run it through dbAccess and read row 0 of the first table. Values go
 * through EscapeSqlLiteral, and column names are either picked from fixed lists or checked by
 * IsSqlColumnName. Many lookups catch every exception and return "", 0 or -1.
 * DispenseInpatientPrescription writes stock, consumption and "12" transaction rows and stamps
 * DLVY_SEQ, and CancelInpatientDispense later finds those rows through DLVY_SEQ to return the
 * stock.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Share;
using Med_Rep;
using Inv_Rep;

namespace Omd_Class
{
    public partial class Imd_Class
    {
        /// <summary>
        /// 获得本模块默认库房号。ini文件的Stk_No参数
        /// </summary>
        /// <returns></returns>
        public static string GetImdStk()
        {
            return Global.ReadIniData("Imd", "Stk_No", "", Omd_Class.iniFilePath);
        }

        /// <summary>
        /// 返回病区名称
        /// </summary>
        /// <param name="Dept_Cde">病区代码</param>
        /// <returns></returns>
        public static string GetDeptNm(string Dept_Cde)
        {
            // The {0} placeholder sits inside quotes, so the escaped value becomes one string
            // literal.
            string strSql="select DEPT_NM from IPM_DEPT where DEPT_CDE='{0}'";
            // EscapeSqlLiteral doubles single quotes, so a code such as A'B is sent as 'A''B' and
            // still reads as one literal.
            strSql=string.Format(strSql,EscapeSqlLiteral(Dept_Cde));
            DataSet dsData=dbAccess.ExecuteDataset(CommandType.Text,strSql,"IPM_DEPT");
            // An unknown code gives no rows, and the method returns "" rather than throwing.
            if (dsData.Tables[0].Rows.Count > 0)
                return dsData.Tables[0].Rows[0]["DEPT_NM"].ToString();
            else
                return "";
        }

        /// <summary>
        /// 返回病人年龄，如：**岁
        /// </summary>
        /// <param name="Cht_Id">病人ID</param>
        /// <returns></returns>
        public static string GetAge(string Cht_Id)
        {
            // age() is a database function applied to BIRT_DT; the caller gets its result as text.
            string strSql="select age(BIRT_DT) age from REG_CHT_PAT where CHT_ID='{0}'";
            strSql=string.Format(strSql,EscapeSqlLiteral(Cht_Id));
            DataSet dsData=dbAccess.ExecuteDataset(CommandType.Text,strSql,"REG_CHT_PAT");
            // There is no row check and no catch here, so an unknown CHT_ID makes the row access
            // throw to the caller, unlike GetSex.
            return dsData.Tables[0].Rows[0]["age"].ToString();
        }

        /// <summary>
        /// 返回病人性别
        /// </summary>
        /// <param name="Cht_Id">病人ID</param>
        /// <returns></returns>
        public static string GetSex(string Cht_Id)
        {
            try
            {
                // Oracle DECODE maps '1' to 男 and '2' to 女; every other value, null included,
                // gives 未知.
                string strSql = "select Decode(Sex,'1','男','2','女','未知') SEX from REG_CHT_PAT where CHT_ID='{0}'";
                strSql = string.Format(strSql, EscapeSqlLiteral(Cht_Id));
                DataSet dsData = dbAccess.ExecuteDataset(CommandType.Text, strSql, "REG_CHT_PAT");
                return dsData.Tables[0].Rows[0]["SEX"].ToString();
            }
            catch
            {
                // Any failure returns "", including a patient that is not found.
                return "";
            }
        }

        /// <summary>
        /// 获取药品执行数
        /// </summary>
        /// <param name="sOei_Flg">门诊住血标志(门诊*,住院*)</param>
        /// <param name="sPrc_Cde">药品代码</param>
        /// <param name="sType">类型(0零售执行数/1单次剂量执行数/3检验标本单位标志)</param>
        /// <returns></returns>
        public static string GetDrugExec(string sOei_Flg, string sPrc_Cde, string sType)
        {
            // sField only ever holds one of the fixed column names below, never caller text, so it
            // can be joined into the SQL without escaping.
            string sField = "";
            // Worked cases: ("O","0") gives OUTP_PACK_EXEC and ("I","1") gives INP_DOSE_EXEC. Any
            // other pairing leaves sField empty, the query text becomes invalid, and the catch
            // returns "".
            if (sOei_Flg == "O")
            {
                if (sType == "0")
                {
                    sField = "OUTP_PACK_EXEC";
                }
                else if (sType == "1")
                {
                    sField = "OUTP_DOSE_EXEC";
                }
            }
            else if (sOei_Flg == "I")
            {
                if (sType == "0")
                {
                    sField = "INP_PACK_EXEC";
                }
                else if (sType == "1")
                {
                    sField = "INP_DOSE_EXEC";
                }
            }
            // This check comes after the flag branches, so type "3" selects LAB_UNIT_FLG whatever
            // sOei_Flg holds, including values other than O and I.
            if (sType == "3")
            {
                sField = "LAB_UNIT_FLG";
            }
            // The price code is escaped; the column name comes only from the branches above.
            string sSql = "Select " + sField + " From INV_DRUG_DICT Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            try
            {
                // A missing drug row throws on Rows[0] and is caught below, so "not found" and
                // "query failed" both give "".
                return dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_DRUG_DICT").Tables[0].Rows[0][sField].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 返回药品数量
        /// </summary>
        /// <param name="sPrc_Cde">药品代码</param>
        /// <param name="sType">类型(0有效数/1零售数/2制剂数/3消耗数)</param>
        /// <returns></returns>
        public static double GetDrugQty(string sPrc_Cde, string sType)
        {
            string sField = "";
            // The type picks one quantity column. An unknown type leaves sField empty, the query
            // fails, and the method returns 0.
            switch (sType)
            {
                case "0":
                    sField = "VLD_QTY";
                    break;
                case "1":
                    sField = "DLVY_PKG_QTY";
                    break;
                case "2":
                    sField = "PKG_QTY";
                    break;
                case "3":
                    sField = "BIG_PKG_QTY";
                    break;
                default:
                    sField = "";
                    break;
            }
            string sSql = "Select " + sField + " From INV_DRUG_DICT Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            try
            {
                // The value is converted through its string form. A null column gives "", which
                // Double.Parse rejects, so the result is 0.
                return Double.Parse(dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_DRUG_DICT").Tables[0].Rows[0][sField].ToString());
            }
            catch
            {
                // 0 is returned both for a real zero quantity and for any lookup or parse failure.
                return 0;
            }
        }

        /// <summary>
        /// 获取用药频次-名称
        /// </summary>
        /// <param name="Freq_Cde">用药频次编码</param>
        /// <returns>用药频次名称</returns>
        public static string GetFreq_Nm(string Freq_Cde)
        {
            string sSql = "Select FREQ_NM From MST_FREQUENCY Where FREQ_CDE='" + EscapeSqlLiteral(Freq_Cde) + "'";
            DataSet dsTemp = dbAccess.ExecuteDataset(CommandType.Text, sSql, "MST_FREQUENCY");
            // No matching frequency code gives "".
            if (dsTemp.Tables[0].Rows.Count > 0)
                return dsTemp.Tables[0].Rows[0]["FREQ_NM"].ToString();
            else
                return "";
        }

        /// <summary>
        /// 获取用药频次-频数
        /// </summary>
        /// <param name="Freq_Cde">用药频次编码</param>
        /// <returns>用药频次频数</returns>
        public static int GetFreq_Times(string Freq_Cde)
        {
            string sSql = "Select FREQ_TIMES From MST_FREQUENCY Where FREQ_CDE='" + EscapeSqlLiteral(Freq_Cde) + "'";
            try
            {
                // The text form must be a whole number for Convert.ToInt32. "1.5", an empty value
                // or a missing row all throw and end as 0.
                return Convert.ToInt32(dbAccess.ExecuteDataset(CommandType.Text, sSql, "MST_FREQUENCY").Tables[0].Rows[0]["FREQ_TIMES"].ToString());
            }
            catch
            {
                return 0;
            }
        }
  

        /// <summary>
        /// 加载账目类型
        /// </summary>
        /// <param name="cbb">combobox控件</param>
        /// <param name="Flg">标志(MOPD_FLG/MOPE_FLG/MOTC_FLG/MIPD_FLG/MIPE_FLG/MITC_FLG)</param>
        /// <returns>0/-1</returns>
        public static int SetComboBox_Acc(ComboBox cbb, string Flg)
        {
            try
            {
                // Flg becomes a column name inside the SQL, so it must be ASCII letters, digits or
                // underscores. Anything else returns -1 before any query runs.
                if (!IsSqlColumnName(Flg))
                    return -1;
                // The flag column must equal 'Y' for an account class to be listed.
                string sSql = "select ACC_CLAS_CDE, ACC_CLAS_NM from MST_ACC_CLAS where " + Flg + "='Y'";
                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql);

                // SelectedValue then yields ACC_CLAS_CDE and the list shows ACC_CLAS_NM.
                cbb.DataSource = dtTemp;
                cbb.DisplayMember = "ACC_CLAS_NM";
                cbb.ValueMember = "ACC_CLAS_CDE";

                return 0;
            }
            catch
            {
                // Only exceptions give -1. A query that returns no rows still binds an empty list
                // and returns 0.
                return -1;
            }
        }

        /// <summary>
        /// 加载账目类型(级联：全部)
        /// </summary>
        /// <param name="cbb">combobox控件</param>
        /// <param name="Flg">标志(MOPD_FLG/MOPE_FLG/MOTC_FLG/MIPD_FLG/MIPE_FLG/MITC_FLG)</param>
        /// <returns>0/-1</returns>
        public static int SetComboBox_Acc_All(ComboBox cbb, string Flg)
        {
            try
            {
                // Same column-name check as SetComboBox_Acc, because Flg is concatenated into the
                // WHERE clause.
                if (!IsSqlColumnName(Flg))
                    return -1;
                // Adds a leading '%'/'全部' row from Dual. In a LIKE filter, '%' matches any code,
                // so this choice can act as "all".
                string sSql = "Select '%' ACC_CLAS_CDE,'全部' ACC_CLAS_NM From Dual Union All";
                      // The leading space keeps "Union All" and "select" apart in the joined text.
                      sSql +=" select ACC_CLAS_CDE, ACC_CLAS_NM from MST_ACC_CLAS where "+ Flg + "='Y'";
                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql);

                cbb.DataSource = dtTemp;
                cbb.DisplayMember = "ACC_CLAS_NM";
                cbb.ValueMember = "ACC_CLAS_CDE";

                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 加载科室
        /// </summary>
        /// <param name="cbb">combobox控件</param>
        /// <param name="sType">科室类型</param>
        /// <param name="sArea_Cde">区域代码</param>
        /// <param name="sAll">级联全部或其他(0全部/2全部和其他)</param>
        /// <returns>0/-1</returns>
        public static int SetComboBox_Dept(ComboBox cbb, string sType, string sArea_Cde, string sAll)
        {
            // The outer select wraps the union so that Order By SEQ sorts the extra rows and the
            // department rows together. The extra rows use SEQ -102 and -101, so they sort ahead
            // of any department with a higher SEQ.
            string sSql = "Select DEPT_CDE, DEPT_NM, SEQ from (";
            // sAll "0" adds only 全部 ('%'); "2" adds 全部 and 其他 ('@'); any other value adds no extra
            // rows.
            if (sAll == "0") // -102
            {
                sSql += "Select '%' DEPT_CDE,'全部' DEPT_NM, -102 SEQ From Dual Union ";
            }
            else if (sAll == "2") // -102/-101
            {
                // Plain Union, unlike Union All in the account loader, also removes duplicate rows
                // from the result.
                sSql += "Select '%' DEPT_CDE,'全部' DEPT_NM, -102 SEQ From Dual Union Select '@' DEPT_CDE,'其他' DEPT_NM, -101 SEQ From Dual Union ";
            }
            try
            {
                // The display text is name(code), three spaces, then CONTAIN_DEPT. For example 内科
                // with code 0101 shows as "内科(0101)   " followed by the contained departments.
                string sSql1 = sSql + "Select DEPT_CDE,DEPT_NM||'('||DEPT_CDE||')'||'   '||CONTAIN_DEPT DEPT_NM, SEQ ";
                sSql1 += "  From IPM_DEPT  Where FLAG='N'";
                // TYPE and AREA_CDE are compared with Like, so callers can pass '%' to match every
                // type or area. The closing parenthesis ends the subquery opened on the first
                // line.
                sSql1 += "    And TYPE Like '" + EscapeSqlLiteral(sType) + "'  And AREA_CDE like '" + EscapeSqlLiteral(sArea_Cde) + "') Order By SEQ";

                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql1);
                // Unlike the other loaders, an empty result returns -1 and leaves the ComboBox
                // unbound. With sAll "0" or "2" the extra rows make this impossible, so -1 here
                // arises only with other sAll values.
                if (dtTemp.Rows.Count == 0)
                {
                    return -1;
                }

                cbb.DataSource = dtTemp;
                cbb.DisplayMember = "DEPT_NM";
                cbb.ValueMember = "DEPT_CDE";

                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 加载数据词典状态
        /// </summary>
        /// <param name="cbb">combobox控件</param>
        /// <returns>0/-1</returns>
        public static int SetComboBox_Dict(ComboBox cbb, string sDict_Cde)
        {
            try
            {
                // The parent id comes from Global.GetSys_Dict_Id and is placed in the literal as
                // returned. Only active children (ACTI_FLG='Y') are listed, sorted by ORD_SEQ.
                string sSql = "select DICT_CDE,DICT_VALUE From SYS_DICT Where ACTI_FLG='Y' and PARENT_ID = '" + Global.GetSys_Dict_Id(sDict_Cde) + "' Order By ORD_SEQ";
                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql);

                cbb.DataSource = dtTemp;
                cbb.DisplayMember = "DICT_VALUE";
                cbb.ValueMember = "DICT_CDE";

                return 0;
            }
            catch
            {
                // Any failure, including in the id lookup, gives -1.
                return -1;
            }
        }

        /// <summary>
        /// 加载数据词典状态(级联：全部)
        /// </summary>
        /// <param name="cbb">combobox控件</param>
        /// <returns>0/-1</returns>
        public static int SetComboBox_Dict_All(ComboBox cbb, string sDict_Cde)
        {
            try
            {
                // The '%'/'全部' row gets ORD_SEQ 0, so after sorting it comes before entries with a
                // positive ORD_SEQ.
                string sSql = "select DICT_CDE,DICT_VALUE,ORD_SEQ from ( Select '%' DICT_CDE,'全部' DICT_VALUE, 0 ORD_SEQ From Dual Union All select DICT_CDE,DICT_VALUE,ORD_SEQ From SYS_DICT Where ACTI_FLG='Y' and PARENT_ID = '" + Global.GetSys_Dict_Id(sDict_Cde) + "') ";
                       // The leading space separates the closing parenthesis from "order by".
                       sSql +=" order by ORD_SEQ"; 
                DataTable dtTemp = dbAccess.ExecuteDataTable(CommandType.Text, sSql);

                cbb.DataSource = dtTemp;
                cbb.DisplayMember = "DICT_VALUE";
                cbb.ValueMember = "DICT_CDE";

                return 0;
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// 病人检索(在科里检索)
        /// </summary>
        /// <param name="sDept">当前科室</param>
        /// <param name="sFindValue">检索值</param>
        /// <param name="sStatus">医嘱状态类型</param>
        /// <returns></returns>
        public static frmFind.SFindCode FindPat(string sDept, string sFindValue,string sStatus)
        {
            // Each status prefix ends in "And " so it can sit directly in front of the join
            // condition in the IPD_FIRST query.
            string sEndStatus="";
            // "1" selects STATUS 0 or 2 and not closed, "2" selects STATUS 0 or 2 and closed, and
            // "3" selects STATUS '1'. Any other value adds no status filter.
            if (sStatus == "1")
            {
                sEndStatus = " STATUS in ('0','2') And CLOSE_FLAG='N' And ";
            }
            else if (sStatus == "2")
            {
                sEndStatus = " STATUS in ('0','2') And CLOSE_FLAG='Y' And ";
            }
            else if (sStatus == "3")
            {
                sEndStatus = " STATUS='1' And ";
            }

            // Statuses "1" and "2" search IPM_BED with its own Status in ('2','0') filter and do
            // not use sEndStatus. All other statuses search IPD_FIRST with the prefix built above.
            if (sStatus == "1" || sStatus == "2")
            {
                frmFind.SFindCode sfind = new frmFind.SFindCode();
                frmFind ffind = new frmFind();
                // Patient name is taken from reg_cht_pat (b) here. The department is matched with
                // Like, so '%' searches every ward.
                sfind.SqlStr = "select a.CHT_ID, b.PAT_NM,       a.BED_CDE,a.DATESEQ,IN_DEPT IN_DEPT,IN_DATE,       SPEL_CDE,       FV_CDE  From ipm_bed a, reg_cht_pat b where a.CHT_ID=b.CHT_ID and Status in('2','0') And IN_DEPT Like '" + EscapeSqlLiteral(sDept) + "'";
                sfind.TableName = "IPM_BED";
                sfind.Fields = "CHT_ID,病历号码,70,;PAT_NM,姓名,70,;BED_CDE,床位号,50,;DATESEQ,医院流水号,80,;IN_DEPT,病区,50,;IN_DATE,入院日期,80,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;";
                sfind.FindString = "a.CHT_ID,病历号码,70,;BED_CDE,床位号,50,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;";
                sfind.FieldName = "a.CHT_ID;BED_CDE;SPEL_CDE;FV_CDE;";
                sfind.FormText = "查找病人信息";
                sfind.SectionName = "hhhh";
                sfind.m_typecode = "";
                sfind.IsNotOrder = false;
                sfind.IsLocate = true;
                sfind.RecordNO = 1;
                sfind.Resize = false;
                sfind.RowCount = 20;
                sfind.OrMordStr = "";
                sfind.EmptyNoQry = false;
                sfind.FieldValue = sFindValue;
                // Only this branch sets an explicit order, by bed code.
                sfind.OrderBy = " Order By a.BED_CDE";
                // FindCode fills sfind through ref. When it returns false the caller gets a
                // freshly constructed SFindCode rather than null, so callers must inspect its
                // fields.
                if (ffind.FindCode(ref sfind))
                {
                    return sfind;
                }
                else
                {
                    return new frmFind.SFindCode();
                }
            }
            else
            {
                frmFind.SFindCode sfind = new frmFind.SFindCode();
                frmFind ffind = new frmFind();
                // Here PAT_NM comes from IPD_FIRST (a), and the status prefix goes straight after
                // "where" and before the join.
                sfind.SqlStr = "select a.CHT_ID, a.PAT_NM,       a.BED_CDE,a.DATESEQ,IN_DEPT,IN_DATE,       SPEL_CDE,       FV_CDE  From IPD_FIRST a, reg_cht_pat b where " + sEndStatus + " a.CHT_ID=b.CHT_ID and IN_DEPT Like '" + EscapeSqlLiteral(sDept) + "'";
                sfind.TableName = "IPD_FIRST";
                sfind.Fields = "CHT_ID,病历号码,70,;PAT_NM,姓名,70,;BED_CDE,床位号,50,;DATESEQ,医院流水号,80,;IN_DEPT,病区,50,;IN_DATE,入院日期,80,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;";
                sfind.FindString = "a.CHT_ID,病历号码,70,;BED_CDE,床位号,50,;SPEL_CDE,拼音码,50,;FV_CDE,五笔码,50,;";
                sfind.FieldName = "a.CHT_ID;BED_CDE;SPEL_CDE;FV_CDE;";
                sfind.FormText = "查找病人信息";
                sfind.SectionName = "hhhh";
                sfind.m_typecode = "";
                sfind.IsNotOrder = false;
                sfind.IsLocate = true;
                sfind.RecordNO = 1;
                sfind.Resize = false;
                sfind.RowCount = 20;
                sfind.OrMordStr = "";
                sfind.EmptyNoQry = false;
                sfind.FieldValue = sFindValue;
                if (ffind.FindCode(ref sfind))
                {
                    return sfind;
                }
                else
                {
                    return new frmFind.SFindCode();
                }
            }
        }

        /// <summary>
        /// 零售价
        /// </summary>
        /// <param name="sPrc_Cde">价表代码</param>
        /// <param name="sType">零售价类型(0零售价/1包装价/2成本价)</param>
        /// <returns></returns>
        public static double GetPrc(string sPrc_Cde, string sType)
        {
            // All three price columns are fetched in one query, and sType only chooses which one
            // to parse.
            string sSql = "Select PRICE, PKG_PRC,TRAD_PRC From vw_mst_prc2 Where Prc_Cde='" + EscapeSqlLiteral(sPrc_Cde) + "'";
            try
            {
                DataSet dsTemp = dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_DRUG_DICT");
                // "0" gives PRICE and "1" gives PKG_PRC. "2" and any other value fall through to
                // TRAD_PRC.
                if (sType == "0")
                {
                    return Double.Parse(dsTemp.Tables[0].Rows[0]["PRICE"].ToString());
                }
                else if (sType == "1")
                {
                    return Double.Parse(dsTemp.Tables[0].Rows[0]["PKG_PRC"].ToString());
                }
                else
                {
                    return Double.Parse(dsTemp.Tables[0].Rows[0]["TRAD_PRC"].ToString());
                }
            }
            catch
            {
                // A missing price row, a null column or a parse failure all return 0, so a 0 price
                // cannot be told apart from a failed lookup.
                return 0;
            }
        }

        /// <summary>
        /// 返回病人姓名
        /// </summary>
        /// <param name="sCht_Id">病历ID</param>
        /// <returns>成功病人姓名 失败空</returns>
        public static string GetPatNm(string sCht_Id,string sColumn)
        {
            // The query always selects the same four columns. PAT_ADDR is produced by the database
            // function getPatAddr.
            string sSql = "Select PAT_NM,getPatAddr(CHT_ID) PAT_ADDR,CALL_TEL,HOME_TEL From REG_CHT_PAT Where CHT_ID='" + EscapeSqlLiteral(sCht_Id) + "'";
            try
            {
                DataSet dsTemp = dbAccess.ExecuteDataset(CommandType.Text, sSql, "REG_CHT_PAT");
                // sColumn is used only as a DataRow column name, never in SQL. It must be PAT_NM,
                // PAT_ADDR, CALL_TEL or HOME_TEL; any other name throws and returns "".
                return dsTemp.Tables[0].Rows[0][sColumn].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 返回药品所在位置
        /// </summary>
        /// <param name="sStk_No">库房</param>
        /// <param name="sPrc_Cde">药品代码</param>
        /// <returns></returns>
        public static string GetLoc_No(string sStk_No, string sPrc_Cde)
        {
            try
            {
                // Joins up to four location codes with commas, skipping empty slots, since in
                // Oracle '' is null and decode matches null. Example: LOC_NO1 A1, LOC_NO2 null,
                // LOC_NO3 C3, LOC_NO4 D4 gives "A1,C3,D4". If LOC_NO4 is null, the result ends in
                // a comma, e.g. "A1,".
                string sSql = "Select decode(LOC_NO1,'','',LOC_NO1||',')||decode(LOC_NO2,'','',LOC_NO2||',')||";
                sSql += "       decode(LOC_NO3,'','',LOC_NO3||',')||LOC_NO4 LOC_NO From INV_STK_QTY Where PRC_CDE='" + EscapeSqlLiteral(sPrc_Cde) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "'";
                DataSet dsTemp = dbAccess.ExecuteDataset(CommandType.Text, sSql, "INV_STK_QTY");

                // Only the first matching stock row is read. No stock row gives "" through the
                // catch.
                return dsTemp.Tables[0].Rows[0]["LOC_NO"].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 增加药品发药
        /// </summary>
        /// <param name="sStk_No">库房代码</param>
        /// <param name="sDt_Seq">病区床位标识</param>
        /// <param name="sPs_Seq">医嘱流水号</param>
        /// <param name="sMess">消息</param>
        /// <returns>成功返回0 失败返回-1</returns>
        public static int DispenseInpatientPrescription(string sStk_No, string sDt_Seq, string sPs_Seq, out string sMess)
        {
            // sMess is assigned first because it is an out parameter and every return path needs
            // it set.
            sMess = "";
            //获取药品信息
            string sSql;
            sSql = "Select PS_SEQ,BED_CDE,DC_FLG,DLVY_FLG,DIV_CDE,ORD_DOC_CDE,CHT_ID,DEPT_CDE,DAYS,MTHD_CDE";
            sSql += "   From MDO_IPD_PD Where Ps_Seq='" + EscapeSqlLiteral(sPs_Seq) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "'";
            // The header row is identified by the three keys together: PS_SEQ, STK_NO and DT_SEQ.
            DataSet dsPd = dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_IPD_PD");
            // Rows[0] is read without a count check, and this method has no catch, so a missing
            // header throws to the caller.
            if (dsPd.Tables[0].Rows[0]["DC_FLG"].ToString() == "Y")
            {
                sMess = "处方已停嘱！";
                return -1;
            }
            // An already dispensed prescription is refused, so a repeated call does not deduct
            // stock a second time.
            if (dsPd.Tables[0].Rows[0]["DLVY_FLG"].ToString() == "Y")
            {
                sMess = "处方已记帐！";
                return -1;
            }
            string sCht_Id = dsPd.Tables[0].Rows[0]["CHT_ID"].ToString();
            string sOrd_Doc_Cde = dsPd.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
            string sDiv_Cde = dsPd.Tables[0].Rows[0]["DIV_CDE"].ToString();
            string sDept = dsPd.Tables[0].Rows[0]["DEPT_CDE"].ToString();
            string sDays = dsPd.Tables[0].Rows[0]["DAYS"].ToString();
            string sMthd_Cde = dsPd.Tables[0].Rows[0]["MTHD_CDE"].ToString();

            sSql = "Select * From MDO_IPD_DTL Where Ps_Seq='" + EscapeSqlLiteral(sPs_Seq) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "'";
            DataSet dsDtl = dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_IPD_DTL");
            // With no detail rows the method returns 0 without touching stock, fees or DLVY_FLG.
            if (dsDtl.Tables[0].Rows.Count == 0)
                return 0;

            // The bed code is read once and used only for the fee call after the loop. It is "" if
            // no bed matches.
            string sBed = GetBed(sDt_Seq);

            for (int i = 0; i < dsDtl.Tables[0].Rows.Count; i++)
            {
                DataRow drTemp = dsDtl.Tables[0].Rows[i];
                string sPrc_Cde = drTemp["PRC_CDE"].ToString();
                string sMed_Seq = drTemp["MED_SEQ"].ToString();

                string sPrc_Unit = Omd_Class.GetUnit(sPrc_Cde, "PRC_UNIT");
                double dSelf_Tqty = Double.Parse(drTemp["SELF_TQTY"].ToString());// 自费总数量
                // Retail price (type "0"). It is 0 if the price lookup fails, and all amounts
                // below then become 0.
                double dPrc = GetPrc(sPrc_Cde, "0");


                double dBatch_Amt = 0;
                string[] sBatch_Nos;
                double[] dBatch_Qtys;
                double[] dOld_Prcs;
                string[] sLoc_Nos;
                string[] sWhole_Nos;
                // GetBatch_Qty splits dSelf_Tqty across batches and fills parallel arrays. -1 is
                // handled as a failure and 1 as insufficient stock.
                int iResult = Omd_Class.GetBatch_Qty(sStk_No, sPrc_Cde, dSelf_Tqty, out sBatch_Nos, out dBatch_Qtys, out dOld_Prcs, out sLoc_Nos, out sWhole_Nos);
                if (iResult == -1)
                {
                    sMess = "返回批号数组、数量数组、进价数组失败！";
                    return -1;
                }
                if (iResult == 1)
                {
                    sMess = Omd_Class.GetPrc_Nm(sPrc_Cde) + " 库存不足！";
                    return -1;
                }

                // The summary stock row is deducted by the full quantity with an empty batch
                // number. Per-batch rows are deducted inside the inner loop.
                if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, "", dSelf_Tqty, 0, "", "", "OUT") == -1)
                {
                    sMess = "扣库存主表失败！";
                    return -1;
                }

                // Writes the consumption record with code "12" at retail price. The cancel path
                // writes the matching "03" record.
                if (Omd_Class.InstMedRacnt(sDt_Seq, sCht_Id, "I", sPrc_Cde, "2", sDiv_Cde, sDept, sOrd_Doc_Cde, sStk_No,
                     sDays, dSelf_Tqty, "", sMthd_Cde, "12", Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Global.GetSysdate().ToString("yyyyMMdd"),
                     sMed_Seq, dPrc, "", sPs_Seq, "", "", "") == -1)
                {
                    sMess = "新增药房消耗失败！";
                    return -1;
                }

                // One DLVY_SEQ per detail row is shared by all of that row's batch transactions.
                // CancelInpatientDispense later reads them back by MED_SEQ and this DLVY_SEQ.
                string sDlvy_Seq = Convert.ToString(Global.GetMaxId("MDO_IPD_DTL", "DLVY_SEQ"));

                for (int j = 0; j < sBatch_Nos.Length; j++)
                {
                    // The batch arrays can be longer than the batches in use; the first null batch
                    // number ends the list.
                    if (sBatch_Nos[j] == null)
                    {
                        break;
                    }

                    // Batch amount at retail price. Example: price 2.5 and batch quantity 4 give
                    // 10, and the transaction row then records -4 and -10.
                    dBatch_Amt = dPrc * dBatch_Qtys[j];

                    if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, sBatch_Nos[j], dBatch_Qtys[j], dOld_Prcs[j], sLoc_Nos[j], sWhole_Nos[j], "OUT") == -1)
                    {
                        sMess = "扣库存扣库存明细表失败！";
                        return -1;
                    }

                    // Each batch gets its own TXN_ID from Global.GetMaxId.
                    string sTxn_Id = Convert.ToString(Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));

                    // Quantity and both amounts are negated because stock leaves the store. The
                    // cost amount uses the batch's old price instead of the retail price.
                    if (Omd_Class.InstTxnDtl(sTxn_Id, sStk_No, "12", sMed_Seq, Global.g_UserId, sPrc_Cde,
                                   sBatch_Nos[j], -dBatch_Qtys[j], sPrc_Unit, dPrc, dOld_Prcs[j], -dBatch_Amt, -dOld_Prcs[j] * dBatch_Qtys[j], "", sDlvy_Seq, sPs_Seq) == -1)
                    {
                        sMess = "新增出入库明细表失败！";
                        return -1;
                    }
                }

                // DLVY_SEQ is stamped on the detail row so the cancel path can find this row's
                // transactions.
                string strSql = "Update Mdo_Ipd_Dtl Set Dlvy_Seq='" + EscapeSqlLiteral(sDlvy_Seq) + "' Where Med_Seq='" + EscapeSqlLiteral(sMed_Seq) + "'";
                if (dbAccess.ExecuteNonQuery(CommandType.Text, strSql) == -1)
                {
                    sMess = "修改发药编号失败！";
                    return -1;
                }
            }


            // 调入院医嘱费用明细表
            if (InFeeList("1", sDt_Seq, Convert.ToInt32(sPs_Seq), Global.g_DivCde, Global.g_UserId, sBed, -1001, out sMess) == -1)
            {
                sMess = sMess + ",调记帐过程失败！";
                return -1;
            }

            // 更新处方
            string sSql2 = "Update Mdo_Ipd_Pd Set Dlvy_Flg = 'Y', DLVY_STAF_CDE = '" + EscapeSqlLiteral(Global.g_UserId) + "', DLVY_DT = Sysdate, DLVY_DT_C=to_char(sysdate,'yyyymmdd') ";
            sSql2 += "  Where Ps_Seq='" + EscapeSqlLiteral(sPs_Seq) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "'";
            if (dbAccess.ExecuteNonQuery(CommandType.Text, sSql2) == -1)
            {
                sMess = "修改发药标志失败！";
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// 增加药品发药取消
        /// </summary>
        /// <param name="sStk_No">库房代码</param>
        /// <param name="sDt_Seq">病区床位标识</param>
        /// <param name="sPs_Seq">医嘱流水号</param>
        /// <param name="sMess">消息</param>
        /// <returns>成功返回0 失败返回-1</returns>
        public static int CancelInpatientDispense(string sStk_No, string sDt_Seq, string sPs_Seq, out string sMess)
        {
            sMess = "";
            string sSql = "Select BED_CDE,DC_FLG,DLVY_FLG,CHT_ID,ORD_DOC_CDE,DIV_CDE,DEPT_CDE,DAYS,MTHD_CDE";
            sSql += "   From MDO_IPD_PD  Where Ps_Seq='" + EscapeSqlLiteral(sPs_Seq) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "'";
            DataSet dsPd = dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_IPD_PD");
            // A stopped prescription cannot be reversed.
            if (dsPd.Tables[0].Rows[0]["DC_FLG"].ToString() == "Y")
            {
                sMess = "处方已停嘱！";
                return -1;
            }
            // Only an explicit 'N' is refused here. Any other DLVY_FLG value lets the reversal
            // continue.
            if (dsPd.Tables[0].Rows[0]["DLVY_FLG"].ToString() == "N")
            {
                sMess = "处方未发药！";
                return -1;
            }

            sSql = "Select * From MDO_IPD_DTL Where Ps_Seq='" + EscapeSqlLiteral(sPs_Seq) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "'";
            DataSet dsDtl = dbAccess.ExecuteDataset(CommandType.Text, sSql, "MDO_IPD_DTL");
            // With no detail rows it returns 0 and leaves both flags unchanged.
            if (dsDtl.Tables[0].Rows.Count == 0)
                return 0;

            string sBed = GetBed(sDt_Seq);
            string sCht_Id = dsPd.Tables[0].Rows[0]["CHT_ID"].ToString();
            string sOrd_Doc_Cde = dsPd.Tables[0].Rows[0]["ORD_DOC_CDE"].ToString();
            string sDiv_Cde = dsPd.Tables[0].Rows[0]["DIV_CDE"].ToString();
            string sDept = dsPd.Tables[0].Rows[0]["DEPT_CDE"].ToString();
            string sDays = dsPd.Tables[0].Rows[0]["DAYS"].ToString();
            string sMthd_Cde = dsPd.Tables[0].Rows[0]["MTHD_CDE"].ToString();


            // The fee reversal runs before any stock is returned, the reverse of the dispensing
            // order.
            if (CnlFeeList("1", sDt_Seq, Convert.ToInt32(sPs_Seq), Global.g_DivCde, Global.g_UserId, sBed, "", out sMess) == -1)
            {
                sMess = sMess + ",调取消记帐过程失败！";
                return -1;
            }

            for (int i = 0; i < dsDtl.Tables[0].Rows.Count; i++)
            {
                DataRow drTemp = dsDtl.Tables[0].Rows[i];
                string sPrc_Cde = drTemp["PRC_CDE"].ToString();
                string sMed_Seq = drTemp["MED_SEQ"].ToString();
                string sDlvy_Seq = drTemp["DLVY_SEQ"].ToString();
                // The quantity is negated. For example, SELF_TQTY 6 becomes -6, which is passed to
                // the summary stock update with "IN" and later to the consumption record.
                double dSelf_Tqty = -Double.Parse(drTemp["SELF_TQTY"].ToString());
                double dPrc = GetPrc(sPrc_Cde, "0");//零售价
                string sPrc_Unit = Omd_Class.GetUnit(sPrc_Cde, "PRC_UNIT");// 药品单位


                if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, "", dSelf_Tqty, 0, "", "", "IN") == -1)
                {
                    sMess = "增加库存主表库存失败！";
                    return -1;
                }
                // dTxn_Qty is the remaining quantity to reverse, starting at the negated total.
                double dTxn_Qty = dSelf_Tqty;
                // Reads the "12" transaction rows written at dispensing for this MED_SEQ and
                // DLVY_SEQ. Their TXN_QTY values were stored negative.
                DataSet dsTxn = GetTxnDtl(sMed_Seq, sDlvy_Seq, "12");
                bool bRacnt = false;//药房消耗只在第一个有数量的批号上冲减一次
                for (int j = 0; j < dsTxn.Tables[0].Rows.Count; j++)
                {

                    DataRow drTxn = dsTxn.Tables[0].Rows[j];
                    string sBatch_No = drTxn["BATCH_NO"].ToString();
                    double dTxn_Qty1 = Double.Parse(drTxn["TXN_QTY"].ToString());
                    double dOld_Prc = Double.Parse(drTxn["OLD_PRC"].ToString());
                    double dIn_Prc = Double.Parse(drTxn["IN_PRC"].ToString());
                    // Zero-quantity rows are skipped, so they neither return stock nor trigger the
                    // consumption record.
                    if (dTxn_Qty1 == 0)
                        continue;

                    if (Omd_Class.UpdStk_Qty(sStk_No, sPrc_Cde, sBatch_No, dTxn_Qty1, dIn_Prc, "", "", "IN") == -1)
                    {
                        sMess = "增加库存明细表库存失败！";
                        return -1;
                    }

                    if (!bRacnt)
                    {
                        bRacnt = true;
                        // The reversal record is written once per detail row with the full negated
                        // quantity. It is priced at the OLD_PRC of the first non-zero batch.
                        if (Omd_Class.InstMedRacnt(sDt_Seq, sCht_Id, "I", sPrc_Cde, "2", sDiv_Cde, sDept, sOrd_Doc_Cde, sStk_No,
                                    sDays, dSelf_Tqty, "", sMthd_Cde, "03", Global.GetSysdate().ToString("yyyyMMdd HHmmss"), Global.GetSysdate().ToString("yyyyMMdd"),
                                        sMed_Seq, dOld_Prc, "", sPs_Seq, "", "", "") == -1)
                        {
                            sMess = "新增药房消耗失败！";
                            return -1;
                        }
                    }
                    string sTxn_Id = Convert.ToString(Global.GetMaxId("INV_TXN_DTL", "TXN_ID"));

                    // Code "03", and negating the stored quantity makes it positive. Example:
                    // TXN_QTY -4 gives quantity 4 and amount -OLD_PRC×(-4).
                    if (Omd_Class.InstTxnDtl(sTxn_Id, sStk_No, "03", sMed_Seq, Global.g_UserId, sPrc_Cde,
                                   sBatch_No, -dTxn_Qty1, sPrc_Unit, dOld_Prc, dIn_Prc, -dOld_Prc * dTxn_Qty1, -dIn_Prc * dTxn_Qty1, "", sDlvy_Seq, sPs_Seq) == -1)
                    {
                        sMess = "新增出入库明细表失败！";
                        return -1;
                    }

                    // Trace with total -6 and batch rows -4 and -2: -6-(-4) is -2, then -2-(-2) is
                    // 0, and the loop stops. If the rows never bring the total to exactly 0, every
                    // row is processed.
                    dTxn_Qty -= dTxn_Qty1;
                    if (dTxn_Qty == 0)
                        break;

                }
            }

            // Clears the dispensed and printed flags. The dispenser and date columns set at
            // dispensing are left as they are.
            string strSql = "Update Mdo_Ipd_Pd Set Dlvy_Flg = 'N', Prn_Flg = 'N'";
            strSql += " Where Ps_Seq='" + EscapeSqlLiteral(sPs_Seq) + "' And Stk_No='" + EscapeSqlLiteral(sStk_No) + "' And Dt_Seq='" + EscapeSqlLiteral(sDt_Seq) + "'";
            if (dbAccess.ExecuteNonQuery(CommandType.Text, strSql) == -1)
            {
                sMess = "修改发药、打印标志失败！";
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// 获取床号
        /// </summary>
        /// <param name="sDt_Seq">日期顺序号</param>
        /// <returns>成功床号 失败空</returns>
        public static string GetBed(string sDt_Seq)
        {
            try
            {
                // Only a bed row with USE_STAT '1' and BED_STAT '2' for this DATESEQ counts. The
                // first such row is used, and none gives "".
                string sSql = "select BED_CDE from IPM_BED where USE_STAT='1' and BED_STAT='2' and DATESEQ='" + EscapeSqlLiteral(sDt_Seq) + "'";
                return dbAccess.ExecuteDataset(CommandType.Text, sSql, "IPM_BED").Tables[0].Rows[0]["BED_CDE"].ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 扣药品库存
        /// </summary>
        /// <param name="sStk_No">库房代码</param>
        /// <param name="sDlvy_Seq">发药编号</param>
        /// <param name="sMed_Seq">医嘱明细流水号</param>
        /// <param name="sTable">表名</param>
        /// <param name="sMess">消息</param>
        /// <returns>成功返回0 失败返回-1</returns>
        public static int DispenseMedicine(string sStk_No, string sDlvy_Seq, string sMed_Seq, string sTable, out string sMess)
        {
            // Forwards all arguments to DispenseMedication with "I" inserted before sMess.
            return DispenseMedication(sStk_No, sDlvy_Seq, sMed_Seq, sTable, "I", out sMess);
        }

        /// <summary>
        /// SQL字符串值转义
        /// </summary>
        /// <param name="sValue">值</param>
        /// <returns>转义后的值</returns>
        private static string EscapeSqlLiteral(string sValue)
        {
            // A null value becomes "", so the Replace below never runs on null.
            if (sValue == null)
                return "";
            // Only single quotes change, so O'Neil becomes O''Neil. The result is meant to sit
            // inside a '...' literal and nowhere else.
            return sValue.Replace("'", "''");
        }

        /// <summary>
        /// 检查字段名是否合法
        /// </summary>
        /// <param name="sName">字段名</param>
        /// <returns>合法true</returns>
        private static bool IsSqlColumnName(string sName)
        {
            // Null or empty fails, and only ASCII letters, digits and underscores pass. MOPD_FLG
            // passes, while "MOPD_FLG desc" fails because of the space. Whether the column exists
            // is not checked here; an unknown name fails at query time and the caller's catch
            // returns -1.
            return !string.IsNullOrEmpty(sName) && System.Text.RegularExpressions.Regex.IsMatch(sName, "^[A-Za-z0-9_]+$");
        }
    }
}
