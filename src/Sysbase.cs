/*
 * A Windows Forms window that uses ODBC to list the databases and user tables on a server, then
 * writes C# source text for a chosen table. The output is either an entity class with one private
 * field and one property per column, or a set of data-access methods. On load the form fills the
 * database list and a tree of databases and tables. Picking a tree node or combo item fills the
 * two combo boxes, and the buttons build text from the catalog's column list and show it with
 * keywords coloured blue. All queries share the one static connection: the load step leaves it
 * open, and later handlers reuse it after switching database with a use statement.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.Data;
using System.Data.OracleClient;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LTP.CodeBuild;
using LTP.TextEditor;
using LTP.ConvertCS2VB;

namespace DbToCode
{
	public class Sysbase : System.Windows.Forms.Form
	{
		private ImageList imageList1;
		private Button btnCreaSQL;
		private Button btnCreatModel;
		private Button btnExit;
		private Panel panel1;
		private Splitter splitter1;
		private GroupBox groupBox4;
		private RichTextBox richTextBox1;
		private GroupBox groupBox5;
		private TreeView treeView1;
		private Label label2;
		private Label label1;
		private ComboBox comboBox2;
		private ComboBox comboBox1;
		private GroupBox groupBox1;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Connection string prefix ending in "database="; callers append a database name, such as
		/// "master" on load or each database's name while the tree is built.
		/// </summary>
		public static string constr = "DRIVER={Sybase System 11};SRVR=dbhost.example;Uid=sa;Pwd=;database=";
		/// <summary>
		/// Static, so every instance of the form shares this one connection; methods open, close
		/// and retarget it in turn, and the generator methods expect it to be open already.
		/// </summary>
		public static OdbcConnection connect = new OdbcConnection();
		/// <summary>
		/// Text of the tree's root node; treeView1_AfterSelect compares against it to tell the root
		/// and the database level apart from table nodes.
		/// </summary>
		private string rootText = "根";
		/// <summary>
		/// Words that SqlCheckFormat colours blue in the output box, matched as whole words.
		/// </summary>
		private string[] keywords = new string[]{"public", "class", "private", "int", "string", "decimal", "set", "get", "value", "return", "null", "new", "void", "this", "if", "else", "object", "bool"};

		public Sysbase()
		{
			this.components = null;
			//This call is required by the Windows Form Designer.
			InitializeComponent();
		}

		//Form overrides dispose to clean up the component list.
		protected override void Dispose(bool disposing)
		{
			// The load step leaves the shared connection open, so it is closed here when the form
			// goes away; the state check skips the call when btnExit_Click has already closed it.
			if (connect.State == ConnectionState.Open)
			{
				connect.Close();
			}
			if (disposing)
			{
				if ((this.components != null))
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Sysbase));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.btnCreaSQL = new System.Windows.Forms.Button();
			this.btnCreatModel = new System.Windows.Forms.Button();
			this.btnExit = new System.Windows.Forms.Button();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.richTextBox1 = new System.Windows.Forms.RichTextBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.treeView1 = new System.Windows.Forms.TreeView();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBox2 = new System.Windows.Forms.ComboBox();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.panel1.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox5.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			//
			//imageList1
			//
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = (System.Windows.Forms.ImageListStreamer) (resources.GetObject("imageList1.ImageStream"));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			//
			//btnCreaSQL
			//
			this.btnCreaSQL.FlatStyle = FlatStyle.Popup;
			this.btnCreaSQL.Location = new System.Drawing.Point(328, 462);
			this.btnCreaSQL.Name = "btnCreaSQL";
			this.btnCreaSQL.TabIndex = 17;
			this.btnCreaSQL.Text = "生成DALSQL";
			this.btnCreaSQL.Click += this.btnCreaSQL_Click;
			//
			//btnCreatModel
			//
			this.btnCreatModel.FlatStyle = FlatStyle.Popup;
			this.btnCreatModel.Location = new System.Drawing.Point(240, 462);
			this.btnCreatModel.Name = "btnCreatModel";
			this.btnCreatModel.TabIndex = 16;
			this.btnCreatModel.Text = "生成Model";
			this.btnCreatModel.Click += this.btnCreatModel_Click;
			//
			//btnExit
			//
			this.btnExit.FlatStyle = FlatStyle.Popup;
			this.btnExit.Location = new System.Drawing.Point(504, 462);
			this.btnExit.Name = "btnExit";
			this.btnExit.TabIndex = 15;
			this.btnExit.Text = "退出";
			this.btnExit.Click += this.btnExit_Click;
			//
			//panel1
			//
			this.panel1.Controls.Add(this.splitter1);
			this.panel1.Controls.Add(this.groupBox4);
			this.panel1.Location = new System.Drawing.Point(224, 54);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(440, 392);
			this.panel1.TabIndex = 14;
			//
			//splitter1
			//
			this.splitter1.Dock = DockStyle.Bottom;
			this.splitter1.Location = new System.Drawing.Point(0, 429);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(440, 3);
			this.splitter1.TabIndex = 7;
			this.splitter1.TabStop = false;
			//
			//groupBox4
			//
			this.groupBox4.Controls.Add(this.richTextBox1);
			this.groupBox4.Dock = DockStyle.Fill;
			this.groupBox4.Location = new System.Drawing.Point(0, 0);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(440, 432);
			this.groupBox4.TabIndex = 5;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Model代码";
			//
			//richTextBox1
			//
			this.richTextBox1.Dock = DockStyle.Fill;
			this.richTextBox1.Location = new System.Drawing.Point(3, 17);
			this.richTextBox1.Name = "richTextBox1";
			this.richTextBox1.Size = new System.Drawing.Size(434, 412);
			this.richTextBox1.TabIndex = 0;
			this.richTextBox1.Text = "";
			this.richTextBox1.WordWrap = false;
			//
			//groupBox5
			//
			this.groupBox5.Controls.Add(this.treeView1);
			this.groupBox5.Location = new System.Drawing.Point(0, 6);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.Size = new System.Drawing.Size(224, 480);
			this.groupBox5.TabIndex = 13;
			this.groupBox5.TabStop = false;
			this.groupBox5.Text = "树";
			//
			//treeView1
			//
			this.treeView1.Dock = DockStyle.Fill;
			this.treeView1.ImageList = this.imageList1;
			this.treeView1.Location = new System.Drawing.Point(3, 17);
			this.treeView1.Name = "treeView1";
			this.treeView1.Size = new System.Drawing.Size(218, 460);
			this.treeView1.TabIndex = 0;
			this.treeView1.AfterSelect += this.treeView1_AfterSelect;
			//
			//label2
			//
			this.label2.Location = new System.Drawing.Point(232, 16);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(32, 16);
			this.label2.TabIndex = 3;
			this.label2.Text = "表：";
			//
			//label1
			//
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(16, 16);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(54, 17);
			this.label1.TabIndex = 2;
			this.label1.Text = "数据库：";
			//
			//comboBox2
			//
			this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox2.Location = new System.Drawing.Point(264, 16);
			this.comboBox2.Name = "comboBox2";
			this.comboBox2.Size = new System.Drawing.Size(160, 20);
			this.comboBox2.TabIndex = 1;
			this.comboBox2.SelectedIndexChanged += this.comboBox2_SelectedIndexChanged;
			//
			//comboBox1
			//
			this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new System.Drawing.Point(72, 16);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(152, 20);
			this.comboBox1.TabIndex = 0;
			this.comboBox1.SelectedIndexChanged += this.comboBox1_SelectedIndexChanged;
			//
			//groupBox1
			//
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.comboBox2);
			this.groupBox1.Controls.Add(this.comboBox1);
			this.groupBox1.Location = new System.Drawing.Point(224, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 48);
			this.groupBox1.TabIndex = 12;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "选择库和表";
			//
			//Sysbase
			//
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(664, 493);
			this.Controls.Add(this.btnCreatModel);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnCreaSQL);
			this.Name = "Sysbase";
			this.Text = "Sysbase";
			this.Load += this.Sysbase_Load;
			this.panel1.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox5.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		private void Sysbase_Load(object sender, System.EventArgs e)
		{
			// Starts on the master database, whose sysdatabases table lists the server's
			// databases.
			connect.ConnectionString = Sysbase.constr + "master";
			string strsql = "select name from sysdatabases";
			OdbcCommand sqlcom = new OdbcCommand(strsql, connect);
			try
			{
				// If this first open fails, the form reports it and closes itself, so nothing else
				// runs against a connection that never opened.
				connect.Open();
			}
			catch
			{
				MessageBox.Show(this, "连接Sysbase失败！请检查数据库是否存在或ODBC设置是否正确！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
				this.Close();
				return;
			}
			// The names fill the database combo box; the reader and connection are closed
			// afterwards because CreatTree opens the connection again itself.
			OdbcDataReader reader = sqlcom.ExecuteReader();
			while (reader.Read())
			{
				string dbname = reader.GetString(0);
				this.comboBox1.Items.Add(dbname);
			}
			reader.Close();
			connect.Close();
			try
			{
				// CreatTree opens and closes the connection once per database and ends with it
				// open; if it throws partway, the catch resets to master and reopens so the
				// generator handlers still find an open connection.
				CreatTree();
			}
			catch (Exception excp)
			{
				string m_err = excp.Message;
				//关闭出错时未关的连接和读取器，再连回master，供生成代码使用
				connect.Close();
				connect.ConnectionString = Sysbase.constr + "master";
				connect.Open();
				MessageBox.Show(this, m_err, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Builds a three-level tree of root, one node per database and one node per user table,
		/// with image indexes 0, 1 and 2 choosing each level's icon.
		/// </summary>
		private void CreatTree()
		{
			// Clearing first makes a repeat call rebuild the tree instead of appending to it.
			treeView1.Nodes.Clear();
			//连接根
			TreeNode root = new TreeNode(rootText);
			this.treeView1.Nodes.Add(root);
			root.ImageIndex = 0;
			root.SelectedImageIndex = 0;
			string strsql = "select name from sysdatabases";
			OdbcCommand sqlcom = new OdbcCommand(strsql, connect);
			// This list comes from whatever database the connection string names at this point,
			// which on load is master.
			connect.Open();
			OdbcDataReader reader = sqlcom.ExecuteReader();
			while (reader.Read())
			{
				string dbname = reader.GetString(0);
				TreeNode dbnode = new TreeNode(dbname);
				dbnode.ImageIndex = 1;
				dbnode.SelectedImageIndex = 1;
				root.Nodes.Add(dbnode);
			}
			reader.Close();
			connect.Close();
			root.ExpandAll();
			//连接字符串
			foreach (TreeNode dbnode in root.Nodes)
			{
				string dbname = dbnode.Text;
				// Each database needs its own connection string, so the connection is retargeted,
				// opened and closed per database; xtype 'U' selects user tables.
				connect.ConnectionString = Sysbase.constr + dbname;
				OdbcCommand sqlcom2 = new OdbcCommand();
				connect.Open();
				sqlcom2.Connection = connect;
				sqlcom2.CommandText = "select name from sysobjects where xtype='U' order by name";
				OdbcDataReader reader2 = sqlcom2.ExecuteReader();
				while (reader2.Read())
				{
					string tbname = reader2.GetString(0);
					TreeNode tbnode = new TreeNode(tbname);
					tbnode.ImageIndex = 2;
					tbnode.SelectedImageIndex = 2;
					dbnode.Nodes.Add(tbnode);
				}
				reader2.Close();
				connect.Close();
			}
			// The loop leaves the connection closed and pointed at the last database listed;
			// reopening it here is what later handlers depend on, and they switch database
			// themselves with use statements.
			connect.Open();
		}

		public void SqlCheckFormat()
		{
			// All text is reset to black first; then, for each keyword, Find selects every
			// whole-word match in turn so that setting SelectionColor colours just that word.
			this.richTextBox1.ForeColor = Color.Black;
			int index = 0;
			for (int m = 0; m < this.keywords.Length; m++)
			{
				index = 0;
				while ((index = this.richTextBox1.Find(this.keywords[m], index, RichTextBoxFinds.WholeWord)) >= 0)
				{
					// Resuming one character past the last hit stops Find from returning the same
					// position again; a hit at 10 resumes the search at 11.
					index = index + 1;
					this.richTextBox1.SelectionColor = Color.Blue;
				}
			}
			// Moves the caret to the end with an empty selection, so the last highlighted keyword
			// is not left selected.
			this.richTextBox1.Select((richTextBox1.Text).Length, 0);
		}


		private void treeView1_AfterSelect(System.Object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			//判断是否第三层
			int count = treeView1.SelectedNode.Nodes.Count;
			//判断是第几层
			string nodetext = treeView1.SelectedNode.ToString();
			// TreeNode.ToString returns "TreeNode: " followed by the node text, which is ten
			// characters, so "TreeNode: orders" becomes "orders".
			nodetext = nodetext.Remove(0, 10); //使用Remove去掉前10个字符

			// The root has no parent, so it must return here before Parent is read below.
			if (nodetext == rootText)
			{
				return;
			}

			// A node with children, or any node directly under the root (a database with no tables
			// has no children), is a database; it goes into comboBox1 and the table choice is
			// cleared.
			if (count != 0 || treeView1.SelectedNode.Parent.Text == rootText)
			{
				this.comboBox2.Text = "";
				this.comboBox1.Text = nodetext;
				return;
			}
			// Otherwise the node is a table, and its parent node names the database.
			this.comboBox1.Text = treeView1.SelectedNode.Parent.Text;
			this.comboBox2.Text = nodetext;
		}

        /// <summary>
        /// 生成Model代码
        /// </summary>
        /// <param name="DbName">数据库名</param>
        /// <param name="TabName">表名</param>
        /// <returns>表的Model代码</returns>
		private string CreatModel(string DbName, string TabName)
		{
			//use引用数据库
			OdbcCommand sqlcom = new OdbcCommand();
			// Switches the shared connection to the chosen database by bracket-quoting its name
			// and doubling any ], so a]b becomes [a]]b].
			sqlcom.Connection = connect;
			sqlcom.CommandText = "use [" + (DbName ?? "").Replace("]", "]]") + "]";
			sqlcom.ExecuteNonQuery();
			//提取字段信息
			sqlcom.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysobjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = ? order by a.colorder";
			// The ODBC provider binds ? markers by position, so the parameter name plays no part
			// in matching; the query returns the table's column names and type names in column
			// order.
			sqlcom.Parameters.AddWithValue("@TabName", TabName ?? "");
			OdbcDataReader reader = sqlcom.ExecuteReader();

			// Fields and properties collect in separate builders and are appended after the
			// constructor, so the class lists every field first and then every property.
			StringBuilder model = new StringBuilder();
			StringBuilder memvList = new StringBuilder();
			StringBuilder fieldList = new StringBuilder();

			model.Append("\r\n");
			model.Append("public class " + TabName + "\r\n");
			model.Append("{\r\n");
			model.Append("	public " + TabName + "()\r\n");
			model.Append("	{}\r\n");

			while (reader.Read())
			{
				string cName = reader.GetString(0);
				string cType = reader.GetString(1);
				// Maps catalog type names to C# types after trimming; names not listed, such as
				// int or decimal, pass through unchanged. For example, varchar becomes string and
				// smalldatetime becomes DateTime.
				switch (cType.Trim())
				{
					case "varchar": case "char": case "nvarchar": case "nchar": case "text": case "ntext": cType = "string"; break;
					case "datetime": case "smalldatetime": cType = "DateTime"; break;
					case "smallint": cType = "int"; break;
					case "bit": cType = "bool"; break;
					case "numeric": cType = "decimal"; break;
					case "float": cType = "double"; break;
					case "bigint": cType = "long"; break;
					case "tinyint": cType = "int"; break;
					case "money": case "smallmoney": cType = "decimal"; break;
					case "real": cType = "float"; break;
					case "uniqueidentifier": cType = "Guid"; break;
					case "image": case "binary": case "varbinary": case "timestamp": cType = "byte[]"; break;
				}
                
				// Backing fields are an underscore plus the lowercased column name, so a column
				// UserName yields field _username behind property UserName.
				memvList.Append("	private " + cType + " _" + cName.ToLower() + ";\r\n");
				fieldList.Append("	public " + cType + " " + cName + "\r\n");
				fieldList.Append("	{\r\n");
				fieldList.Append("		set{ _" + cName.ToLower() + "=value;}\r\n");
				fieldList.Append("		get{return _" + cName.ToLower() + ";}\r\n");
				fieldList.Append("	}\r\n");
			}
			// Closing the reader frees the connection for the next command issued on it.
			reader.Close();
			model.Append(memvList.ToString());
			model.Append(fieldList.ToString());
			model.Append("}");
			model.Append("\r\n");
			return model.ToString();
		}

        /// <summary>
        /// 生成表的GetMaxId方法代码
        /// </summary>
        /// <param name="TabName">表名</param>
        /// <returns>GetMaxId方法代码</returns>
		private string CreatGetMaxIDSQL(string TabName)
		{
			// The table name is pasted into the generated method's SQL text; the generated code
			// returns 1 when the lookup gives null and otherwise parses the max(ID)+1 result.
			StringBuilder GetMaxID = new StringBuilder();
			GetMaxID.Append("\r\n");
			GetMaxID.Append("public int GetMaxId()\r\n");
			GetMaxID.Append("{\r\n");
			GetMaxID.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            GetMaxID.Append("	string strsql=\"select max(ID)+1 from " + TabName + "\";\r\n");
			GetMaxID.Append("	object obj=DbManagerSQL.GetSingle(strsql);\r\n");
			GetMaxID.Append("	if(obj==null)\r\n");
			GetMaxID.Append("	{\r\n");
			GetMaxID.Append("		return 1;\r\n");
			GetMaxID.Append("	}\r\n");
			GetMaxID.Append("	else\r\n");
			GetMaxID.Append("	{\r\n");
			GetMaxID.Append("		return int.Parse(obj.ToString());\r\n");
			GetMaxID.Append("	}\r\n");
			GetMaxID.Append("}");
			return GetMaxID.ToString();
		}

        /// <summary>
        /// 生成判断ID存在方法代码
        /// </summary>
        /// <param name="TabName">表名</param>
        /// <returns>判断ID存在方法代码</returns>
		private string CreatIsHasSQL(string TabName)
		{
			// The generated IsHas counts rows with the given ID, treats a null or DBNull result as
			// 0, and returns true for any nonzero count.
			StringBuilder IsHas = new StringBuilder();
            IsHas.Append("\r\n");
			IsHas.Append("public bool IsHas(int ID)\r\n");
			IsHas.Append("{\r\n");
			IsHas.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            IsHas.Append("	string strsql=\"select count(1) from " + TabName + " where ID=\"+ID+\"\";\r\n");
			IsHas.Append("	object obj=DbManagerSQL.GetSingle(strsql);\r\n");
			IsHas.Append("	int cmdresult;\r\n");
			IsHas.Append("	if((Object.Equals(obj,null))||(Object.Equals(obj,System.DBNull.Value)))\r\n");
			IsHas.Append("	{\r\n");
			IsHas.Append("		cmdresult=0;\r\n");
			IsHas.Append("	}\r\n");
			IsHas.Append("	else\r\n");
			IsHas.Append("	{\r\n");
			IsHas.Append("		cmdresult=int.Parse(obj.ToString());\r\n");
			IsHas.Append("	}\r\n");
			IsHas.Append("	if(cmdresult==0)\r\n");
			IsHas.Append("	{\r\n");
			IsHas.Append("		return false;\r\n");
			IsHas.Append("	}\r\n");
			IsHas.Append("	else\r\n");
			IsHas.Append("	{\r\n");
			IsHas.Append("		return true;\r\n");
			IsHas.Append("	}\r\n");
			IsHas.Append("}");
			return IsHas.ToString();
		}

        /// <summary>
        /// 生成Add方法代码
        /// </summary>
        /// <param name="DbName">数据库名</param>
        /// <param name="TabName">表名</param>
        /// <returns>Add方法代码</returns>
		private string CreatAddSQL(string DbName, string TabName)
		{
			//use
			OdbcCommand sqlcom = new OdbcCommand();
			// Same database switch and column query as CreatModel; only the column names are used
			// here.
			sqlcom.Connection = connect;
			sqlcom.CommandText = "use [" + (DbName ?? "").Replace("]", "]]") + "]";
			sqlcom.ExecuteNonQuery();
			//vars
            sqlcom.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = ? order by a.colorder";
			sqlcom.Parameters.AddWithValue("@TabName", TabName ?? "");
			OdbcDataReader reader = sqlcom.ExecuteReader();
			// The four builders hold the insert's opening text, the column list, one @name line
			// per value and one SqlParameter line per column.
			StringBuilder strAdd = new StringBuilder();
			StringBuilder strField = new StringBuilder();
			StringBuilder strTemp = new StringBuilder();
			StringBuilder strParam = new StringBuilder();
			strAdd.Append("\r\n");
			strAdd.Append("public int Add(ModelClass model)\r\n");
			strAdd.Append("{\r\n");
			strAdd.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            strAdd.Append("	strSql.Append(\"insert into " + TabName + "(\");\r\n");
			strField.Append("	strSql.Append(\"");
			while (reader.Read())
			{
				string cName = reader.GetString(0);
				// Columns ID and Name give the column list ID,Name, value lines for @ID and @Name,
				// and parameters bound to model.ID and model.Name.
				strField.Append(cName + ",");
				strTemp.Append("	strSql.Append(\"@" + cName + ",\");\r\n");
				strParam.Append("		new SqlParameter(\"@" + cName + "\", model." + cName + "),\r\n");
			}
			reader.Close();
			// Drops the comma after the last column name.
			strField.Remove(strField.Length - 1, 1);
			if (strTemp.Length > 0)//表没有列时不去逗号
			{
				// Each value line ends with a comma and five more characters (quote, bracket,
				// semicolon, CR, LF), so Length-6 is its comma; each parameter line ends with a
				// comma, CR and LF, so Length-3 is its comma.
				strTemp.Remove(strTemp.Length - 6, 1);
				strParam.Remove(strParam.Length - 3, 1);
			}
			strField.Append("\");\r\n");
			strAdd.Append(strField.ToString());
			strAdd.Append("	strSql.Append(\")\");\r\n");
            strAdd.Append("	strSql.Append(\" values (\");\r\n");
			strAdd.Append(strTemp.ToString());
			strAdd.Append("	strSql.Append(\")\");\r\n");
			strAdd.Append("	SqlParameter[] parameters = {\r\n" + strParam.ToString() + "	};\r\n");
			strAdd.Append("	DbManagerSQL.ExecuteSql(strSql.ToString(),parameters);\r\n");
			// The generated Add returns the ID already held by the model, not one produced by the
			// insert.
			strAdd.Append("	return model.ID;\r\n");
			strAdd.Append("}");
			return strAdd.ToString();
		}

        /// <summary>
        /// 生成Update方法代码
        /// </summary>
        /// <param name="DbName">数据库名</param>
        /// <param name="TabName">表名</param>
        /// <returns>Update方法代码</returns>
		private string CreatUpdateSQL(string DbName, string TabName)
		{
			//use
			OdbcCommand sqlcom = new OdbcCommand();
			sqlcom.Connection = connect;
			sqlcom.CommandText = "use [" + (DbName ?? "").Replace("]", "]]") + "]";
			sqlcom.ExecuteNonQuery();
			//vars
			sqlcom.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = ? order by a.colorder";
			sqlcom.Parameters.AddWithValue("@TabName", TabName ?? "");
			OdbcDataReader reader = sqlcom.ExecuteReader();
			StringBuilder strUpdate = new StringBuilder();
			StringBuilder strParam = new StringBuilder();
			strUpdate.Append("\r\n");
			strUpdate.Append("public void Update(ModelClass model)\r\n");
			strUpdate.Append("{\r\n");
			strUpdate.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            strUpdate.Append("	strSql.Append(\"update " + TabName + " set \");\r\n");
			while (reader.Read())
			{
				string cName = reader.GetString(0);
				// Each column becomes a name=@name fragment followed by a comma.
				strUpdate.Append("	strSql.Append(\"" + cName + "=@" + cName + ",\");\r\n");
				strParam.Append("		new SqlParameter(\"@" + cName + "\", model." + cName + "),\r\n");
			}
			reader.Close();
			// Removes the last fragment's comma, six characters from the end for the same reason
			// as in CreatAddSQL.
			strUpdate.Remove(strUpdate.Length - 6, 1);
			if (strParam.Length > 0)
				strParam.Remove(strParam.Length - 3, 1);
			// The generated where clause joins model.ID into the SQL text directly, while the set
			// values go through parameters.
			strUpdate.Append("	strSql.Append(\" where ID=\"+model.ID+\"\");\r\n");
			strUpdate.Append("	SqlParameter[] parameters = {\r\n" + strParam.ToString() + "	};\r\n");
			strUpdate.Append("	DbManagerSQL.ExecuteSql(strSql.ToString(),parameters);\r\n");
			strUpdate.Append("}");
			return strUpdate.ToString();
		}

        /// <summary>
        /// 生成Delete方法代码
        /// </summary>
        /// <param name="TabName">表名</param>
        /// <returns>Delete方法代码</returns>
		private string CreatDeleteSQL(string TabName)
		{
			// The generated Delete takes no parameters and builds its where clause by appending
			// the ID to the text.
			StringBuilder strDelete = new StringBuilder();
            strDelete.Append("\r\n");
			strDelete.Append("public void Delete(int ID)\r\n");
			strDelete.Append("{\r\n");
			strDelete.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            strDelete.Append("	strSql.Append(\"delete " + TabName + " \");\r\n");
			strDelete.Append("	strSql.Append(\" where ID=\"+ID);\r\n");
			strDelete.Append("	DbManagerSQL.ExecuteSql(strSql.ToString());\r\n");
			strDelete.Append("}");
			return strDelete.ToString();
		}

        /// <summary>
        /// 生成GetModel方法代码
        /// </summary>
        /// <param name="DbName">数据库名</param>
        /// <param name="TabName">表名</param>
        /// <returns>GetModel方法代码</returns>
		private string CreatGetModelSQL(string DbName, string TabName)
		{
			//use
			OdbcCommand sqlcom = new OdbcCommand();
			sqlcom.Connection = connect;
			sqlcom.CommandText = "use [" + (DbName ?? "").Replace("]", "]]") + "]";
			sqlcom.ExecuteNonQuery();
			//vars
			sqlcom.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = ? order by a.colorder";
			sqlcom.Parameters.AddWithValue("@TabName", TabName ?? "");
			OdbcDataReader reader = sqlcom.ExecuteReader();
			StringBuilder strGetModel = new StringBuilder();
			strGetModel.Append("\r\n");
			strGetModel.Append("public ModelClass GetModel(int ID)\r\n");
			strGetModel.Append("{\r\n");
			strGetModel.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            strGetModel.Append("	strSql.Append(\"select * from " + TabName + " \");\r\n");
			strGetModel.Append("	strSql.Append(\" where ID=\"+ID);\r\n");
			strGetModel.Append("	ModelClass model=new ModelClass();\r\n");
			strGetModel.Append("	DataSet ds=DbManagerSQL.Query(strSql.ToString());\r\n");
			strGetModel.Append("	model.ID=ID;\r\n");
			strGetModel.Append("	if(ds.Tables[0].Rows.Count>0)\r\n");
			strGetModel.Append("	{\r\n");
			// Only numeric, date and character types produce an assignment; any other type name,
			// such as bit or image, leaves that property at its default. Unlike CreatModel, this
			// switch matches the type name without trimming it.
			while (reader.Read())
			{
				string cName = reader.GetString(0);
				string cType = reader.GetString(1);
				switch (cType)
				{
					case "int":
					case "float":
					case "numeric":
					case "decimal":
					case "datetime":
					case "smalldatetime":
						// Non-string values are parsed only when the cell's text is not empty, so
						// a NULL column leaves the property unset.
						strGetModel.Append("		if(ds.Tables[0].Rows[0][\"" + cName + "\"].ToString()!=\"\")\r\n");
						strGetModel.Append("		{\r\n");
						// Chooses the type whose Parse is emitted: float becomes double, numeric
						// becomes decimal, both datetime types become DateTime, and int and
						// decimal stay as they are, so smalldatetime emits DateTime.Parse.
						string csType = cType == "float" ? "double" : cType == "numeric" ? "decimal" : cType.EndsWith("datetime") ? "DateTime" : cType;
						strGetModel.Append("			model." + cName + "=" + csType + ".Parse(ds.Tables[0].Rows[0][\"" + cName + "\"].ToString());\r\n");
						strGetModel.Append("		}\r\n");
						break;
					case "varchar":
					case "char":
					case "nvarchar":
					case "nchar":
					case "text":
					case "ntext":
						strGetModel.Append("		model." + cName + "=ds.Tables[0].Rows[0][\"" + cName + "\"].ToString();\r\n");
						break;
				}
			}
			reader.Close();
			strGetModel.Append("		return model;\r\n");
			strGetModel.Append("	}\r\n");
			strGetModel.Append("	else\r\n");
			strGetModel.Append("	{\r\n");
			strGetModel.Append("		return null;\r\n");
			strGetModel.Append("	}\r\n");
			strGetModel.Append("}");
			return strGetModel.ToString();
		}

        /// <summary>
        /// 生成GetList方法代码
        /// </summary>
        /// <param name="TabName">表名</param>
        /// <returns>GetList方法代码</returns>
		private string CreatGetListSQL(string TabName)
		{
			StringBuilder strGetList = new StringBuilder();
			strGetList.Append("\r\n");
			strGetList.Append("public DataSet GetList(string strWhere)\r\n");
			strGetList.Append("{\r\n");
			strGetList.Append("	StringBuilder strSql=new StringBuilder();\r\n");
            strGetList.Append("	strSql.Append(\"select * from " + TabName + " \");\r\n");
			// The generated GetList appends the caller's strWhere as-is after " where " when it is
			// not blank, then orders by ID.
			strGetList.Append("	if(strWhere.Trim()!=\"\")\r\n");
			strGetList.Append("	{\r\n");
			strGetList.Append("		strSql.Append(\" where \"+strWhere);\r\n");
			strGetList.Append("	}\r\n");
			strGetList.Append("	strSql.Append(\" order by ID \");\r\n");
			strGetList.Append("	return DbManagerSQL.Query(strSql.ToString());\r\n");
			strGetList.Append("}");
			return strGetList.ToString();
		}

		private void btnCreatModel_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			this.groupBox4.Text = "Model代码";
			String dbName = this.comboBox1.Text;
			String tabName = this.comboBox2.Text;
			// Only the database choice is required; the table name goes to CreatModel as selected.
			if (dbName == "")
			{
				MessageBox.Show(this, "请选择数据库！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			richTextBox1.Text = CreatModel(dbName, tabName);
			SqlCheckFormat();
		}

		private void btnExit_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			// Once the connection is closed here, Dispose finds it closed and skips its own Close.
			connect.Close();
			this.Close();
		}

		private void btnCreaSQL_Click(System.Object eventSender, System.EventArgs eventArgs)
		{
			groupBox4.Text = "数据访问层代码";
			String strDBName = comboBox1.Text;
			String strTabName = comboBox2.Text;
			if (strDBName == "")
			{
				MessageBox.Show(this, "请选择数据库！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			// The generators run one after another on the shared connection; each one that reads
			// columns closes its reader before returning, which lets the next one issue its own
			// commands.
			StringBuilder strSQL = new StringBuilder();
			strSQL.Append(CreatGetMaxIDSQL(strTabName) + "\r\n");
			strSQL.Append(CreatIsHasSQL(strTabName) + "\r\n");
			strSQL.Append(CreatAddSQL(strDBName, strTabName) + "\r\n");
			strSQL.Append(CreatUpdateSQL(strDBName, strTabName) + "\r\n");
			strSQL.Append(CreatDeleteSQL(strTabName) + "\r\n");
			strSQL.Append(CreatGetModelSQL(strDBName, strTabName) + "\r\n");
			strSQL.Append(CreatGetListSQL(strTabName) + "\r\n");
			this.richTextBox1.Text = strSQL.ToString();
			SqlCheckFormat();
		}

		private void comboBox2_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			// Choosing a table regenerates the Model code at once by reusing the button handler.
			btnCreatModel_Click(sender, e);
		}

		private void comboBox1_SelectedIndexChanged(System.Object sender, System.EventArgs e)
		{
			// Switches the open shared connection to the chosen database and refills the table
			// list from its user tables; this relies on the connection the load step left open.
			OdbcCommand sqlcom = new OdbcCommand("use [" + comboBox1.Text.Replace("]", "]]") + "]", connect);
			sqlcom.ExecuteNonQuery();
			sqlcom.CommandText = "select name from sysobjects where xtype='U' order by name";
			OdbcDataReader reader = sqlcom.ExecuteReader();
			comboBox2.Items.Clear();
			while (reader.Read())
			{
				comboBox2.Items.Add(reader.GetString(0));
			}
			reader.Close();
		}
	}
}
