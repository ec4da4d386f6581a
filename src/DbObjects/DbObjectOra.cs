/*
 * Implements IDbObject for Oracle, treating the connected user's schema as the only database, so
 * DbName is ignored everywhere. Lookups run through Fill and Names against the user_* data
 * dictionary views, each call on a new connection. GetColumnInfoList maps user_tab_columns rows
 * and primary-key constraint columns into the shared ten-column layout, leaving IsIdentity always
 * empty.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace DbToCode
{
	/// <summary>
	/// Oracle 数据库对象信息（当前用户的方案即一个“数据库”）
	/// </summary>
	public class DbObjectOra : IDbObject
	{
		private string _dbconnectstr;

		public DbObjectOra(string DbConnectStr)
		{
			this.DbConnectStr = DbConnectStr;
		}

		public string DbType { get { return "Oracle"; } }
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

		/// <summary>
		/// The connection is not opened here; the data adapter opens and closes it around Fill, and
		/// using then disposes it.
		/// </summary>
		private DataTable Fill(string SQLString, params OracleParameter[] parms)
		{
			using (OracleConnection conn = new OracleConnection(DbConnectStr))
			{
				OracleCommand cmd = new OracleCommand(SQLString, conn);
				cmd.Parameters.AddRange(parms);
				DataTable dt = new DataTable();
				new OracleDataAdapter(cmd).Fill(dt);
				return dt;
			}
		}

		/// <summary>
		/// Returns the first column of each result row as a string.
		/// </summary>
		private List<string> Names(string SQLString)
		{
			List<string> list = new List<string>();
			foreach (DataRow dr in Fill(SQLString).Rows)
				list.Add(dr[0].ToString());
			return list;
		}

		public DataSet Query(string DbName, string SQLString)
		{
			using (OracleConnection conn = new OracleConnection(DbConnectStr))
			{
				DataSet ds = new DataSet();
				new OracleDataAdapter(SQLString, conn).Fill(ds, "ds");
				return ds;
			}
		}

		public int ExecuteSql(string DbName, string SQLString)
		{
			using (OracleConnection conn = new OracleConnection(DbConnectStr))
			{
				conn.Open();
				return new OracleCommand(SQLString, conn).ExecuteNonQuery();
			}
		}

		public List<string> GetDBList()
		{
			// Returns one name, the current user, which stands in for the database.
			return Names("select user from dual");
		}

		public List<string> GetTables(string DbName)
		{
			return Names("select table_name from user_tables order by table_name");
		}

		public List<string> GetViews(string DbName)
		{
			return Names("select view_name from user_views order by view_name");
		}

		public DataTable GetColumnInfoList(string DbName, string TableName)
		{
			// TableName is bound as a parameter and compared exactly, so it must match the case
			// stored in the dictionary.
			DataTable cols = Fill("select column_id, column_name, data_type, data_length, data_precision, data_scale, nullable, data_default "
				+ "from user_tab_columns where table_name = :TableName order by column_id", new OracleParameter("TableName", TableName));
			List<string> keys = new List<string>();
			// constraint_type P selects the primary-key constraint; each of its columns is added,
			// so a composite key marks several columns.
			foreach (DataRow dr in Fill("select b.column_name from user_constraints a inner join user_cons_columns b on a.constraint_name = b.constraint_name "
				+ "where a.constraint_type = 'P' and a.table_name = :TableName", new OracleParameter("TableName", TableName)).Rows)
				keys.Add(dr[0].ToString());

			DataTable dt = new DataTable();
			foreach (string name in new string[] { "colorder", "ColumnName", "TypeName", "Length", "Preci", "Scale", "IsIdentity", "isPK", "cisNull", "defaultVal" })
				dt.Columns.Add(name);
			foreach (DataRow dr in cols.Rows)
			{
				// nullable Y maps to √, and the default text is trimmed before it is stored.
				dt.Rows.Add(dr["column_id"].ToString(), dr["column_name"].ToString(), dr["data_type"].ToString(),
					dr["data_length"].ToString(), dr["data_precision"].ToString(), dr["data_scale"].ToString(),
					"",
					keys.Contains(dr["column_name"].ToString()) ? "√" : "",
					dr["nullable"].ToString() == "Y" ? "√" : "",
					dr["data_default"].ToString().Trim());
			}
			return dt;
		}

		public void RenameTable(string DbName, string OldName, string NewName)
		{
			// Quoted names are case-sensitive in Oracle, so OldName must match the stored case
			// exactly.
			ExecuteSql(DbName, "alter table " + Quote(OldName) + " rename to " + Quote(NewName));
		}

		public void DeleteTable(string DbName, string TableName)
		{
			ExecuteSql(DbName, "drop table " + Quote(TableName));
		}

		/// <summary>
		/// Doubles any embedded double quote, so a"b becomes "a""b".
		/// </summary>
		private static string Quote(string name)
		{
			return "\"" + name.Replace("\"", "\"\"") + "\"";
		}
	}
}
