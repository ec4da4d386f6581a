/*
 * Dialog that collects an Oracle service name, user name and masked password in public text boxes
 * for the caller to read. OK and Cancel close it through their DialogResult settings, and no input
 * is checked.
 */
using System;
using System.Windows.Forms;

namespace DbToCode
{
	/// <summary>
	/// 连接到 Oracle 服务器
	/// </summary>
	public class LoginOra : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		public System.Windows.Forms.TextBox txtServer;			//服务名
		public System.Windows.Forms.TextBox txtUser;
		public System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		public LoginOra()
		{
			InitializeComponent();
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.txtServer = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Size = new System.Drawing.Size(80, 17);
			this.label1.Text = "服务名：";
			this.txtServer.Location = new System.Drawing.Point(100, 16);
			this.txtServer.Size = new System.Drawing.Size(200, 21);
			this.label2.Location = new System.Drawing.Point(16, 49);
			this.label2.Size = new System.Drawing.Size(80, 17);
			this.label2.Text = "用户名：";
			this.txtUser.Location = new System.Drawing.Point(100, 46);
			this.txtUser.Size = new System.Drawing.Size(200, 21);
			this.label3.Location = new System.Drawing.Point(16, 79);
			this.label3.Size = new System.Drawing.Size(80, 17);
			this.label3.Text = "密码：";
			this.txtPass.Location = new System.Drawing.Point(100, 76);
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(200, 21);
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(144, 112);
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.Text = "确定";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(225, 112);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "取消";
			this.AcceptButton = this.btnOk;
			this.CancelButton = this.btnCancel;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(316, 148);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtServer);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtUser);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtPass);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LoginOra";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "连接到 Oracle";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
