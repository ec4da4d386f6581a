using System.Data;
using System.Linq;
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
			standIn.Exec(db, "create table Goods (ID int IDENTITY(1,1) not null, Name varchar(50), Price decimal(18,2))");
		}

		// Picks the database node, then the table node, in the window's tree; checks the combos follow.
		static void ChooseInTree(Form form, string db)
		{
			TreeView tree = Ui.Get<TreeView>(form, "treeView1");
			TreeNode dbNode = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == db);
			tree.SelectedNode = dbNode;
			Assert.Equal(db, Ui.Get<ComboBox>(form, "comboBox1").Text);
			Assert.Contains("Goods", Ui.Get<ComboBox>(form, "comboBox2").Items.Cast<string>());
			tree.SelectedNode = dbNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "Goods");
			Assert.Equal("Goods", Ui.Get<ComboBox>(form, "comboBox2").Text);
		}

		static void PressBothButtons(Form form)
		{
			RichTextBox code = Ui.Get<RichTextBox>(form, "richTextBox1");
			Ui.Get<Button>(form, "btnCreatModel").PerformClick();
			Assert.Contains("public class Goods", code.Text);
			Assert.Contains("private string _name;", code.Text);
			Assert.Contains("public decimal Price", code.Text);
			Ui.Get<Button>(form, "btnCreaSQL").PerformClick();
			Assert.Contains("strSql.Append(\"ID,Name,Price\");", code.Text);
			Assert.Contains("strSql.Append(\"Name='\"+model.Name+\"',\");", code.Text);
			Assert.Contains("public DataSet GetList(string strWhere)", code.Text);
		}

		[Fact]
		public void Form3LogsInAndWritesModelAndDalCode()
		{
			Seed("form3db");
			Form3 form = new Form3();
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
				Assert.Single(seen);
				Assert.Contains("form3db", Ui.Get<ComboBox>(form, "comboBox1").Items.Cast<string>());
				ChooseInTree(form, "form3db");
				Assert.Contains("public class Goods", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
				PressBothButtons(form);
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
			Sysbase.constr = "DRIVER={Sybase System 11};SERVER=127.0.0.1;PORT=" + standIn.Port
				+ ";TDS_Version=7.3;Uid=" + StandIn.User + ";Pwd=" + StandIn.Password + ";database=";
			Sysbase form = new Sysbase();
			var seen = Ui.Answering(f => f.Close(), () => { form.Show(); Ui.Pump(); });
			try
			{
				Assert.Empty(seen);
				ChooseInTree(form, "sybdb");
				Assert.Contains("public class Goods", Ui.Get<RichTextBox>(form, "richTextBox1").Text);
				PressBothButtons(form);
				Ui.Get<Button>(form, "btnExit").PerformClick();
				Assert.True(form.IsDisposed);
				Assert.Equal(ConnectionState.Closed, Sysbase.connect.State);
			}
			finally { form.Dispose(); }
		}
	}
}
