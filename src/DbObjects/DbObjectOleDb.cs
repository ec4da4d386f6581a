/*
 * Implements IDbObject over an OleDb connection string, treating the whole connection as a single
 * database, so DbName is ignored throughout. Each querying method opens a fresh connection through
 * Open and disposes it before returning. Table and view names come from OLE DB schema rowsets.
 * GetColumnInfoList merges three sources into the same ten-column layout the other implementations
 * build, with "√" marking true flags: the column rowset, the primary-key rowset, and a schema-only
 * reader that supplies auto-increment flags.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;

namespace DbToCode
{
	/// <summary>
	/// OleDb 数据库对象信息（一个连接即一个“数据库”，如一个 Access 文件）
	/// </summary>
	public class DbObjectOleDb : IDbObject
	{
		private string _dbconnectstr;

		public DbObjectOleDb(string DbConnectStr)
		{
			this.DbConnectStr = DbConnectStr;
		}

		public string DbType { get { return "OleDb"; } }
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
		/// The returned connection is already open and belongs to the caller; each caller here
		/// disposes it with using.
		/// </summary>
		private OleDbConnection Open()
		{
			OleDbConnection conn = new OleDbConnection(DbConnectStr);
			conn.Open();
			return conn;
		}

		/// <summary>
		/// type is the TABLE_TYPE restriction (fourth position), e.g. TABLE or VIEW; Select with an
		/// empty filter only sorts by TABLE_NAME.
		/// </summary>
		private List<string> Names(string type)
		{
			List<string> list = new List<string>();
			using (OleDbConnection conn = Open())
			{
				DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, type });
				foreach (DataRow dr in dt.Select("", "TABLE_NAME"))
					list.Add(dr["TABLE_NAME"].ToString());
			}
			return list;
		}

		public DataSet Query(string DbName, string SQLString)
		{
			using (OleDbConnection conn = Open())
			{
				DataSet ds = new DataSet();
				// Results go into a table named ds inside the returned DataSet.
				new OleDbDataAdapter(SQLString, conn).Fill(ds, "ds");
				return ds;
			}
		}

		public int ExecuteSql(string DbName, string SQLString)
		{
			using (OleDbConnection conn = Open())
			{
				return new OleDbCommand(SQLString, conn).ExecuteNonQuery();
			}
		}

		public List<string> GetDBList()
		{
			List<string> list = new List<string>();
			// DataSource is read without opening a connection; a source of data\shop.mdb yields
			// shop, and if no file name can be taken from it the raw source is used.
			string source = new OleDbConnection(DbConnectStr).DataSource;
			string name = System.IO.Path.GetFileNameWithoutExtension(source);
			list.Add(name == "" ? source : name);
			return list;
		}

		public List<string> GetTables(string DbName)
		{
			return Names("TABLE");
		}

		public List<string> GetViews(string DbName)
		{
			return Names("VIEW");
		}

		public DataTable GetColumnInfoList(string DbName, string TableName)
		{
			DataTable dt = new DataTable();
			foreach (string name in new string[] { "colorder", "ColumnName", "TypeName", "Length", "Preci", "Scale", "IsIdentity", "isPK", "cisNull", "defaultVal" })
				dt.Columns.Add(name);
			using (OleDbConnection conn = Open())
			{
				// Restriction position 2 is the table name, so only this table's columns are
				// returned; Primary_Keys is restricted the same way.
				DataTable cols = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Columns, new object[] { null, null, TableName, null });
				List<string> keys = new List<string>();
				foreach (DataRow dr in conn.GetOleDbSchemaTable(OleDbSchemaGuid.Primary_Keys, new object[] { null, null, TableName }).Rows)
					keys.Add(dr["COLUMN_NAME"].ToString());
				//自动编号列
				List<string> autos = new List<string>();
				// where 1=0 fetches no rows; with KeyInfo the reader's schema table carries
				// IsAutoIncrement, which feeds the IsIdentity column.
				OleDbCommand cmd = new OleDbCommand("select * from " + Quote(TableName) + " where 1=0", conn);
				using (OleDbDataReader reader = cmd.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
				{
					foreach (DataRow dr in reader.GetSchemaTable().Rows)
						if (dr["IsAutoIncrement"] is bool && (bool)dr["IsAutoIncrement"])
							autos.Add(dr["ColumnName"].ToString());
				}
				foreach (DataRow dr in cols.Select("", "ORDINAL_POSITION"))
				{
					string col = dr["COLUMN_NAME"].ToString();
					// DATA_TYPE is an OLE DB type code cast to OleDbType, so TypeName holds enum
					// names such as VarWChar or Integer.
					dt.Rows.Add(dr["ORDINAL_POSITION"].ToString(), col, ((OleDbType)System.Convert.ToInt32(dr["DATA_TYPE"])).ToString(),
						dr["CHARACTER_MAXIMUM_LENGTH"].ToString(), dr["NUMERIC_PRECISION"].ToString(), dr["NUMERIC_SCALE"].ToString(),
						autos.Contains(col) ? "√" : "",
						keys.Contains(col) ? "√" : "",
						dr["IS_NULLABLE"] is bool && (bool)dr["IS_NULLABLE"] ? "√" : "",
						dr["COLUMN_DEFAULT"].ToString());
				}
			}
			return dt;
		}

		//Jet 没有重命名表的语句：复制为新表后删除原表
		public void RenameTable(string DbName, string OldName, string NewName)
		{
			// If the copy throws, the exception propagates before the drop, so the original table
			// remains.
			ExecuteSql(DbName, "select * into " + Quote(NewName) + " from " + Quote(OldName));
			DeleteTable(DbName, OldName);
		}

		public void DeleteTable(string DbName, string TableName)
		{
			ExecuteSql(DbName, "drop table " + Quote(TableName));
		}

		/// <summary>
		/// Brackets the name and doubles any ], so a]b becomes [a]]b].
		/// </summary>
		private static string Quote(string name)
		{
			return "[" + name.Replace("]", "]]") + "]";
		}
	}
}
