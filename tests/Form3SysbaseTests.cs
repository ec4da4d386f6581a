/*
 * Runs two code windows, Form3 over SQL Server and Sysbase over ODBC, against the same Goods table
 * and checks their Model and DAL output. Each test seeds its own database and opens the window.
 * ChooseInTree then walks the window's tree, and PressBothButtons generates, compiles and runs the
 * code. Both windows keep their connection in a static connect field, which the exit button must
 * leave closed.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	[Collection("db")]
	public class Form3SysbaseTests
	{
		readonly StandIn standIn;

		public Form3SysbaseTests(StandIn standIn) { this.standIn = standIn; }

		void Seed(string db)
		{
			standIn.Exec("master", "CREATE DATABASE " + db);
			// Goods has no key or identity, so the DAL inserts ID with the other columns. Its
			// numeric, datetime, float, bigint and money columns test the type mapping.
			standIn.Exec(db, "create table Goods (ID int not null, Name nvarchar(50), Price numeric(18,2), Added datetime, Weight float, Stock bigint, Cost money)");
		}

		// Picks the database node, then the table node, in the window's tree; checks the combos follow.
		// Before a database is picked a button asks for one; with no table the DAL button still writes.
		static void ChooseInTree(Form form, string db)
		{
			// Before a database is picked, the model button must raise exactly one form, whose
			// entry starts with 系统提示 (system prompt); the lambda closes it.
			var seen = Ui.Answering(f => f.Close(), () => Ui.Get<Button>(form, "btnCreatModel").PerformClick());
			Assert.StartsWith("系统提示", Assert.Single(seen));
			TreeView tree = Ui.Get<TreeView>(form, "treeView1");
			TreeNode dbNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == db);
			tree.SelectedNode = dbNode;
			Assert.Equal(db, Ui.Get<ComboBox>(form, "comboBox1").Text);
			Assert.Contains("Goods", Ui.Get<ComboBox>(form, "comboBox2").Items.Cast<string>());
			// Even with no table picked, the DAL button writes code for the ModelClass type.
			Ui.Get<Button>(form, "btnCreaSQL").PerformClick();
			Assert.Contains("public int Add(ModelClass model)", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
			tree.SelectedNode = dbNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "Goods");
			Assert.Equal("Goods", Ui.Get<ComboBox>(form, "comboBox2").Text);
		}

		// The Model and DAL code compile together; a name with a quote is added, read back and updated.
		void PressBothButtons(Form form, string db)
		{
			// One rich text box holds both outputs, so the model text is kept before the DAL
			// button replaces it.
			RichTextBox code = Ui.Get<RichTextBox>(form, "richTextBox1");
			Ui.Get<Button>(form, "btnCreatModel").PerformClick();
			string model = code.Text;
			Assert.Contains("public class Goods", model);
			Assert.Contains("private string _name;", model);
			Assert.Contains("public decimal Price", model);
			Ui.Get<Button>(form, "btnCreaSQL").PerformClick();
			Assert.Contains("strSql.Append(\"ID,Name,Price,Added,Weight,Stock,Cost\");", code.Text);
			Assert.Contains("public DataSet GetList(string strWhere)", code.Text);
			// The helper supplies what the generated DAL calls. ModelClass derives from Goods
			// because the DAL is written against ModelClass. The static DbManagerSQL opens a new
			// connection from Conn for each call.
			string helper = "public class ModelClass : Goods {}\npublic static class DbManagerSQL {\npublic static string Conn;\n"
				+ "static SqlCommand Command(string sql) { SqlConnection c = new SqlConnection(Conn); c.Open(); return new SqlCommand(sql, c); }\n"
				+ "public static object GetSingle(string sql) { return Command(sql).ExecuteScalar(); }\n"
				+ "public static DataSet Query(string sql) { DataSet ds = new DataSet(); new SqlDataAdapter(Command(sql)).Fill(ds); return ds; }\n"
				+ "public static int ExecuteSql(string sql, params SqlParameter[] ps) { SqlCommand cmd = Command(sql); cmd.Parameters.AddRange(ps); return cmd.ExecuteNonQuery(); } }\n";
			CompilerParameters p = new CompilerParameters(new[] { "System.dll", "System.Data.dll", "System.Xml.dll" });
			p.GenerateInMemory = true;
			// The DAL methods are bare members, so they are wrapped in a class Dal, with the
			// usings placed first on one line ahead of the model and helper.
			CompilerResults r = new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(p,
				"using System;using System.Data;using System.Data.SqlClient;using System.Text;\n" + model + helper + "public class Dal {" + code.Text + "}");
			Assert.True(!r.Errors.HasErrors, string.Join("\n", r.Errors.Cast<CompilerError>().Select(e => e.ToString())));
			Assembly a = r.CompiledAssembly;
			a.GetType("DbManagerSQL").GetField("Conn").SetValue(null, standIn.ConnectionString(db));
			Type type = a.GetType("ModelClass");
			object dal = Activator.CreateInstance(a.GetType("Dal")), m = Activator.CreateInstance(type);
			// ID is set by hand because Goods has no identity, and GetModel later reads back key
			// 1.
			type.GetProperty("ID").SetValue(m, 1);
			// The name holds a single quote, so Add and Update succeed only if the quote is
			// escaped or passed as a parameter, and it must read back unchanged.
			type.GetProperty("Name").SetValue(m, "O'Brien");
			type.GetProperty("Price").SetValue(m, 2.5m);
			type.GetProperty("Added").SetValue(m, new DateTime(2026, 1, 2));
			type.GetProperty("Weight").SetValue(m, 0.125);
			a.GetType("Dal").GetMethod("Add").Invoke(dal, new[] { m });
			m = a.GetType("Dal").GetMethod("GetModel").Invoke(dal, new object[] { 1 });
			Assert.Equal("O'Brien", type.GetProperty("Name").GetValue(m));
			Assert.Equal(new DateTime(2026, 1, 2), type.GetProperty("Added").GetValue(m));
			type.GetProperty("Name").SetValue(m, "D'Arcy");
			a.GetType("Dal").GetMethod("Update").Invoke(dal, new[] { m });
			m = a.GetType("Dal").GetMethod("GetModel").Invoke(dal, new object[] { 1 });
			Assert.Equal("D'Arcy", type.GetProperty("Name").GetValue(m));
			Assert.Equal(2.5m, type.GetProperty("Price").GetValue(m));
			// 0.125 is one eighth, exact in a double, so the float column round-trips to an equal
			// value. Price keeps 2.5 through the update.
			Assert.Equal(0.125, type.GetProperty("Weight").GetValue(m));
		}

		[Fact]
		public void Form3LogsInAndWritesModelAndDalCode()
		{
			Seed("form3db");
			Form3 form = new Form3();
			// Setting DialogResult on a form shown modally closes it, so the lambda need not call
			// Close. radioButton1 is cleared before the user and password are filled.
			var seen = Ui.Answering(f =>
			{
				if (f is LoginForm login)
				{
					login.txtServer.Text = standIn.Server;
					login.radioButton1.Checked = false;
					login.txtUser.Text = StandIn.User;
					login.txtPass.Text = StandIn.Password;
				}
				f.DialogResult = DialogResult.OK;
			}, () => { form.Show(); Ui.Pump(); });
			try
			{
				// Only the login form appeared while the window opened.
				Assert.Single(seen);
				Assert.Contains("form3db", Ui.Get<ComboBox>(form, "comboBox1").Items.Cast<string>());
				ChooseInTree(form, "form3db");
				Assert.Contains("public class Goods", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
				PressBothButtons(form, "form3db");
				// Exit must dispose the window and close the static connection.
				Ui.Get<Button>(form, "btnExit").PerformClick();
				Assert.True(form.IsDisposed);
				Assert.Equal(ConnectionState.Closed, Form3.connect.State);
			}
			finally { form.Dispose(); }
		}

		[Fact]
		public void SysbaseWritesModelAndDalCodeThroughOdbc()
		{
			Seed("sybdb");
			// constr is a static field, set before the window is constructed. The database name is
			// left empty at the end of the string.
			Sysbase.constr = "DRIVER={Sybase System 11};SERVER=127.0.0.1;PORT=" + standIn.Port
				+ ";TDS_Version=7.3;Uid=" + StandIn.User + ";Pwd=" + StandIn.Password + ";database=";
			Sysbase form = new Sysbase();
			var seen = Ui.Answering(f => f.Close(), () => { form.Show(); Ui.Pump(); });
			try
			{
				// Sysbase raises no login or other box when it opens; it uses constr as given.
				Assert.Empty(seen);
				ChooseInTree(form, "sybdb");
				Assert.Contains("public class Goods", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
				PressBothButtons(form, "sybdb");
				Ui.Get<Button>(form, "btnExit").PerformClick();
				Assert.True(form.IsDisposed);
				Assert.Equal(ConnectionState.Closed, Sysbase.connect.State);
			}
			finally { form.Dispose(); }
		}
	}
}
