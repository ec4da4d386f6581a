/*
 * Dialog that gathers an OleDb connection string, either typed directly or built from an Access
 * file path. The caller reads the public txtConstr and txtFile after OK.
 */
using System;
using System.Windows.Forms;

namespace DbToCode
{
	/// <summary>
	/// 通过 OleDb 连接数据库（连接字符串，或由 Access 文件生成）
	/// </summary>
	public class LoginOledb : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.TextBox txtFile;			//Access数据库文件
		public System.Windows.Forms.TextBox txtConstr;			//连接字符串
		private System.Windows.Forms.Button btnBrowse;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public LoginOledb()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnBrowse = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.txtConstr = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Size = new System.Drawing.Size(90, 17);
			this.label1.Text = "Access 文件：";
			this.txtFile.Location = new System.Drawing.Point(110, 16);
			this.txtFile.Size = new System.Drawing.Size(230, 21);
			this.txtFile.TextChanged += new System.EventHandler(this.txtFile_TextChanged);
			this.btnBrowse.Location = new System.Drawing.Point(346, 15);
			this.btnBrowse.Size = new System.Drawing.Size(30, 23);
			this.btnBrowse.Text = "...";
			this.btnBrowse.Click += new System.EventHandler(this.btnBrowse_Click);
			this.label2.Location = new System.Drawing.Point(16, 49);
			this.label2.Size = new System.Drawing.Size(90, 17);
			this.label2.Text = "连接字符串：";
			this.txtConstr.Location = new System.Drawing.Point(110, 46);
			this.txtConstr.Multiline = true;
			this.txtConstr.Size = new System.Drawing.Size(266, 60);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(220, 118);
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "确定";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(301, 118);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "取消";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(392, 154);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtConstr);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoginOledb";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "连接到 OleDb 数据源";
			this.ResumeLayout(false);
		}
		#endregion

		private void btnBrowse_Click(object sender, System.EventArgs e)
		{
			// Picking a file assigns txtFile.Text, which raises txtFile_TextChanged and so
			// rebuilds the connection string as well.
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title = "选择 Access 数据库";
			ofd.Filter = "Access files (*.mdb)|*.mdb|All files (*.*)|*.*";
			if (ofd.ShowDialog(this) == DialogResult.OK)
			{
				txtFile.Text = ofd.FileName;
			}
		}

		//由 Access 文件生成连接字符串
		private void txtFile_TextChanged(object sender, System.EventArgs e)
		{
			// Every edit of the file box overwrites any hand-typed connection string; an empty
			// path still leaves the provider prefix with an empty data source.
			txtConstr.Text = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + txtFile.Text;
		}
	}
}
