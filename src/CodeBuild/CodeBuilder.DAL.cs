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
			return DAL("sql", isF3, GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, false);
		}

		public string GetDALCodeParam(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3)
		{
			return DAL("Param", isF3, GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, false);
		}

		/// <summary>
		/// 调用存储过程 UP_表名_GetMaxId/_Exists/_ADD/_Update/_Delete/_GetModel/_GetList；GetList 不带条件
		/// </summary>
		public string GetDALCodeProc(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool isF3)
		{
			return DAL("Proc", isF3, GetMaxId, Exists, Add, Update, Delete, GetModel, false, GetList);
		}

		private string DAL(string kind, bool isF3, params bool[] f)
		{
			Columns();
			StringBuilder sb = new StringBuilder();
			foreach (int m in Chosen(f))
				sb.Append("\r\n" + Doc(m) + "\t\tpublic " + Sig(m) + "\r\n\t\t{\r\n" + Body(kind, m) + "\t\t}\r\n");
			string provider = new string[] { "System.Data.SqlClient", "System.Data.OracleClient", "System.Data.OleDb" }[Kind];
			return Class(Head("DAL", "System.Data", "System.Text", provider), "数据访问类{Model}。", "public class {Model}" + (isF3 ? " : {IM}" : ""),
				"\t\tpublic {Model}()\r\n\t\t{}\r\n\t\t#region  成员方法\r\n" + sb + "\t\t#endregion  成员方法\r\n");
		}

		/// <summary>
		/// 一个方法的方法体
		/// </summary>
		private string Body(string kind, int m)
		{
			StringBuilder b = new StringBuilder();
			bool sql = kind == "sql";
			string args = sql ? "" : ",parameters";
			string proc = "{H}.RunProcedure(\"UP_{Table}_" + new string[] { "GetMaxId", "Exists", "ADD", "Update", "Delete", "GetModel", "", "GetList" }[m] + "\",parameters,";
			Col key = Key();
			List<Col> ps = new List<Col>();		//参数
			List<Col> set = new List<Col>();	//插入或更新的列
			string names = "";
			foreach (Col c in cols)
			{
				names += (names == "" ? "" : ",") + c.Name;
				if (!c.Identity && !(sql && c.CS == "byte[]") && (m == 2 || !c.Key))
					set.Add(c);
			}
			if (kind == "Proc")
			{
				if (m == 2 || m == 3)
					ps.AddRange(cols);
				else if (m != 0 && m != 7)
					ps.Add(key);
				Params(b, ps, m == 2 || m == 3 ? "model." : "", m == 2 && key.Identity ? key : null);
				Ln(b, m == 5 || m == 7 ? "" : "int rowsAffected;");
				switch (m)
				{
					case 0: Ln(b, "return " + proc + "out rowsAffected);"); break;
					case 1: Ln(b, "int result=" + proc + "out rowsAffected);", "return result==1;"); break;
					case 5: Ln(b, "DataSet ds=" + proc + "\"ds\");"); break;
					case 7: Ln(b, "return " + proc + "\"ds\");"); break;
					default: Ln(b, proc + "out rowsAffected);"); break;
				}
				if (m == 2 && AddReturnsId)
					Ln(b, "return ({IDType})parameters[" + cols.IndexOf(key) + "].Value;");
			}
			else if (m == 0)
			{
				Ln(b, "return {H}.GetMaxID(\"{ID}\", \"{Table}\");");
			}
			else
			{
				Ln(b, "StringBuilder strSql=new StringBuilder();");
				string where = " where {ID}=" + (sql ? SqlVal(key.CS, (m == 3 ? "model." : "") + "{ID}") + " " : SqlPre + "{ID}");
				switch (m)
				{
					case 1:
						Sql(b, "select count(1) from {Table}", where);
						ps.Add(key);
						break;
					case 2:
						string cn = "", pn = "";
						foreach (Col c in set)
						{
							cn += (cn == "" ? "" : ",") + c.Name;
							pn += (pn == "" ? "" : ",") + SqlPre + c.Name;
						}
						Sql(b, "insert into {Table}(", cn, ") values (");
						for (int i = 0; i < set.Count && sql; i++)
							Sql(b, SqlVal(ModelType(set[i]), "model." + set[i].Name) + (i < set.Count - 1 ? "," : ""));
						Sql(b, sql ? ")" : pn + ")");
						if (AddReturnsId)
							Sql(b, ";select @@IDENTITY");
						ps.AddRange(set);
						break;
					case 3:
						Sql(b, "update {Table} set ");
						for (int i = 0; i < set.Count; i++)
							Sql(b, set[i].Name + "=" + (sql ? SqlVal(ModelType(set[i]), "model." + set[i].Name) : SqlPre + set[i].Name) + (i < set.Count - 1 ? "," : ""));
						Sql(b, where);
						ps.AddRange(set);
						ps.Add(key);
						break;
					case 4:
						Sql(b, "delete from {Table} ", where);
						ps.Add(key);
						break;
					default:
						Sql(b, "select " + names + " from {Table} ");
						if (m == 5)
						{
							Sql(b, where);
							ps.Add(key);
						}
						break;
				}
				if (!sql && m != 6)
					Params(b, ps, m == 2 || m == 3 ? "model." : "", null);
				if (m == 6)
					Ln(b, "if(strWhere.Trim()!=\"\")", "{", "\tstrSql.Append(\" where \"+strWhere);", "}", "return {H}.Query(strSql.ToString());");
				else if (m == 5)
					Ln(b, "DataSet ds={H}.Query(strSql.ToString()" + args + ");");
				else if (m == 1)
					Ln(b, "return {H}.Exists(strSql.ToString()" + args + ");");
				else if (m == 2 && AddReturnsId)
					Ln(b, "object obj={H}.GetSingle(strSql.ToString()" + args + ");", "return {IDType}.Parse(obj.ToString());");
				else
					Ln(b, "{H}.ExecuteSql(strSql.ToString()" + args + ");");
			}
			if (m == 5)
				ModelFromRow(b);
			return b.ToString();
		}

		/// <summary>
		/// SQL语句中参数的前缀
		/// </summary>
		private string SqlPre
		{
			get { return Kind == 1 ? ":" : "@"; }
		}

		private void Ln(StringBuilder b, params string[] lines)
		{
			foreach (string s in lines)
			{
				if (s != "")
					b.Append("\t\t\t" + s + "\r\n");
			}
		}

		private void Sql(StringBuilder b, params string[] parts)
		{
			foreach (string s in parts)
				Ln(b, "strSql.Append(\"" + s + "\");");
		}

		/// <summary>
		/// 值在拼接的SQL语句中的写法；可空类型的值为 null 时写 NULL
		/// </summary>
		private string SqlVal(string cs, string expr)
		{
			if (cs.EndsWith("?"))
				return "\"+(" + expr + "==null?\"null\":\"" + SqlVal(cs.TrimEnd('?'), expr + ".Value") + "\")+\"";
			if (cs == "string" || cs == "DateTime" || cs == "Guid")
				return "'\"+" + expr + "+\"'";
			if (cs == "bool")
				return "\"+(" + expr + "?1:0)+\"";
			return "\"+" + expr + "+\"";
		}

		/// <summary>
		/// 参数数组及其赋值；output 为输出参数（自增主键）
		/// </summary>
		private void Params(StringBuilder b, List<Col> ps, string owner, Col output)
		{
			string[] enums = { "SqlDbType", "OracleType", "OleDbType" };
			Ln(b, "{P}[] parameters = {" + (ps.Count == 0 ? "};" : ""));
			for (int i = 0; i < ps.Count; i++)
			{
				Col c = ps[i];
				int len;
				string size = int.TryParse(c.Length, out len) && len > 0 && ",text,ntext,image,xml,".IndexOf("," + c.DbType.ToLower() + ",") < 0 ? "," + (",nchar,nvarchar,".IndexOf("," + c.DbType.ToLower() + ",") < 0 ? len : len / 2) : "";
				Ln(b, "\t\tnew {P}(\"" + (Kind == 1 ? "" : "@") + c.Name + "\", " + enums[Kind] + "." + DbEnum(c) + size + ")" + (i < ps.Count - 1 ? "," : "};"));
			}
			for (int i = 0; i < ps.Count; i++)
				Ln(b, "parameters[" + i + "]." + (ps[i] == output ? "Direction = ParameterDirection.Output;" : "Value = " + owner + ps[i].Name + ";"));
		}

		/// <summary>
		/// 参数类型：与数据库类型同名的枚举值，否则按C#类型取
		/// </summary>
		private string DbEnum(Col c)
		{
			Type et = new Type[] { typeof(SqlDbType), typeof(OracleType), typeof(OleDbType) }[Kind];
			foreach (string n in Enum.GetNames(et))
			{
				if (string.Compare(n, c.DbType.Split('(')[0].Trim(), true) == 0)
					return n;
			}
			int i = Array.IndexOf(new string[] { "int", "long", "bool", "decimal", "double", "float", "DateTime", "Guid", "byte[]" }, c.CS);
			string[][] byCS = {
				new string[] { "Int", "BigInt", "Bit", "Decimal", "Float", "Real", "DateTime", "UniqueIdentifier", "Image", "NVarChar" },
				new string[] { "Int32", "Number", "Byte", "Number", "Double", "Float", "DateTime", "Raw", "Blob", "VarChar" },
				new string[] { "Integer", "BigInt", "Boolean", "Decimal", "Double", "Single", "Date", "Guid", "Binary", "VarWChar" } };
			return byCS[Kind][i < 0 ? 9 : i];
		}

		/// <summary>
		/// 由文本得到C#类型的值
		/// </summary>
		private string FromText(string cs, string text)
		{
			if (cs == "string")
				return text;
			if (cs == "bool")
				return "(" + text + "==\"1\"||" + text + ".ToLower()==\"true\")";
			if (cs == "Guid")
				return "new Guid(" + text + ")";
			return cs + ".Parse(" + text + ")";
		}

		/// <summary>
		/// 由DataSet的第一行填充实体
		/// </summary>
		private void ModelFromRow(StringBuilder b)
		{
			Ln(b, "{M} model=new {M}();", "if(ds.Tables[0].Rows.Count>0)", "{", "\tDataRow row=ds.Tables[0].Rows[0];");
			foreach (Col c in cols)
			{
				string get = "row[\"" + c.Name + "\"]";
				if (c.CS == "string")
					Ln(b, "\tmodel." + c.Name + "=" + get + ".ToString();");
				else
					Ln(b, "\tif(" + get + ".ToString()!=\"\")", "\t{", "\t\tmodel." + c.Name + "=" + (c.CS == "byte[]" ? "(byte[])" + get : FromText(c.CS, get + ".ToString()")) + ";", "\t}");
			}
			Ln(b, "\treturn model;", "}", "else", "{", "\treturn null;", "}");
		}
	}
}
