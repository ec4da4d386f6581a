/*
 * Dialog that writes generated source files for each checked table in one pass. The constructor
 * loads the saved module settings and picks an IDbObject implementation from setting.DbType,
 * falling back to DbObjectSQL for any value other than Oracle or OleDb. That object fills the
 * database list when the form loads, and refills the table list whenever the selected database
 * changes. The generate button checks the input, then calls ExportTable once per checked table.
 * ExportTable configures a CodeBuilder from the settings and the table's key column, and writes
 * five files through WriteFile, one per layer subfolder.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using LTP.CodeBuild;

namespace DbToCode
{
	/// <summary>
	/// 代码自动输出：为所选的表批量生成各层代码文件。
	/// </summary>
	public class CodeExport : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cmbDB;
		private System.Windows.Forms.CheckedListBox chkListTable;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		private ModuleSettings setting;
		private IDbObject dbobj;

		public CodeExport()
		{
			InitializeComponent();

			// setting is kept for the dialog's lifetime: the DbObject choice below and every
			// code-generation option in ExportTable are read from it.
			setting = ModuleConfig.GetSettings();
			// 按数据库类型取当前连接的数据库对象。
			switch (setting.DbType)
			{
				case "Oracle":
					dbobj = new DbObjectOra(main.constr);
					break;
				case "OleDb":
					dbobj = new DbObjectOleDb(main.constr);
					break;
				default:
					dbobj = new DbObjectSQL(main.constr);
					break;
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.cmbDB = new System.Windows.Forms.ComboBox();
			this.chkListTable = new System.Windows.Forms.CheckedListBox();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(72, 16);
			this.label1.Text = "数据库：";
			// 
			// cmbDB
			// 
			this.cmbDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDB.Location = new System.Drawing.Point(88, 16);
			this.cmbDB.Name = "cmbDB";
			this.cmbDB.Size = new System.Drawing.Size(260, 20);
			this.cmbDB.SelectedIndexChanged += new System.EventHandler(this.cmbDB_SelectedIndexChanged);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(72, 16);
			this.label2.Text = "数据表：";
			// 
			// chkListTable
			// 
			this.chkListTable.CheckOnClick = true;
			this.chkListTable.Location = new System.Drawing.Point(88, 48);
			this.chkListTable.Name = "chkListTable";
			this.chkListTable.Size = new System.Drawing.Size(260, 196);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 259);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(72, 16);
			this.label3.Text = "输出目录：";
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(88, 256);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(226, 21);
			// 
			// btnBrowse
			// 
			this.btnBrowse.Location = new System.Drawing.Point(318, 255);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.Size = new System.Drawing.Size(30, 22);
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(186, 292);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 24);
			this.btnOk.Text = "生成";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(273, 292);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.Text = "关闭";
			// 
			// CodeExport
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(364, 330);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbDB);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.chkListTable);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "CodeExport";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "代码自动输出";
			this.Load += new System.EventHandler(this.CodeExport_Load);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// No item is selected after filling, so the table list stays empty until the user picks a
		/// database.
		/// </summary>
		private void CodeExport_Load(object sender, System.EventArgs e)
		{
			foreach (string db in dbobj.GetDBList())
			{
				cmbDB.Items.Add(db);
			}
		}

		/// <summary>
		/// Clearing first stops tables from piling up across database switches; check marks are
		/// lost along with the items.
		/// </summary>
		private void cmbDB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			chkListTable.Items.Clear();
			foreach (string tab in dbobj.GetTables(cmbDB.Text))
			{
				chkListTable.Items.Add(tab);
			}
		}

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.Description = "选择代码输出目录";
			// Cancelling the folder dialog leaves any earlier path in place.
			if(fbd.ShowDialog(this) == DialogResult.OK)
			{
				txtFolder.Text = fbd.SelectedPath;
			}
		}

		/// <summary>
		/// 生成按钮
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			string folder = txtFolder.Text.Trim();
			string msg = "";
			// Both checks run before returning, so the user sees every missing input in one
			// message, e.g. no tables and a blank folder give two lines.
			if(chkListTable.CheckedItems.Count == 0)
			{
				msg += "请先选择数据表！" + "\r\n";
			}
			if(folder == "")
			{
				msg += "请先选择输出目录！" + "\r\n";
			}
			if(msg != "")
			{
				MessageBox.Show(this,msg,"系统提示",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				return;
			}
			// Tables are exported one after another on the UI thread; the wait cursor is the only
			// feedback until the final message.
			this.Cursor = Cursors.WaitCursor;
			foreach (object tab in chkListTable.CheckedItems)
			{
				// Every table is exported against the database currently shown in cmbDB.
				ExportTable(cmbDB.Text, tab.ToString(), folder);
			}
			this.Cursor = Cursors.Default;
			MessageBox.Show(this,"代码生成成功！","完成",MessageBoxButtons.OK,MessageBoxIcon.Information);
		}

		/// <summary>
		/// 按保存的设置为一个表生成 Model、DAL、IDAL、DALFactory、BLL 文件，每层一个目录。
		/// </summary>
		public void ExportTable(string DbName, string TableName, string OutFolder)
		{
			CodeBuilder cb = new CodeBuilder(dbobj);
			cb.DbName = DbName;
			cb.TableName = TableName;
			// A blank namespace setting leaves CodeBuilder's own NameSpace value in place.
			if(setting.StrNameSpace.Trim() != "")
			{
				cb.NameSpace = setting.StrNameSpace.Trim();
			}
			cb.ModelName = TableName;
			cb.Folder = setting.Folder.Trim();

			// 主键取法同代码生成页：第一个非空主键列或标识列；没有时为 int 型的 ID。
			string PKeys = "ID";
			string PKtype = "int";
			// Example: if the first qualifying column is a non-null primary key Code of type
			// varchar, ID becomes Code and IDType comes from DbTypeToCS("varchar").
			DataRow key = DbScriptBuilder.KeyColumn(dbobj.GetColumnInfoList(DbName, TableName));
			if (key != null)
			{
				PKeys = key["ColumnName"].ToString();
				PKtype = key["TypeName"].ToString();
			}
			cb.ID = PKeys;
			cb.IDType = cb.DbTypeToCS(PKtype);

			// DAL 类型与架构方式的取法同 btnDALOk_Click、Btn_IDAL_Click、btn_BLL_Click。
			bool isF3 = setting.AppFrame == "f3" || setting.AppFrame == "custom";
			bool proc = setting.DALType == "Proc";
			string strDAL;
			// Any DALType other than Param or Proc, including an empty one, selects the plain SQL
			// generator.
			switch (setting.DALType)
			{
				case "Param":
					strDAL = cb.GetDALCodeParam(true, true, true, true, true, true, true, isF3);
					break;
				case "Proc":
					strDAL = cb.GetDALCodeProc(true, true, true, true, true, true, true, isF3);
					break;
				default:
					strDAL = cb.GetDALCodeSQL(true, true, true, true, true, true, true, isF3);
					break;
			}
			// The last two arguments are always opposite values, both set from whether DALType is
			// Proc.
			string strIDAL = cb.CreatIDAL(true, true, true, true, true, true, !proc, proc);
			// 未知的架构方式不看 DAL 类型。
			bool bllProc = proc && (setting.AppFrame == "s3" || setting.AppFrame == "f3" || setting.AppFrame == "custom");
			string strBLL = setting.AppFrame == "s3"
				? cb.GetS3BLLCode(true, true, true, true, true, true, !bllProc, bllProc)
				: cb.GetBLLCode(true, true, true, true, true, true, !bllProc, bllProc);

			// Files are named after the table, so exporting the same table again overwrites its
			// five files.
			WriteFile(OutFolder, "Model", TableName, cb.CreatModel());
			WriteFile(OutFolder, "DAL", TableName, strDAL);
			WriteFile(OutFolder, "IDAL", TableName, strIDAL);
			// DataAccess 是 partial 类：每个表一个文件，各表的 Create 方法都保留。
			WriteFile(OutFolder, "DALFactory", TableName, cb.CreatDALFactory());
			WriteFile(OutFolder, "BLL", TableName, strBLL);
		}

		private void WriteFile(string OutFolder, string layer, string name, string code)
		{
			string dir = Path.Combine(OutFolder, layer);
			// Creates any missing parent folders and does nothing if the layer folder already
			// exists.
			Directory.CreateDirectory(dir);
			// false means an existing file is overwritten, not appended to; the text is written in
			// the system default encoding.
			StreamWriter sw = new StreamWriter(Path.Combine(dir, name + ".cs"), false, System.Text.Encoding.Default);
			sw.Write(code);
			sw.Flush();
			sw.Close();
		}
	}
}
