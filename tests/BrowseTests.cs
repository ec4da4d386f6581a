/*
 * Checks the main window's database browser against a live SQL Server: a login answered in code,
 * then the tree of server, databases, table and view folders, the list beside it, the two combo
 * boxes and the status bar. Connect is shared by the tests and returns the window already shown,
 * so each test closes and disposes it in its finally block. Databases are created on the server by
 * name, so each test uses names of its own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	/// <summary>
	/// Tests in the "db" collection run one after another rather than in parallel, so they share
	/// one server without racing over it.
	/// </summary>
	[Collection("db")]
	public class BrowseTests
	{
		readonly StandIn standIn;

		public BrowseTests(StandIn standIn)
		{
			this.standIn = standIn;
		}

		/// <summary>Opens the main window and answers its login form as a user would (SQL Server login);
		/// the texts of the message boxes shown go to <paramref name="messages"/>.</summary>
		main Connect(string password, List<string> messages)
		{
			// The lambda answers each form it is given. A LoginForm gets the server, user and
			// password and is accepted with OK. Any other form has its text recorded and is
			// dismissed with Cancel.
			main form = new main();
			Ui.Answering(f =>
			{
				LoginForm login = f as LoginForm;
				if (login != null)
				{
					login.txtServer.Text = standIn.Server;
					login.txtUser.Text = StandIn.User;
					login.txtPass.Text = password;
				}
				else
					messages.Add(Ui.Get<string>(f, "msgbox_text"));	// Mono's MessageBox paints its text, no label holds it
				f.DialogResult = login != null ? DialogResult.OK : DialogResult.Cancel;
				f.Close();
			}, () => { form.Show(); Ui.Pump(); });
			return form;
		}

		/// <summary>
		/// Two databases make the tree list more than one. BrowseA gets two tables, one with a key
		/// and three columns, and a view, which the test expects under the 表 (tables) and 视图
		/// (views) folders.
		/// </summary>
		void Seed()
		{
			foreach (string db in new[] { "BrowseA", "BrowseB" })
				standIn.Exec("master", "create database [" + db + "]");
			standIn.Exec("BrowseA", "create table [Items] (ID int IDENTITY(1,1) primary key, Title nvarchar(50) not null, Price decimal(18,2))");
			standIn.Exec("BrowseA", "create table [Owners] (Code int, Name nvarchar(20))");
			standIn.Exec("BrowseA", "create view [ItemNames] as select Title from [Items]");
		}

		/// <summary>
		/// Single throws when no child, or more than one child, has the text, so a duplicate node
		/// fails the test as surely as a missing one.
		/// </summary>
		static TreeNode Child(TreeNode node, string text)
		{
			return node.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
		}

		[Fact]
		public void LoginListsDatabasesAndATablesColumns()
		{
			Seed();
			List<string> messages = new List<string>();
			main form = Connect(StandIn.Password, messages);
			try
			{
				// No message box appeared, so the login went through.
				Assert.Empty(messages);
				TreeView tree = Ui.Get<TreeView>(form, "treeView1");
				ListView list = Ui.Get<ListView>(form, "listView1");
				TreeNode root = tree.Nodes.Cast<TreeNode>().Single();
				Assert.Equal(standIn.Server, root.Text);
				Assert.Equal("server", root.Tag);
				TreeNode db = Child(root, "BrowseA");
				Assert.Equal("db", db.Tag);
				Assert.Equal("db", Child(root, "BrowseB").Tag);
				// The database node holds exactly two folders, tables first.
				Assert.Equal(new[] { "表", "视图" }, db.Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal(new[] { "Items", "Owners" }, Child(db, "表").Nodes.Cast<TreeNode>().Select(n => n.Text));
				Assert.Equal("view", Child(Child(db, "视图"), "ItemNames").Tag);

				// Selecting a database lists its tables and then its views, and picks the database
				// in comboBox1.
				tree.SelectedNode = db;
				Assert.Equal(new[] { "Items", "Owners", "ItemNames" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal("BrowseA", Ui.Get<ComboBox>(form, "comboBox1").Text);

				// Selecting a table switches the list to detail view, with one row per column and
				// ten columns of properties, and the status bar counts its three columns.
				tree.SelectedNode = Child(Child(db, "表"), "Items");
				Assert.Equal(View.Details, list.View);
				Assert.Equal(10, list.Columns.Count);
				Assert.Equal(new[] { "ID", "Title", "Price" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				Assert.Equal("Items", Ui.Get<ComboBox>(form, "comboBox2").Text);
				Assert.Contains("3", Ui.Get<StatusBarPanel>(form, "statusBarPanel1").Text);
			}
			finally { form.Close(); form.Dispose(); }
		}

		[Fact]
		public void ColumnClickSortsNumbersByValueAndAgainReverses()
		{
			// The lengths make text order and numeric order differ: nvarchar(50) takes 100 bytes
			// at two per character, int 4, and nvarchar(6) 12.
			standIn.Exec("master", "create database [BrowseSort]");
			standIn.Exec("BrowseSort", "create table [Lens] (A nvarchar(50), B int, C nvarchar(6))");
			main form = Connect(StandIn.Password, new List<string>());
			try
			{
				TreeView tree = Ui.Get<TreeView>(form, "treeView1");
				ListView list = Ui.Get<ListView>(form, "listView1");
				tree.SelectedNode = Child(Child(Child(tree.Nodes[0], "BrowseSort"), "表"), "Lens");
				// 长度 (Length) holds 100, 4, 12: by value 4 < 12 < 100, where text order puts "100" first.
				Ui.Call(form, "listView1_ColumnClick", list, new ColumnClickEventArgs(3));
				Assert.Equal(new[] { "B", "C", "A" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
				// A second click on the same column reverses the order, to 100, 12, 4.
				Ui.Call(form, "listView1_ColumnClick", list, new ColumnClickEventArgs(3));
				Assert.Equal(new[] { "A", "C", "B" }, list.Items.Cast<ListViewItem>().Select(i => i.Text));
			}
			finally { form.Close(); form.Dispose(); }
		}

		[Fact]
		public void WrongPasswordLeavesTheTreeEmptyWithTheServersMessage()
		{
			// With a wrong password the tree stays empty, and the box shows the server's own login
			// error.
			List<string> messages = new List<string>();
			main form = Connect("wrong", messages);
			try
			{
				Assert.Empty(Ui.Get<TreeView>(form, "treeView1").Nodes);
				Assert.Contains(messages, s => s.Contains("Login failed"));
			}
			finally { form.Close(); form.Dispose(); }
		}
	}
}
