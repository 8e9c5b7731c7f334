/*
 * Wraps one SQL select and the DataTable it returns, with a row cursor that subclasses read and
 * write through typed getters and SetItemValue. Retrieve binds the result of _SqlSyntax, and
 * Update and Save write changes back using that same SQL, so the query should stay unchanged
 * between the two. The cursor is zero-based inside and one-based through CurrentRow and SetRow.
 */
using System;
using System.Data;

namespace Omd_Class
{
	public class BaseDataTable
	{
		private string _DefaultSql;
		protected string  _SqlSyntax;			
		protected DataTable _BindDataTable;
		protected int _CurrentRow;

        public BaseDataTable() { }
		public BaseDataTable( string pSqlSyntax )
		{
			DefaultSql=pSqlSyntax;
		}

		/// <summary>
		/// Setting this also overwrites _SqlSyntax, while SetSqlSelect changes only _SqlSyntax, so
		/// the query given here outlives later SetSqlSelect calls.
		/// </summary>
		protected string DefaultSql
		{
			get{return _DefaultSql;}
			set
			{
				_SqlSyntax=value;
				_DefaultSql=value;
			}
		}
		public string SqlSyntax
		{
			get{return _SqlSyntax;}
		}
		public DataTable BindDataTable
		{
			get{return _BindDataTable;}
		}
		/// <summary>
		/// After Retrieve of a non-empty result _CurrentRow is 0 and this reads 1.
		/// </summary>
		public int CurrentRow
		{
			get{return _CurrentRow+1;}			
		}
		public bool IsEmpty
		{
			get{return (_BindDataTable.Rows.Count<=0);}
		}
	
		/// <summary>
		/// Runs the current query again and filters that fresh result, leaving the bound table
		/// alone; a null result or a bad Select expression returns false with ayDr null.
		/// </summary>
		public bool Find(string sSel,out DataRow []ayDr)
		{
			ayDr=null;
			DataTable dt=Share.dbAccess.ExecuteDataTable(CommandType.Text,_SqlSyntax);
			
			if ( dt==null) return false;
			try
			{
				ayDr=dt.Select(sSel);
				return true;
			}
			catch
			{
				return false;
			}
		}
		/// <summary>
		/// An empty result still replaces the bound table but keeps the old cursor value.
		/// </summary>
		public bool Retrieve()
		{
			DataTable dt=Share.dbAccess.ExecuteDataTable(CommandType.Text,_SqlSyntax);
			if (dt==null) return false;
			_BindDataTable=dt;
			if(dt.Rows.Count>0) _CurrentRow=0;
			return true;
		}
		public int Update()
		{
			return Ipn_Funs.DataTableUpdate(_SqlSyntax,_BindDataTable);
        }
        

        /// <summary>
        /// Any exception from Update goes to the global handler and becomes false; Update's return
        /// value is dropped.
        /// </summary>
        public bool Save()
        {
            try
            {
                Update();
                return true;
            }
            catch (Exception ex)
            {
                Share.Global.HandleDbException("", ex, string.Empty, string.Empty);
                return false;
            }
        }


		public bool SetSqlSelect(string pSqlSyntax)
		{
			_SqlSyntax=pSqlSyntax;
			return true;
		}
		protected  string GetItemValueS(string sColumn)
		{
            return GetItemValueS(sColumn, string.Empty);
		}
		/// <summary>
		/// Falls back to DefValue when there are no rows or reading fails, such as an unknown
		/// column or a cursor past the last row.
		/// </summary>
		protected string GetItemValueS(string sColumn,string DefValue)
		{
			if(IsEmpty) return DefValue;
			try
			{
				return _BindDataTable.Rows[_CurrentRow][sColumn].ToString();
			}
			catch 
			{
				return DefValue;
			}
		}
		protected int GetItemValueI(string sColumn)
		{
			return GetItemValueI(sColumn,-1);
		}
		/// <summary>
		/// A DBNull cell becomes an empty string, which int.Parse rejects, so it yields DefValue
		/// (-1 from the one-argument overload).
		/// </summary>
		protected int GetItemValueI(string sColumn,int DefValue)
		{
			if(IsEmpty) return DefValue;
			try
			{
				return int.Parse(_BindDataTable.Rows[_CurrentRow][sColumn].ToString());
			}
			catch 
			{
				return DefValue;
			}
		}

		protected double GetItemValueD(string sColumn)
		{
			return GetItemValueD(sColumn,-1);
		}
		protected double GetItemValueD(string sColumn,double DefValue)
		{
			if(IsEmpty) return DefValue;
			try
			{
				return double.Parse(_BindDataTable.Rows[_CurrentRow][sColumn].ToString());
			}
			catch 
			{
				return DefValue;
			}
		}

		protected DateTime GetItemValueDT(string sColumn)
		{
			return GetItemValueDT(sColumn,DateTime.MinValue );
		}
		protected DateTime GetItemValueDT(string sColumn,DateTime DefValue)
		{
			if(IsEmpty) return DefValue;
			try
			{
				return DateTime.Parse(_BindDataTable.Rows[_CurrentRow][sColumn].ToString());
			}
			catch 
			{
				return DefValue;
			}
		}
	
		/// <summary>
		/// Skipped silently when the table has no rows.
		/// </summary>
		public void SetItemValue(string sColumn,object sValue)
		{
			if(!IsEmpty) _BindDataTable.Rows[_CurrentRow][sColumn]=sValue;
		}

		/// <summary>
		/// SetRow(3) points the cursor at Rows[2].
		/// </summary>
		public void SetRow(int pRowNum)
		{	
			_CurrentRow=pRowNum-1;	
		}

		public DataRow NewRow()
		{
			return _BindDataTable.NewRow();
		}
		public void InsertAt(DataRow row,int pos)
		{
			_BindDataTable.Rows.InsertAt(row,pos);
		}
		public void Add(DataRow row)
		{
			_BindDataTable.Rows.Add(row) ;
		}
        
		public DataRow Add(params object[] values)
		{
			return _BindDataTable.Rows.Add(values);
		}

		/// <summary>
		/// Returns the zero-based index: with 3 rows it returns 3 while CurrentRow then reads 4.
		/// </summary>
		public int AddNew()
		{
			DataRow dr=_BindDataTable.NewRow();
			_BindDataTable.Rows.Add(dr);
			_CurrentRow=_BindDataTable.Rows.Count-1;
			return _CurrentRow;
		}

		/// <summary>
		/// pos is zero-based and the cursor moves onto the new row.
		/// </summary>
		public void Insert(int pos)
		{
			DataRow row=_BindDataTable.NewRow();
			_BindDataTable.Rows.InsertAt(row,pos);
			_CurrentRow=pos;
		}
	 	
		public void Delete(int pos)
		{
			_BindDataTable.Rows[pos].Delete();
		}
        

		public void Delete()
		{
			_BindDataTable.Rows[_CurrentRow].Delete();
		}

		public void Delete(DataRow Row)
		{
			Row.Delete();
		}

	
	}
}
