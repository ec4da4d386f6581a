/*
 * Generates SQL Server T-SQL from the column tables an IDbObject returns: drop-and-create stored
 * procedures, CREATE TABLE scripts and INSERT scripts for table data. Procedure and table scripts
 * put a GO line after each statement, so they need a runner that splits batches, such as
 * DbObjectSQL.ExecuteSql. The procedure generator reads the TableName and ID properties. The
 * two-argument GetPROCCode sets these from KeyColumn before calling it; callers of the
 * eight-argument overload must set them first. ColType and Literal turn column metadata and cell
 * values into declared types and constants.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;

namespace DbToCode
{
	/// <summary>
	/// SQL Server 脚本生成: 建表脚本、存储过程、表数据
	/// </summary>
	public class DbScriptBuilder : IDbScriptBuilder
	{
		/// <summary>
		/// Supplies table lists, column metadata and rows; this class builds text only and opens no
		/// connections itself.
		/// </summary>
		private IDbObject dbobj;
		private string _dbname;
		private string _tablename;
		private string _id;
		private string _idtype;

		public DbScriptBuilder(IDbObject dbobj)
		{
			this.dbobj = dbobj;
		}

		public string DbName
		{
			get
			{
				return _dbname;
			}
			set
			{
				_dbname=value;
			}
		}
		public string TableName
		{
			get
			{
				return _tablename;
			}
			set
			{
				_tablename=value;
			}
		}
		public string ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id=value;
			}
		}
		public string IDType
		{
			get
			{
				return _idtype;
			}
			set
			{
				_idtype=value;
			}
		}

		#region 存储过程
		/// <summary>
		/// 库中所有表的存储过程
		/// </summary>
		public string GetPROCCode(string DbName)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string tab in dbobj.GetTables(DbName))
				sb.Append(GetPROCCode(DbName, tab));
			return sb.ToString();
		}

		/// <summary>
		/// 一个表的全部存储过程
		/// </summary>
		public string GetPROCCode(string DbName, string TableName)
		{
			DataTable dtc = dbobj.GetColumnInfoList(DbName, TableName);
			this.DbName = DbName;
			this.TableName = TableName;
			DataRow key = KeyColumn(dtc);
			// With no key column, ID becomes empty, and the eight-argument overload then falls
			// back to the first column.
			ID = key == null ? "" : key["ColumnName"].ToString();
			IDType = key == null ? "" : key["TypeName"].ToString();
			return GetPROCCode(true, true, true, true, true, true, true, dtc);
		}

		/// <summary>
		/// 关键字段：主键(不允许空)或标识列中的第一个，没有时为 null
		/// </summary>
		public static DataRow KeyColumn(DataTable columns)
		{
			foreach (DataRow dr in columns.Rows)
			{
				// Rows are checked in column order and the first match wins, e.g. Code (PK, not
				// null) listed before RowId (identity) returns Code.
				if ((dr["isPK"].ToString() == "√" && dr["cisNull"].ToString().Trim() == "") || dr["IsIdentity"].ToString() == "√")
					return dr;
			}
			return null;
		}

		/// <summary>
		/// 表 TableName 的所选存储过程, 关键字段为 ID (没有时取第一列)
		/// </summary>
		public string GetPROCCode(bool GetMaxId, bool IsHas, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, DataTable columns)
		{
			if (columns == null || columns.Rows.Count == 0)
				return "";
			// Starts from the first row, so an ID that names no column still yields a key.
			DataRow key = columns.Rows[0];
			foreach (DataRow dr in columns.Rows)
				if (dr["ColumnName"].ToString() == ID)
					key = dr;
			string tab = "[" + TableName + "]";
			string keyName = key["ColumnName"].ToString();
			// For key Id of type int this gives "@Id int" and "WHERE [Id] = @Id".
			string keyParm = "@" + keyName + " " + ColType(key) + "\r\n";
			string where = "\tWHERE [" + keyName + "] = @" + keyName + "\r\n";

			List<string> fields = new List<string>(), parms = new List<string>(), addFields = new List<string>(), addValues = new List<string>(), sets = new List<string>();
			string ident = null;
			foreach (DataRow dr in columns.Rows)
			{
				string name = dr["ColumnName"].ToString();
				fields.Add("[" + name + "]");
				// The identity column becomes an output parameter and is left out of the INSERT
				// lists and the SET list.
				if (dr["IsIdentity"].ToString() == "√")
				{
					ident = name;
					parms.Add("@" + name + " " + ColType(dr) + " output");
					continue;
				}
				parms.Add("@" + name + " " + ColType(dr));
				addFields.Add("[" + name + "]");
				addValues.Add("@" + name);
				// The key stays in the INSERT lists but never in SET, so Update does not change
				// it.
				if (dr != key)
					sets.Add("[" + name + "] = @" + name);
			}

			StringBuilder sb = new StringBuilder();
			if (GetMaxId)
				Proc(sb, "GetMaxId", "", "\tDECLARE @TempID int\r\n\tSELECT @TempID = max([" + keyName + "])+1 FROM " + tab + "\r\n"
					+ "\tIF @TempID IS NULL\r\n\t\tRETURN 1\r\n\tELSE\r\n\t\tRETURN @TempID\r\n");
			if (IsHas)
				Proc(sb, "Exists", keyParm, "\tDECLARE @TempID int\r\n\tSELECT @TempID = count(1) FROM " + tab + "\r\n" + where
					+ "\tIF @TempID = 0\r\n\t\tRETURN 0\r\n\tELSE\r\n\t\tRETURN 1\r\n");
			if (Add)
				Proc(sb, "ADD", string.Join(",\r\n", parms.ToArray()) + "\r\n", "\tINSERT INTO " + tab + "(\r\n\t" + string.Join(",", addFields.ToArray())
					+ "\r\n\t)VALUES(\r\n\t" + string.Join(",", addValues.ToArray()) + "\r\n\t)\r\n"
					+ (ident != null ? "\tSET @" + ident + " = @@IDENTITY\r\n" : ""));
			// Skipped when SET would be empty, e.g. a table whose only non-identity column is the
			// key.
			if (Update && sets.Count > 0)
				Proc(sb, "Update", string.Join(",\r\n", parms.ToArray()).Replace(" output", "") + "\r\n", "\tUPDATE " + tab + " SET\r\n\t"
					+ string.Join(",", sets.ToArray()) + "\r\n" + where);
			if (Delete)
				Proc(sb, "Delete", keyParm, "\tDELETE FROM " + tab + "\r\n" + where);
			if (GetModel)
				Proc(sb, "GetModel", keyParm, "\tSELECT " + string.Join(",", fields.ToArray()) + "\r\n\tFROM " + tab + "\r\n" + where);
			if (GetList)
				Proc(sb, "GetList", "", "\tSELECT " + string.Join(",", fields.ToArray()) + "\r\n\tFROM " + tab + "\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// 一个存储过程: 存在则删除, 再创建; 各自成批
		/// </summary>
		private void Proc(StringBuilder sb, string kind, string parms, string body)
		{
			// Procedure names take the form UP_<table>_<kind>, e.g. [UP_Orders_ADD].
			string name = "[UP_" + TableName + "_" + kind + "]";
			sb.Append("if exists (select * from sysobjects where id = object_id(N'" + name + "') and xtype = 'P')\r\n");
			// GO separates the drop from the create because CREATE PROCEDURE must be the first
			// statement in its batch.
			sb.Append("drop procedure " + name + "\r\nGO\r\n");
			sb.Append("CREATE PROCEDURE " + name + "\r\n" + parms + "AS\r\n" + body + "GO\r\n\r\n");
		}
		#endregion

		#region 建表脚本
		/// <summary>
		/// 库中所有表的创建脚本
		/// </summary>
		public string CreateDBTabScript(string DbName)
		{
			StringBuilder sb = new StringBuilder();
			foreach (string tab in dbobj.GetTables(DbName))
				sb.Append(CreateTabScript(DbName, tab));
			return sb.ToString();
		}

		/// <summary>
		/// 表的创建脚本
		/// </summary>
		public string CreateTabScript(string DbName, string TableName)
		{
			List<string> lines = new List<string>();
			string keys = "";
			foreach (DataRow dr in dbobj.GetColumnInfoList(DbName, TableName).Rows)
			{
				string name = dr["ColumnName"].ToString();
				string line = "[" + name + "] " + ColType(dr);
				if (dr["IsIdentity"].ToString() == "√")
					line += " IDENTITY(1,1)";
				// A cisNull of √ gives NULL; any other value gives NOT NULL.
				line += dr["cisNull"].ToString() == "√" ? " NULL" : " NOT NULL";
				if (dr["defaultVal"].ToString() != "")
					line += " DEFAULT " + dr["defaultVal"];
				lines.Add(line);
				if (dr["isPK"].ToString() == "√")
					keys += (keys == "" ? "" : ",") + "[" + name + "]";
			}
			if (keys != "")
				lines.Add("PRIMARY KEY (" + keys + ")");
			return "if exists (select * from sysobjects where id = object_id(N'[" + TableName + "]') and xtype = 'U')\r\n"
				+ "drop table [" + TableName + "]\r\nGO\r\n"
				+ "CREATE TABLE [" + TableName + "] (\r\n" + string.Join(",\r\n", lines.ToArray()) + "\r\n)\r\nGO\r\n\r\n";
		}

		/// <summary>
		/// 列的声明类型, 带长度或精度
		/// </summary>
		private static string ColType(DataRow col)
		{
			string type = col["TypeName"].ToString();
			string len = col["Length"].ToString();
			switch (type.ToLower())
			{
				case "char":
				case "varchar":
				case "binary":
				case "varbinary":
					// A length of -1 becomes max, so varchar with -1 gives varchar(max).
					return type + "(" + (len == "-1" ? "max" : len) + ")";
				case "nchar":
				case "nvarchar":
					// The stored length is in bytes at two per character, so 100 gives
					// nvarchar(50).
					return type + "(" + (len == "-1" ? "max" : (int.Parse(len) / 2).ToString()) + ")";
				case "decimal":
				case "numeric":
					// Preci 18 and Scale 2 give decimal(18,2).
					return type + "(" + col["Preci"] + "," + col["Scale"] + ")";
				default:
					return type;
			}
		}
		#endregion

		#region 表数据
		/// <summary>
		/// 表数据脚本: 每行一条 INSERT
		/// </summary>
		public string CreateTabScriptBySQL(string DbName, string TableName)
		{
			bool ident = false;
			// Any identity column makes the script wrap the inserts in IDENTITY_INSERT ON and OFF,
			// so the stored key values are kept.
			foreach (DataRow dr in dbobj.GetColumnInfoList(DbName, TableName).Rows)
				if (dr["IsIdentity"].ToString() == "√")
					ident = true;
			DataTable dt = dbobj.Query(DbName, "select * from [" + TableName + "]").Tables[0];
			string fields = "";
			foreach (DataColumn c in dt.Columns)
				fields += (fields == "" ? "" : ",") + "[" + c.ColumnName + "]";
			StringBuilder sb = new StringBuilder();
			if (ident)
				sb.Append("SET IDENTITY_INSERT [" + TableName + "] ON\r\n");
			foreach (DataRow dr in dt.Rows)
			{
				string values = "";
				foreach (object v in dr.ItemArray)
					values += (values == "" ? "" : ",") + Literal(v);
				sb.Append("INSERT INTO [" + TableName + "] (" + fields + ") VALUES (" + values + ")\r\n");
			}
			if (ident)
				sb.Append("SET IDENTITY_INSERT [" + TableName + "] OFF\r\n");
			return sb.ToString();
		}

		/// <summary>
		/// 值的 SQL 常量写法
		/// </summary>
		private static string Literal(object v)
		{
			if (v == null || v is DBNull)
				return "NULL";
			if (v is bool)
				return (bool)v ? "1" : "0";
			if (v is DateTime)
				return "'" + ((DateTime)v).ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
			if (v is byte[])
				return "0x" + BitConverter.ToString((byte[])v).Replace("-", "");
			if (v is double || v is float)
				return ((IFormattable)v).ToString("R", CultureInfo.InvariantCulture);
			if (v.GetType().IsPrimitive || v is decimal)
				return Convert.ToString(v, CultureInfo.InvariantCulture);
			// Everything else, such as strings, becomes an N'' literal with single quotes doubled:
			// it's gives N'it''s'.
			return "N'" + Convert.ToString(v, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
		}
		#endregion
	}
}
