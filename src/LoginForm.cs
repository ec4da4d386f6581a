/*
 * Dialog that collects a server address and either Windows or SQL Server credentials in public
 * controls for the caller to read. The OK and Cancel buttons close the form through their
 * DialogResult values, and no input is checked.
 */
using System;
using System.Windows.Forms;

namespace DbToCode
{
	/// <summary>
	/// 连接到 SQL Server 服务器
	/// </summary>
	public class LoginForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.GroupBox groupBox1;
		public System.Windows.Forms.TextBox txtServer;
		public System.Windows.Forms.RadioButton radioButton1;			//Windows身份验证
		private System.Windows.Forms.RadioButton radioButton2;			//SQL Server身份验证
		public System.Windows.Forms.TextBox txtUser;
		public System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public LoginForm()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Size = new System.Drawing.Size(80, 17);
			this.label1.Text = "服务器：";
			this.txtServer.Location = new System.Drawing.Point(100, 16);
			this.txtServer.Size = new System.Drawing.Size(200, 21);
			this.txtServer.Text = "127.0.0.1";
			this.groupBox1.Controls.Add(this.radioButton1);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.txtUser);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.txtPass);
			this.groupBox1.Location = new System.Drawing.Point(16, 48);
			this.groupBox1.Size = new System.Drawing.Size(284, 130);
			this.groupBox1.Text = "连接使用";
			this.radioButton1.Location = new System.Drawing.Point(12, 20);
			this.radioButton1.Size = new System.Drawing.Size(260, 20);
			this.radioButton1.Text = "Windows 身份验证(&W)";
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			this.radioButton2.Checked = true;
			this.radioButton2.Location = new System.Drawing.Point(12, 44);
			this.radioButton2.Size = new System.Drawing.Size(260, 20);
			this.radioButton2.Text = "SQL Server 身份验证(&Q)";
			this.label2.Location = new System.Drawing.Point(30, 73);
			this.label2.Size = new System.Drawing.Size(70, 17);
			this.label2.Text = "登录名：";
			this.txtUser.Location = new System.Drawing.Point(100, 70);
			this.txtUser.Size = new System.Drawing.Size(170, 21);
			this.txtUser.Text = "sa";
			this.label3.Location = new System.Drawing.Point(30, 100);
			this.label3.Size = new System.Drawing.Size(70, 17);
			this.label3.Text = "密码：";
			this.txtPass.Location = new System.Drawing.Point(100, 97);
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(170, 21);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(144, 190);
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "确定";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(225, 190);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "取消";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(316, 226);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoginForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "连接到 SQL Server";
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		//Windows身份验证时不用登录名和密码
		private void radioButton1_CheckedChanged(object sender, System.EventArgs e)
		{
			// Runs whenever radioButton1 is checked or cleared, so choosing radioButton2 again
			// re-enables both boxes; SQL Server authentication starts checked, so both boxes start
			// enabled.
			txtUser.Enabled = !radioButton1.Checked;
			txtPass.Enabled = !radioButton1.Checked;
		}
	}
}
