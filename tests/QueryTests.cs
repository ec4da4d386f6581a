/*
 * Tests the main window's query analyzer. Open makes a database whose T1 table holds two rows,
 * cancels the login, sets the connection fields directly, and shows the analyzer. Run puts a
 * script in the editor, calls ExecuteSql and returns the result text. Each test then checks the
 * grid, tabs, status bars and menu.
 */
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	[Collection("db")]
	public class QueryTests
	{
		private readonly StandIn db;

		public QueryTests(StandIn db) { this.db = db; }

		/// <summary>Opens the main window on a database holding T1 with two rows, as connected, with the query analyzer shown.</summary>
		private main Open(string dbName)
		{
			db.Exec("master", "create database [" + dbName + "]");
			db.Exec(dbName, "create table [T1] (id int, name nvarchar(50))");
			db.Exec(dbName, "insert into [T1] values (1, 'a')");
			db.Exec(dbName, "insert into [T1] values (2, 'b')");
			main form = new main();
			// The login is cancelled and the connection is set field by field instead, so each
			// test reaches its own database.
			Ui.Answering(f => { f.DialogResult = DialogResult.Cancel; f.Close(); }, () => { form.Show(); Ui.Pump(); });
			string cs = db.ConnectionString(dbName);
			Ui.Set(form, "dbobj", new DbObjectSQL(cs));
			Ui.Set(form, "connect", new SqlConnection(cs));
			Ui.Set(typeof(main), "constr", cs);
			Ui.Set(typeof(main), "ip", db.Server);
			ComboBox combo = Ui.Get<ComboBox>(form, "comboBox1");
			combo.Items.Add(dbName);
			combo.Text = dbName;
			Ui.Click(form, "menuTool_SqlQuer_Click");
			return form;
		}

		private string Run(main form, string sql)
		{
			Ui.Get<Control>(form, "richTextSql").Text = sql;
			form.ExecuteSql();
			Ui.Pump();
			return Ui.Get<TextBox>(form, "txtSqlResult").Text;
		}

		[Fact]
		public void SelectFillsTheGrid()
		{
			main form = Open("q5select");
			try
			{
				Assert.True(Ui.Get<Panel>(form, "panel_SqlQuery").Visible);
				Assert.Equal("q5select", Ui.Get<StatusBarPanel>(form, "querybardbPanel3").Text);
				// "（所影响的行数为 2 行）" reads as 2 rows affected: the select returned both rows of T1.
				Assert.Equal("（所影响的行数为 2 行）", Run(form, "select * from [T1]"));
				DataTable dt = (DataTable)Ui.Get<DataGrid>(form, "dataGrid1").DataSource;
				Assert.Equal(new object[] { 1, 2 }, new object[] { dt.Rows[0]["id"], dt.Rows[1]["id"] });
				Assert.Equal("b", dt.Rows[1]["name"]);
				// Tab 0 holds the results, and the menu now offers to hide the result window.
				Assert.Equal(0, Ui.Get<TabControl>(form, "tabControlSql").SelectedIndex);
				Assert.Equal("隐藏结果窗口", Ui.Get<MenuItem>(form, "menuWindow_show").Text);
				// The status bar follows the database chosen afterwards.
				ComboBox combo = Ui.Get<ComboBox>(form, "comboBox1");
				combo.SelectedIndex = combo.Items.Add("master");
				Assert.Equal("master", Ui.Get<StatusBarPanel>(form, "querybardbPanel3").Text);
			}
			finally { form.Close(); form.Dispose(); }
		}

		[Fact]
		public void InsertReportsItsRowCount()
		{
			main form = Open("q5insert");
			try
			{
				// A script in two batches, split at the GO line.
				Assert.Equal("（所影响的行数为 2 行）", Run(form, "insert into [T1] values (3, 'c')\r\nGO\r\ninsert into [T1] values (4, 'd')\r\ngo\r\n"));
				Assert.Equal("命令已成功完成。", Ui.Get<StatusBar>(form, "statusBar2").Panels[0].Text);
				// T1 now holds 4 rows: the 2 seeded and the 2 inserted.
				Assert.Equal(4, new DbObjectSQL(db.ConnectionString()).Query("q5insert", "select * from [T1]").Tables[0].Rows.Count);
			}
			finally { form.Close(); form.Dispose(); }
		}

		[Fact]
		public void BadStatementLandsOnTheMessageTab()
		{
			main form = Open("q5error");
			try
			{
				// A failed statement puts the server's message, which names the bad word, on tab
				// 1, and the status reads 命令执行失败 (command failed).
				string message = Run(form, "selectx");
				Assert.Contains("selectx", message);
				Assert.Equal(1, Ui.Get<TabControl>(form, "tabControlSql").SelectedIndex);
				Assert.Equal("命令执行失败！", Ui.Get<StatusBar>(form, "statusBar2").Panels[0].Text);
			}
			finally { form.Close(); form.Dispose(); }
		}
	}
}
