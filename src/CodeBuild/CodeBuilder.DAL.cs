/*
 * Generates the source text of a data access class for one table in three styles: values written
 * into SQL text, bound parameters, or calls to UP_-prefixed stored procedures. CreatDAL loads the
 * columns and asks GetMethodBody for each selected method. It wraps the bodies with the shared
 * file and class templates, which turn marks such as {H}, {P} and {ID} into provider-specific
 * names. AppendLines and AppendSql emit indented lines. SqlValue, AppendParameters and
 * GetParamType decide how each column's value reaches the database, and ModelFromRow turns the
 * first DataSet row back into a model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Text;

namespace LTP.CodeBuild
{
	/// <summary>
	/// 数据访问层：基于SQL语句、基于Parameter参数、基于存储过程
	/// </summary>
	public partial class CodeBuilder
	{
		public string GetDALCodeSQL(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3)
		{
			// The eighth flag, the parameterless GetList, is always false here, so the generated
			// GetList takes a where string.
			return CreatDAL("sql", isF3, GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, false);
		}

		public string GetDALCodeParam(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3)
		{
			return CreatDAL("Param", isF3, GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, false);
		}

		/// <summary>
		/// 调用存储过程 UP_表名_GetMaxId/_Exists/_ADD/_Update/_Delete/_GetModel/_GetList；GetList 不带条件
		/// </summary>
		public string GetDALCodeProc(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3)
		{
			// The GetList flag is moved to the eighth slot, so the procedure style gets GetList()
			// and never the filtered variant.
			return CreatDAL("Proc", isF3, GetMaxId, Exists, Add, Update, Delete, GetModel, false, GetList);
		}

		private string CreatDAL(string dalType, bool isF3, params bool[] selected)
		{
			// Must run first: it fills the columns list and normalises ID, and GetMethodBody,
			// GetKeyColumn and AddReturnsId all depend on it.
			GetColumns();
			StringBuilder sb = new StringBuilder();
			foreach (int method in GetSelectedMethods(selected))
				sb.Append("\r\n" + GetSummary(method) + "\t\tpublic " + GetSignature(method) + "\r\n\t\t{\r\n" + GetMethodBody(dalType, method) + "\t\t}\r\n");
			// Indexed by DbKind in the same order as the helper and parameter names in
			// ReplaceMarks, so the using line matches the classes the generated body calls.
			string provider = new string[] { "System.Data.SqlClient", "System.Data.OracleClient", "System.Data.OleDb" }[DbKind];
			return GetClassCode(GetFileHead("DAL", "System.Data", "System.Text", provider), "数据访问类{Model}。", "public class {Model}" + (isF3 ? " : {IM}" : ""),
				"\t\tpublic {Model}()\r\n\t\t{}\r\n\t\t#region  成员方法\r\n" + sb + "\t\t#endregion  成员方法\r\n");
		}

		/// <summary>
		/// 一个方法的方法体
		/// </summary>
		private string GetMethodBody(string dalType, int method)
		{
			StringBuilder strCode = new StringBuilder();
			bool sql = dalType == "sql";
			string args = sql ? "" : ",parameters";
			// The procedure name is UP_<table>_<suffix>. Slot 6 is empty because the procedure
			// path only ever receives the parameterless GetList (7).
			string proc = "{H}.RunProcedure(\"UP_{Table}_" + new string[] { "GetMaxId", "Exists", "ADD", "Update", "Delete", "GetModel", "", "GetList" }[method] + "\",parameters,";
			ColumnInfo key = GetKeyColumn();
			List<ColumnInfo> paramColumns = new List<ColumnInfo>();		//参数
			List<ColumnInfo> set = new List<ColumnInfo>();	//插入或更新的列
			string names = "";
			foreach (ColumnInfo column in columns)
			{
				// names lists every column and is used for the select list. set holds the columns
				// written by Add or Update.
				names += (names == "" ? "" : ",") + column.Name;
				// Skipped from set: identity columns; byte[] columns when values go into the SQL
				// text, where SqlValue has no literal form for them; and the key, except on Add.
				// On Update the key therefore appears only in the where clause.
				if (!column.IsIdentity && !(sql && column.CSType == "byte[]") && (method == AddMethod || !column.IsPK))
					set.Add(column);
			}
			if (dalType == "Proc")
			{
				// Add and Update bind every column in table order, which keeps each parameter's
				// index equal to its column's index. Exists, Delete and GetModel bind only the
				// key.
				if (method == AddMethod || method == UpdateMethod)
					paramColumns.AddRange(columns);
				else if (method != GetMaxIdMethod && method != GetListProcMethod)
					paramColumns.Add(key);
				// On Add with an identity key, the key parameter is made an output parameter
				// instead of being given a value.
				AppendParameters(strCode, paramColumns, method == AddMethod || method == UpdateMethod ? "model." : "", method == AddMethod && key.IsIdentity ? key : null);
				// AppendLines drops the empty string, so GetModel and the parameterless GetList
				// declare no rowsAffected variable.
				AppendLines(strCode, method == GetModelMethod || method == GetListProcMethod ? "" : "int rowsAffected;");
				switch (method)
				{
					case GetMaxIdMethod: AppendLines(strCode, "return " + proc + "out rowsAffected);"); break;
					// The generated Exists treats exactly 1 as found: on SQL Server that is the
					// procedure's RETURN value, and with the Oracle and OleDb helpers it is the
					// number of rows affected.
					case ExistsMethod: AppendLines(strCode, "int result=" + proc + "out rowsAffected);", "return result==1;"); break;
					case GetModelMethod: AppendLines(strCode, "DataSet ds=" + proc + "\"ds\");"); break;
					case GetListProcMethod: AppendLines(strCode, "return " + proc + "\"ds\");"); break;
					default: AppendLines(strCode, proc + "out rowsAffected);"); break;
				}
				// AddReturnsId holds only for a real identity column, so columns.IndexOf(key)
				// finds the output parameter bound for it.
				if (method == AddMethod && AddReturnsId)
					AppendLines(strCode, "return ({IDType})parameters[" + columns.IndexOf(key) + "].Value;");
			}
			else if (method == GetMaxIdMethod)
			{
				AppendLines(strCode, "return {H}.GetMaxID(\"{ID}\", \"{Table}\");");
			}
			else
			{
				AppendLines(strCode, "StringBuilder strSql=new StringBuilder();");
				// Example with int key Id on Delete: the plain-SQL style produces strSql.Append("
				// where Id="+Id+" "), and the parameter style produces " where Id=@Id" (":Id" on
				// Oracle). Update reads the key from model.
				string where = " where {ID}=" + (sql ? SqlValue(key.CSType, (method == UpdateMethod ? "model." : "") + "{ID}") + " " : ParamPrefix + "{ID}");
				switch (method)
				{
					case ExistsMethod:
						AppendSql(strCode, "select count(1) from {Table}", where);
						paramColumns.Add(key);
						break;
					case AddMethod:
						string columnNames = "", paramNames = "";
						foreach (ColumnInfo column in set)
						{
							columnNames += (columnNames == "" ? "" : ",") + column.Name;
							paramNames += (paramNames == "" ? "" : ",") + ParamPrefix + column.Name;
						}
						AppendSql(strCode, "insert into {Table}(", columnNames, ") values (");
						// Inline values are written only in the plain-SQL style, because the loop
						// condition also checks sql; the parameter style closes the list with the
						// parameter names instead.
						for (int i = 0; i < set.Count && sql; i++)
							AppendSql(strCode, SqlValue(ModelType(set[i]), "model." + set[i].Name) + (i < set.Count - 1 ? "," : ""));
						AppendSql(strCode, sql ? ")" : paramNames + ")");
						// The new identity comes back from the same batch through the generated
						// GetSingle call.
						if (AddReturnsId)
							AppendSql(strCode, ";select @@IDENTITY");
						paramColumns.AddRange(set);
						break;
					case UpdateMethod:
						AppendSql(strCode, "update {Table} set ");
						for (int i = 0; i < set.Count; i++)
							AppendSql(strCode, set[i].Name + "=" + (sql ? SqlValue(ModelType(set[i]), "model." + set[i].Name) : ParamPrefix + set[i].Name) + (i < set.Count - 1 ? "," : ""));
						AppendSql(strCode, where);
						paramColumns.AddRange(set);
						// Parameters follow the order of their placeholders in the statement: the
						// set columns first, then the key in the where clause.
						paramColumns.Add(key);
						break;
					case DeleteMethod:
						AppendSql(strCode, "delete from {Table} ", where);
						paramColumns.Add(key);
						break;
					default:
						AppendSql(strCode, "select " + names + " from {Table} ");
						if (method == GetModelMethod)
						{
							AppendSql(strCode, where);
							paramColumns.Add(key);
						}
						break;
				}
				// The plain-SQL style already has its values in the text, and GetList takes a raw
				// where string, so neither builds a parameter array.
				if (!sql && method != GetListMethod)
					AppendParameters(strCode, paramColumns, method == AddMethod || method == UpdateMethod ? "model." : "", null);
				// A non-blank strWhere such as Age>20 is appended after a where keyword; it is
				// otherwise used unchanged.
				if (method == GetListMethod)
					AppendLines(strCode, "if(strWhere.Trim()!=\"\")", "{", "\tstrSql.Append(\" where \"+strWhere);", "}", "return {H}.Query(strSql.ToString());");
				else if (method == GetModelMethod)
					AppendLines(strCode, "DataSet ds={H}.Query(strSql.ToString()" + args + ");");
				else if (method == ExistsMethod)
					AppendLines(strCode, "return {H}.Exists(strSql.ToString()" + args + ");");
				else if (method == AddMethod && AddReturnsId)
					AppendLines(strCode, "object obj={H}.GetSingle(strSql.ToString()" + args + ");", "return {IDType}.Parse(obj.ToString());");
				else
					AppendLines(strCode, "{H}.ExecuteSql(strSql.ToString()" + args + ");");
			}
			// Both the procedure and the SQL paths leave a DataSet variable named ds in GetModel,
			// and ModelFromRow reads it.
			if (method == GetModelMethod)
				ModelFromRow(strCode);
			return strCode.ToString();
		}

		/// <summary>
		/// SQL语句中参数的前缀
		/// </summary>
		private string ParamPrefix
		{
			get { return DbKind == OracleKind ? ":" : "@"; }
		}

		private void AppendLines(StringBuilder strCode, params string[] lines)
		{
			foreach (string line in lines)
			{
				// Empty strings are dropped, so a caller can pass "" to leave a line out depending
				// on a condition.
				if (line != "")
					strCode.Append("\t\t\t" + line + "\r\n");
			}
		}

		private void AppendSql(StringBuilder strCode, params string[] parts)
		{
			// Each part is placed inside a string literal. Fragments from SqlValue close the
			// quotes, concatenate a C# expression and reopen them.
			foreach (string part in parts)
				AppendLines(strCode, "strSql.Append(\"" + part + "\");");
		}

		/// <summary>
		/// 值在拼接的SQL语句中的写法；可空类型的值为 null 时写 NULL
		/// </summary>
		private string SqlValue(string csType, string expr)
		{
			// Example with int? and model.Age: the result inserts
			// (model.Age==null?"null":""+model.Age.Value+""), so a missing value becomes the SQL
			// word null.
			if (csType.EndsWith("?"))
				return "\"+(" + expr + "==null?\"null\":\"" + SqlValue(csType.TrimEnd('?'), expr + ".Value") + "\")+\"";
			// String, DateTime and Guid values are wrapped in single quotes, as in
			// '"+model.Name+"'. A bool becomes 1 or 0, and other types are concatenated as they
			// are.
			if (csType == "string" || csType == "DateTime" || csType == "Guid")
				return "'\"+" + expr + "+\"'";
			if (csType == "bool")
				return "\"+(" + expr + "?1:0)+\"";
			return "\"+" + expr + "+\"";
		}

		/// <summary>
		/// 参数数组及其赋值；output 为输出参数（自增主键）
		/// </summary>
		private void AppendParameters(StringBuilder strCode, List<ColumnInfo> paramColumns, string owner, ColumnInfo output)
		{
			string[] enums = { "SqlDbType", "OracleType", "OleDbType" };
			// With no parameters the declaration is completed on this line as an empty array.
			// Otherwise the closing }; is attached to the last element.
			AppendLines(strCode, "{P}[] parameters = {" + (paramColumns.Count == 0 ? "};" : ""));
			for (int i = 0; i < paramColumns.Count; i++)
			{
				ColumnInfo column = paramColumns[i];
				int len;
				// The size is added only for a positive numeric Length on types other than text,
				// ntext, image and xml, and it is halved for nchar and nvarchar. For example,
				// nvarchar with Length 100 gives ,50, varchar 100 gives ,100, and a key with an
				// empty Length gives no size.
				string size = int.TryParse(column.Length, out len) && len > 0 && ",text,ntext,image,xml,".IndexOf("," + column.DbType.ToLower() + ",") < 0 ? "," + (",nchar,nvarchar,".IndexOf("," + column.DbType.ToLower() + ",") < 0 ? len : len / 2) : "";
				// Parameter names take @ except on Oracle, where the colon from ParamPrefix
				// appears only in the SQL text.
				AppendLines(strCode, "\t\tnew {P}(\"" + (DbKind == OracleKind ? "" : "@") + column.Name + "\", " + enums[DbKind] + "." + GetParamType(column) + size + ")" + (i < paramColumns.Count - 1 ? "," : "};"));
			}
			for (int i = 0; i < paramColumns.Count; i++)
				AppendLines(strCode, "parameters[" + i + "]." + (paramColumns[i] == output ? "Direction = ParameterDirection.Output;" : "Value = " + owner + paramColumns[i].Name + ";"));
		}

		/// <summary>
		/// 参数类型：与数据库类型同名的枚举值，否则按C#类型取
		/// </summary>
		private string GetParamType(ColumnInfo column)
		{
			Type enumType = new Type[] { typeof(SqlDbType), typeof(OracleType), typeof(OleDbType) }[DbKind];
			foreach (string name in Enum.GetNames(enumType))
			{
				// A database type matching an enum member, ignoring case and any (size) suffix, is
				// used directly; for example, varchar(50) gives VarChar.
				if (string.Compare(name, column.DbType.Split('(')[0].Trim(), true) == 0)
					return name;
			}
			int i = Array.IndexOf(new string[] { "int", "long", "bool", "decimal", "double", "float", "DateTime", "Guid", "byte[]" }, column.CSType);
			string[][] byCSType = {
				new string[] { "Int", "BigInt", "Bit", "Decimal", "Float", "Real", "DateTime", "UniqueIdentifier", "Image", "NVarChar" },
				new string[] { "Int32", "Number", "Byte", "Number", "Double", "Float", "DateTime", "Raw", "Blob", "VarChar" },
				new string[] { "Integer", "BigInt", "Boolean", "Decimal", "Double", "Single", "Date", "Guid", "Binary", "VarWChar" } };
			// Otherwise the C# type chooses the slot. string and any unlisted type fall to slot 9,
			// which is NVarChar on SQL Server, VarChar on Oracle and VarWChar on OleDb.
			return byCSType[DbKind][i < 0 ? 9 : i];
		}

		/// <summary>
		/// 由文本得到C#类型的值
		/// </summary>
		private string FromText(string csType, string text)
		{
			// Returns C# expression text, for example int.Parse(t) for int; callers pass the base
			// type, without ?, and ModelFromRow casts byte[] columns instead of calling this.
			if (csType == "string")
				return text;
			// The generated test accepts "1" or true in any letter case; any other text yields
			// false.
			if (csType == "bool")
				return "(" + text + "==\"1\"||" + text + ".ToLower()==\"true\")";
			if (csType == "Guid")
				return "new Guid(" + text + ")";
			return csType + ".Parse(" + text + ")";
		}

		/// <summary>
		/// 由DataSet的第一行填充实体
		/// </summary>
		private void ModelFromRow(StringBuilder strCode)
		{
			// The model is created before the row check but returned only when a row exists.
			AppendLines(strCode, "{M} model=new {M}();", "if(ds.Tables[0].Rows.Count>0)", "{", "\tDataRow row=ds.Tables[0].Rows[0];");
			foreach (ColumnInfo column in columns)
			{
				string get = "row[\"" + column.Name + "\"]";
				// String columns take ToString directly, so a DBNull becomes an empty string.
				// Other columns are assigned only when their text is non-empty, so a NULL value
				// leaves the property at its default.
				if (column.CSType == "string")
					AppendLines(strCode, "\tmodel." + column.Name + "=" + get + ".ToString();");
				else
					AppendLines(strCode, "\tif(" + get + ".ToString()!=\"\")", "\t{", "\t\tmodel." + column.Name + "=" + (column.CSType == "byte[]" ? "(byte[])" + get : FromText(column.CSType, get + ".ToString()")) + ";", "\t}");
			}
			// An empty result returns null rather than the blank model.
			AppendLines(strCode, "\treturn model;", "}", "else", "{", "\treturn null;", "}");
		}
	}
}
