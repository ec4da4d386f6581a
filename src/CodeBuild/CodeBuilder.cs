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
		public string DbConnectStr, DbName, TableName, NameSpace, ModelName, Folder, ID, IDType, DALType;

		public CodeBuilder(IDbObject dbobj)
		{
			this.dbobj = dbobj;
		}

		/// <summary>
		/// 一列的信息
		/// </summary>
		private class Col
		{
			public string Name, DbType, CS, Length;
			public bool Identity, Key, Null;
		}

		private List<Col> cols;

		/// <summary>
		/// 读取 DbName.TableName 的列
		/// </summary>
		private List<Col> Columns()
		{
			cols = new List<Col>();
			foreach (DataRow dr in dbobj.GetColumnInfoList(DbName, TableName).Rows)
			{
				Col c = new Col();
				c.Name = dr["ColumnName"].ToString();
				c.DbType = dr["TypeName"].ToString();
				c.CS = DbTypeToCS(c.DbType);
				c.Length = dr["Length"].ToString();
				c.Identity = dr["IsIdentity"].ToString() == "√";
				c.Null = dr["cisNull"].ToString() == "√";
				c.Key = string.Compare(c.Name, ID, true) == 0;
				if (c.Key)
					ID = c.Name;
				cols.Add(c);
			}
			return cols;
		}

		/// <summary>
		/// 主键列（表中没有时按 ID、IDType 补一个）
		/// </summary>
		private Col Key()
		{
			foreach (Col c in cols)
			{
				if (c.Key)
					return c;
			}
			Col k = new Col();
			k.Name = ID;
			k.DbType = "";
			k.CS = IDType;
			k.Length = "";
			k.Key = true;
			return k;
		}

		/// <summary>
		/// 0 SQL Server, 1 Oracle, 2 OleDb
		/// </summary>
		private int Kind
		{
			get { return dbobj.DbType == "Oracle" ? 1 : dbobj.DbType == "OleDb" ? 2 : 0; }
		}

		/// <summary>
		/// 数据库类型转换为C#类型
		/// </summary>
		public string DbTypeToCS(string dbtype)
		{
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
					return Kind == 1 ? "DateTime" : "byte[]";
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
		private string Ns(string layer)
		{
			string ns = layer;
			if (NameSpace != null && NameSpace != "")
				ns = NameSpace + "." + ns;
			if (Folder != null && Folder != "")
				ns += "." + Folder;
			return ns;
		}

		/// <summary>
		/// 替换模板中的标记，换行统一为\r\n
		/// </summary>
		private string T(string s, params string[] pairs)
		{
			for (int i = 0; i < pairs.Length; i += 2)
				s = s.Replace(pairs[i], pairs[i + 1]);
			int k = Kind;
			s = s.Replace("{M}", Ns("Model") + "." + ModelName).Replace("{IM}", Ns("IDAL") + ".I" + ModelName)
				.Replace("{DAL}", Ns("DAL") + "." + ModelName).Replace("{BLL}", Ns("BLL") + "." + ModelName)
				.Replace("{Factory}", Ns("DALFactory") + ".DataAccess").Replace("{Model}", ModelName)
				.Replace("{Table}", TableName).Replace("{IDType}", IDType).Replace("{ID}", ID)
				.Replace("{H}", new string[] { "DbHelperSQL", "DbHelperOra", "DbHelperOleDb" }[k])
				.Replace("{P}", new string[] { "SqlParameter", "OracleParameter", "OleDbParameter" }[k]);
			return s.Replace("\r\n", "\n").Replace("\n", "\r\n");
		}

		/// <summary>
		/// 文件头：using 和命名空间
		/// </summary>
		private string Head(string layer, params string[] usings)
		{
			string s = "using System;\r\n";
			foreach (string u in usings)
				s += "using " + u + ";\r\n";
			return s + "namespace " + Ns(layer) + "\r\n{\r\n";
		}

		/// <summary>
		/// 类：文件头、说明、类头、成员、结尾
		/// </summary>
		private string Class(string head, string summary, string decl, string body)
		{
			return T(head + "\t/// <summary>\r\n\t/// " + summary + "\r\n\t/// </summary>\r\n\t" + decl + "\r\n\t{\r\n" + body + "\t}\r\n}\r\n");
		}

		#region 方法表
		private static readonly string[] Summary = { "得到最大ID", "是否存在该记录", "增加一条数据", "更新一条数据", "删除一条数据", "得到一个对象实体", "获得数据列表", "获得数据列表" };

		/// <summary>
		/// 增加一条数据时返回新的自增主键（SQL Server 的自增主键）
		/// </summary>
		private bool AddReturnsId
		{
			get { return Key().Identity && Kind == 0; }
		}

		/// <summary>
		/// 方法的签名，DAL、IDAL、BLL 共用
		/// </summary>
		private string Sig(int m)
		{
			switch (m)
			{
				case 0: return "int GetMaxId()";
				case 1: return "bool Exists({IDType} {ID})";
				case 2: return (AddReturnsId ? "{IDType}" : "void") + " Add({M} model)";
				case 3: return "void Update({M} model)";
				case 4: return "void Delete({IDType} {ID})";
				case 5: return "{M} GetModel({IDType} {ID})";
				case 6: return "DataSet GetList(string strWhere)";
				default: return "DataSet GetList()";
			}
		}

		/// <summary>
		/// 选中的方法：7个选项加第8个（不带条件的 GetList）
		/// </summary>
		private List<int> Chosen(bool[] f)
		{
			List<int> list = new List<int>();
			for (int i = 0; i < f.Length; i++)
			{
				if (f[i])
					list.Add(i);
			}
			return list;
		}

		private string Doc(int m)
		{
			return "\t\t/// <summary>\r\n\t\t/// " + Summary[m] + "\r\n\t\t/// </summary>\r\n";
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
			foreach (Col c in Columns())
			{
				fields.Append("\t\tprivate " + ModelType(c) + " _" + c.Name.ToLower() + ";\r\n");
				props.Append("\t\t/// <summary>\r\n\t\t/// " + c.Name + "\r\n\t\t/// </summary>\r\n");
				props.Append("\t\tpublic " + ModelType(c) + " " + c.Name + "\r\n\t\t{\r\n");
				props.Append("\t\t\tset{ _" + c.Name.ToLower() + "=value;}\r\n\t\t\tget{return _" + c.Name.ToLower() + ";}\r\n\t\t}\r\n");
			}
			return Class(Head("Model"), "实体类{Model} 。(属性说明自动提取数据库字段的描述信息)", "[Serializable]\r\n\tpublic class {Model}",
				"\t\tpublic {Model}()\r\n\t\t{}\r\n\t\t#region Model\r\n" + fields + props + "\t\t#endregion Model\r\n");
		}

		/// <summary>
		/// 实体中列的类型：允许空值的值类型列为可空类型
		/// </summary>
		private string ModelType(Col c)
		{
			return c.CS + (c.Null && c.CS != "string" && c.CS != "byte[]" ? "?" : "");
		}
		#endregion

		#region IDAL
		/// <summary>
		/// 生成接口层
		/// </summary>
		public string CreatIDAL(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc)
		{
			Columns();
			StringBuilder sb = new StringBuilder();
			foreach (int m in Chosen(new bool[] { GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, GetListProc }))
				sb.Append(Doc(m) + "\t\t" + Sig(m) + ";\r\n");
			return Class(Head("IDAL", "System.Data"), "接口层I{Model} 的摘要说明。", "public interface I{Model}",
				"\t\t#region  成员方法\r\n" + sb + "\t\t#endregion  成员方法\r\n");
		}
		#endregion

		#region DALFactory
		/// <summary>
		/// 生成工厂类：按配置文件 appSettings 的 DAL（数据访问层程序集名）反射创建数据访问类
		/// </summary>
		public string CreatDALFactory()
		{
			string folder = (Folder != null && Folder != "") ? "." + Folder : "";
			return Class(Head("DALFactory", "System.Configuration", "System.Reflection"),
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
			return BLL("private readonly {DAL} dal=new {DAL}();", GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, GetListProc);
		}

		/// <summary>
		/// 生成业务逻辑层：通过 DALFactory 调用 IDAL
		/// </summary>
		public string GetBLLCode(bool GetMaxId, bool Exists, bool Add, bool Update, bool Delete, bool GetModel, bool GetList, bool GetListProc)
		{
			return BLL("private readonly {IM} dal={Factory}.Create{Model}();", GetMaxId, Exists, Add, Update, Delete, GetModel, GetList, GetListProc);
		}

		private string BLL(string dal, params bool[] f)
		{
			Columns();
			StringBuilder sb = new StringBuilder();
			foreach (int m in Chosen(f))
			{
				string sig = Sig(m);
				string args = sig.Substring(sig.IndexOf('(') + 1).TrimEnd(')');
				string call = "dal." + sig.Substring(sig.IndexOf(' ') + 1, sig.IndexOf('(') - sig.IndexOf(' ') - 1) + "(" + (args == "" ? "" : args.Split(' ')[1]) + ");";
				sb.Append(Doc(m) + "\t\tpublic " + sig + "\r\n\t\t{\r\n\t\t\t" + (sig.StartsWith("void") ? "" : "return ") + call + "\r\n\t\t}\r\n");
			}
			return Class(Head("BLL", "System.Data"), "业务逻辑类{Model} 的摘要说明。", "public class {Model}",
				"\t\t" + dal + "\r\n\t\tpublic {Model}()\r\n\t\t{}\r\n\t\t#region  成员方法\r\n" + sb + "\t\t#endregion  成员方法\r\n");
		}
		#endregion
	}
}
