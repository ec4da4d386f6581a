/*
 * Drives the main window of a database browsing and code-generating tool: menu, toolbar, tree,
 * list and editor handlers all delegate to three helper objects, dbobj, dsb and cb. main_Load
 * reads the settings and opens the login dialog through mItem_Sys_Con_Click. A successful login
 * builds a connection string, recreates dbobj, dsb and cb around it, and fills the tree with
 * server, db, tableroot, viewroot, table and view nodes. The Tag strings on those nodes decide
 * what every later command does. Selecting a node stores it in TreeClickNode and moves the
 * database and table combo boxes. Code-generation buttons first copy the combo and text box values
 * into cb through SetCbConst, then show the text cb returns. Shared state includes setting (saved
 * through ModuleConfig), connect (used for SQL Server execution and backup) and mainState (which
 * right-hand view is showing).
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Text;
using System.Text.RegularExpressions;//使用命名空间
using System.Threading;//引入这句就可以使用线程函数 
using ConvCode;
using LTP.SplashScrForm;
using LTP.TextEditor;

namespace DbToCode
{
	/// <summary>
	/// 主窗体。
	/// </summary>
	public partial class main : System.Windows.Forms.Form
	{
		#region 菜单事件
		/// <summary>
		/// .NET存储过程
		/// </summary>
		private void menuTool_File_Proc_Click(object sender, System.EventArgs e)
		{
			// The wait cursor and busy status are set before the node check, and they are reset at
			// the end even when no node is selected or the save dialog is cancelled.
			this.Cursor = Cursors.WaitCursor;
			statusBarPanel1.Text = "正在执行脚本查询，请稍候.....";

			string strSql="";
			if(TreeClickNode!=null)
			{
				// Only db and table nodes produce a file. A server node, a folder node or a view
				// node falls through without writing anything.
				switch(TreeClickNode.Tag.ToString().ToLower())
				{
					case "server":
						break;
					case "db":
						SaveFileDialog sfd2=new SaveFileDialog();
						sfd2.Title="保存当前脚本";
						sfd2.Filter="sql files (*.sql)|*.sql|All files (*.*)|*.*";
						DialogResult dr2 = sfd2.ShowDialog(this);
						if(dr2==DialogResult.OK)
						{
							// TreeNode.ToString() returns "TreeNode: " followed by the node text,
							// so removing the first 10 characters leaves the text itself. For
							// example, "TreeNode: Sales" becomes "Sales".
							string procDbName=TreeClickNode.ToString().Remove(0,10);
							strSql=dsb.GetPROCCode(procDbName);
							//写文件
							string filename=sfd2.FileName;
							// Passing false overwrites any existing file. Encoding.Default writes
							// in the system's ANSI code page, not UTF-8.
							StreamWriter sw=new StreamWriter(filename,false,System.Text.Encoding.Default);
							sw.Write(strSql);
							sw.Flush();
							sw.Close();
							MessageBox.Show("脚本生成成功！","完成",MessageBoxButtons.OK,MessageBoxIcon.Information);
						}
						break;
					case "table":
						SaveFileDialog sfd1=new SaveFileDialog();
						sfd1.Title="保存当前脚本";
						sfd1.Filter="sql files (*.sql)|*.sql|All files (*.*)|*.*";
						DialogResult dr1 = sfd1.ShowDialog(this);
						if(dr1==DialogResult.OK)
						{
							// A table node sits under its tableroot folder, and that folder sits
							// under the db node, so the grandparent's text is the database name.
							string procDbName=TreeClickNode.Parent.Parent.ToString().Remove(0,10);
							string tableName=TreeClickNode.ToString().Remove(0,10);
							strSql=dsb.GetPROCCode(procDbName, tableName);
							//写文件
							string filename=sfd1.FileName;
							StreamWriter sw=new StreamWriter(filename,false,System.Text.Encoding.Default);
							sw.Write(strSql);
							sw.Flush();
							sw.Close();
							MessageBox.Show("脚本生成成功！","完成",MessageBoxButtons.OK,MessageBoxIcon.Information);
						}
						break;
					default:
						break;
				}
			}
			statusBarPanel1.Text = "查询完成。";
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// Table库脚本
		/// </summary>
		private void menuTool_File_Tabdata_Click(object sender, System.EventArgs e)
		{
			// Kind 2 asks SaveScript for the table-data script rather than the create script (0)
			// or stored procedures (1).
			SaveScript(TreeClickNode, 2);
		}

		/// <summary>
		/// 代码生成器(MSSQL)
		/// </summary>
		private void menuTool_CodeExp_Click(object sender, System.EventArgs e)
		{
			CodeExport frm=new CodeExport();
			frm.ShowDialog(this);
		}
		
		/// <summary>
		/// 生成类选项
		/// </summary>
		private void mnuCode_option_Click(object sender, System.EventArgs e)
		{
			OptionFrm of=new OptionFrm();
			DialogResult d=of.ShowDialog(this);
			// The settings are reread only when the options dialog returns OK. The code generator
			// view is then refreshed so the editor font and the saved namespace, folder and DAL
			// type show at once.
			if(d==DialogResult.OK) setting = ModuleConfig.GetSettings();
			if(d==DialogResult.OK && mainState == FormState.DbToCode)
			{
				SetTextBoxFont();
				LoadDbToCode();				
			}
		}

		/// <summary>
		/// 打开脚本文件
		/// </summary>
		private void menuQuery_Open_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd=new OpenFileDialog();
			ofd.Title = "打开sql脚本文件";
			ofd.Filter="sql files (*.sql)|*.sql|All files (*.*)|*.*";
			DialogResult dr = ofd.ShowDialog(this);
			if(dr == DialogResult.OK)
			{
				string FilePath=ofd.FileName;

				//打开文件
				this.richTextSql.LoadFile(FilePath, true);
			}	
		}
		
		/// <summary>
		/// 保存脚本
		/// </summary>
		private void menuQuery_Save_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd=new SaveFileDialog();
			sfd.Title = "保存当前查询";
			sfd.Filter="sql files (*.sql)|*.sql|All files (*.*)|*.*";
			DialogResult dr = sfd.ShowDialog(this);
			if(dr == DialogResult.OK)
			{
				//获取文件名
				string SaveFilePath = sfd.FileName;

				//保存文件
				string saveStr=richTextSql.Text;
				StreamWriter sw=new StreamWriter(SaveFilePath,false,System.Text.Encoding.Default);
				sw.Write(saveStr);
				sw.Flush();
				sw.Close();
			}	
		}
		
		/// <summary>
		/// 执行脚本
		/// </summary>
		private void menuQuery_Exec_Click(object sender, System.EventArgs e)
		{
			ExecuteSql();
		}

		/// <summary>
		/// 显示窗口
		/// </summary>
		private void menuWindow_show_Click(object sender, System.EventArgs e)
		{
			// Toggles the result tabs and keeps the menu caption in step, so the caption always
			// names the action that a click would take.
			if(tabControlSql.Visible)
			{
				tabControlSql.Visible = false;
				menuWindow_show.Text="显示结果窗口";
			}
			else
			{
				tabControlSql.Visible = true;
				menuWindow_show.Text="隐藏结果窗口";
			}
		}

		private void meuShowMain_Click(object sender, System.EventArgs e)
		{
			notifyIcon1_DoubleClick(sender, e);
		}

		private void mnuAbout_Click(object sender, System.EventArgs e)
		{
			FormAbout about=new FormAbout();
			about.ShowDialog(this);
		}

		private void mnuEXIT_Click(object sender, System.EventArgs e)
		{
			// The tray icon is hidden and the shared SQL Server connection is closed before the
			// application's message loops end.
			notifyIcon1.Visible = false;
			connect.Close();
			Application.Exit();
		}

		private void notifyIcon1_DoubleClick(object sender, System.EventArgs e)
		{
			this.Show();
			// The icon is hidden only after Show(), because main_Layout decides whether to hide
			// the form again by checking notifyIcon1.Visible.
			notifyIcon1.Visible = false;
			if(this.WindowState == FormWindowState.Minimized)
			{
				// A form restored from the tray while minimized comes back maximized, not at its
				// earlier normal size.
				this.WindowState = FormWindowState.Maximized;
			}		
		}
		#endregion

		#region 运行Sql脚本执行
		/// <summary>
		/// 运行Sql脚本执行
		/// </summary>
		private void richTextSql_KeyDown(object sender, KeyEventArgs e)
		{
			// F5 in the query editor runs the same path as the Execute menu item and the toolbar
			// button.
			if(e.KeyValue == (int)Keys.F5)
			{
				ExecuteSql();
			}
		}

		/// <summary>
		/// Runs the query editor's text against the database picked in comboBox1 and reports an
		/// affected-row count. The result grid is refreshed after both success and failure.
		/// </summary>
		public void ExecuteSql()
		{
			DataSet ds = new DataSet();
			try{ 
				statusBar2.Panels[0].Text="正在进行批查询......";
				string selectedDbName=this.comboBox1.Text;
				String stmt;
				stmt = richTextSql.Text;
				if(stmt.Trim()==""){ 
					stmt=richTextSql.Text;
				}
				if(stmt.Trim()==""){ 
					statusBar2.Panels[0].Text="查询语句为空！";
					return;
				}
				int number=0;
				// The text is trimmed and checked case-insensitively. "  SELECT * FROM t" goes to
				// dbobj.Query and fills the grid. Anything else, such as an UPDATE or a statement
				// starting with WITH, goes to dbobj.ExecuteSql, whose return value is the count
				// shown.
				if(!stmt.Trim().StartsWith("select", StringComparison.OrdinalIgnoreCase)){
					number= dbobj.ExecuteSql(selectedDbName,stmt);
				}else{
					ds=dbobj.Query(selectedDbName,stmt);
			
					//统计
					if(ds.Tables.Count>0)
					{
						// The count is overwritten for each table, so it ends up as the last
						// table's row count. Two result sets of 5 and 3 rows report 3.
						foreach (DataTable table in ds.Tables)
						{
							number=table.Rows.Count;
						}
					}
				}
				txtSqlResult.Text="";
				txtSqlResult.Text="（所影响的行数为 "+number+" 行）";
				this.tabControlSql.SelectedIndex=0;
				statusBar2.Panels[0].Text="命令已成功完成。";
			}
			catch(Exception e1)
			{
				// On failure, txtSqlResult shows the exception message and tab 1 is selected
				// instead of tab 0.
				statusBar2.Panels[0].Text="命令执行失败！";
				txtSqlResult.Text=e1.Message;
				this.tabControlSql.SelectedIndex=1;
			}

			// This block runs in both the success and failure cases, so the result area is always
			// made visible after an execution.
			this.tabControlSql.Visible = true;
			menuWindow_show.Text="隐藏结果窗口";
			this.dataGrid1.BackColor=Color.FromArgb(148,182,237);
			this.dataGrid1.SelectionBackColor=Color.FromArgb(0,85,231);
			this.dataGrid1.SelectionForeColor=Color.FromArgb(100,0,0);
			// Several result tables bind the whole DataSet so the grid can navigate between them.
			// One table binds directly. With zero tables (a non-select statement or a failure),
			// the grid keeps its previous data source.
			if(ds.Tables.Count>1)
				dataGrid1.DataSource=ds;
			else if(ds.Tables.Count==1)
				dataGrid1.DataSource=ds.Tables[0];				
			connect.Close();
		}
		#endregion

		#region 批显示的行和列
		/// <summary>
		/// 批显示的行和列
		/// </summary>
		private void dataGrid1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			//行
			string row=dataGrid1.CurrentCell.RowNumber.ToString();
			//列
			string col=dataGrid1.CurrentCell.ColumnNumber.ToString();
			// DataGrid reports zero-based row and column numbers, so the first cell shows as row
			// 0, column 0.
			querybarpositionPanel5.Text="行"+row+", 列"+col;
		}
		#endregion

		#region Model生成
		//设置CbConst 参数
		private bool SetCbConst()
		{
			// Validates the selections and copies them into cb, the shared CodeBuilder. Every
			// code-generation button calls this first and stops when it returns false.
			string selectedDbName=this.comboBox1.Text;
			string selectedTableName=this.comboBox2.Text;
			//命名空间
			string nameSpace=this.txtNamespace.Text.Trim();
			//文件名
			string folder=this.txtFolder.Text.Trim();
			//实体类名
			string modelName=this.txtModelName.Text.Trim();

			// All the problems found are joined, one per line, into a single warning. cb is left
			// untouched when any field is missing.
			string msg="";
			if(selectedDbName == "")
			{
				msg+="请先选择数据库！" + "\r\n";
			}
			if(selectedTableName == "")
			{
				msg+="请先选择数据表！" + "\r\n";
			}
			if(modelName == "")
			{
				msg+="Model实体类名不能为空！" + "\r\n";
			}
			if(msg!="")
			{
				System.Windows.Forms.MessageBox.Show(this,msg,"系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return false;
			}

			cb.DbConnectStr = constr;
			cb.DbName = selectedDbName;
			cb.TableName = selectedTableName;
			cb.NameSpace = nameSpace;
			cb.ModelName = modelName;
			cb.Folder = folder;
			cb.DALType = setting.DALType;

			// When no key column is known, cb gets the key "ID" of type "int". Otherwise it gets
			// the column and type filled in by comboBox2_SelectedValueChanged, and DbTypeToCS
			// turns that database type name into the generated type.
			string PKeys="ID";
			string PKtype="int";
			if(this.txtFiledPK.Text!="")
			{
				PKeys=this.txtFiledPK.Text;
				PKtype=this.lblFiledPKType.Text;
			}
			cb.ID = PKeys;
			cb.IDType = cb.DbTypeToCS(PKtype);
			
			return true;
		}
		#endregion

		#region 存储过程生成
		/// <summary>
		/// 生成MSsQL存储过程按钮
		/// </summary>
		private void btn_Proc_Creat_Click(object sender, System.EventArgs e)
		{
			// With a table selected, this builds only the procedures whose check boxes are ticked.
			// With only a database selected, it builds procedures for the whole database. The
			// shared paging procedure text is appended in both cases.
			string sql="";
			string CommonProc="";

			string selectedDbName=this.comboBox1.Text;
			string selectedTableName=this.comboBox2.Text;

			//选择数据库不能为空
			if(selectedDbName=="")
			{
				System.Windows.Forms.MessageBox.Show(this,"请选择数据库！","系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return; 
			}

			//如果表不为空，生成所选表的存储过程
			if(selectedTableName.Trim()!="")
			{
				DataTable dtc=dbobj.GetColumnInfoList(selectedDbName,selectedTableName);

				bool Pro_MaxId=this.chk_Proc_MaxID.Checked;
				bool Pro_IsHas=this.chk_Proc_IsHas.Checked;
				bool Pro_Add=this.chk_Proc_Add.Checked;
				bool Pro_Update=this.chk_Proc_Update.Checked;
				bool Pro_Delete=this.chk_Proc_Delete.Checked;
				bool Pro_GetModel=this.chk_Proc_GetModel.Checked;
				bool Pro_Getlist=this.chk_Proc_Getlist.Checked;

				//设置参数
				dsb.DbName=selectedDbName;
				dsb.TableName=selectedTableName;
				if(dtc!=null)
				{
					foreach(DataRow dr in dtc.Rows)
					{
						string filed=dr["ColumnName"].ToString();
						string filedtype=dr["TypeName"].ToString();
						string isidentity=dr["IsIdentity"].ToString();
						string ispk=dr["isPK"].ToString();
						string isnull=dr["cisNull"].ToString();

						// The column-info rows mark flags with "√". The first row that is a key
						// with blank cisNull text, or that is an identity column, becomes dsb's
						// key. If no row matches, dsb.ID and dsb.IDType keep whatever an earlier
						// call set.
						if((ispk=="√"&&isnull.Trim()=="")||(isidentity=="√"))
						{
							dsb.ID=filed;
							dsb.IDType=filedtype;
							break;
						}
					}
				}
				
				sql=dsb.GetPROCCode(Pro_MaxId,Pro_IsHas,Pro_Add,Pro_Update,Pro_Delete,Pro_GetModel,Pro_Getlist,dtc);
			}
			else
			{

				sql=dsb.GetPROCCode(selectedDbName);
			}
			
			//公用分页存储过程

			try
			{
				// This relative path is resolved against the current working directory. Any read
				// failure is swallowed, leaving CommonProc empty so only the generated procedures
				// are shown.
				string procFile="BaseClass/UP_GetRecordByPage.txt";
				StreamReader sr=new StreamReader(procFile,System.Text.Encoding.Default);
				CommonProc=sr.ReadToEnd();
				sr.Close();

			}
			catch{}
			
			//输出到文本框
			this.richtxt_CreatProc.Text=sql+"\r\n\r\n"+CommonProc;
		}

		/// <summary>
		/// 生成存储过程执行按钮
		/// </summary>
		private void btn_Proc_Exec_Click(object sender, System.EventArgs e)
		{
			// Runs the generated procedure script directly on connect, the SqlConnection built at
			// login. After an Oracle or OleDb login, connect has no connection string, so Open
			// fails and the error is shown in the status bar.
			try{ 
				statusBarPanel2.Text="正在进行批查询......";
				string selectedDbName=this.comboBox1.Text;
				string stmt=richtxt_CreatProc.Text;
				if(stmt.Trim()==""){ 
					stmt=richtxt_CreatProc.Text;
				}
				if(stmt.Trim()==""){ 
					statusBarPanel2.Text="执行语句为空！";
					return;
				}

				SqlCommand cmd=new SqlCommand();
				cmd.Connection=connect;
				if(connect.State == ConnectionState.Closed)
				{
					connect.Open();
				}
				// The database name is bracket-quoted with any "]" doubled. For example, a]b
				// becomes "use [a]]b]". This lets a name containing brackets select the right
				// database.
				cmd.CommandText="use ["+selectedDbName.Replace("]","]]")+"]";
				cmd.ExecuteNonQuery();
				//脚本在只含 GO 的行处分批执行
				foreach(string batch in DbObjectSQL.Batches(stmt))
				{
					// Each batch is sent on the same open connection, so the earlier "use" stays
					// in effect. An exception stops the remaining batches, but the batches already
					// run stay applied.
					cmd.CommandText=batch;
					cmd.ExecuteNonQuery();
				}
				statusBarPanel2.Text="命令已成功完成。";
			}
			catch(Exception e1)
			{
				statusBarPanel2.Text="命令执行失败！("+e1.Message+")";
			}
			// The connection is closed after both success and failure, so the next use reopens it.
			connect.Close();
		}
		#endregion

		#region Model类
		/// <summary>
		/// 生成Model类按钮
		/// </summary>
		private void btnModelOk_Click(object sender, System.EventArgs e)
		{
			// Persists the namespace and folder only after the model code has been generated, so a
			// failed validation saves nothing.
			if(!SetCbConst())
			{
				return;
			}		

			string strModelCode=cb.CreatModel();
			this.richTextModel.Text=strModelCode;

			setting.StrNameSpace = txtNamespace.Text.Trim();
			setting.Folder = txtFolder.Text.Trim();
			ModuleConfig.SaveSettings(setting);	

		}
		#endregion

		#region 其它基本类
		/// <summary>
		/// 【其它基本类】文件生成按钮
		/// </summary>
		private void btn_ClassSave_Click(object sender, System.EventArgs e)
		{

			//当前路径
			string dir=System.Windows.Forms.Application.StartupPath;
			// The target file follows the radio buttons. Each later check overrides an earlier
			// one, and the database helper is chosen by setting.DbType. SQLServer, SQLServer2005
			// and any unknown type all map to DbHelperSQL.cs.
			string file="";
			
			if(rad_ClassDb.Checked)
			{
				switch (setting.DbType)
				{
					case "SQLServer":
					case "SQLServer2005":
						file= dir + "\\BaseClass\\DbHelperSQL.cs";
						break;
					case "Oracle":
						file= dir + "\\BaseClass\\DbHelperOra.cs";
						break;
					case "OleDb":
						file= dir + "\\BaseClass\\DbHelperOleDb.cs";
						break;
					default:
						file= dir + "\\BaseClass\\DbHelperSQL.cs";
						break;
				}
			}
			if(rad_ClassVal.Checked)
			{
				file= dir + "\\BaseClass\\PageValidate.cs";
			}
			if(rad_Msgbox.Checked)
			{
				file= dir + "\\BaseClass\\MessageBox.cs";
			}
		
			// The edited text overwrites the helper file under the application's BaseClass folder,
			// so later loads show the edited version.
			string classCode=richTextDbManager.Text;

			//写文件						
			StreamWriter sw=new StreamWriter(file,false,System.Text.Encoding.Default);
			sw.Write(classCode);
			sw.Flush();
			sw.Close();
			MessageBox.Show("保存成功！","完成",MessageBoxButtons.OK,MessageBoxIcon.Information);

		}

		/// <summary>
		/// 【其它基本类】单选按钮切换选中
		/// </summary>
		private void rad_Class_CheckedChanged(object sender, System.EventArgs e)
		{
			// Loads the helper template that matches the selected radio button into
			// richTextDbManager. It is also called by LoadDbToCode so the editor is filled when
			// the generator view opens.
			if(rad_ClassDb.Checked)
			{
				switch (setting.DbType)
				{
					case "SQLServer":
					case "SQLServer2005":
						LoadBaseClass("BaseClass/DbHelperSQL.cs");
						break;
					case "Oracle":
						LoadBaseClass("BaseClass/DbHelperOra.cs");
						break;
					case "OleDb":
						LoadBaseClass("BaseClass/DbHelperOleDb.cs");
						break;
					default:
						LoadBaseClass("BaseClass/DbHelperSQL.cs");
						break;
				}
				
			}
			if(rad_ClassVal.Checked)
			{
				LoadBaseClass("BaseClass/PageValidate.cs");
			}
			if(rad_Msgbox.Checked)
			{
				LoadBaseClass("BaseClass/MessageBox.cs");
			}
		}
		#endregion

        #region DAL
        /// <summary>
        /// DAL 生成
        /// </summary>
        private void btnDALOk_Click(object sender, System.EventArgs e)
        {
            if (!SetCbConst())
            {
                return;
            }
            #region 参数

            bool bGetMaxId = this.chkGetMaxId.Checked;
            bool bIsHas = this.chkIsHas.Checked;
            bool bAdd = this.chkAdd.Checked;
            bool bUpdate = this.chkUpdate.Checked;
            bool bDelete = this.chkDelete.Checked;
            bool bGetModel = this.chkGetModel.Checked;
            bool bGetList = this.chkGetList.Checked;

            string strDALCode = "";
            // dalType starts as "sql" and each checked radio button overrides it. Normally only
            // one button in the group is checked.
            string dalType = "sql";
            if (radbtn_DAL_SQL.Checked)
            {
                dalType = "sql";
            }
            if (radbtn_DAL_Param.Checked)
            {
                dalType = "Param";
            }
            if (radbtn_DAL_Proc.Checked)
            {
                dalType = "Proc";
            }

            bool isF3 = false;
            // "f3" and "custom" select the F3 variant. Every other value, including "s3", gives false.
            switch (setting.AppFrame)
            {
                case "s3":
                    isF3 = false;
                    break;
                case "f3":
                case "custom":
                    isF3 = true;
                    break;
                default:
                    isF3 = false;
                    break;
            }
            #endregion

            // Each DAL style has its own cb generator. All three receive the same seven method
            // flags plus the F3 switch.
            switch (dalType)
            {
                case "sql":
                    strDALCode = cb.GetDALCodeSQL(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, isF3);
                    break;
                case "Param":
                    strDALCode = cb.GetDALCodeParam(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, isF3);
                    break;
                case "Proc":
                    strDALCode = cb.GetDALCodeProc(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, isF3);
                    break;
                default:
                    strDALCode = cb.GetDALCodeSQL(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, isF3);
                    break;
            }

            //保存DAL类型
            setting.DALType = dalType;
            // The chosen DAL type is saved, and the IDAL and BLL buttons read setting.DALType.
            // Generating the DAL first therefore decides which argument order those buttons use.
            ModuleConfig.SaveSettings(setting);
            this.richTextDAL.Text = strDALCode;
        }
        #endregion

        #region IDAL按钮
        /// <summary>
        /// IDAL按钮
        /// </summary>
        private void Btn_IDAL_Click(object sender, System.EventArgs e)
        {
            if (!SetCbConst())
            {
                return;
            }
            #region 参数

            bool bGetMaxId = this.chkGetMaxIdIDAL.Checked;
            bool bIsHas = this.chkIsHasIDAL.Checked;
            bool bAdd = this.chkAddIDAL.Checked;
            bool bUpdate = this.chkUpdateIDAL.Checked;
            bool bDelete = this.chkDeleteIDAL.Checked;
            bool bGetModel = this.chkGetModelIDAL.Checked;
            bool bGetList = this.chkGetListIDAL.Checked;
            #endregion

            string strIDALCode = "";
            // For "Proc", the list flag is passed as the last argument and the seventh gets false.
            // For "sql", "Param" or any other value, the list flag is passed seventh and the last
            // argument is false.
            switch (setting.DALType)
            {
                case "sql":
                    strIDALCode = cb.CreatIDAL(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                    break;
                case "Proc":
                    strIDALCode = cb.CreatIDAL(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, false, bGetList);
                    break;
                default:
                    strIDALCode = cb.CreatIDAL(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                    break;
            }
            this.richTextBoxIDAL.Text = strIDALCode;
        }
        #endregion

        #region DALFactory按钮
        /// <summary>
        /// DALFactory 按钮
        /// </summary>
        private void btn_DALFactory_Click(object sender, System.EventArgs e)
        {
            if (!SetCbConst())
            {
                return;
            }
            string strDALFactoryCode = cb.CreatDALFactory();
            this.richTextBoxDALFact.Text = strDALFactoryCode;
        }
        #endregion

        #region BLL按钮
        /// <summary>
        /// BLL按钮
        /// </summary>
        private void btn_BLL_Click(object sender, System.EventArgs e)
        {
            if (!SetCbConst())
            {
                return;
            }
            #region 参数

            bool bGetMaxId = this.chkGetMaxIdBLL.Checked;
            bool bIsHas = this.chkIsHasBLL.Checked;
            bool bAdd = this.chkAddBLL.Checked;
            bool bUpdate = this.chkUpdateBLL.Checked;
            bool bDelete = this.chkDeleteBLL.Checked;
            bool bGetModel = this.chkGetModelBLL.Checked;
            bool bGetList = this.chkGetListBLL.Checked;
            #endregion

            string strBLLCode = "";
            // "s3" uses GetS3BLLCode, while "f3", "custom" and any other frame use GetBLLCode.
            // Inside the first two branches, "Proc" moves the list flag to the last argument, as
            // in the IDAL button.
            switch (setting.AppFrame)
            {
                case "s3":
                    switch (setting.DALType)
                    {
                        case "sql":
                            strBLLCode = cb.GetS3BLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                            break;
                        case "Proc":
                            strBLLCode = cb.GetS3BLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, false, bGetList);
                            break;
                        default:
                            strBLLCode = cb.GetS3BLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                            break;
                    }
                    break;
                case "f3":
                case "custom":
                    switch (setting.DALType)
                    {
                        case "sql":
                            strBLLCode = cb.GetBLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                            break;
                        case "Proc":
                            strBLLCode = cb.GetBLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, false, bGetList);
                            break;
                        default:
                            strBLLCode = cb.GetBLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                            break;
                    }
                    break;
                default:
                    strBLLCode = cb.GetBLLCode(bGetMaxId, bIsHas, bAdd, bUpdate, bDelete, bGetModel, bGetList, false);
                    break;
            }
            
            this.richTextBoxBLL.Text = strBLLCode;
        }
        #endregion

        #region ASPNETAJAX
		/// <summary>
        /// 生成ASP.NET脚本按钮
		/// </summary>
		private void btn_HtmlOk_Click(object sender, System.EventArgs e)
		{
            if (!SetCbConst())
            {
                return;
            }
            #region 参数
            // The table-listing option is always requested as true; only the key, add and show
            // parts follow the check boxes.
            bool chkKeys = this.chkHtmlKeys.Checked;
            bool chkAdd = this.chkHtmlAdd.Checked;
            bool chkShow = this.chkHtmlShow.Checked;
            bool chkGetTable = true;

            string strHtmlCode = cb.GetWebHtmlCode(chkKeys, chkAdd, chkShow, chkGetTable); 

            #endregion

            this.richTextBoxHtml.Text = strHtmlCode;
		}
		#endregion

		#region ASCXCS
		/// <summary>
        /// 生成业务类按钮
		/// </summary>
		private void btnWebOK_Click(object sender, System.EventArgs e)
		{
            if (!SetCbConst())
            {
                return;
            }

            #region 参数
			// The update option exists only for this page code. The table-listing option is again
			// fixed at true.
			bool chkKeys=this.chkPKeys.Checked;
			bool chkAdd=this.chkpageAdd.Checked;
			bool chkUpdate=this.chkpageUpdate.Checked;
            bool chkShow = this.chkpageShow.Checked;
            bool chkGetTable = true;

            string strWebCode = cb.GetWebCode(chkKeys, chkAdd, chkUpdate, chkShow, chkGetTable); 

            #endregion
            this.richTextWebcs.Text = strWebCode;
		}
		#endregion
	


        // 浏览库中的表
        private void 大图标_Click(object sender, System.EventArgs e)
        {
            //标题为库名时
            if (treeView1.SelectedNode.Text == ip)
            {
                // The selected node is treated as the server node when its text equals ip, the
                // root label set at login. Database icons are used then; table icons are used
                // otherwise.
                listView1.View = View.LargeIcon;
                listView1.LargeImageList = dblarimageList;
            }
            else
            {
                listView1.View = View.LargeIcon;
                listView1.LargeImageList = tablarimglist;
            }
        }
        private void 小图标_Click(object sender, System.EventArgs e)
        {
            if (treeView1.SelectedNode.Text == ip)
            {
                listView1.View = View.SmallIcon;
                listView1.SmallImageList = img_dbsmall;
            }
            else
            {
                listView1.View = View.SmallIcon;
                listView1.SmallImageList = img_tabsmall;
            }
        }
        private void 列表_Click(object sender, System.EventArgs e)
        {
            if (treeView1.SelectedNode.Text == ip)
            {
                listView1.View = View.List;
                listView1.SmallImageList = img_dbsmall;
            }
            else
            {
                listView1.View = View.List;
                listView1.SmallImageList = img_tabsmall;
            }

        }
        private void 详细资料_Click(object sender, System.EventArgs e)
        {
            // The view is chosen by the selected node's Tag. Server nodes get a list view, while
            // db and table nodes get details. Folder and view nodes leave the list as it is.
            string tag = treeView1.SelectedNode.Tag.ToString().ToLower();
            switch (tag)
            {
                case "server":
                    listView1.View = View.List;
                    listView1.SmallImageList = img_dbsmall;
                    break;
                case "db":
                    listView1.View = View.Details;
                    listView1.SmallImageList = img_tabsmall;
                    break;
                case "table":
                    listView1.SmallImageList = img_tabsmall;
                    listView1.View = View.Details;
                    break;
                default:
                    break;
            }
        }

        // 生成下层表的脚本
        #region 生成下层表的脚本
        private void mnuLview_Scrip_Click(object sender, System.EventArgs e)
        {
            // Builds a create script for the list item chosen under the selected tree node and
            // shows it in the query editor. A whole database needs confirmation first.
            if (listView1.SelectedItems.Count < 1)
            {
                System.Windows.Forms.MessageBox.Show(this, "请先选择数据项！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            #region 脚本

            this.Cursor = Cursors.WaitCursor;
            statusBarPanel1.Text = "正在执行脚本查询，请稍候.....";

            //ListView选中行内容
            string listViewTreeNode = this.listView1.SelectedItems[0].Text;

            // List items are matched to tree children by text. When a database node is selected,
            // its children are the table and view folders, so the match is found in the tableroot
            // or viewroot branch.
            foreach (TreeNode mainNode in this.treeView1.SelectedNode.Nodes)
            {
                switch (mainNode.Tag.ToString())
                {
                    case "db":
                        if (mainNode.Text == listViewTreeNode)
                        {
                            // Scripting a whole database runs only after OK. Cancel leaves the
                            // editor unchanged.
                            DialogResult dr = System.Windows.Forms.MessageBox.Show(this, "你确认要整个库进行操作吗？\r\n如果该库的数据量很大，建议对单表进行操作！", "系统提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                            if (dr == DialogResult.OK)
                            {
                                string dbName = listViewTreeNode;
                                string strSql = dsb.CreateDBTabScript(dbName);
                                this.richTextSql.Text = strSql;
                                LoadDbQuery();
                            }
                        }
                        break;
                    case "table":
                    case "view":
                        if (mainNode.Text == listViewTreeNode)
                        {
                            // A table or view node's grandparent is its db node; the first 10
                            // characters of "TreeNode: " plus the name are dropped to get the
                            // database name.
                            string proceduredb = mainNode.Parent.Parent.ToString().Remove(0, 10);
                            string tableName = listViewTreeNode;
                            string strSql = dsb.CreateTabScript(proceduredb, tableName);
                            this.richTextSql.Text = strSql;
                            LoadDbQuery();
                        }
                        break;
                    case "tableroot":
                    case "viewroot":
                        foreach (TreeNode subNode in mainNode.Nodes)
                        {
                            if (subNode.Text == listViewTreeNode)
                            {
                                // subNode lies under a folder under a db node, so Parent.Parent
                                // again reaches the database. Every matching node reloads the
                                // query view, and the last match's script stays in the editor.
                                string proceduredb = subNode.Parent.Parent.ToString().Remove(0, 10);
                                string tableName = listViewTreeNode;
                                string strSql = dsb.CreateTabScript(proceduredb, tableName);
                                this.richTextSql.Text = strSql;
                                LoadDbQuery();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            statusBarPanel1.Text = "查询完成。";
            this.Cursor = Cursors.Default;
            #endregion
        }
        #endregion
        // 由库生成对应的Proc脚本
        #region 由库生成对应的Proc脚本
        private void mnuLview_Proc_Click(object sender, System.EventArgs e)
        {
            // Works like the script command but asks dsb for stored procedures. No confirmation is
            // requested for a whole database here.
            if (listView1.SelectedItems.Count < 1)
            {
                System.Windows.Forms.MessageBox.Show(this, "请先选择数据项！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            #region 脚本
            this.Cursor = Cursors.WaitCursor;
            statusBarPanel1.Text = "正在执行脚本查询，请稍候.....";

            //ListView选中行内容
            string listViewTreeNode = this.listView1.SelectedItems[0].Text;

            foreach (TreeNode mainNode in this.treeView1.SelectedNode.Nodes)
            {
                switch (mainNode.Tag.ToString())
                {
                    case "db":
                        if (mainNode.Text == listViewTreeNode)
                        {
                            string proceduredb = listViewTreeNode;
                            string strSql = dsb.GetPROCCode(proceduredb);
                            this.richTextSql.Text = strSql;
                            LoadDbQuery();
                        }
                        break;
                    case "table":
                    case "view":
                        if (mainNode.Text == listViewTreeNode)
                        {
                            string proceduredb = mainNode.Parent.Parent.ToString().Remove(0, 10);
                            string tableName = listViewTreeNode;
                            string strSql = dsb.GetPROCCode(proceduredb, tableName);
                            this.richTextSql.Text = strSql;
                            LoadDbQuery();
                        }
                        break;
                    case "tableroot":
                    case "viewroot":
                        foreach (TreeNode subNode in mainNode.Nodes)
                        {
                            if (subNode.Text == listViewTreeNode)
                            {
                                string proceduredb = subNode.Parent.Parent.ToString().Remove(0, 10);
                                string tableName = listViewTreeNode;
                                string strSql = dsb.GetPROCCode(proceduredb, tableName);
                                this.richTextSql.Text = strSql;
                                LoadDbQuery();
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            statusBarPanel1.Text = "查询完成。";
            this.Cursor = Cursors.Default;
            #endregion
        }
        #endregion

		#region 主窗体
		/// <summary>
		/// Filled in main_Load and replaced after the options dialog. Code-generator handlers read
		/// the DAL type, application frame, namespace, folder and font from it.
		/// </summary>
		private ModuleSettings setting;
		/// <summary>
		/// Replaced at each login. It carries a real connection string only after a SQL Server
		/// login.
		/// </summary>
		private SqlConnection connect = new SqlConnection();

		private void main_Load(object sender, System.EventArgs e)
		{
			// The settings must be loaded before LoadSetting and before the login, because
			// mItem_Sys_Con_Click picks its login form from setting.DbType.
			setting = ModuleConfig.GetSettings();
			LoadSetting();
			menuTool_SqlMana_Click(sender, e);
			mItem_Sys_Con_Click(sender, e);
		}

		/// <summary>
		/// 最小化时隐藏到系统托盘
		/// </summary>
		private void main_Layout(object sender, LayoutEventArgs e)
		{
			//从托盘显示时 Show() 也引发 Layout, 此时托盘图标还在, 不再隐藏
			if (this.WindowState == FormWindowState.Minimized && !notifyIcon1.Visible)
			{
				// When the window is minimized it is hidden from the taskbar and the tray icon is
				// shown. Double-clicking the icon restores it through notifyIcon1_DoubleClick.
				this.Hide();
				notifyIcon1.Visible = true;
			}
		}

		private void mnuItem_Exit_Click(object sender, System.EventArgs e)
		{
			mnuEXIT_Click(sender, e);
		}
		#endregion

		#region 连接和浏览
		/// <summary>
		/// 重新连接服务器：按 setting.DbType 打开对应的登录窗体
		/// </summary>
		private void mItem_Sys_Con_Click(object sender, System.EventArgs e)
		{
			// Each branch returns early on a cancelled login, so the previous connection, helpers
			// and tree stay as they were.
			switch (setting.DbType)
			{
				case "Oracle":
					if (loginOra.ShowDialog(this) != DialogResult.OK)
						return;
					ip = loginOra.txtServer.Text;
					// The Oracle connection string is built from the server, user and password
					// text boxes as they stand.
					constr = "Data Source=" + ip + ";User ID=" + loginOra.txtUser.Text + ";Password=" + loginOra.txtPass.Text;
					dbobj = new DbObjectOra(constr);
					connect = new SqlConnection();	//存储过程执行、备份和恢复只对 SQL Server
					break;
				case "OleDb":
					if (loginOledb.ShowDialog(this) != DialogResult.OK)
						return;
					constr = loginOledb.txtConstr.Text;
					// The root node's label becomes the file name when one is given, and the whole
					// connection string otherwise.
					ip = loginOledb.txtFile.Text != "" ? loginOledb.txtFile.Text : constr;
					dbobj = new DbObjectOleDb(constr);
					connect = new SqlConnection();	//存储过程执行、备份和恢复只对 SQL Server
					break;
				default:
					if (login.ShowDialog(this) != DialogResult.OK)
						return;
					ip = login.txtServer.Text;
					// Windows authentication uses SSPI and opens master as the initial catalog.
					if (login.radioButton1.Checked)//Windows身份验证
					{
						constr = "Integrated Security=SSPI;"
							+ "Data Source=" + ip + ";"
							+ "Initial Catalog=master";
					}
					else//Microsoft SQL Server身份验证
					{
						string user = login.txtUser.Text;
						string pass = login.txtPass.Text;
						// The password setting is left out when the password is empty. For
						// example, user "sa" yields "user id=sa;initial catalog=master;...".
						if (pass == "")
						{
							constr = "user id=" + user + ";initial catalog=master;data source=" + ip + ";Connect Timeout=30";
						}
						else
						{
							constr = "user id=" + user + ";password=" + pass + ";initial catalog=master;data source=" + ip + ";Connect Timeout=30";
						}
					}
					connect = new SqlConnection(constr);
					dbobj = new DbObjectSQL(constr);
					break;
			}
			// The script and code builders are recreated around the new dbobj, so they always use
			// the current connection.
			dsb = new DbScriptBuilder(dbobj);
			cb = new LTP.CodeBuild.CodeBuilder(dbobj);
			this.CreatTree();
		}

		/// <summary>
		/// 创建树：服务器 → 数据库 → 表/视图 文件夹 → 表、视图
		/// </summary>
		private void CreatTree()
		{
			// BeginUpdate suspends repainting while every database, table and view is added. It is
			// matched by EndUpdate on both the success and error paths.
			this.Cursor = Cursors.WaitCursor;
			treeView1.BeginUpdate();
			treeView1.Nodes.Clear();
			listView1.Items.Clear();
			comboBox1.Items.Clear();
			// The image indices follow the node kind: 0 for the server, 1 for a database, 2 for a
			// folder, 3 for a table and 4 for a view.
			TreeNode root = AddTreeNode(treeView1.Nodes, ip, "server", 0);
			try
			{
				foreach (string db in dbobj.GetDBList())
				{
					TreeNode dbnode = AddTreeNode(root.Nodes, db, "db", 1);
					TreeNode tabroot = AddTreeNode(dbnode.Nodes, "表", "tableroot", 2);
					foreach (string tab in dbobj.GetTables(db))
						AddTreeNode(tabroot.Nodes, tab, "table", 3);
					TreeNode viewroot = AddTreeNode(dbnode.Nodes, "视图", "viewroot", 2);
					foreach (string view in dbobj.GetViews(db))
						AddTreeNode(viewroot.Nodes, view, "view", 4);
					comboBox1.Items.Add(db);
				}
			}
			catch (Exception ex)
			{
				// On any listing error the partly built tree and database list are discarded, so
				// only the empty tree and an error box remain.
				treeView1.Nodes.Clear();
				comboBox1.Items.Clear();
				treeView1.EndUpdate();
				this.Cursor = Cursors.Default;
				MessageBox.Show(this, ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
				return;
			}
			root.Expand();
			treeView1.EndUpdate();
			this.Cursor = Cursors.Default;
			// Setting SelectedNode raises AfterSelect, which fills the list with the databases and
			// sets TreeClickNode.
			treeView1.SelectedNode = root;
		}

		private TreeNode AddTreeNode(TreeNodeCollection nodes, string text, string tag, int image)
		{
			TreeNode node = new TreeNode(text);
			node.Tag = tag;
			// The same image is used for the selected state, so a node's icon does not change when
			// it is clicked.
			node.ImageIndex = image;
			node.SelectedImageIndex = image;
			nodes.Add(node);
			return node;
		}

		/// <summary>
		/// 选中树节点：在列表中显示其内容，数据库和表的下拉框随之改变
		/// </summary>
		private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
		{
			// Runs for mouse, keyboard and program selection. It rebuilds the list for the new
			// node, then points the combo boxes at the node's database and table.
			TreeNode node = e.Node;
			TreeClickNode = node;	//工具菜单作用于选中的节点（键盘、列表双击选中时也是）
			listView1.BeginUpdate();
			// The old sorter is removed so the new items are not re-sorted by a column from the
			// previous view. Resetting listSortColumn makes the next header click sort ascending.
			listView1.ListViewItemSorter = null;
			listSortColumn = -1;
			listView1.Items.Clear();
			listView1.Columns.Clear();
			switch (node.Tag.ToString())
			{
				case "server":
					listView1.Columns.Add("名称", 160, HorizontalAlignment.Left);
					foreach (TreeNode dbnode in node.Nodes)
						AddListItem(dbnode);
					listView1.View = View.LargeIcon;
					listView1.LargeImageList = dblarimageList;
					break;
				case "db":
				case "tableroot":
				case "viewroot":
					listView1.Columns.Add("名称", 200, HorizontalAlignment.Left);
					listView1.Columns.Add("类型", 80, HorizontalAlignment.Left);
					// A db node's children are the two folders, so the tables and views one level
					// further down are listed. A folder node lists its own children.
					foreach (TreeNode child in node.Nodes)
					{
						if (node.Tag.ToString() != "db")
							AddListItem(child);
						else
						{
							foreach (TreeNode tabnode in child.Nodes)
								AddListItem(tabnode);
						}
					}
					listView1.View = View.List;
					listView1.SmallImageList = img_tabsmall;
					break;
				case "table":
				case "view":
					// A table or view node's grandparent is the db node. The heads and fields
					// arrays are parallel, so their lengths must stay equal.
					DataTable dt = dbobj.GetColumnInfoList(node.Parent.Parent.Text, node.Text);
					string[] heads = { "列名", "序号", "数据类型", "长度", "精度", "小数位数", "标识", "主键", "允许空", "默认值" };
					string[] fields = { "ColumnName", "colorder", "TypeName", "Length", "Preci", "Scale", "IsIdentity", "isPK", "cisNull", "defaultVal" };
					foreach (string head in heads)
						listView1.Columns.Add(head, head == heads[0] ? 110 : 70, HorizontalAlignment.Left);
					foreach (DataRow dr in dt.Rows)
					{
						ListViewItem item = new ListViewItem(dr[fields[0]].ToString());
						for (int i = 1; i < fields.Length; i++)
							item.SubItems.Add(dr[fields[i]].ToString());
						listView1.Items.Add(item);
					}
					listView1.View = View.Details;
					listView1.SmallImageList = imglist_fild;
					break;
			}
			listView1.EndUpdate();
			statusBarPanel1.Text = "共 " + listView1.Items.Count + " 项";

			//数据库和表的下拉框
			TreeNode dbNode = node;
			// Walks up until a db node is found. For the server node this reaches null, and the
			// combo boxes are left unchanged.
			while (dbNode != null && dbNode.Tag.ToString() != "db")
				dbNode = dbNode.Parent;
			if (dbNode != null)
			{
				// The database combo is set first because its change handler refills comboBox2,
				// which the table lookup then searches. Views and folders clear the table
				// selection to -1.
				comboBox1.SelectedIndex = comboBox1.Items.IndexOf(dbNode.Text);
				comboBox2.SelectedIndex = node.Tag.ToString() == "table" ? comboBox2.Items.IndexOf(node.Text) : -1;
			}
		}

		//列表项对应的树节点存于 Tag，双击时打开
		private void AddListItem(TreeNode node)
		{
			// Database items get no type column. Table nodes show "表" and anything else shows
			// "视图". The Tag lets double-click and the list menus find the node again.
			ListViewItem item = new ListViewItem(node.Text);
			if (node.Tag.ToString() != "db")
				item.SubItems.Add(node.Tag.ToString() == "table" ? "表" : "视图");
			item.Tag = node;
			listView1.Items.Add(item);
		}

		/// <summary>
		/// 树的单击节点（左右键），右键时弹出菜单
		/// </summary>
		private void treeView1_MouseUp(object sender, MouseEventArgs e)
		{
			// Any button selects the node under the pointer, so a right-click menu acts on that
			// node through TreeClickNode. Clicks on empty space do nothing.
			TreeNode node = treeView1.GetNodeAt(e.X, e.Y);
			if (node == null)
				return;
			treeView1.SelectedNode = node;
			if (e.Button == MouseButtons.Right)
				contxtMenu_LeftTree.Show(treeView1, new Point(e.X, e.Y));
		}

		/// <summary>
		/// 双击列表项：选中对应的树节点
		/// </summary>
		private void listView1_DoubleClick(object sender, System.EventArgs e)
		{
			if (listView1.SelectedItems.Count < 1)
				return;
			// Column rows shown for a table have no Tag, so double-clicking them does nothing.
			TreeNode node = listView1.SelectedItems[0].Tag as TreeNode;
			if (node != null)
			{
				node.EnsureVisible();
				treeView1.SelectedNode = node;
			}
		}

		private int listSortColumn = -1;
		private bool listSortDesc;

		/// <summary>
		/// 按列排序，再次单击同一列时反向
		/// </summary>
		private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// Clicking the same column flips the order. For example, clicking column 2 three times
			// gives ascending, descending, then ascending. A new column always starts ascending.
			listSortDesc = e.Column == listSortColumn && !listSortDesc;
			listSortColumn = e.Column;
			listView1.ListViewItemSorter = new ListViewItemComparer(e.Column, listSortDesc);
			listView1.Sort();
		}

		/// <summary>
		/// 列表排序：两边都是数字时按数值比较，否则按文字比较
		/// </summary>
		private class ListViewItemComparer : System.Collections.IComparer
		{
			private int col;
			private bool desc;
			public ListViewItemComparer(int column, bool desc)
			{
				this.col = column;
				this.desc = desc;
			}
			public int Compare(object x, object y)
			{
				string a = ((ListViewItem)x).SubItems[col].Text;
				string b = ((ListViewItem)y).SubItems[col].Text;
				decimal da, db;
				// Both texts must parse as decimals for a numeric comparison. "10" sorts after "9"
				// numerically but before it as text. Mixed or non-numeric pairs use a
				// culture-aware string comparison.
				int r = decimal.TryParse(a, out da) && decimal.TryParse(b, out db) ? da.CompareTo(db) : string.Compare(a, b);
				return desc ? -r : r;
			}
		}

		/// <summary>
		/// 数据库选择改变：列出该库的表
		/// </summary>
		private void comboBox1_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// The table list is always cleared first, so an empty database selection leaves it
			// empty. FollowTab calls this with null arguments to refresh the tables after a rename
			// or delete.
			comboBox2.Items.Clear();
			querybardbPanel3.Text = comboBox1.Text;
			if (comboBox1.Text == "")
				return;
			foreach (string tab in dbobj.GetTables(comboBox1.Text))
				comboBox2.Items.Add(tab);
		}

		/// <summary>
		/// 数据库管理器：显示树和列表
		/// </summary>
		private void menuTool_SqlMana_Click(object sender, System.EventArgs e)
		{
			// Switches to the browser view by showing the list and hiding both the query panel and
			// the generator tabs.
			mainState = FormState.DBManage;
			panel_SqlQuery.Visible = false;
			tabControlmain.Visible = false;
			listView1.Visible = true;
		}

		private void toolBar1_ButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			// The clicked toolbar button is compared with each known button in turn. A button not
			// listed here does nothing.
			if (e.Button == toolBarBtn_connect)
				mItem_Sys_Con_Click(sender, e);
			else if (e.Button == toolBarBtn_SqlMana)
				menuTool_SqlMana_Click(sender, e);
			else if (e.Button == toolBarBtn_Query)
				menuTool_SqlQuer_Click(sender, e);
			else if (e.Button == toolBarBtn_DbToCode)
				menuTool_DbToCode_Click(sender, e);
			else if (e.Button == toolBarBtn_ExecSql)
				menuQuery_Exec_Click(sender, e);
			else if (e.Button == toolBarBtn_word)
				menuTool_DbToWord_Click(sender, e);
			else if (e.Button == toolBarBtn_ProExp)
				menuTool_ProExp_Click(sender, e);
			else if (e.Button == toolBarBtn_Exit)
				mnuItem_Exit_Click(sender, e);
		}
		#endregion

		#region 查询分析器
		private void menuTool_SqlQuer_Click(object sender, System.EventArgs e)
		{
			LoadDbQuery();
		}

		/// <summary>
		/// 右侧显示查询分析器
		/// </summary>
		private void LoadDbQuery()
		{
			// Shows the query panel filling the right side and updates its status bar with the
			// server label and the selected database. Script commands call this after filling
			// richTextSql.
			mainState = FormState.DBQuery;
			listView1.Visible = false;
			tabControlmain.Visible = false;
			panel_SqlQuery.Visible = true;
			panel_SqlQuery.Dock = DockStyle.Fill;
			panel_SqlQuery.BringToFront();
			querybarserverPanel2.Text = ip;
			querybardbPanel3.Text = this.comboBox1.Text;
		}

		/// <summary>
		/// 保存当前编辑器的内容
		/// </summary>
		private void mItem_Sys_Save_Click(object sender, System.EventArgs e)
		{
			// In the query view the SQL editor is saved. Any other state, including the browser
			// view, saves the first editor found on the generator's selected tab. Nothing happens
			// if there is none.
			TextEditorControl editor = richTextSql;
			if(mainState != FormState.DBQuery)
			{
				editor = FindEditor(tabControlmain.SelectedTab);
			}
			if(editor == null)
			{
				return;
			}
			SaveFileDialog sfd=new SaveFileDialog();
			sfd.Title = "保存为";
			sfd.Filter="All files (*.*)|*.*";
			if(sfd.ShowDialog(this) == DialogResult.OK)
			{
				StreamWriter sw=new StreamWriter(sfd.FileName,false,System.Text.Encoding.Default);
				sw.Write(editor.Text);
				sw.Flush();
				sw.Close();
			}
		}

		private TextEditorControl FindEditor(Control parent)
		{
			if(parent == null)
			{
				return null;
			}
			foreach(Control c in parent.Controls)
			{
				// The search is depth-first in control order, and the first TextEditorControl
				// found wins.
				TextEditorControl editor = c as TextEditorControl ?? FindEditor(c);
				if(editor != null)
				{
					return editor;
				}
			}
			return null;
		}
		#endregion

		#region 代码生成器
		private void menuTool_DbToCode_Click(object sender, System.EventArgs e)
		{
			LoadDbToCode();
		}

		/// <summary>
		/// 右侧显示代码生成器的各页
		/// </summary>
		private void LoadDbToCode()
		{
			mainState = FormState.DbToCode;
			listView1.Visible = false;
			panel_SqlQuery.Visible = false;
			tabControlmain.Dock = DockStyle.Fill;
			tabControlmain.Visible = true;
			tabControlmain.BringToFront();
			// The fields are restored from the saved settings. A DALType matching none of the
			// three values leaves all three radio buttons unchecked.
			txtNamespace.Text = setting.StrNameSpace;
			txtFolder.Text = setting.Folder;
			radbtn_DAL_SQL.Checked = setting.DALType == "sql";
			radbtn_DAL_Param.Checked = setting.DALType == "Param";
			radbtn_DAL_Proc.Checked = setting.DALType == "Proc";
			// Loads the helper template for whichever radio button is checked, so the base-class
			// editor is never stale when the view opens.
			rad_Class_CheckedChanged(this, System.EventArgs.Empty);
			SetTextBoxFont();
		}

		/// <summary>
		/// 选择表：类名取表名，主键取第一个（非空主键或自增）列
		/// </summary>
		private void comboBox2_SelectedValueChanged(object sender, System.EventArgs e)
		{
			// The model name follows the table name. The key fields are cleared first so a table
			// without a detected key does not keep the previous table's key.
			string selectedTableName = this.comboBox2.Text;
			txtModelName.Text = selectedTableName;
			txtFiledPK.Text = "";
			lblFiledPKType.Text = "";
			if (selectedTableName == "")
			{
				return;
			}
			DataRow key = DbScriptBuilder.KeyColumn(dbobj.GetColumnInfoList(this.comboBox1.Text, selectedTableName));
			if (key != null)
			{
				txtFiledPK.Text = key["ColumnName"].ToString();
				lblFiledPKType.Text = key["TypeName"].ToString();
			}
		}

		private void SetTextBoxFont()
		{
			// One Font object is shared by all nine generator and procedure editors.
			Font font = new Font(setting.EditFont, setting.EditFontSize);
			foreach (TextEditorControl editor in new TextEditorControl[] { richTextModel, richTextDAL, richTextBoxIDAL, richTextBoxDALFact, richTextBoxBLL, richTextBoxHtml, richTextWebcs, richTextDbManager, richtxt_CreatProc })
			{
				editor.Font = font;
			}
		}

		private void LoadBaseClass(string path)
		{
			// The path is relative to the working directory. A missing file throws to the caller,
			// because nothing here catches it.
			StreamReader sr = new StreamReader(path, System.Text.Encoding.Default);
			richTextDbManager.Text = sr.ReadToEnd();
			sr.Close();
		}
		#endregion

		#region 系统设置
		private void mItem_Sys_Set_Click(object sender, System.EventArgs e)
		{
			mnuCode_option_Click(sender, e);
		}
		#endregion

		#region 脚本和存储过程
		private void Treemnu_Script_Click(object sender, System.EventArgs e)
		{
			// Kind 0 asks NodeScript for create scripts and kind 1 for stored procedures. Both the
			// tree menu and the tools menu use the clicked tree node.
			ShowScript(TreeClickNode, 0);
		}

		private void Treemnu_Proc_Click(object sender, System.EventArgs e)
		{
			ShowScript(TreeClickNode, 1);
		}

		private void menuTool_Scrip_Click(object sender, System.EventArgs e)
		{
			ShowScript(TreeClickNode, 0);
		}

		private void menuTool_Proc_Click(object sender, System.EventArgs e)
		{
			ShowScript(TreeClickNode, 1);
		}

		private void Treemnu_File_Scrip_Click(object sender, System.EventArgs e)
		{
			SaveScript(TreeClickNode, 0);
		}

		private void Treemnu_File_Proc_Click(object sender, System.EventArgs e)
		{
			// This tree menu item saves procedures through menuTool_File_Proc_Click rather than
			// SaveScript, so it handles only db and table nodes.
			menuTool_File_Proc_Click(sender, e);
		}

		private void Treemnu_File_Tabdata_Click(object sender, System.EventArgs e)
		{
			SaveScript(TreeClickNode, 2);
		}

		private void menuTool_File_Scrip_Click(object sender, System.EventArgs e)
		{
			SaveScript(TreeClickNode, 0);
		}

		private void mnuLview_File_Scrip_Click(object sender, System.EventArgs e)
		{
			// The list-menu variants act on the node stored in the selected item's Tag. When
			// nothing is selected, they get null and do nothing after the warning.
			SaveScript(ListSelectedNode(), 0);
		}

		private void mnuLview_File_Proc_Click(object sender, System.EventArgs e)
		{
			SaveScript(ListSelectedNode(), 1);
		}

		private void mnuLview_File_TabData_Click(object sender, System.EventArgs e)
		{
			SaveScript(ListSelectedNode(), 2);
		}

		private void Treemnu_Rename_Click(object sender, System.EventArgs e)
		{
			RenameTab(TreeClickNode);
		}

		private void Treemnu_Del_Click(object sender, System.EventArgs e)
		{
			DeleteTab(TreeClickNode);
		}

		private void mnuLview_Rename_Click(object sender, System.EventArgs e)
		{
			RenameTab(ListSelectedNode());
		}

		private void mnuLview_Deltab_Click(object sender, System.EventArgs e)
		{
			DeleteTab(ListSelectedNode());
		}

		private void Treemnu_Bak_Click(object sender, System.EventArgs e)
		{
			// Backup and restore apply only to database nodes. The name is bracket-quoted with "]"
			// doubled, and the chosen file path is passed as a parameter.
			if(TreeClickNode==null || TreeClickNode.Tag.ToString()!="db")
				return;
			SaveFileDialog sfd=new SaveFileDialog();
			sfd.Title="备份数据库";
			sfd.Filter="bak files (*.bak)|*.bak|All files (*.*)|*.*";
			if(sfd.ShowDialog(this)==DialogResult.OK)
				RunBakRestore("BACKUP DATABASE ["+TreeClickNode.ToString().Remove(0,10).Replace("]","]]")+"] TO DISK = @path WITH INIT",sfd.FileName,"备份");
		}

		private void Treemnu_Restore_Click(object sender, System.EventArgs e)
		{
			if(TreeClickNode==null || TreeClickNode.Tag.ToString()!="db")
				return;
			OpenFileDialog ofd=new OpenFileDialog();
			ofd.Title="恢复数据库";
			ofd.Filter="bak files (*.bak)|*.bak|All files (*.*)|*.*";
			// The tree is rebuilt only after a successful restore, so its tables reflect the
			// restored database.
			if(ofd.ShowDialog(this)==DialogResult.OK && RunBakRestore("RESTORE DATABASE ["+TreeClickNode.ToString().Remove(0,10).Replace("]","]]")+"] FROM DISK = @path",ofd.FileName,"恢复"))
				CreatTree();
		}

		/// <summary>
		/// 在 master 中执行备份或恢复, 文件路径作参数
		/// </summary>
		private bool RunBakRestore(string sql,string path,string what)
		{
			// Returns true only when the command finished without an exception. Success and
			// failure are both reported in a message box.
			bool ok=false;
			try
			{
				// 连接池中还连着该库的连接会使恢复失败
				SqlConnection.ClearAllPools();
				if(connect.State == ConnectionState.Closed)
				{
					connect.Open();
				}
				// Both commands run on the same connection after "use master", so the target
				// database is not the connection's current database.
				SqlCommand cmd=new SqlCommand("use master",connect);
				cmd.ExecuteNonQuery();
				cmd.CommandText=sql;
				cmd.Parameters.AddWithValue("@path",path);
				cmd.ExecuteNonQuery();
				ok=true;
				MessageBox.Show(this,"数据库"+what+"成功！","完成",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
			catch(Exception ex)
			{
				MessageBox.Show(this,"数据库"+what+"失败！\r\n"+ex.Message,"系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
			// The connection is closed after success and failure alike.
			connect.Close();
			return ok;
		}

		/// <summary>
		/// 节点的脚本: 0 创建脚本, 1 存储过程, 2 表数据; 库给出其所有表的, 表或视图给出它自己的
		/// </summary>
		private string NodeScript(TreeNode node,int kind)
		{
			// Kind 0 gives create scripts and kind 1 gives stored procedures. Any other value
			// gives data scripts.
			string tag=node.Tag.ToString();
			if(tag=="db")
			{
				string dbName=node.ToString().Remove(0,10);
				if(kind==0)
					return dsb.CreateDBTabScript(dbName);
				if(kind==1)
					return dsb.GetPROCCode(dbName);
				// For a whole database, the per-table data scripts are joined in the order
				// GetTables returns them.
				StringBuilder sb=new StringBuilder();
				foreach(string tab in dbobj.GetTables(dbName))
					sb.Append(dsb.CreateTabScriptBySQL(dbName,tab));
				return sb.ToString();
			}
			// Table and view nodes sit two levels below their db node.
			string procDbName=node.Parent.Parent.ToString().Remove(0,10);
			string tableName=node.ToString().Remove(0,10);
			if(kind==0)
				return dsb.CreateTabScript(procDbName,tableName);
			if(kind==1)
				return dsb.GetPROCCode(procDbName,tableName);
			return dsb.CreateTabScriptBySQL(procDbName,tableName);
		}

		private static bool IsScriptNode(TreeNode node)
		{
			// Only database, table and view nodes have scripts. Null, server and folder nodes are
			// rejected, so callers can pass ListSelectedNode's null result straight in.
			return node!=null && (node.Tag.ToString()=="db" || node.Tag.ToString()=="table" || node.Tag.ToString()=="view");
		}

		/// <summary>
		/// 脚本显示到查询窗口
		/// </summary>
		private void ShowScript(TreeNode node,int kind)
		{
			if(!IsScriptNode(node))
				return;
			this.Cursor = Cursors.WaitCursor;
			statusBarPanel1.Text = "正在执行脚本查询，请稍候.....";
			// The script is built synchronously on the UI thread, which is why the wait cursor is
			// shown around it.
			this.richTextSql.Text = NodeScript(node,kind);
			LoadDbQuery();
			statusBarPanel1.Text = "查询完成。";
			this.Cursor = Cursors.Default;
		}

		/// <summary>
		/// 脚本保存到用户选择的文件
		/// </summary>
		private void SaveScript(TreeNode node,int kind)
		{
			if(!IsScriptNode(node))
				return;
			SaveFileDialog sfd=new SaveFileDialog();
			sfd.Title="保存当前脚本";
			sfd.Filter="sql files (*.sql)|*.sql|All files (*.*)|*.*";
			if(sfd.ShowDialog(this)==DialogResult.OK)
			{
				this.Cursor = Cursors.WaitCursor;
				// The script is built only after a file has been chosen, so cancelling the dialog
				// avoids the database work.
				string strSql=NodeScript(node,kind);
				StreamWriter sw=new StreamWriter(sfd.FileName,false,System.Text.Encoding.Default);
				sw.Write(strSql);
				sw.Flush();
				sw.Close();
				this.Cursor = Cursors.Default;
				MessageBox.Show("脚本生成成功！","完成",MessageBoxButtons.OK,MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// 列表中选中项对应的树节点
		/// </summary>
		private TreeNode ListSelectedNode()
		{
			// Warns and returns null when nothing is selected. Items without a tree node, such as
			// table column rows, also give null.
			if (listView1.SelectedItems.Count < 1)
			{
				System.Windows.Forms.MessageBox.Show(this, "请先选择数据项！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}
			return listView1.SelectedItems[0].Tag as TreeNode;
		}

		/// <summary>
		/// 表改名或删除后, 列表中它的项和表的下拉框随之改变
		/// </summary>
		private ListViewItem FollowTab(TreeNode node,string dbName)
		{
			// The table combo is refilled only when the affected database is the one selected
			// there. The returned item is the list entry whose Tag is this node, or null if the
			// list shows something else.
			if(comboBox1.Text==dbName)
				comboBox1_SelectedValueChanged(null,null);
			foreach(ListViewItem item in listView1.Items)
				if(item.Tag==node)
					return item;
			return null;
		}

		/// <summary>
		/// 重命名表
		/// </summary>
		private void RenameTab(TreeNode node)
		{
			if(node==null || node.Tag.ToString()!="table")
				return;
			string dbName=node.Parent.Parent.ToString().Remove(0,10);
			// InputBox returns an empty string on Cancel, so cancelling, an empty name or an
			// unchanged name all do nothing.
			string newName=Microsoft.VisualBasic.Interaction.InputBox("请输入表 "+node.Text+" 的新名称：","重命名",node.Text,-1,-1).Trim();
			if(newName=="" || newName==node.Text)
				return;
			try
			{
				dbobj.RenameTable(dbName,node.Text,newName);
				// The tree and list are renamed only after dbobj.RenameTable succeeds. On an
				// exception both still show the old name.
				node.Text=newName;
				ListViewItem item=FollowTab(node,dbName);
				if(item!=null)
					item.Text=newName;
			}
			catch(Exception ex)
			{
				MessageBox.Show(this,"重命名失败！\r\n"+ex.Message,"系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}

		/// <summary>
		/// 删除表
		/// </summary>
		private void DeleteTab(TreeNode node)
		{
			// Only table nodes can be deleted, and only after the user confirms with OK.
			if(node==null || node.Tag.ToString()!="table")
				return;
			if(MessageBox.Show(this,"你确认要删除表 "+node.Text+" 吗？","系统提示",MessageBoxButtons.OKCancel,MessageBoxIcon.Question)!=DialogResult.OK)
				return;
			try
			{
				string dbName=node.Parent.Parent.ToString().Remove(0,10);
				// The list item is removed before the tree node, while the node can still be
				// matched through the item's Tag.
				dbobj.DeleteTable(dbName,node.Text);
				ListViewItem item=FollowTab(node,dbName);
				if(item!=null)
					item.Remove();
				node.Remove();
			}
			catch(Exception ex)
			{
				MessageBox.Show(this,"删除失败！\r\n"+ex.Message,"系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
			}
		}
		#endregion

		#region 其它工具
		/// <summary>
		/// 生成数据库文档（Word可以打开的网页文件）
		/// </summary>
		private void menuTool_DbToWord_Click(object sender, System.EventArgs e)
		{
			// Documents the database selected in comboBox1, not the tree selection.
			string dbName = this.comboBox1.Text;
			if(dbName == "")
			{
				MessageBox.Show(this, "请先选择数据库！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Title = "保存数据库文档";
			sfd.Filter = "Word文档 (*.doc)|*.doc|网页文件 (*.htm)|*.htm|All files (*.*)|*.*";
			sfd.FileName = dbName + ".doc";
			if(sfd.ShowDialog(this) != DialogResult.OK)
				return;
			this.Cursor = Cursors.WaitCursor;
			statusBarPanel1.Text = "正在生成数据库文档，请稍候.....";
			// UTF-8 is used here to match the charset declared in the document's meta tag.
			StreamWriter sw = new StreamWriter(sfd.FileName, false, System.Text.Encoding.UTF8);
			sw.Write(GetDbDocument(dbName));
			sw.Close();
			statusBarPanel1.Text = "文档生成完成。";
			this.Cursor = Cursors.Default;
			MessageBox.Show(this, "数据库文档生成成功！", "完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// 数据库文档：每个表一节，列出各列的信息
		/// </summary>
		private string GetDbDocument(string dbName)
		{
			string[] heads = {"序号", "列名", "类型", "长度", "小数位数", "标识", "主键", "允许空", "默认值"};
			string[] cols = {"colorder", "ColumnName", "TypeName", "Length", "Scale", "IsIdentity", "isPK", "cisNull", "defaultVal"};
			StringBuilder html = new StringBuilder();
			// Writes HTML with the Office namespaces, so Word can open the .doc file as a
			// document.
			html.Append("<html xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:w=\"urn:schemas-microsoft-com:office:word\">\r\n<head>\r\n");
			html.Append("<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">\r\n<title>" + HtmlText(dbName) + "</title>\r\n");
			html.Append("<style>table{border-collapse:collapse;font-size:9pt} th,td{border:1px solid #000;padding:2px 6px}</style>\r\n</head>\r\n<body>\r\n");
			html.Append("<h2>数据库 " + HtmlText(dbName) + " 表结构</h2>\r\n");
			// Each table gets a heading and a table. The heads and cols arrays are parallel, so a
			// column added to one needs the same position in the other.
			foreach(string table in dbobj.GetTables(dbName))
			{
				html.Append("<h3>表：" + HtmlText(table) + "</h3>\r\n<table>\r\n<tr>");
				foreach(string head in heads)
					html.Append("<th>" + head + "</th>");
				html.Append("</tr>\r\n");
				foreach(DataRow row in dbobj.GetColumnInfoList(dbName, table).Rows)
				{
					html.Append("<tr>");
					foreach(string col in cols)
					{
						string val = row[col].ToString();
						// Empty values become a non-breaking space so each cell still has content.
						// Other values are escaped before insertion.
						html.Append("<td>" + (val == "" ? "&nbsp;" : HtmlText(val)) + "</td>");
					}
					html.Append("</tr>\r\n");
				}
				html.Append("</table>\r\n");
			}
			html.Append("</body>\r\n</html>\r\n");
			return html.ToString();
		}

		private static string HtmlText(string text)
		{
			// "&" is replaced first so the entities added next are not escaped twice. For example,
			// "a<b&c" becomes "a&lt;b&amp;c". Quotes are left alone because the text is only
			// placed in element content.
			return text.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
		}

		/// <summary>
		/// WEB项目发布
		/// </summary>
		private void menuTool_ProExp_Click(object sender, System.EventArgs e)
		{
			ProExport frm = new ProExport();
			frm.ShowDialog(this);
		}

		/// <summary>
		/// C#代码转换为VB.NET
		/// </summary>
		private void menuTool_CS2VB_Click(object sender, System.EventArgs e)
		{
			CodeConvert frm = new CodeConvert();
			frm.ShowDialog(this);
		}

		/// <summary>
		/// 帮助手册：程序目录下的help.htm
		/// </summary>
		private void mItem_Help_h_Click(object sender, System.EventArgs e)
		{
			// The help page is looked up beside the executable, not in the working directory.
			OpenShell(Path.Combine(Application.StartupPath, "help.htm"));
		}

		/// <summary>
		/// 意见和建议：新建一封邮件
		/// </summary>
		private void mItem_Help_Advice_Click(object sender, System.EventArgs e)
		{
			// Opens a new mail with no recipient and a percent-encoded subject.
			OpenShell("mailto:?subject=" + Uri.EscapeDataString("代码生成器的意见和建议"));
		}

		/// <summary>
		/// 用系统关联的程序打开文件或链接
		/// </summary>
		private void OpenShell(string target)
		{
			// On Unix the target is handed to xdg-open in quotes. Elsewhere Process.Start opens it
			// through its associated program. A failure is shown with the target and message
			// rather than thrown.
			try
			{
				// Mono 不会替文档或链接寻找关联程序，Linux 下交给 xdg-open
				if(Environment.OSVersion.Platform == PlatformID.Unix)
					System.Diagnostics.Process.Start("xdg-open", "\"" + target + "\"");
				else
					System.Diagnostics.Process.Start(target);
			}
			catch(Exception ex)
			{
				MessageBox.Show(this, "无法打开：" + target + "\r\n" + ex.Message, "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}

		private void mItem_Help_about_Click(object sender, System.EventArgs e)
		{
			mnuAbout_Click(sender, e);
		}
		#endregion
    }
}
