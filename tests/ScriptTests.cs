/*
 * Tests the main window's script and table commands: CREATE TABLE scripts, stored procedures, data
 * export, rename and delete. Open seeds a database with Goods and Other, sets the window's
 * database objects and connection directly, and builds the tree. It then marks Goods as the
 * clicked node, so the menu handlers act on it. Answer fills in and confirms the dialogs those
 * handlers open. Columns flattens a table's column info so that two tables can be compared as
 * strings.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	[Collection("db")]
	public class ScriptTests
	{
		readonly StandIn db;

		public ScriptTests(StandIn db) { this.db = db; }

		// A database with a table Goods (identity key, a few rows) and another, shown in the tree.
		main Open(string dbName, out TreeNode tab)
		{
			db.Exec("master", "create database [" + dbName + "]");
			db.Exec(dbName, "create table [Goods] ([ID] int IDENTITY(1,1) NOT NULL, [Name] nvarchar(50) NULL, [Price] decimal(18,2) NOT NULL DEFAULT ((0)), PRIMARY KEY ([ID]))");
			// The three rows hold a name with a quote, a NULL name and fractional prices, so the
			// data export must escape text, write NULL and keep the decimals.
			db.Exec(dbName, "insert into [Goods] ([Name],[Price]) values (N'茶''s', 1.5)\r\ninsert into [Goods] ([Name],[Price]) values (NULL, 2)\r\ninsert into [Goods] ([Name],[Price]) values (N'b', 3.25)");
			db.Exec(dbName, "create table [Other] ([A] int NULL)");
			main form = new main();
			IDbObject dbobj = new DbObjectSQL(db.ConnectionString());
			Ui.Set(form, "dbobj", dbobj);
			Ui.Set(form, "dsb", new DbScriptBuilder(dbobj));
			Ui.Set(form, "connect", new System.Data.SqlClient.SqlConnection(db.ConnectionString()));
			Ui.Set(typeof(main), "constr", db.ConnectionString());
			Ui.Set(typeof(main), "ip", db.Server);
			Ui.Call(form, "CreatTree");
			TreeNode dbNode = Ui.Get<TreeView>(form, "treeView1").Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == dbName);
			// The first child of the database node is taken as the tables folder, and Goods is
			// found under it.
			tab = dbNode.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "Goods");
			Ui.Set(form, "TreeClickNode", tab);
			return form;
		}

		// Answers a message box with OK, a file dialog with the path, an input box with the text.
		static Action<Form> Answer(string text)
		{
			return f =>
			{
				// && binds tighter than ||, so this picks the first drop-down combo or the first
				// text box, in the order All yields them.
				Control box = All(f).FirstOrDefault(c => c is ComboBox cb && cb.DropDownStyle == ComboBoxStyle.DropDown || c is TextBox);
				if (box != null)
					box.Text = text;
				// The confirm button is found by its text with any & accelerator removed, in
				// English or Chinese. First throws when a form has none.
				Button ok = All(f).OfType<Button>().First(b => new[] { "OK", "确定", "Save", "Open" }.Contains(b.Text.Replace("&", "")));
				ok.PerformClick();
			};
		}

		/// <summary>
		/// Yields every control below c depth first, each parent before its children.
		/// </summary>
		static System.Collections.Generic.IEnumerable<Control> All(Control c)
		{
			foreach (Control child in c.Controls)
			{
				yield return child;
				foreach (Control g in All(child)) yield return g;
			}
		}

		static string Columns(IDbObject dbobj, string dbName, string table)
		{
			// Gives one line per column, with its info fields joined by |, so equal strings mean
			// the same columns in the same order.
			return string.Join("\n", dbobj.GetColumnInfoList(dbName, table).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
		}

		[Fact]
		public void CreateScriptRunsBackIntoAnEqualTable()
		{
			using main form = Open("s8script", out TreeNode tab);
			Ui.Click(form, "Treemnu_Script_Click");
			string script = Ui.Get<Control>(form, "richTextSql").Text;
			Assert.Contains("CREATE TABLE [Goods]", script);
			db.Exec("master", "create database [s8script2]");
			IDbObject dbobj = Ui.Get<IDbObject>(form, "dbobj");
			// The script runs in a second database, and its Goods must match the first one column
			// for column.
			dbobj.ExecuteSql("s8script2", script);
			Assert.Equal(Columns(dbobj, "s8script", "Goods"), Columns(dbobj, "s8script2", "Goods"));
		}

		[Fact]
		public void ToolMenuScriptsTheTableDoubleClickedInTheList()
		{
			// Goods was clicked before; Other is chosen by a double-click in the list of the 表 folder.
			using main form = Open("s8list", out TreeNode tab);
			TreeView tree = Ui.Get<TreeView>(form, "treeView1");
			ListView list = Ui.Get<ListView>(form, "listView1");
			// Reading Handle creates the native tree and list. Without it, setting SelectedNode
			// raises no AfterSelect and the list stays unfilled.
			IntPtr handle = tree.Handle, handle2 = list.Handle;
			// Selecting the 表 folder lists its tables. Other is selected there and double-clicked,
			// replacing Goods as the table the tool menu scripts.
			tree.SelectedNode = tab.Parent;
			list.Items.Cast<ListViewItem>().First(i => i.Text == "Other").Selected = true;
			Ui.Click(form, "listView1_DoubleClick");
			Ui.Click(form, "menuTool_Scrip_Click");
			Assert.Contains("CREATE TABLE [Other]", Ui.Get<Control>(form, "richTextSql").Text);
		}

		[Fact]
		public void ProceduresOfATableAreCreatedOnTheServer()
		{
			using main form = Open("s8proc", out TreeNode tab);
			// Relative paths used by the handlers resolve against the folder of the program's
			// assembly.
			Environment.CurrentDirectory = Path.GetDirectoryName(typeof(main).Assembly.Location);
			ComboBox dbs = Ui.Get<ComboBox>(form, "comboBox1"), tabs = Ui.Get<ComboBox>(form, "comboBox2");
			dbs.Items.Add("s8proc");
			dbs.Text = "s8proc";
			// Goods is added only when absent, so the combo never holds it twice.
			if (!tabs.Items.Contains("Goods")) tabs.Items.Add("Goods");
			tabs.Text = "Goods";
			Ui.Click(form, "btn_Proc_Creat_Click");
			Ui.Click(form, "btn_Proc_Exec_Click");
			Assert.Equal("命令已成功完成。", Ui.Get<StatusBarPanel>(form, "statusBarPanel2").Text);
			// sysobjects rows with xtype 'P' are the stored procedures: seven named UP_Goods_ and
			// the paging procedure.
			var procs = Ui.Get<IDbObject>(form, "dbobj").Query("s8proc", "select name from sysobjects where xtype = 'P'").Tables[0]
				.Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();
			foreach (string p in new[] { "GetMaxId", "Exists", "ADD", "Update", "Delete", "GetModel", "GetList" })
				Assert.Contains("UP_Goods_" + p, procs);
			Assert.Contains("UP_GetRecordByPage", procs);
			// Run again: each procedure is dropped before it is made anew.
			Ui.Click(form, "btn_Proc_Exec_Click");
			Assert.Equal("命令已成功完成。", Ui.Get<StatusBarPanel>(form, "statusBarPanel2").Text);
		}

		[Fact]
		public void TableDataExportRestoresTheRows()
		{
			using main form = Open("s8data", out TreeNode tab);
			string file = Path.Combine(db.DataDir, "goods-data.sql");
			Ui.Answering(Answer(file), () => Ui.Click(form, "menuTool_File_Tabdata_Click"));
			string[] lines = File.ReadAllLines(file);
			// One INSERT line per row: 3 rows, 3 lines.
			Assert.Equal(3, lines.Count(l => l.StartsWith("INSERT INTO [Goods]")));
			IDbObject dbobj = Ui.Get<IDbObject>(form, "dbobj");
			string before = string.Join("\n", dbobj.Query("s8data", "select * from [Goods]").Tables[0].Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
			dbobj.ExecuteSql("s8data", "delete from [Goods]");
			dbobj.ExecuteSql("s8data", File.ReadAllText(file));
			string after = string.Join("\n", dbobj.Query("s8data", "select * from [Goods]").Tables[0].Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
			// The rows compared include ID, so after the delete the restore must bring back IDs 1,
			// 2 and 3 rather than new identity values 4, 5 and 6.
			Assert.Equal(before, after);
		}

		[Fact]
		public void RenameAndDeleteChangeTheTableList()
		{
			using main form = Open("s8ren", out TreeNode tab);
			IDbObject dbobj = Ui.Get<IDbObject>(form, "dbobj");
			// Answer types Goods2 into the rename box and confirms it.
			Ui.Answering(Answer("Goods2"), () => Ui.Click(form, "Treemnu_Rename_Click"));
			Assert.Equal("Goods2", tab.Text);
			Assert.Equal(new[] { "Goods2", "Other" }, dbobj.GetTables("s8ren").OrderBy(t => t).ToArray());
			// Delete from the list of the database's tables.
			TreeNode parent = tab.Parent;
			TreeView tree = Ui.Get<TreeView>(form, "treeView1");
			tree.SelectedNode = parent.Parent;
			// The tree's handle is never created in this test, so AfterSelect is called directly
			// to fill the list with the database's contents.
			Ui.Call(form, "treeView1_AfterSelect", tree, new TreeViewEventArgs(parent.Parent));
			ListView list = Ui.Get<ListView>(form, "listView1");
			IntPtr handle = list.Handle;
			list.Items.Cast<ListViewItem>().First(i => i.Text == "Goods2").Selected = true;
			// With null, any text box is cleared and the delete box is simply confirmed.
			Ui.Answering(Answer(null), () => Ui.Click(form, "mnuLview_Deltab_Click"));
			Assert.Equal(new[] { "Other" }, dbobj.GetTables("s8ren").ToArray());
			Assert.Equal(new[] { "Other" }, list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
			// The tables folder keeps one node, Other.
			Assert.Single(parent.Nodes);
		}
	}
}
