/*
 * Exercises the tool features of the main form, ProExport, CodeConvert and Assistant by reaching
 * their private fields and handlers through the Ui reflection helpers. Any handler that opens
 * modal forms is run inside Ui.Answering, so a timer can answer each form while the handler is
 * blocked in it. ToolsTests needs no database. ToolsDbTests joins the "db" collection, so it
 * shares one StandIn server with every other test in that collection. The database test first
 * builds the document HTML directly, then saves it through the menu handler and compares the
 * written file with that HTML.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	public class ToolsTests
	{
		/// <summary>
		/// Each call makes a new folder, unique through its GUID; the caller must delete it.
		/// </summary>
		public static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "dbtocode-tools-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// Fills the file name of a save dialog's form and presses its default button; closes any other form.
		public static Action<Form> SaveAs(string file)
		{
			// A visible DropDown combo box together with an AcceptButton marks a save dialog's
			// form. Any other form, such as the message box shown after saving, is simply closed.
			return f =>
			{
				ComboBox name = All(f).OfType<ComboBox>().FirstOrDefault(c => c.Visible && c.DropDownStyle == ComboBoxStyle.DropDown);
				if (name != null && f.AcceptButton != null)
				{
					name.Text = file;
					f.AcceptButton.PerformClick();
				}
				else
					f.Close();
			};
		}

		/// <summary>
		/// Depth-first, with each parent yielded before its descendants, so nested dialog controls
		/// are found as well.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> All(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control d in All(child)) yield return d;
			}
		}

		[Fact]
		public void DatabaseDocumentWithoutDatabaseSaysSo()
		{
			main form = new main();
			// The form's dbobj is never set here, so the handler is expected to show exactly one
			// message whose title starts with the given prompt text, and no save dialog.
			var seen = Ui.Answering(f => f.Close(), () => Ui.Click(form, "menuTool_DbToWord_Click"));
			Assert.StartsWith("系统提示", Assert.Single(seen));
			form.Dispose();
		}

		[Fact]
		public void PublishCopiesProjectWithoutSourcesAndRemembersFolders()
		{
			// The target folder lies inside the source folder. The expected list below therefore
			// also shows that the publish folder is not copied into itself.
			string root = TempDir(), src = Path.Combine(root, "web"), dst = Path.Combine(root, "web/publish/");
			foreach (string f in new[] { "Default.aspx", "Default.aspx.cs", "Web.config", "Web.csproj", "Web.sln", "Default.aspx.resx",
				"bin/Web.dll", "obj/Debug/Web.dll", "css/site.css", "App_Code/Helper.cs", "App_Code/Old.vb" })
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(src, f)));
				File.WriteAllText(Path.Combine(src, f), f);
			}
			try
			{
				ProExport frm = new ProExport();
				frm.Show();
				Ui.Get<TextBox>(frm, "txtSource").Text = src;
				Ui.Get<TextBox>(frm, "txtTarget").Text = dst;
				var seen = Ui.Answering(f => f.Close(), () => Ui.Click(frm, "btnExport_Click"));
				frm.Close();
				Assert.StartsWith("完成", Assert.Single(seen));
				// Paths are made relative to dst, use '/' and are sorted ordinally, so the
				// comparison does not depend on the path separator or on enumeration order.
				string[] copied = Directory.GetFiles(dst, "*", SearchOption.AllDirectories)
					.Select(f => f.Substring(dst.Length).Replace('\\', '/')).OrderBy(f => f, StringComparer.Ordinal).ToArray();
				// Of the eleven source files, the code files, project and solution files, the
				// .resx file and everything under obj and App_Code are expected to be left out.
				Assert.Equal(new[] { "Default.aspx", "Web.config", "bin/Web.dll", "css/site.css" }, copied);

				// A fresh form must show the folders used last. The finally block deletes
				// ProConfig.config from the working directory, so later runs start with no
				// remembered folders.
				ProExport again = new ProExport();
				again.Show();
				Assert.Equal(src, Ui.Get<TextBox>(again, "txtSource").Text);
				Assert.Equal(dst, Ui.Get<TextBox>(again, "txtTarget").Text);
				again.Close();
			}
			finally { File.Delete("ProConfig.config"); Directory.Delete(root, true); }
		}

		[Fact]
		public void ConversionTurnsGeneratedModelIntoVB()
		{
			// The sample covers a constructor, plain and nullable fields, properties, a for loop,
			// if/else, a conditional expression and an escaped "\r\n" string.
			string cs = "using System;\r\nnamespace LTP.Model\r\n{\r\n\t/// <summary>\r\n\t/// 实体类Users\r\n\t/// </summary>\r\n\tpublic class Users : IUsers\r\n\t{\r\n"
				+ "\t\tpublic Users()\r\n\t\t{}\r\n\t\tprivate int _id;\r\n\t\tprivate string _name;\r\n\t\tprivate int? _age;\r\n"
				+ "\t\tpublic int ID\r\n\t\t{\r\n\t\t\tset{ _id=value;}\r\n\t\t\tget{return _id;}\r\n\t\t}\r\n"
				+ "\t\tpublic string Name\r\n\t\t{\r\n\t\t\tset{ _name=value;}\r\n\t\t\tget{return _name;}\r\n\t\t}\r\n"
				+ "\t\tpublic int? Age\r\n\t\t{\r\n\t\t\tset{ _age=value;}\r\n\t\t\tget{return _age;}\r\n\t\t}\r\n"
				+ "\t\tpublic string Show(int n)\r\n\t\t{\r\n\t\t\tfor (int i = 0; i < n; i++)\r\n\t\t\t{\r\n\t\t\t\t_id += i;\r\n\t\t\t}\r\n\t\t\tif(this._name==null)\r\n\t\t\t{\r\n\t\t\t\treturn \"\";\r\n\t\t\t}\r\n"
				+ "\t\t\telse\r\n\t\t\t\treturn \"ID=\"+_id+\",Age=\"+(_age==null?\"null\":\"\"+_age.Value+\"\")+\"\\r\\n\";\r\n\t\t}\r\n\t}\r\n}\r\n";
			ConvCode.CodeConvert frm = new ConvCode.CodeConvert();
			Ui.Get<Control>(frm, "txtCS").Text = cs;
			Ui.Click(frm, "btnConvert_Click");
			// The output is split on CRLF and each line trimmed, so indentation is ignored. The
			// trailing "" in expected comes from the final line break.
			string[] vb = Ui.Get<Control>(frm, "txtVB").Text.Split(new[] { "\r\n" }, StringSplitOptions.None).Select(l => l.Trim()).ToArray();
			string[] expected = { "Imports System", "Namespace LTP.Model", "''' <summary>", "''' 实体类Users", "''' </summary>",
				"Public Class Users", "Implements IUsers", "Public Sub New()", "End Sub", "Private _id As Integer", "Private _name As String", "Private _age As Integer?",
				"Public Property ID() As Integer", "Set(ByVal Value As Integer)", "_id=value", "End Set", "Get", "Return _id", "End Get", "End Property",
				"Public Property Name() As String", "Set(ByVal Value As String)", "_name=value", "End Set", "Get", "Return _name", "End Get", "End Property",
				"Public Property Age() As Integer?", "Set(ByVal Value As Integer?)", "_age=value", "End Set", "Get", "Return _age", "End Get", "End Property",
				"Public Function Show(ByVal n As Integer) As String Implements IUsers.Show", "For i As Integer = 0 To n - 1", "_id += i", "Next", "If Me._name Is Nothing Then", "Return \"\"",
				"Else", "Return \"ID=\" & _id & \",Age=\" & (If(_age Is Nothing, \"null\", \"\" & _age.Value & \"\")) & vbCrLf", "End If", "End Function", "End Class", "End Namespace", "" };
			Assert.Equal(expected, vb);
			frm.Dispose();
		}

		[Fact]
		public void KeyWordFormatColoursKeywordsAndComments()
		{
			RichTextBox box = new RichTextBox();
			box.Text = "public class Default\n{\n\t// a class note\n\tint count;\n}";
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			// A folder without the keyword file is no error, and the next call colours as usual.
			DbToCode.Components.Assistant assistant = new DbToCode.Components.Assistant();
			// The first call points at a folder that does not exist.
			assistant.KeyWordFormat(box, "CSHARP", Path.Combine(dir, "missing"));
			assistant.KeyWordFormat(box, "CSHARP", dir);
			// Selects the first occurrence of the word. Here "int" first appears as the keyword
			// itself, not inside another word.
			Func<string, Color> colour = word => { box.Select(box.Text.IndexOf(word), word.Length); return box.SelectionColor; };
			Assert.Equal(Color.Blue, colour("public"));
			Assert.Equal(Color.Blue, colour("int"));
			Assert.NotEqual(Color.Blue, colour("Default"));
			Assert.Equal(Color.Green, colour("// a class note"));
		}
	}

	[Collection("db")]
	public class ToolsDbTests
	{
		readonly StandIn standIn;
		/// <summary>
		/// xUnit injects the collection's shared StandIn, so the toolsdoc database persists on that
		/// server for the rest of the test run.
		/// </summary>
		public ToolsDbTests(StandIn standIn) { this.standIn = standIn; }

		[Fact]
		public void DatabaseDocumentListsEveryTableAndColumn()
		{
			standIn.Exec("master", "CREATE DATABASE toolsdoc");
			standIn.Exec("toolsdoc", "create table Users (ID int IDENTITY(1,1) primary key, Name nvarchar(50) null, Price decimal(18,2) default 0)");
			standIn.Exec("toolsdoc", "create table Orders (OrderNo int not null, Memo nvarchar(200))");
			main form = new main();
			// dbobj is replaced directly and connects to master. The database itself is chosen
			// through comboBox1 and the GetDbDocument argument.
			Ui.Set(form, "dbobj", new DbObjectSQL(standIn.ConnectionString()));
			ComboBox dbs = Ui.Get<ComboBox>(form, "comboBox1");
			dbs.Items.Add("toolsdoc");
			dbs.SelectedIndex = 0;
			string html = (string)Ui.Call(form, "GetDbDocument", "toolsdoc");
			Assert.Contains("<h3>表：Orders</h3>", html);
			Assert.Contains("<h3>表：Users</h3>", html);
			// Name, declared as nvarchar(50), is expected with length 100, and decimal(18,2) with
			// 9 and scale 2. Price's default appears as "(0)".
			Assert.Contains("<tr><td>1</td><td>ID</td><td>int</td><td>4</td><td>0</td><td>√</td><td>√</td><td>&nbsp;</td><td>&nbsp;</td></tr>", html);
			Assert.Contains("<tr><td>2</td><td>Name</td><td>nvarchar</td><td>100</td><td>0</td><td>&nbsp;</td><td>&nbsp;</td><td>√</td><td>&nbsp;</td></tr>", html);
			Assert.Contains("<tr><td>3</td><td>Price</td><td>decimal</td><td>9</td><td>2</td><td>&nbsp;</td><td>&nbsp;</td><td>√</td><td>(0)</td></tr>", html);
			Assert.Contains("<td>OrderNo</td>", html);
			Assert.Contains("<td>Memo</td>", html);
			// Three Users rows plus two Orders rows make five; splitting on the row prefix gives
			// one piece more than the number of rows.
			Assert.Equal(5, html.Split(new[] { "<tr><td>" }, StringSplitOptions.None).Length - 1);

			string file = Path.Combine(Path.GetTempPath(), "dbtocode-toolsdoc.doc");
			// SaveAs fills in the file name in the save dialog, then closes the completion
			// message, which ends up as the last entry in seen.
			var seen = Ui.Answering(ToolsTests.SaveAs(file), () => Ui.Click(form, "menuTool_DbToWord_Click"));
			Assert.Equal(html, File.ReadAllText(file));
			File.Delete(file);
			Assert.StartsWith("完成", seen.Last());
			form.Dispose();
		}
	}
}
