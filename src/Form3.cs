/*
 * A Windows Forms tool that connects to a SQL Server instance and turns a chosen table's column
 * list into C# source text shown in a rich text box. On load it runs a login dialog, builds a
 * connection string against master, fills a server/database/table tree on its own connection, then
 * opens the shared static connection and fills the database combo box. Every later query runs on
 * that shared connection: each one first issues "use [db]", then reads column names and types from
 * the system catalog tables. Tree clicks and combo selections feed the database and table names
 * into the two generator buttons. Each output is then keyword-coloured.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using WiB.Pinkie.Controls;
namespace DbToCode
{
	public class Form3 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.ComboBox comboBox2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.TreeView treeView1;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.RichTextBox richTextBox1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel2;
		private ButtonXP btnExit;
		private ButtonXP btnCreaSQL;
		private ButtonXP btnCreatModel;

        /// <summary>
        /// Opened once in Form3_Load and left open so the selection handlers and generators can
        /// reuse it; btnExit_Click closes it. Its current database is whatever the last "use"
        /// statement chose.
        /// </summary>
        public static SqlConnection connect = new SqlConnection();//全局变量,方便各方法的使用
        /// <summary>
        /// Connection string built in Form3_Load from the login dialog; always targets master, and
        /// CreatTree opens its own connection with it.
        /// </summary>
        public static string constr;
        /// <summary>
        /// Server name typed at login; also the text of the tree's root node, which
        /// treeView1_AfterSelect compares against to recognise that node.
        /// </summary>
        public static string ServerAddress;

        //C#keywords列表
        string[] keywords = {"public", "class", "private", "int", "string", "decimal", "set", "get", "value", "return", "null", "new", "void", "this", "if", "else", "object", "bool"};
       
        public Form3()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form3));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnExit = new WiB.Pinkie.Controls.ButtonXP();
            this.btnCreaSQL = new WiB.Pinkie.Controls.ButtonXP();
            this.btnCreatModel = new WiB.Pinkie.Controls.ButtonXP();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.groupBox1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBox2);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(440, 48);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "选择库和表";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(232, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(29, 17);
            this.label2.TabIndex = 3;
            this.label2.Text = "表：";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(16, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(54, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "数据库：";
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.Location = new System.Drawing.Point(264, 16);
            this.comboBox2.Name = "comboBox2";
            this.comboBox2.Size = new System.Drawing.Size(160, 20);
            this.comboBox2.TabIndex = 1;
            this.comboBox2.SelectedValueChanged += new System.EventHandler(this.comboBox2_SelectedValueChanged);
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new System.Drawing.Point(72, 16);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(152, 20);
            this.comboBox1.TabIndex = 0;
            this.comboBox1.SelectedValueChanged += new System.EventHandler(this.comboBox1_SelectedValueChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.treeView1);
            this.groupBox5.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox5.Location = new System.Drawing.Point(0, 0);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(224, 501);
            this.groupBox5.TabIndex = 6;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "树";
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(3, 17);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(218, 481);
            this.treeView1.TabIndex = 0;
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // imageList1
            // 
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // groupBox4
            // 
            this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox4.Controls.Add(this.richTextBox1);
            this.groupBox4.Location = new System.Drawing.Point(8, 64);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(440, 376);
            this.groupBox4.TabIndex = 5;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Model代码";
            // 
            // richTextBox1
            // 
            this.richTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.richTextBox1.Location = new System.Drawing.Point(3, 17);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(434, 356);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.Text = "";
            this.richTextBox1.WordWrap = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.groupBox4);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(224, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(456, 501);
            this.panel1.TabIndex = 8;
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.panel2.Controls.Add(this.btnExit);
            this.panel2.Controls.Add(this.btnCreaSQL);
            this.panel2.Controls.Add(this.btnCreatModel);
            this.panel2.Location = new System.Drawing.Point(8, 448);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(440, 48);
            this.panel2.TabIndex = 6;
            // 
            // btnExit
            // 
            this.btnExit._Image = null;
            this.btnExit.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
            this.btnExit.DefaultScheme = false;
            this.btnExit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnExit.Image = null;
            this.btnExit.Location = new System.Drawing.Point(288, 13);
            this.btnExit.Name = "btnExit";
            this.btnExit.Scheme = WiB.Pinkie.Controls.ButtonXP.Schemes.Blue;
            this.btnExit.Size = new System.Drawing.Size(80, 24);
            this.btnExit.TabIndex = 18;
            this.btnExit.Text = "退  出";
            this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
            // 
            // btnCreaSQL
            // 
            this.btnCreaSQL._Image = null;
            this.btnCreaSQL.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
            this.btnCreaSQL.DefaultScheme = false;
            this.btnCreaSQL.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCreaSQL.Image = null;
            this.btnCreaSQL.Location = new System.Drawing.Point(176, 13);
            this.btnCreaSQL.Name = "btnCreaSQL";
            this.btnCreaSQL.Scheme = WiB.Pinkie.Controls.ButtonXP.Schemes.Blue;
            this.btnCreaSQL.Size = new System.Drawing.Size(80, 24);
            this.btnCreaSQL.TabIndex = 17;
            this.btnCreaSQL.Text = "生成DALSQL";
            this.btnCreaSQL.Click += new System.EventHandler(this.btnCreaSQL_Click);
            // 
            // btnCreatModel
            // 
            this.btnCreatModel._Image = null;
            this.btnCreatModel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(212)), ((System.Byte)(208)), ((System.Byte)(200)));
            this.btnCreatModel.DefaultScheme = false;
            this.btnCreatModel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnCreatModel.Image = null;
            this.btnCreatModel.Location = new System.Drawing.Point(72, 13);
            this.btnCreatModel.Name = "btnCreatModel";
            this.btnCreatModel.Scheme = WiB.Pinkie.Controls.ButtonXP.Schemes.Blue;
            this.btnCreatModel.Size = new System.Drawing.Size(80, 24);
            this.btnCreatModel.TabIndex = 16;
            this.btnCreatModel.Text = "生成Model";
            this.btnCreatModel.Click += new System.EventHandler(this.btnCreatModel_Click);
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(224, 0);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 501);
            this.splitter1.TabIndex = 16;
            this.splitter1.TabStop = false;
            // 
            // Form3
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(680, 501);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.groupBox5);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form3";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "代码自动生成器";
            this.Load += new System.EventHandler(this.Form3_Load);
            this.DoubleClick += new System.EventHandler(this.Form3_DoubleClick);
            this.groupBox1.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		//登录
		private void Form3_Load(object sender, System.EventArgs e)
		{
			// The modal login dialog must return OK before anything connects; any other result
			// ends the application below.
			LoginForm loginform =new LoginForm();
			DialogResult dr=loginform.ShowDialog(this);
			
			if(dr==DialogResult.OK)
			{
                ServerAddress = loginform.txtServer.Text;
                // With Windows authentication the string carries no user or password; otherwise
                // user id is always sent and the password key is added only when the box is
                // non-empty.
                if (loginform.radioButton1.Checked == true)//Windows身份验证
                {
                    constr = "Integrated Security=SSPI;"
                           + "Data Source=" + ServerAddress + ";"
                           + "Initial Catalog=master";
                }
                else//Microsoft SQL Server身份验证
                {
                    string user = loginform.txtUser.Text;
                    string pass = loginform.txtPass.Text;
                    if (pass == "")
                    {
                        constr = "user id=" + user + ";initial catalog=master;data source=" + ServerAddress + ";Connect Timeout=30";
                    }
                    else
                    {
                        constr = "user id=" + user + ";password=" + pass + ";initial catalog=master;data source=" + ServerAddress + ";Connect Timeout=30";                        
                    }
                }

                // A failure while building the tree is reported but does not stop the load, so the
                // combo box below is still filled.
                try
                {
                    this.CreatTree();
                }
                catch (Exception excp)//某个库打不开时，提示后继续
                {
                    MessageBox.Show(this, excp.Message, "提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                //衍动SQLConnection连接
                connect.ConnectionString = constr;

                //查询出所有的数据库，添加到ComboBox的Items中。
                string sql = "select name from sysdatabases";
                // This reader holds the shared connection until it is closed below; SqlClient
                // allows one open reader per connection unless multiple active result sets are
                // enabled, so the Close must precede any later command on it.
                SqlCommand sqlcommand = new SqlCommand(sql, Form3.connect);
                Form3.connect.Open();
                SqlDataReader sqldatareader = sqlcommand.ExecuteReader();
                while (sqldatareader.Read())
                {
                    string dbname = sqldatareader.GetString(0);
                    comboBox1.Items.Add(dbname); //当获取该数据库名称的列表，添加到ComboBox1
                }
                sqldatareader.Close();
			}
			else
			{
				// Cancelling login ends the application instead of showing an empty form.
				Application.Exit();//退出
			}
		}
        /// <summary>
        /// 创建树
        /// </summary>
        private void CreatTree()
        {
            // Builds a three-level tree: root = server (image 0), children = databases (image 1),
            // grandchildren = user tables (image 2), using a private connection opened and closed
            // here.
            this.treeView1.Nodes.Clear();

            //添加"服务器"父节点
            TreeNode servernode = new TreeNode(ServerAddress);
            this.treeView1.Nodes.Add(servernode);
            servernode.ImageIndex = 0;
            servernode.SelectedImageIndex = 0;

            //衍动SQLConnection连接
            SqlConnection sqlConn = new SqlConnection(constr);

            //先查询出有哪些数据库，当做子节点 ，查询“系统数据库”表
            string sql = "select name from sysdatabases";
            SqlCommand sqlcommand = new SqlCommand(sql, sqlConn);
            // All database names are read into nodes first, and the reader is closed before the
            // per-database loop, because that loop issues new commands on the same connection.
            sqlConn.Open();    //打开数据库连接
            SqlDataReader sqldatareader = sqlcommand.ExecuteReader();
            while (sqldatareader.Read())
            {
                string dbname = sqldatareader.GetString(0);
                TreeNode dbnode = new TreeNode(dbname);//创建数据库树节点
                dbnode.ImageIndex = 1;
                dbnode.SelectedImageIndex = 1;//选中前后图片一样

                servernode.Nodes.Add(dbnode);
            }
            sqldatareader.Close();//关闭该SQLDataReader对象

            // Expanding the root shows the database level; table nodes added afterwards stay
            // collapsed under each database.
            servernode.ExpandAll();
            //再查询出每个数据库里有哪些表，当做子节点（遍历）    
            foreach (TreeNode dbnode in servernode.Nodes)
            {
                string dbname = dbnode.Text;

                //查询出该数据库的表（此处需使用SqlCommand对象的use 数据库名）
                SqlCommand cmd = new SqlCommand();
                cmd.Connection = sqlConn;
                // Doubling each closing bracket keeps the name a single delimited identifier, e.g.
                // a database named a]b becomes "use [a]]b]".
                cmd.CommandText = "use [" + dbname.Replace("]", "]]") + "]";
                cmd.ExecuteNonQuery();

                // Runs after the "use" above, so sysObjects here belongs to that database; xtype
                // 'U' limits the rows to user tables.
                cmd.CommandText = "select [name] from sysObjects where xtype='U' order by [name]";//自动按首字母排序
                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    string tablename = reader.GetString(0);
                    TreeNode tablenode = new TreeNode(tablename);
                    tablenode.ImageIndex = 2;
                    tablenode.SelectedImageIndex = 2;
                    dbnode.Nodes.Add(tablenode);
                }
                // Closed before the next iteration reuses the connection for another "use".
                reader.Close();
            }
            sqlConn.Close();
        }
		//数据库选择改变
		private void comboBox1_SelectedValueChanged(object sender, System.EventArgs e)
		{
            //确定数据库和表
            SqlCommand cmd = new SqlCommand();
            // Runs on the shared connection, so the "use" below also changes the database that
            // later generator calls start from, though each of them issues its own "use" anyway.
            cmd.Connection = Form3.connect;

            string dbname=comboBox1.Text;
            cmd.CommandText = "use [" + dbname.Replace("]", "]]") + "]";
            cmd.ExecuteNonQuery();

            //查询出该数据库的表
            cmd.CommandText = "select [name] from sysObjects where xtype='U' order by [name]";//自动按首字母排序
            SqlDataReader dr = cmd.ExecuteReader();
            // The table list is cleared only after the query succeeds, so a failing "use" leaves
            // the old table list in place.
            comboBox2.Items.Clear();
            while (dr.Read())
            {
                string tablename = dr.GetString(0);
                comboBox2.Items.Add(tablename);
            }
            // The shared connection must be free of open readers before any later command on it.
            dr.Close();
		}
		//表选择改变
		private void comboBox2_SelectedValueChanged(object sender, System.EventArgs e)
		{
            // Selecting a table immediately regenerates the model class, the same output as
            // btnCreatModel_Click but without its empty-database check.
            groupBox4.Text = "Model代码";                                             //Group标题
            string dbname = comboBox1.Text;                                           //ComboBox1选择的内容
            string tablename = comboBox2.Text;                                        //ComboBox2选择的内容
            richTextBox1.Text = this.CreatModel(dbname, tablename);                   //RichTextBox显示内容
            SqlCheckFormat();   
		}

        /// <summary>
        /// 为其中的属性（关键字）着色
        /// </summary>
        public void SqlCheckFormat()
        {
            // Colours every whole-word occurrence of each entry in keywords blue on a black base.
            // Find selects the match it returns, and SelectionColor then applies to that
            // selection.
            richTextBox1.ForeColor = Color.Black;
            for (int i = 0; i < keywords.Length; i++)
            {
                int index = 0;
                // Find returns -1 once no match remains at or after index, ending the loop for
                // that keyword.
                while ((index = richTextBox1.Find(keywords[i], index, RichTextBoxFinds.WholeWord)) >= 0)
                {
                    // Moves the start one past the match so the next Find continues after it; e.g.
                    // "public" found at 0 sets index to 1 and the next search begins at 1.
                    index++;
                    this.richTextBox1.SelectionColor = Color.Blue;
                }
            }

            //解决闪烁情况；.   
            richTextBox1.Select(this.richTextBox1.Text.Length, 0);                                    //光标定位到文本最后
        }
		//treeview单击一节点，在combobox也会有相应数据显示
		private void treeView1_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			//节点的子节点数
			int count=this.treeView1.SelectedNode.Nodes.Count;
			//选择的节点的文本
			string nodetext=this.treeView1.SelectedNode.ToString();
			//截取节点的实际文本值,去掉前10位"TreeNode: "。
			nodetext=nodetext.Remove(0,10);
			//当选择的是服务器时则显示初始状态
			if(nodetext==ServerAddress) return;
			//当选择的节点的父节点是服务器名时表示是数据库中。或为true则表示选择的是表中：
			if(count!=0||this.treeView1.SelectedNode.Parent.Text==ServerAddress)
			{
				// Clearing the table box before switching databases drops a table name that would
				// belong to the previous database.
				this.comboBox2.Text="";
				this.comboBox1.Text=nodetext;
				return;
			}
			//选的是表
			else 
			{
				// Only table nodes reach here; their parent's text is the database name.
				this.comboBox1.Text=this.treeView1.SelectedNode.Parent.Text;
				this.comboBox2.Text=nodetext;
			}
		}
		//生成Model
        private string CreatModel(string DbName, string TabName)
        {
            // Builds the text of a C# class named after the table, with one private field and one
            // get/set property per column, in column order.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = connect;
            cmd.CommandText = "use [" + DbName.Replace("]", "]]") + "]";
            cmd.ExecuteNonQuery();
            // Joins columns to their type names and owning table, restricted to user tables named
            // @TabName; the parameter carries the table name, while the database is chosen by the
            // "use" above.
            cmd.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = @TabName order by a.colorder";
            cmd.Parameters.AddWithValue("@TabName", TabName);
            SqlDataReader dr = cmd.ExecuteReader();
            StringBuilder sb = new StringBuilder();
            StringBuilder fieldSb = new StringBuilder();//私有变量
            StringBuilder sb_s_g = new StringBuilder();//get,set方法

            // Fields are gathered in fieldSb and properties in sb_s_g so that all fields come
            // before all properties in the output.
            sb.Append("\r\n");
            sb.Append("public class " + TabName + "\r\n");
            sb.Append("{\r\n");//类开始
            sb.Append("\tpublic " + TabName + "()\r\n");
            sb.Append("\t{}\r\n");
            while (dr.Read())
            {
                string columnName = dr.GetString(0);
                string _dataType = dr.GetString(1);//"_"+columnName，为私有变量
                // Maps SQL type names to C# type names; any type not listed, such as int or
                // decimal, is written unchanged under its SQL name.
                switch (_dataType.Trim())
                {
                    case "varchar": _dataType = "string"; break;
                    case "char": _dataType = "string"; break;
                    case "nvarchar": case "nchar": case "text": case "ntext": _dataType = "string"; break;
                    case "datetime": _dataType = "DateTime"; break;
                    case "smalldatetime": _dataType = "DateTime"; break;
                    case "smallint": _dataType = "int"; break;
                    case "bit": _dataType = "bool"; break;
                    case "numeric": _dataType = "decimal"; break;
                    case "float": _dataType = "double"; break;
                    case "bigint": _dataType = "long"; break;
                    case "tinyint": _dataType = "int"; break;
                    case "money": case "smallmoney": _dataType = "decimal"; break;
                    case "real": _dataType = "float"; break;
                    case "uniqueidentifier": _dataType = "Guid"; break;
                    case "image": case "binary": case "varbinary": case "timestamp": _dataType = "byte[]"; break;
                    default: break;
                }
                // The field name is an underscore plus the lower-cased column, e.g. column
                // UserName of type nvarchar gives "private string _username;" and a property
                // "public string UserName" whose set and get use _username.
                fieldSb.Append("\tprivate " + _dataType + " _" + columnName.ToLower() + ";\r\n");
                sb_s_g.Append("\tpublic " + _dataType + " " + columnName + "\r\n");
                sb_s_g.Append("\t{\r\n");
                sb_s_g.Append("\t\tset{ _" + columnName.ToLower() + "=value;}\r\n");
                sb_s_g.Append("\t\tget{return _" + columnName.ToLower() + ";}\r\n");
                sb_s_g.Append("\t}\r\n");
            }
            // Closed before returning so the shared connection can run the next command.
            dr.Close();
            sb.Append(fieldSb.ToString());
            sb.Append(sb_s_g.ToString());
            sb.Append("}");//类结束
            sb.Append("\r\n");
            return sb.ToString();
        }

        /// <summary>
        /// 生成GetMaxId方法
        /// </summary>
        /// <returns></returns>
        private string CreatGetMaxIDSQL(string TabName)
        {
            // Emits a GetMaxId method whose query adds one to the table's maximum ID and which
            // returns 1 when GetSingle yields null.
            StringBuilder SBmaxid = new StringBuilder();
            SBmaxid.Append("\r\n");
            SBmaxid.Append("public int GetMaxId()\r\n");
            SBmaxid.Append("{\r\n");
            SBmaxid.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            // The table name is written straight into the generated SQL literal; the generated DAL
            // methods all assume a column named ID.
            SBmaxid.Append("\tstring strsql=\"select max(ID)+1 from " + TabName + "\";\r\n");
            SBmaxid.Append("\tobject obj=DbManagerSQL.GetSingle(strsql);\r\n");
            SBmaxid.Append("\tif(obj==null)\r\n");
            SBmaxid.Append("\t{\r\n");
            SBmaxid.Append("\t\treturn 1;\r\n");
            SBmaxid.Append("\t}\r\n");
            SBmaxid.Append("\telse\r\n");
            SBmaxid.Append("\t{\r\n");
            SBmaxid.Append("\t\treturn int.Parse(obj.ToString());\r\n");
            SBmaxid.Append("\t}\r\n");
            SBmaxid.Append("}");
            return SBmaxid.ToString();
        }

        /// <summary>
        /// 生成IsHas方法
        /// </summary>
        /// <returns></returns>
        private string CreatIsHasSQL(string TabName)
        {
            // Emits an IsHas method that counts rows with the given ID and returns true for any
            // non-zero count, treating null or DBNull as zero.
            StringBuilder SBisha = new StringBuilder();
            SBisha.Append("\r\n");
            SBisha.Append("public bool IsHas(int ID)\r\n");
            SBisha.Append("{\r\n");
            SBisha.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            SBisha.Append("\tstring strsql=\"select count(1) from " + TabName + " where ID=\"+ID+\"\";\r\n");
            SBisha.Append("\tobject obj=DbManagerSQL.GetSingle(strsql);\r\n");
            SBisha.Append("\tint cmdresult;\r\n");
            SBisha.Append("\tif((Object.Equals(obj,null))||(Object.Equals(obj,System.DBNull.Value)))\r\n");
            SBisha.Append("\t{\r\n");
            SBisha.Append("\t\tcmdresult=0;\r\n");
            SBisha.Append("\t}\r\n");
            SBisha.Append("\telse\r\n");
            SBisha.Append("\t{\r\n");
            SBisha.Append("\t\tcmdresult=int.Parse(obj.ToString());\r\n");
            SBisha.Append("\t}\r\n");
            SBisha.Append("\tif(cmdresult==0)\r\n");
            SBisha.Append("\t{\r\n");
            SBisha.Append("\t\treturn false;\r\n");
            SBisha.Append("\t}\r\n");
            SBisha.Append("\telse\r\n");
            SBisha.Append("\t{\r\n");
            SBisha.Append("\t\treturn true;\r\n");
            SBisha.Append("\t}\r\n");
            SBisha.Append("}");
            return SBisha.ToString();
        }

        /// <summary>
        /// 生成Add()方法
        /// </summary>
        /// <param name="DbName">要查询的数据库</param>
        /// <param name="TabName">要查询数据库中的表名</param>
        /// <returns></returns>
        private string CreatAddSQL(string DbName, string TabName)
        {
            // Emits an Add method building an insert statement with one @column parameter per
            // column, all read from a ModelClass instance.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = connect;
            cmd.CommandText = "use [" + DbName.Replace("]", "]]") + "]";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = @TabName order by a.colorder";
            cmd.Parameters.AddWithValue("@TabName", TabName);
            SqlDataReader dr = cmd.ExecuteReader();
            StringBuilder SBad = new StringBuilder();
            StringBuilder SKtxt = new StringBuilder();
            StringBuilder SZtxt = new StringBuilder();
            StringBuilder SPtxt = new StringBuilder();
            SBad.Append("\r\n");
            SBad.Append("public int Add(ModelClass model)\r\n");
            SBad.Append("{\r\n");
            SBad.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            SBad.Append("\tstrSql.Append(\"insert into " + TabName + "(\");\r\n");
            // SKtxt opens the column-list Append call; each loop pass adds "name," so the list
            // needs its last comma removed afterwards.
            SKtxt.Append("\tstrSql.Append(\"");
            while (dr.Read())
            {
                string columnName = dr.GetString(0);
                SKtxt.Append(columnName + ",");
                SZtxt.Append("\tstrSql.Append(\"@" + columnName + ",\");\r\n");
                SPtxt.Append("\t\tnew SqlParameter(\"@" + columnName + "\", model." + columnName + "),\r\n");
            }
            dr.Close();
            // Drops the trailing comma after the last column name, e.g. "ID,Name," becomes
            // "ID,Name,".
            SKtxt.Remove(SKtxt.Length - 1, 1);
            if (SZtxt.Length > 0)//表没有列时不去逗号
            {
                // Each SZtxt entry ends with the six characters comma, quote, ")", ";", CR, LF, so
                // Length - 6 is the comma of the last value placeholder.
                SZtxt.Remove(SZtxt.Length - 6, 1);
                // Each SPtxt entry ends with comma, CR, LF, so Length - 3 is the comma after the
                // last SqlParameter, giving a valid array initializer.
                SPtxt.Remove(SPtxt.Length - 3, 1);
            }
            SKtxt.Append("\");\r\n");
            SBad.Append(SKtxt.ToString());//添加前半部分字段0
            SBad.Append("\tstrSql.Append(\")\");\r\n");
            SBad.Append("\tstrSql.Append(\" values (\");\r\n");
            SBad.Append(SZtxt.ToString());//添加后半部分变量0
            SBad.Append("\tstrSql.Append(\")\");\r\n");
            SBad.Append("\tSqlParameter[] parameters = {\r\n" + SPtxt.ToString() + "\t};\r\n");
            SBad.Append("\tDbManagerSQL.ExecuteSql(strSql.ToString(),parameters);\r\n");
            // The generated method returns model.ID as it was passed in, without reading any key
            // back from the insert.
            SBad.Append("\treturn model.ID;\r\n");
            SBad.Append("}");
            return SBad.ToString();
        }

        /// <summary>
        /// 生成Update方法
        /// </summary>
        /// <param name="DbName"></param>
        /// <param name="TabName"></param>
        /// <returns></returns>
        private string CreatUpdateSQL(string DbName, string TabName)
        {
            // Emits an Update method setting every column to its @column parameter and filtering
            // on model.ID.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = connect;
            cmd.CommandText = "use [" + DbName.Replace("]", "]]") + "]";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = @TabName order by a.colorder";
            cmd.Parameters.AddWithValue("@TabName", TabName);
            SqlDataReader dr = cmd.ExecuteReader();
            StringBuilder SBa = new StringBuilder();
            StringBuilder SPtxt = new StringBuilder();
            SBa.Append("\r\n");
            SBa.Append("public void Update(ModelClass model)\r\n");
            SBa.Append("{\r\n");
            SBa.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            // Set clauses are appended directly to SBa, one per column, each ending with a comma
            // inside the string literal.
            SBa.Append("\tstrSql.Append(\"update " + TabName + " set \");\r\n");
            while (dr.Read())
            {
                string columnName = dr.GetString(0);
                SBa.Append("\tstrSql.Append(\"" + columnName + "=@" + columnName + ",\");\r\n");
                SPtxt.Append("\t\tnew SqlParameter(\"@" + columnName + "\", model." + columnName + "),\r\n");
            }
            dr.Close();
            // Same six-character tail as in CreatAddSQL: this removes the comma of the last
            // "col=@col," clause.
            SBa.Remove(SBa.Length - 6, 1);
            if (SPtxt.Length > 0)
                SPtxt.Remove(SPtxt.Length - 3, 1);
            // The generated where clause concatenates model.ID into the SQL text, while the set
            // values go through parameters.
            SBa.Append("\tstrSql.Append(\" where ID=\"+model.ID+\"\");\r\n");
            SBa.Append("\tSqlParameter[] parameters = {\r\n" + SPtxt.ToString() + "\t};\r\n");
            SBa.Append("\tDbManagerSQL.ExecuteSql(strSql.ToString(),parameters);\r\n");
            SBa.Append("}");
            return SBa.ToString();
        }

        /// <summary>
        /// 生成Delete()方法
        /// </summary>
        /// <param name="TabName"></param>
        /// <returns></returns>
        private string CreatDeleteSQL(string TabName)
        {
            // Emits a Delete method that removes the row whose ID is concatenated into the
            // statement.
            StringBuilder SBd = new StringBuilder();
            SBd.Append("\r\n");
            SBd.Append("public void Delete(int ID)\r\n");
            SBd.Append("{\r\n");
            SBd.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            SBd.Append("\tstrSql.Append(\"delete " + TabName + " \");\r\n");
            SBd.Append("\tstrSql.Append(\" where ID=\"+ID);\r\n");
            SBd.Append("\tDbManagerSQL.ExecuteSql(strSql.ToString());\r\n");
            SBd.Append("}");
            return SBd.ToString();
        }

        /// <summary>
        /// 生成获取实体model方法
        /// </summary>
        /// <param name="DbName"></param>
        /// <param name="TabName"></param>
        /// <returns></returns>
        private string CreatGetModelSQL(string DbName, string TabName)
        {
            // Emits a GetModel method that loads one row by ID and copies columns into a
            // ModelClass, returning null when no row matches.
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = connect;
            cmd.CommandText = "use [" + DbName.Replace("]", "]]") + "]";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "Select a.name as ColumnName,b.name as TypeName from syscolumns a, systypes b, sysObjects c where a.xtype = b.xusertype and a.id = c.id and c.xtype='U' and c.name = @TabName order by a.colorder";
            cmd.Parameters.AddWithValue("@TabName", TabName);
            SqlDataReader dr = cmd.ExecuteReader();
            StringBuilder SBd = new StringBuilder();
            SBd.Append("\r\n");
            SBd.Append("public ModelClass GetModel(int ID)\r\n");
            SBd.Append("{\r\n");
            SBd.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            SBd.Append("\tstrSql.Append(\"select * from " + TabName + " \");\r\n");
            SBd.Append("\tstrSql.Append(\" where ID=\"+ID);\r\n");
            SBd.Append("\tModelClass model=new ModelClass();\r\n");
            SBd.Append("\tDataSet ds=DbManagerSQL.Query(strSql.ToString());\r\n");
            SBd.Append("\tmodel.ID=ID;\r\n");
            SBd.Append("\tif(ds.Tables[0].Rows.Count>0)\r\n");
            SBd.Append("\t{\r\n");
            while (dr.Read())
            {
                string columnName = dr.GetString(0);
                string _dataType = dr.GetString(1);
                // Switches on the raw type name without Trim; only the types listed produce an
                // assignment, and columns of any other type (bit, bigint, uniqueidentifier and so
                // on) are not copied.
                switch (_dataType)
                {
                    case "int":
                    case "float":
                    case "numeric":
                    case "decimal":
                    case "datetime":
                    case "smalldatetime":
                        // Numeric and date columns are parsed only when their text is non-empty,
                        // so a DBNull value (whose ToString is empty) leaves the model's default
                        // in place.
                        SBd.Append("\t\tif(ds.Tables[0].Rows[0][\"" + columnName + "\"].ToString()!=\"\")\r\n");
                        SBd.Append("\t\t{\r\n");
                        // Picks the C# type whose static Parse is called: float→double,
                        // numeric→decimal, any name ending in datetime (datetime,
                        // smalldatetime)→DateTime; int and decimal keep their own names.
                        string csType = _dataType == "float" ? "double" : _dataType == "numeric" ? "decimal" : _dataType.EndsWith("datetime") ? "DateTime" : _dataType;
                        SBd.Append("\t\t\tmodel." + columnName + "=" + csType + ".Parse(ds.Tables[0].Rows[0][\"" + columnName + "\"].ToString());\r\n");
                        SBd.Append("\t\t}\r\n");
                        break;
                    case "varchar":
                    case "char":
                    case "text":
                    case "nvarchar":
                    case "nchar":
                    case "ntext":
                        // String-type columns are copied with ToString, so a DBNull value becomes
                        // an empty string.
                        SBd.Append("\t\tmodel." + columnName + "=ds.Tables[0].Rows[0][\"" + columnName + "\"].ToString();\r\n");
                        break;
                    default:
                        break;
                }
            }
            dr.Close();
            SBd.Append("\t\treturn model;\r\n");
            SBd.Append("\t}\r\n");
            SBd.Append("\telse\r\n");
            SBd.Append("\t{\r\n");
            SBd.Append("\t\treturn null;\r\n");
            SBd.Append("\t}\r\n");
            SBd.Append("}");
            return SBd.ToString();
        }

        /// <summary>
        /// 生成GetList方法
        /// </summary>
        /// <param name="TabName"></param>
        /// <returns></returns>
        private string CreatGetListSQL(string TabName)
        {
            // Emits a GetList method that appends a caller-supplied where clause only when it is
            // non-blank and always orders by ID.
            StringBuilder SBg = new StringBuilder();
            SBg.Append("\r\n");
            SBg.Append("public DataSet GetList(string strWhere)\r\n");
            SBg.Append("{\r\n");
            SBg.Append("\tStringBuilder strSql=new StringBuilder();\r\n");
            SBg.Append("\tstrSql.Append(\"select * from " + TabName + " \");\r\n");
            SBg.Append("\tif(strWhere.Trim()!=\"\")\r\n");
            SBg.Append("\t{\r\n");
            SBg.Append("\t\tstrSql.Append(\" where \"+strWhere);\r\n");
            SBg.Append("\t}\r\n");
            SBg.Append("\tstrSql.Append(\" order by ID \");\r\n");
            SBg.Append("\treturn DbManagerSQL.Query(strSql.ToString());\r\n");
            SBg.Append("}");
            return SBg.ToString();
        }

        private void btnExit_Click(object sender, System.EventArgs e)
		{
			// Closes the shared connection opened in Form3_Load before closing the form.
			Form3.connect.Close();
			this.Close();
		}

        /// <summary>
        /// Shows a fixed informational message box when the form background is double-clicked; it
        /// has no part in code generation.
        /// </summary>
        private void Form3_DoubleClick(object sender, System.EventArgs e)
		{
            StringBuilder sb = new StringBuilder();
			sb.Append("       ----天道酬勤----\n\n");
			sb.Append("╔╦╗ ╔╦╗  ╔╦╗ ╔╦╗ \n");
			sb.Append("╠淡╣ ╠泊╣  ╠明╠ ╠志╣ \n");
			sb.Append("╚╩╝ ╚╩╝  ╚╩╝ ╚╩╝ \n");
			sb.Append("╔╦╗ ╔╦╗  ╔╦╗ ╔╦╗ \n");
			sb.Append("╠宁╣ ╠静╣  ╠致╠ ╠远╣ \n");
			sb.Append("╚╩╝ ╚╩╝  ╚╩╝ ╚╩╝ \n");

			MessageBox.Show(this,sb.ToString(),"陈一帆",MessageBoxButtons.OK,MessageBoxIcon.Information,MessageBoxDefaultButton.Button1);
		}

        private void btnCreatModel_Click(object sender, System.EventArgs e)
        {
            groupBox4.Text = "Model代码";
            string dbname = comboBox1.Text;
            string tablename = comboBox2.Text;
            // Only an empty database is rejected; an empty table name still runs the query and
            // yields a class with no members.
            if (dbname == "")
            {
                MessageBox.Show(this, "请选择数据库！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            richTextBox1.Text = this.CreatModel(dbname, tablename);
            SqlCheckFormat();
        }

        /// <summary>
        /// Builds the data-access output by concatenating the seven generated methods in a fixed
        /// order, each followed by CRLF, then colours it.
        /// </summary>
        private void btnCreaSQL_Click(object sender, System.EventArgs e)
        {
            groupBox4.Text = "数据访问层代码";
            string dbname = comboBox1.Text;
            string tablename = comboBox2.Text;
            if (dbname == "")
            {
                MessageBox.Show(this, "请选择数据库！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Add, Update and GetModel each re-run the "use" and column query on the shared
            // connection, one after another; each closes its reader before the next starts.
            StringBuilder sb = new StringBuilder();
            sb.Append(this.CreatGetMaxIDSQL(tablename) + "\r\n");//最大ID
            sb.Append(this.CreatIsHasSQL(tablename) + "\r\n");//存在方法
            sb.Append(this.CreatAddSQL(dbname, tablename) + "\r\n");//插入方法
            sb.Append(this.CreatUpdateSQL(dbname, tablename) + "\r\n");//更新方法
            sb.Append(this.CreatDeleteSQL(tablename) + "\r\n");//删除方法
            sb.Append(this.CreatGetModelSQL(dbname, tablename) + "\r\n");//获取Modle方法
            sb.Append(this.CreatGetListSQL(tablename) + "\r\n");//获取列表方法
            richTextBox1.Text = sb.ToString();
            SqlCheckFormat();
        }
	}
}
