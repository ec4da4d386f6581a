/*
 * Produces ASPX markup and code-behind text for the add, modify, show and list pages of one table.
 * Both public generators reload the columns, choose the page fields through Fields and pass the
 * text through ReplaceMarks. The markup and the code agree by naming: text boxes are txt plus the
 * column name, labels are lbl plus the column name, the button calls btnOK_Click, and the list
 * links pass the key as id, which the generated Page_Load reads back.
 */
using System.Collections.Generic;
using System.Text;
using DbToCode;

namespace LTP.CodeBuild
{
	/// <summary>
	/// 页面代码：增加/修改页、显示页、列表页
	/// </summary>
	public partial class CodeBuilder
	{
		/// <summary>
		/// 页面上的列（先读 GetColumns）：不含二进制列；keys 为 false 时不含主键；input 时不含自增列
		/// </summary>
		private List<ColumnInfo> Fields(bool keys, bool input)
		{
			List<ColumnInfo> list = new List<ColumnInfo>();
			foreach (ColumnInfo column in columns)
			{
				if (column.CSType != "byte[]" && (keys || !column.IsPK) && !(input && column.IsIdentity))
					list.Add(column);
			}
			return list;
		}

		#region Aspx
		/// <summary>
		/// 生成页面的Html代码，套用 AspxConfig 的页面模版
		/// </summary>
		public string GetWebHtmlCode(bool keys, bool add, bool show, bool table)
		{
			AspxSettings page = AspxConfig.GetSettings();
			GetColumns();
			StringBuilder sb = new StringBuilder();
			foreach (string part in new string[] { page.Head, page.CssFile, page.BodyBegin })
			{
				// Empty template parts add no blank line.
				if (part != "")
					sb.Append(part + "\r\n");
			}
			if (add)
			{
				sb.Append("<!--增加/修改页 Add.aspx, Modify.aspx-->\r\n<table cellSpacing=\"0\" cellPadding=\"0\" width=\"100%\" border=\"0\">\r\n");
				foreach (ColumnInfo column in Fields(keys, true))
					AppendRow(sb, column.Name, "<asp:TextBox id=\"txt" + column.Name + "\" runat=\"server\" Width=\"200px\"></asp:TextBox>");
				sb.Append("\t<tr>\r\n\t<td height=\"25\" colspan=\"2\" align=\"center\">\r\n\t\t<asp:Button id=\"btnOK\" runat=\"server\" Text=\"· 提交 ·\" OnClick=\"btnOK_Click\"></asp:Button>\r\n\t</td></tr>\r\n</table>\r\n");
			}
			if (show)
			{
				sb.Append("<!--显示页 Show.aspx-->\r\n<table cellSpacing=\"0\" cellPadding=\"0\" width=\"100%\" border=\"0\">\r\n");
				foreach (ColumnInfo column in Fields(keys, false))
					AppendRow(sb, column.Name, "<asp:Label id=\"lbl" + column.Name + "\" runat=\"server\"></asp:Label>");
				sb.Append("</table>\r\n");
			}
			if (table)
			{
				// ReplaceMarks fills {ID}, while {0} in the format string is not one of its marks
				// and is left for the GridView.
				sb.Append("<!--列表页 List.aspx-->\r\n<asp:GridView ID=\"gridView\" runat=\"server\" AutoGenerateColumns=\"False\" Width=\"100%\" DataKeyNames=\"{ID}\">\r\n\t<Columns>\r\n");
				foreach (ColumnInfo column in Fields(keys, false))
					sb.Append("\t\t<asp:BoundField DataField=\"" + column.Name + "\" HeaderText=\"" + column.Name + "\" />\r\n");
				sb.Append("\t\t<asp:HyperLinkField Text=\"详细\" DataNavigateUrlFields=\"{ID}\" DataNavigateUrlFormatString=\"Show.aspx?id={0}\" />\r\n");
				sb.Append("\t\t<asp:HyperLinkField Text=\"编辑\" DataNavigateUrlFields=\"{ID}\" DataNavigateUrlFormatString=\"Modify.aspx?id={0}\" />\r\n");
				sb.Append("\t</Columns>\r\n</asp:GridView>\r\n");
			}
			if (page.BodyEnd != "")
				sb.Append(page.BodyEnd + "\r\n");
			return ReplaceMarks(sb.ToString());
		}

		private void AppendRow(StringBuilder sb, string label, string control)
		{
			sb.Append("\t<tr>\r\n\t<td height=\"25\" width=\"30%\" align=\"right\">\r\n\t\t" + label + "\r\n\t：</td>\r\n");
			sb.Append("\t<td height=\"25\" width=\"*\" align=\"left\">\r\n\t\t" + control + "\r\n\t</td></tr>\r\n");
		}
		#endregion

		#region Aspx.cs
		/// <summary>
		/// 生成页面的后台代码
		/// </summary>
		public string GetWebCode(bool keys, bool add, bool update, bool show, bool table)
		{
			GetColumns();
			List<ColumnInfo> input = Fields(keys, true);
			List<ColumnInfo> all = Fields(keys, false);
			// For an int key this gives int.Parse(Request.Params["id"]); for a string key it is
			// the raw request value.
			string requestId = FromText(IDType, "Request.Params[\"id\"]");
			string load = "\t\tprivate void Page_Load(object sender, System.EventArgs e)\r\n\t\t{\r\n\t\t\tif(!Page.IsPostBack)\r\n\t\t\t{\r\n";
			// load opens Page_Load and its IsPostBack block without closing them. showInfo, or the
			// BindData call in the list branch, supplies both closing braces.
			string showInfo = "\t\t\t\tif(Request.Params[\"id\"]!=null && Request.Params[\"id\"].Trim()!=\"\")\r\n\t\t\t\t{\r\n\t\t\t\t\tShowInfo(" + requestId + ");\r\n\t\t\t\t}\r\n\t\t\t}\r\n\t\t}\r\n\r\n";
			StringBuilder sb = new StringBuilder();
			if (add)
				sb.Append("/*************** 增加页 Add.aspx.cs ***************/\r\n" + Save(input, "Add", ""));
			if (update)
				sb.Append("/*************** 修改页 Modify.aspx.cs ***************/\r\n" + load + showInfo + ShowInfo(input, "txt") + Save(input, "Update", "\t\t\tmodel.{ID}=" + requestId + ";\r\n"));
			if (show)
				sb.Append("/*************** 显示页 Show.aspx.cs ***************/\r\n" + load + showInfo + ShowInfo(all, "lbl"));
			if (table)
			{
				sb.Append("/*************** 列表页 List.aspx.cs ***************/\r\n" + load + "\t\t\t\tBindData();\r\n\t\t\t}\r\n\t\t}\r\n\r\n");
				// DALType must be exactly Proc to call the parameterless GetList from the
				// procedure style; any other value passes an empty where string.
				sb.Append("\t\tprivate void BindData()\r\n\t\t{\r\n\t\t\t{BLL} bll=new {BLL}();\r\n\t\t\tgridView.DataSource=bll.GetList(" + (DALType == "Proc" ? "" : "\"\"") + ").Tables[0];\r\n\t\t\tgridView.DataBind();\r\n\t\t}\r\n\r\n");
			}
			return ReplaceMarks(sb.ToString());
		}

		/// <summary>
		/// 把实体显示到页面控件上
		/// </summary>
		private string ShowInfo(List<ColumnInfo> fields, string prefix)
		{
			string strCode = "\t\tprivate void ShowInfo({IDType} {ID})\r\n\t\t{\r\n\t\t\t{BLL} bll=new {BLL}();\r\n\t\t\t{M} model=bll.GetModel({ID});\r\n";
			foreach (ColumnInfo column in fields)
				strCode += "\t\t\tthis." + prefix + column.Name + ".Text=model." + column.Name + (column.CSType == "string" ? "" : ".ToString()") + ";\r\n";
			return strCode + "\t\t}\r\n\r\n";
		}

		/// <summary>
		/// 提交按钮：校验输入，填充实体，调用BLL的 Add 或 Update
		/// </summary>
		private string Save(List<ColumnInfo> fields, string method, string key)
		{
			string check = "", assign = "";
			foreach (ColumnInfo column in fields)
			{
				string txt = "this.txt" + column.Name + ".Text";
				// Only int and long, decimal, double and float, DateTime and non-nullable strings
				// are checked; bool, Guid and nullable strings get no test.
				string test = column.CSType == "int" || column.CSType == "long" ? "!PageValidate.IsNumber(" + txt + ")"
					: column.CSType == "decimal" || column.CSType == "double" || column.CSType == "float" ? "!PageValidate.IsDecimal(" + txt + ")"
					: column.CSType == "DateTime" ? "!PageValidate.IsDateTime(" + txt + ")"
					: column.CSType == "string" && !column.AllowNull ? txt + ".Trim()==\"\"" : "";
				if (test != "")
					check += "\t\t\tif(" + test + ")\r\n\t\t\t{\r\n\t\t\t\tstrErr+=\"" + column.Name + (column.CSType == "string" ? "不能为空" : "格式错误") + "！\\\\n\";\r\n\t\t\t}\r\n";
				// The model is filled from the raw text only after all checks have passed.
				assign += "\t\t\tmodel." + column.Name + "=" + FromText(column.CSType, txt) + ";\r\n";
			}
			return "\t\tprivate void btnOK_Click(object sender, System.EventArgs e)\r\n\t\t{\r\n\t\t\tstring strErr=\"\";\r\n" + check
				+ "\t\t\tif(strErr!=\"\")\r\n\t\t\t{\r\n\t\t\t\tMessageBox.Show(this,strErr);\r\n\t\t\t\treturn;\r\n\t\t\t}\r\n"
				+ "\t\t\t{M} model=new {M}();\r\n" + assign + key + "\t\t\t{BLL} bll=new {BLL}();\r\n\t\t\tbll." + method + "(model);\r\n"
				+ "\t\t\tMessageBox.Show(this,\"保存成功！\");\r\n\t\t}\r\n\r\n";
		}
		#endregion
	}
}
