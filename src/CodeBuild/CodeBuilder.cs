/*
 * Turns the column list of one table, read through an IDbObject, into C# source text for the
 * model, interface, data access, factory and business layers. The caller sets the public fields
 * first. Each public generator then calls GetColumns, which refreshes the shared columns list and
 * rewrites ID; GetKeyColumn and AddReturnsId work only after that call. Templates carry marks such
 * as {Model}, {ID} and {H}, which ReplaceMarks fills from the fields and DbKind. Method indices
 * tie the flag arrays, summaries and signatures together so the layers agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using DbToCode;

namespace LTP.CodeBuild
{
	/// <summary>
	/// 代码生成器：由表的列信息生成 Model、DAL、IDAL、DALFactory、BLL 和页面代码。
	/// </summary>
	public partial class CodeBuilder
	{
		private IDbObject dbobj;
		/// <summary>
		/// ID is matched to a column ignoring case, IDType types the key when no column matches,
		/// Folder extends every namespace, and DALType is read only by the page generator.
		/// </summary>
		public string DbConnectStr, DbName, TableName, NameSpace, ModelName, Folder, ID, IDType, DALType;

		public CodeBuilder(IDbObject dbobj)
		{
			this.dbobj = dbobj;
		}

		/// <summary>
		/// 一列的信息
		/// </summary>
		private class ColumnInfo
		{
			/// <summary>
			/// Length keeps the raw text from the metadata row. CSType is the base C# type without
			/// nullability, which ModelType adds.
			/// </summary>
			public string Name, DbType, CSType, Length;
			public bool IsIdentity, IsPK, AllowNull;
		}

		private List<ColumnInfo> columns;

		/// <summary>
		/// 读取 DbName.TableName 的列
		/// </summary>
		private List<ColumnInfo> GetColumns()
		{
			columns = new List<ColumnInfo>();
			// The metadata rows must have the columns ColumnName, TypeName, Length, IsIdentity and
			// cisNull; a flag is true only when its cell holds the check mark √.
			foreach (DataRow dr in dbobj.GetColumnInfoList(DbName, TableName).Rows)
			{
				ColumnInfo column = new ColumnInfo();
				column.Name = dr["ColumnName"].ToString();
				column.DbType = dr["TypeName"].ToString();
				column.CSType = DbTypeToCS(column.DbType);
				column.Length = dr["Length"].ToString();
				column.IsIdentity = dr["IsIdentity"].ToString() == "√";
				column.AllowNull = dr["cisNull"].ToString() == "√";
				// Example: with ID set to userid and a column named UserID, that column becomes
				// the key, and ID is rewritten to UserID for all later marks.
				column.IsPK = string.Compare(column.Name, ID, true) == 0;
				if (column.IsPK)
					ID = column.Name;
				columns.Add(column);
			}
			return columns;
		}

		/// <summary>
		/// 主键列（表中没有时按 ID、IDType 补一个）
		/// </summary>
		private ColumnInfo GetKeyColumn()
		{
			foreach (ColumnInfo column in columns)
			{
				if (column.IsPK)
					return column;
			}
			// When no column matches ID, a key is built from ID and IDType with no database type
			// or length and with IsIdentity false, so AddReturnsId stays false.
			ColumnInfo key = new ColumnInfo();
			key.Name = ID;
			key.DbType = "";
			key.CSType = IDType;
			key.Length = "";
			key.IsPK = true;
			return key;
		}

		/// <summary>
		/// These values index the per-provider arrays for the helper class, parameter class, type
		/// enum and using line.
		/// </summary>
		private const int SQLServerKind = 0, OracleKind = 1, OleDbKind = 2;

		/// <summary>
		/// 0 SQL Server, 1 Oracle, 2 OleDb
		/// </summary>
		private int DbKind
		{
			// Any DbType other than exactly Oracle or OleDb counts as SQL Server.
			get { return dbobj.DbType == "Oracle" ? OracleKind : dbobj.DbType == "OleDb" ? OleDbKind : SQLServerKind; }
		}

		/// <summary>
		/// 数据库类型转换为C#类型
		/// </summary>
		public string DbTypeToCS(string dbtype)
		{
			// The size suffix is cut off and case is ignored. decimal(18,2) becomes decimal, and
			// nvarchar(50), which is not listed, maps to string.
			switch (dbtype.Split('(')[0].Trim().ToLower())
			{
				case "int":
				case "integer":
				case "smallint":
				case "tinyint":
				case "unsignedtinyint":
				case "counter":
				case "autoincrement":
					return "int";
				case "bigint":
					return "long";
				case "bit":
				case "bool":
				case "boolean":
				case "yesno":
					return "bool";
				case "decimal":
				case "numeric":
				case "varnumeric":
				case "money":
				case "smallmoney":
				case "currency":
				case "number":
					return "decimal";
				case "float":
				case "double":
					return "double";
				case "real":
				case "single":
					return "float";
				case "datetime":
				case "smalldatetime":
				case "date":
				case "dbdate":
				case "dbtimestamp":
					return "DateTime";
				case "timestamp":
					// timestamp maps to a date on Oracle and to binary data on the other
					// providers.
					return DbKind == OracleKind ? "DateTime" : "byte[]";
				case "uniqueidentifier":
				case "guid":
					return "Guid";
				case "image":
				case "binary":
				case "varbinary":
				case "longvarbinary":
				case "blob":
				case "raw":
				case "long raw":
				case "bfile":
				case "oleobject":
				case "byte[]":
					return "byte[]";
				default:
					return "string";
			}
		}

		/// <summary>
		/// 某层的命名空间：NameSpace.层[.Folder]
		/// </summary>
		private string GetNameSpace(string layer)
		{
			// Example: NameSpace Shop, Folder Admin and layer BLL give Shop.BLL.Admin; with both
			// fields empty the result is just BLL.
			string nameSpace = layer;
			if (NameSpace != null && NameSpace != "")
				nameSpace = NameSpace + "." + nameSpace;
			if (Folder != null && Folder != "")
				nameSpace += "." + Folder;
			return nameSpace;
		}

		/// <summary>
		/// 替换模板中的标记，换行统一为\r\n
		/// </summary>
		private string ReplaceMarks(string strCode, params string[] pairs)
		{
			// Caller-supplied pairs are applied before the fixed marks.
			for (int i = 0; i < pairs.Length; i += 2)
				strCode = strCode.Replace(pairs[i], pairs[i + 1]);
			int kind = DbKind;
			// {M}, {IM}, {DAL} and {BLL} become namespace-qualified names, while {Model} is the
			// bare name; {H} and {P} select the helper and parameter class by DbKind.
			strCode = strCode.Replace("{M}", GetNameSpace("Model") + "." + ModelName).Replace("{IM}", GetNameSpace("IDAL") + ".I" + ModelName)
				.Replace("{DAL}", GetNameSpace("DAL") + "." + ModelName).Replace("{BLL}", GetNameSpace("BLL") + "." + ModelName)
				.Replace("{Factory}", GetNameSpace("DALFactory") + ".DataAccess").Replace("{Model}", ModelName)
				.Replace("{Table}", TableName).Replace("{IDType}", IDType).Replace("{ID}", ID)
				.Replace("{H}", new string[] { "DbHelperSQL", "DbHelperOra", "DbHelperOleDb" }[kind])
				.Replace("{P}", new string[] { "SqlParameter", "OracleParameter", "OleDbParameter" }[kind]);
			// Line endings are first reduced to LF and then widened, so existing CRLF pairs are
			// not doubled and a lone LF becomes CRLF.
			return strCode.Replace("\r\n", "\n").Replace("\n", "\r\n");
		}

		/// <summary>
		/// 文件头：using 和命名空间
		/// </summary>
		private string GetFileHead(string layer, params string[] usings)
		{
			// using System is always included, and the namespace brace is left open for
			// GetClassCode to close.
			string strCode = "using System;\r\n";
			foreach (string name in usings)
				strCode += "using " + name + ";\r\n";
			return strCode + "namespace " + GetNameSpace(layer) + "\r\n{\r\n";
		}

		/// <summary>
		/// 类：文件头、说明、类头、成员、结尾
		/// </summary>
		private string GetClassCode(string head, string summary, string decl, string body)
		{
			return ReplaceMarks(head + "\t/// <summary>\r\n\t/// " + summary + "\r\n\t/// </summary>\r\n\t" + decl + "\r\n\t{\r\n" + body + "\t}\r\n}\r\n");
		}

		#region 方法表
		/// <summary>
		/// Each value is the position of its flag in the bool arrays given to GetSelectedMethods
		/// and of its text in Summary. GetListProcMethod is the parameterless list used by the
		/// procedure style.
		/// </summary>
		private const int GetMaxIdMethod = 0, ExistsMethod = 1, AddMethod = 2, UpdateMethod = 3, DeleteMethod = 4, GetModelMethod = 5, GetListMethod = 6, GetListProcMethod = 7;
		private static readonly string[] Summary = { "得到最大ID", "是否存在该记录", "增加一条数据", "更新一条数据", "删除一条数据", "得到一个对象实体", "获得数据列表", "获得数据列表" };

		/// <summary>
		/// 增加一条数据时返回新的自增主键（SQL Server 的自增主键）
		/// </summary>
		private bool AddReturnsId
		{
			// Requires the columns to be loaded. It decides whether Add returns the new key, both
			// in the signature and in the DAL body.
			get { return GetKeyColumn().IsIdentity && DbKind == SQLServerKind; }
		}

		/// <summary>
		/// 方法的签名，DAL、IDAL、BLL 共用
		/// </summary>
		private string GetSignature(int method)
		{
			// Shared by IDAL, DAL and BLL so that their members match; CreatBLL parses this text
			// to build its calls.
			switch (method)
			{
				case GetMaxIdMethod: return "int GetMaxId()";
				case ExistsMethod: return "bool Exists({IDType} {ID})";
				case AddMethod: return (AddReturnsId ? "{IDType}" : "void") + " Add({M} model)";
				case UpdateMethod: return "void Update({M} model)";
				case DeleteMethod: return "void Delete({IDType} {ID})";
				case GetModelMethod: return "{M} GetModel({IDType} {ID})";
				case GetListMethod: return "DataSet GetList(string strWhere)";
				default: return "DataSet GetList()";
			}
		}

		/// <summary>
		/// 选中的方法：7个选项加第8个（不带条件的 GetList）
		/// </summary>
		private List<int> GetSelectedMethods(bool[] selected)
		{
			// Example: flags false, true, true, false and so on give methods 1 (Exists) and 2
			// (Add), in index order.
			List<int> list = new List<int>();
			for (int i = 0; i < selected.Length; i++)
			{
				if (selected[i])
					list.Add(i);
			}
			return list;
		}

		private string GetSummary(int method)
		{
			return "\t\t/// <summary>\r\n\t\t/// " + Summary[method] + "\r\n\t\t/// </summary>\r\n";
		}
		#endregion

		#region Model
		/// <summary>
		/// 生成Model实体类
		/// </summary>
		public string CreatModel()
		{
			StringBuilder fields = new StringBuilder();
			StringBuilder props = new StringBuilder();
			foreach (ColumnInfo column in GetColumns())
			{
				// Each backing field is the column name lower-cased with a leading underscore; for
				// example, UserID gives _userid.
				fields.Append("\t\tprivate " + ModelType(column) + " _" + column.Name.ToLower() + ";\r\n");
				props.Append("\t\t/// <summary>\r\n\t\t/// " + column.Name + "\r\n\t\t/// </summary>\r\n");
				props.Append("\t\tpublic " + ModelType(column) + " " + column.Name + "\r\n\t\t{\r\n");
				props.Append("\t\t\tset{ _" + column.Name.ToLower() + "=value;}\r\n\t\t\tget{return _" + column.Name.ToLower() + ";}\r\n\t\t}\r\n");
			}
			return GetClassCode(GetFileHead("Model"), "实体类{Model} 。(属性说明自动提取数据库字段的描述信息)", "[Serializable]\r\n\tpublic class {Model}",
				"\t\tpublic {Model}()\r\n\t\t{}\r\n\t\t#region Model\r\n" + fields + props + "\t\t#endregion Model\r\n");
		}

		/// <summary>
		/// 实体中列的类型：允许空值的值类型列为可空类型
		/// </summary>
		private string ModelType(ColumnInfo column)
		{
			// Example: a nullable int column gives int?, while string and byte[] stay as they are
			// because they can already hold null.
			return column.CSType + (column.AllowNull && column.CSType != "string" && column.CSType != "byte[]" ? "?" : "");
		}
		#endregion

		#region IDAL
		/// <summary>
		/// 生成接口层
		/// </summary>
		public string CreatIDAL(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc)
		{
			GetColumns();
			StringBuilder sb = new StringBuilder();
			foreach (int method in GetSelectedMethods(new bool[] { GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, GetListProc }))
				sb.Append(GetSummary(method) + "\t\t" + GetSignature(method) + ";\r\n");
			return GetClassCode(GetFileHead("IDAL", "System.Data"), "接口层I{Model} 的摘要说明。", "public interface I{Model}",
				"\t\t#region  成员方法\r\n" + sb + "\t\t#endregion  成员方法\r\n");
		}
		#endregion

		#region DALFactory
		/// <summary>
		/// 生成工厂类：按配置文件 appSettings 的 DAL（数据访问层程序集名）反射创建数据访问类
		/// </summary>
		public string CreatDALFactory()
		{
			// The generated factory joins the DAL setting, the folder and the model name into the
			// class name. For example, DAL Shop.DAL, Folder Admin and model User give
			// Shop.DAL.Admin.User. DataAccess is partial, so each table's file can add its own
			// Create method.
			string folder = (Folder != null && Folder != "") ? "." + Folder : "";
			return GetClassCode(GetFileHead("DALFactory", "System.Configuration", "System.Reflection"),
				"抽象工厂：按 web.config 中 appSettings 的 DAL（数据访问层的程序集名）反射创建数据访问类。", "public sealed partial class DataAccess", @"		/// <summary>
		/// 创建{Model}数据层接口
		/// </summary>
		public static {IM} Create{Model}()
		{
			string path = ConfigurationManager.AppSettings[""DAL""];
			string className = path + """ + folder + @".{Model}"";
			return ({IM})Assembly.Load(path).CreateInstance(className);
		}
");
		}
		#endregion

		#region BLL
		/// <summary>
		/// 生成业务逻辑层：直接调用 DAL
		/// </summary>
		public string GetS3BLLCode(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc)
		{
			return CreatBLL("private readonly {DAL} dal=new {DAL}();", GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, GetListProc);
		}

		/// <summary>
		/// 生成业务逻辑层：通过 DALFactory 调用 IDAL
		/// </summary>
		public string GetBLLCode(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc)
		{
			// Unlike GetS3BLLCode, the field is typed by the interface and its instance comes from
			// the generated factory.
			return CreatBLL("private readonly {IM} dal={Factory}.Create{Model}();", GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, GetListProc);
		}

		private string CreatBLL(string dalField, params bool[] selected)
		{
			GetColumns();
			StringBuilder sb = new StringBuilder();
			foreach (int method in GetSelectedMethods(selected))
			{
				string signature = GetSignature(method);
				// Example: bool Exists({IDType} {ID}) gives args {IDType} {ID}, the name Exists
				// and the call dal.Exists({ID}); while GetList() gives dal.GetList();. Only the
				// second word of args is used, which fits the single-parameter signatures.
				string args = signature.Substring(signature.IndexOf('(') + 1).TrimEnd(')');
				string call = "dal." + signature.Substring(signature.IndexOf(' ') + 1, signature.IndexOf('(') - signature.IndexOf(' ') - 1) + "(" + (args == "" ? "" : args.Split(' ')[1]) + ");";
				// Signatures that start with void get no return, so Add passes on the DAL's value
				// only when AddReturnsId gives it a key type.
				sb.Append(GetSummary(method) + "\t\tpublic " + signature + "\r\n\t\t{\r\n\t\t\t" + (signature.StartsWith("void") ? "" : "return ") + call + "\r\n\t\t}\r\n");
			}
			return GetClassCode(GetFileHead("BLL", "System.Data"), "业务逻辑类{Model} 的摘要说明。", "public class {Model}",
				"\t\t" + dalField + "\r\n\t\tpublic {Model}()\r\n\t\t{}\r\n\t\t#region  成员方法\r\n" + sb + "\t\t#endregion  成员方法\r\n");
		}
		#endregion
	}
}
