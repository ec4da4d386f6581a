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
		/// 页面上的列（先读 Columns）：不含二进制列；keys 为 false 时不含主键；input 时不含自增列
		/// </summary>
		private List<Col> Fields(bool keys, bool input)
		{
			List<Col> list = new List<Col>();
			foreach (Col c in cols)
			{
				if (c.CS != "byte[]" && (keys || !c.Key) && !(input && c.Identity))
					list.Add(c);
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
			Columns();
			StringBuilder sb = new StringBuilder();
			foreach (string s in new string[] { page.Head, page.CssFile, page.BodyBegin })
			{
				if (s != "")
					sb.Append(s + "\r\n");
			}
			if (add)
			{
				sb.Append("<!--增加/修改页 Add.aspx, Modify.aspx-->\r\n<table cellSpacing=\"0\" cellPadding=\"0\" width=\"100%\" border=\"0\">\r\n");
				foreach (Col c in Fields(keys, true))
					Row(sb, c.Name, "<asp:TextBox id=\"txt" + c.Name + "\" runat=\"server\" Width=\"200px\"></asp:TextBox>");
				sb.Append("\t<tr>\r\n\t<td height=\"25\" colspan=\"2\" align=\"center\">\r\n\t\t<asp:Button id=\"btnOK\" runat=\"server\" Text=\"· 提交 ·\" OnClick=\"btnOK_Click\"></asp:Button>\r\n\t</td></tr>\r\n</table>\r\n");
			}
			if (show)
			{
				sb.Append("<!--显示页 Show.aspx-->\r\n<table cellSpacing=\"0\" cellPadding=\"0\" width=\"100%\" border=\"0\">\r\n");
				foreach (Col c in Fields(keys, false))
					Row(sb, c.Name, "<asp:Label id=\"lbl" + c.Name + "\" runat=\"server\"></asp:Label>");
				sb.Append("</table>\r\n");
			}
			if (table)
			{
				sb.Append("<!--列表页 List.aspx-->\r\n<asp:GridView ID=\"gridView\" runat=\"server\" AutoGenerateColumns=\"False\" Width=\"100%\" DataKeyNames=\"{ID}\">\r\n\t<Columns>\r\n");
				foreach (Col c in Fields(keys, false))
					sb.Append("\t\t<asp:BoundField DataField=\"" + c.Name + "\" HeaderText=\"" + c.Name + "\" />\r\n");
				sb.Append("\t\t<asp:HyperLinkField Text=\"详细\" DataNavigateUrlFields=\"{ID}\" DataNavigateUrlFormatString=\"Show.aspx?id={0}\" />\r\n");
				sb.Append("\t\t<asp:HyperLinkField Text=\"编辑\" DataNavigateUrlFields=\"{ID}\" DataNavigateUrlFormatString=\"Modify.aspx?id={0}\" />\r\n");
				sb.Append("\t</Columns>\r\n</asp:GridView>\r\n");
			}
			if (page.BodyEnd != "")
				sb.Append(page.BodyEnd + "\r\n");
			return T(sb.ToString());
		}

		private void Row(StringBuilder sb, string label, string control)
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
			Columns();
			List<Col> input = Fields(keys, true);
			List<Col> all = Fields(keys, false);
			string id = FromText(IDType, "Request.Params[\"id\"]");
			string load = "\t\tprivate void Page_Load(object sender, System.EventArgs e)\r\n\t\t{\r\n\t\t\tif(!Page.IsPostBack)\r\n\t\t\t{\r\n";
			string showInfo = "\t\t\t\tif(Request.Params[\"id\"]!=null && Request.Params[\"id\"].Trim()!=\"\")\r\n\t\t\t\t{\r\n\t\t\t\t\tShowInfo(" + id + ");\r\n\t\t\t\t}\r\n\t\t\t}\r\n\t\t}\r\n\r\n";
			StringBuilder sb = new StringBuilder();
			if (add)
				sb.Append("/*************** 增加页 Add.aspx.cs ***************/\r\n" + Save(input, "Add", ""));
			if (update)
				sb.Append("/*************** 修改页 Modify.aspx.cs ***************/\r\n" + load + showInfo + ShowInfo(input, "txt") + Save(input, "Update", "\t\t\tmodel.{ID}=" + id + ";\r\n"));
			if (show)
				sb.Append("/*************** 显示页 Show.aspx.cs ***************/\r\n" + load + showInfo + ShowInfo(all, "lbl"));
			if (table)
			{
				sb.Append("/*************** 列表页 List.aspx.cs ***************/\r\n" + load + "\t\t\t\tBindData();\r\n\t\t\t}\r\n\t\t}\r\n\r\n");
				sb.Append("\t\tprivate void BindData()\r\n\t\t{\r\n\t\t\t{BLL} bll=new {BLL}();\r\n\t\t\tgridView.DataSource=bll.GetList(" + (DALType == "Proc" ? "" : "\"\"") + ").Tables[0];\r\n\t\t\tgridView.DataBind();\r\n\t\t}\r\n\r\n");
			}
			return T(sb.ToString());
		}

		/// <summary>
		/// 把实体显示到页面控件上
		/// </summary>
		private string ShowInfo(List<Col> fields, string prefix)
		{
			string s = "\t\tprivate void ShowInfo({IDType} {ID})\r\n\t\t{\r\n\t\t\t{BLL} bll=new {BLL}();\r\n\t\t\t{M} model=bll.GetModel({ID});\r\n";
			foreach (Col c in fields)
				s += "\t\t\tthis." + prefix + c.Name + ".Text=model." + c.Name + (c.CS == "string" ? "" : ".ToString()") + ";\r\n";
			return s + "\t\t}\r\n\r\n";
		}

		/// <summary>
		/// 提交按钮：校验输入，填充实体，调用BLL的 Add 或 Update
		/// </summary>
		private string Save(List<Col> fields, string method, string key)
		{
			string check = "", assign = "";
			foreach (Col c in fields)
			{
				string txt = "this.txt" + c.Name + ".Text";
				string test = c.CS == "int" || c.CS == "long" ? "!PageValidate.IsNumber(" + txt + ")"
					: c.CS == "decimal" || c.CS == "double" || c.CS == "float" ? "!PageValidate.IsDecimal(" + txt + ")"
					: c.CS == "DateTime" ? "!PageValidate.IsDateTime(" + txt + ")"
					: c.CS == "string" && !c.Null ? txt + ".Trim()==\"\"" : "";
				if (test != "")
					check += "\t\t\tif(" + test + ")\r\n\t\t\t{\r\n\t\t\t\tstrErr+=\"" + c.Name + (c.CS == "string" ? "不能为空" : "格式错误") + "！\\\\n\";\r\n\t\t\t}\r\n";
				assign += "\t\t\tmodel." + c.Name + "=" + FromText(c.CS, txt) + ";\r\n";
			}
			return "\t\tprivate void btnOK_Click(object sender, System.EventArgs e)\r\n\t\t{\r\n\t\t\tstring strErr=\"\";\r\n" + check
				+ "\t\t\tif(strErr!=\"\")\r\n\t\t\t{\r\n\t\t\t\tMessageBox.Show(this,strErr);\r\n\t\t\t\treturn;\r\n\t\t\t}\r\n"
				+ "\t\t\t{M} model=new {M}();\r\n" + assign + key + "\t\t\t{BLL} bll=new {BLL}();\r\n\t\t\tbll." + method + "(model);\r\n"
				+ "\t\t\tMessageBox.Show(this,\"保存成功！\");\r\n\t\t}\r\n\r\n";
		}
		#endregion
	}
}
