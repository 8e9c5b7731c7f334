/*
 * A lookup dialog driven by FindCode. It appends a prefix match on each column named in FieldName
 * to the SQL in SqlStr and runs it. When IsLocate is set and exactly one row comes back, that row
 * is taken at once; otherwise the rows are shown in a grid for the user to pick from. The chosen
 * row comes back through the ref SFindCode. A double-click on a row or Enter in the grid closes
 * the dialog as OK.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace Share
{
    /// <summary>
    /// 通用查找窗口：按输入值在FieldName各列中查找，一条时直接返回，多条时列出供选择
    /// </summary>
    public class frmFind : Form
    {
        /// <summary>
        /// Carries both the settings FindCode reads (SqlStr, FieldName, FieldValue, Fields,
        /// FormText, OrderBy, IsLocate, EmptyNoQry) and its results (RowCount, Row, m_value).
        /// </summary>
        public struct SFindCode
        {
            public string SqlStr, TableName, Fields, FindString, FieldName, FormText, SectionName, m_typecode, OrMordStr, FieldValue, OrderBy;
            public bool IsNotOrder, IsLocate, Resize, EmptyNoQry;
            public int RecordNO, RowCount;
            public DataRow Row;
            public object[] m_value;
        }

        public DataGridView dataGV;
        private Button btnOk;
        private Button btnCancel;

        public frmFind()
        {
            dataGV = new DataGridView();
            btnOk = new Button();
            btnCancel = new Button();
            Panel panel1 = new Panel();
            dataGV.Dock = DockStyle.Fill;
            dataGV.ReadOnly = true;
            dataGV.AllowUserToAddRows = false;
            dataGV.MultiSelect = false;
            dataGV.RowHeadersVisible = false;
            dataGV.AutoGenerateColumns = false;
            dataGV.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGV.CellDoubleClick += new DataGridViewCellEventHandler(dataGV_CellDoubleClick);
            dataGV.KeyDown += new KeyEventHandler(dataGV_KeyDown);
            btnOk.Text = "确定";
            btnOk.Location = new Point(8, 6);
            btnOk.DialogResult = DialogResult.OK;
            btnCancel.Text = "取消";
            btnCancel.Location = new Point(92, 6);
            btnCancel.DialogResult = DialogResult.Cancel;
            panel1.Dock = DockStyle.Bottom;
            panel1.Height = 36;
            panel1.Controls.Add(btnOk);
            panel1.Controls.Add(btnCancel);
            Controls.Add(dataGV);
            Controls.Add(panel1);
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            StartPosition = FormStartPosition.CenterScreen;
        }

        private void dataGV_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double-click on the header row (RowIndex -1) does not close the dialog.
            if (e.RowIndex >= 0)
                DialogResult = DialogResult.OK;
        }

        private void dataGV_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                DialogResult = DialogResult.OK;
        }

        public bool FindCode(ref SFindCode code)
        {
            string sSql = code.SqlStr;
            // Null counts as empty, and quotes are doubled so the value stays inside its SQL
            // literal.
            string sValue = code.FieldValue == null ? "" : code.FieldValue.Trim().Replace("'", "''");
            if (sValue != "" || code.EmptyNoQry)
            {
                string sCond = "";
                // FieldName "CODE,NAME" with value "ab" builds "upper(CODE) like 'AB%' or
                // upper(NAME) like 'AB%'". An empty value with EmptyNoQry set gives like '%',
                // which drops rows whose fields are all null.
                foreach (string sField in code.FieldName.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                    sCond += (sCond == "" ? "" : " or ") + "upper(" + sField + ") like '" + sValue.ToUpper() + "%'";
                // HasWhere decides whether the filter joins an existing outer WHERE with "and" or
                // starts one.
                sSql += (HasWhere(sSql) ? " and (" : " where (") + sCond + ")";
            }
            // OrderBy is appended as written, so it must carry its own leading " order by".
            sSql += code.OrderBy;
            DataTable dt = dbAccess.ExecuteDataTable(CommandType.Text, sSql);
            code.RowCount = dt.Rows.Count;
            if (dt.Rows.Count == 0)
                return false;

            int iRow = 0;
            // The grid is skipped only for IsLocate with exactly one row; otherwise even a single
            // row is shown.
            if (!(code.IsLocate && dt.Rows.Count == 1))
            {
                Text = code.FormText;
                foreach (string sItem in code.Fields.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Each ';'-separated item reads "column,header,width", for example
                    // "NAME,Name,120". The header defaults to the column name, and an empty or
                    // missing width keeps the grid's default.
                    string[] aItem = sItem.Split(',');
                    DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
                    col.DataPropertyName = aItem[0];
                    col.HeaderText = aItem.Length > 1 ? aItem[1] : aItem[0];
                    if (aItem.Length > 2 && aItem[2] != "")
                        col.Width = Convert.ToInt32(aItem[2]);
                    dataGV.Columns.Add(col);
                }
                dataGV.DataSource = dt;
                // Cancel, or no selected row, sets RowCount back to 0 so callers see nothing
                // found.
                if (ShowDialog() != DialogResult.OK || dataGV.CurrentRow == null)
                {
                    code.RowCount = 0;
                    return false;
                }
                iRow = dt.Rows.IndexOf(((DataRowView)dataGV.CurrentRow.DataBoundItem).Row); //按列排序后表格的行序不是表的行序
            }
            code.Row = dt.Rows[iRow];
            code.m_value = code.Row.ItemArray;
            return true;
        }

        //语句最外层是否已有where
        private static bool HasWhere(string sSql)
        {
            // Counts parentheses so that a WHERE inside a subquery does not count. For example,
            // "select a from (select b from t where c=1) x" gives false. The neighbour checks keep
            // words such as SOMEWHERE from matching.
            string s = sSql.ToUpper();
            int iDepth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '(') iDepth++;
                else if (s[i] == ')') iDepth--;
                else if (iDepth == 0 && string.Compare(s, i, "WHERE", 0, 5) == 0
                    && (i == 0 || !char.IsLetterOrDigit(s[i - 1])) && (i + 5 >= s.Length || !char.IsLetterOrDigit(s[i + 5])))
                    return true;
            }
            return false;
        }
    }
}
