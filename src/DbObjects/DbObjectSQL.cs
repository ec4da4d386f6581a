/*
 * Implements IDbObject for SQL Server using the older system tables sysdatabases, sysobjects and
 * syscolumns. Open connects with the configured string and switches to DbName when it is
 * non-empty; every query method goes through Open on its own connection. ExecuteSql splits scripts
 * on GO lines through Batches and runs the pieces in order on one connection, so multi-batch
 * scripts such as those from DbScriptBuilder can be run directly.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

namespace DbToCode
{
	/// <summary>
	/// SQL Server 数据库对象信息
	/// </summary>
	public class DbObjectSQL : IDbObject
	{
		private string _dbconnectstr;

		public DbObjectSQL(string DbConnectStr)
		{
			this.DbConnectStr = DbConnectStr;
		}

		public string DbType { get { return "SQLServer"; } }
		public string DbConnectStr
		{
			get
			{
				return _dbconnectstr;
			}
			set
			{
				_dbconnectstr=value;
			}
		}

		private SqlConnection Open(string DbName)
		{
			SqlConnection conn = new SqlConnection(DbConnectStr);
			conn.Open();
			// A null or empty DbName keeps the database named in the connection string.
			if (DbName != null && DbName != "")
				conn.ChangeDatabase(DbName);
			return conn;
		}

		private DataTable Fill(string DbName, string SQLString, params SqlParameter[] parms)
		{
			using (SqlConnection conn = Open(DbName))
			{
				SqlCommand cmd = new SqlCommand(SQLString, conn);
				cmd.Parameters.AddRange(parms);
				DataTable dt = new DataTable();
				new SqlDataAdapter(cmd).Fill(dt);
				return dt;
			}
		}

		private List<string> Names(string DbName, string SQLString)
		{
			List<string> list = new List<string>();
			foreach (DataRow dr in Fill(DbName, SQLString).Rows)
				list.Add(dr[0].ToString());
			return list;
		}

		public DataSet Query(string DbName, string SQLString)
		{
			using (SqlConnection conn = Open(DbName))
			{
				DataSet ds = new DataSet();
				new SqlDataAdapter(SQLString, conn).Fill(ds, "ds");
				return ds;
			}
		}

		/// <summary>
		/// 脚本在只含 GO 的行处分成批, 在一个连接上依次执行; 返回各批所影响行数之和
		/// </summary>
		public int ExecuteSql(string DbName, string SQLString)
		{
			using (SqlConnection conn = Open(DbName))
			{
				// Stays -1 when no batch reports a row count (for example, DDL only), matching the
				// ExecuteNonQuery convention.
				int rows = -1;
				foreach (string batch in Batches(SQLString))
				{
					int n = new SqlCommand(batch, conn).ExecuteNonQuery();
					// Batches returning -1 are skipped; the first non-negative count lifts the
					// total from -1 to 0. Example: counts -1, 3, 2 give 5.
					if (n >= 0)
						rows = System.Math.Max(rows, 0) + n;
				}
				return rows;
			}
		}

		/// <summary>
		/// 脚本中只含 GO 的行之间的各批（空批除外）
		/// </summary>
		public static List<string> Batches(string SQLString)
		{
			List<string> list = new List<string>();
			// Multiline makes ^ and $ work per line, and \r? lets CRLF lines match because $ only
			// matches before \n. A line "  go  " splits; "GO --x" does not.
			foreach (string batch in Regex.Split(SQLString, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
				if (batch.Trim() != "")
					list.Add(batch);
			return list;
		}

		public List<string> GetDBList()
		{
			// Queries master, so the list does not depend on the connection string's default
			// database.
			return Names("master", "select name from sysdatabases order by name");
		}

		public List<string> GetTables(string DbName)
		{
			return Names(DbName, "select [name] from sysobjects where xtype='U' order by [name]");
		}

		public List<string> GetViews(string DbName)
		{
			return Names(DbName, "select [name] from sysobjects where xtype='V' order by [name]");
		}

		public DataTable GetColumnInfoList(string DbName, string TableName)
		{
			// Bit 1 of colstat marks identity columns; the join on xusertype gives the declared
			// type name; the left join to syscomments gives the default text, or DBNull, which
			// becomes "".
			DataTable cols = Fill(DbName, "select a.colorder, a.name, b.name as TypeName, a.length, a.xprec, a.xscale, a.colstat, a.isnullable, m.text "
				+ "from syscolumns a inner join systypes b on a.xtype = b.xusertype inner join sysobjects c on a.id = c.id "
				+ "left join syscomments m on a.cdefault = m.id "
				+ "where c.name = @TableName and c.xtype in ('U','V') order by a.colorder", new SqlParameter("@TableName", TableName));
			List<string> keys = new List<string>();
			// sp_pkeys returns one row per key column, so each column of a composite key is
			// marked.
			foreach (DataRow dr in Fill(DbName, "exec sp_pkeys @table_name = @TableName", new SqlParameter("@TableName", TableName)).Rows)
				keys.Add(dr["COLUMN_NAME"].ToString());

			DataTable dt = new DataTable();
			foreach (string name in new string[] { "colorder", "ColumnName", "TypeName", "Length", "Preci", "Scale", "IsIdentity", "isPK", "cisNull", "defaultVal" })
				dt.Columns.Add(name);
			foreach (DataRow dr in cols.Rows)
			{
				dt.Rows.Add(dr["colorder"].ToString(), dr["name"].ToString(), dr["TypeName"].ToString(),
					dr["length"].ToString(), dr["xprec"].ToString(), dr["xscale"].ToString(),
					(System.Convert.ToInt32(dr["colstat"]) & 1) == 1 ? "√" : "",
					keys.Contains(dr["name"].ToString()) ? "√" : "",
					System.Convert.ToInt32(dr["isnullable"]) == 1 ? "√" : "",
					dr["text"].ToString());
			}
			return dt;
		}

		public void RenameTable(string DbName, string OldName, string NewName)
		{
			using (SqlConnection conn = Open(DbName))
			{
				// Both names are passed as parameters, and sp_rename runs in the database Open
				// switched to.
				SqlCommand cmd = new SqlCommand("exec sp_rename @OldName, @NewName", conn);
				cmd.Parameters.AddWithValue("@OldName", OldName);
				cmd.Parameters.AddWithValue("@NewName", NewName);
				cmd.ExecuteNonQuery();
			}
		}

		public void DeleteTable(string DbName, string TableName)
		{
			// Runs through ExecuteSql as a single batch.
			ExecuteSql(DbName, "drop table [" + TableName.Replace("]", "]]") + "]");
		}
	}
}
