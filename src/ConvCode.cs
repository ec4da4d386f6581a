/*
 * Form that converts C# text in the upper editor to VB.NET in the read-only lower editor, by
 * passing the whole text to a Converter.
 */
using System;
using System.Windows.Forms;
using LTP.ConvertCS2VB;

namespace ConvCode
{
	/// <summary>
	/// C#代码转换为VB.NET代码
	/// </summary>
	public class CodeConvert : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Button btnConvert;
		private System.Windows.Forms.Button btnClose;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Splitter splitter1;
		private LTP.TextEditor.TextEditorControl txtCS;
		private LTP.TextEditor.TextEditorControl txtVB;

		public CodeConvert()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The controls are added with the Fill group first and the Top panel last, so docking
		/// places the button panel at the top, then the C# group and splitter, and the VB group
		/// fills the rest.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnConvert = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.txtCS = new LTP.TextEditor.TextEditorControl();
			this.txtVB = new LTP.TextEditor.TextEditorControl();
			this.btnConvert.Location = new System.Drawing.Point(8, 6);
			this.btnConvert.Size = new System.Drawing.Size(100, 24);
			this.btnConvert.Text = "转换为VB.NET";
			this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(116, 6);
			this.btnClose.Size = new System.Drawing.Size(75, 24);
			this.btnClose.Text = "关闭";
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {this.btnConvert, this.btnClose});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Height = 36;
			this.txtCS.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtCS.Size = new System.Drawing.Size(634, 240);
			this.txtCS.Language = LTP.TextEditor.TextEditorControl.Languages.CS;
			this.txtVB.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtVB.Size = new System.Drawing.Size(634, 240);
			this.txtVB.ReadOnly = true;
			this.groupBox1.Controls.Add(this.txtCS);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Height = 260;
			this.groupBox1.Text = "C#代码（粘贴或生成的代码）";
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Controls.Add(this.txtVB);
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBox2.Text = "VB.NET代码";
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(640, 560);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.groupBox2, this.splitter1, this.groupBox1, this.panel1});
			this.Name = "CodeConvert";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "C#代码转换";
		}

		private void btnConvert_Click(object sender, System.EventArgs e)
		{
			// Whitespace-only input shows a prompt and leaves the VB pane unchanged.
			if(txtCS.Text.Trim() == "")
			{
				MessageBox.Show(this, "请先输入C#代码！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			txtVB.Text = new Converter().Convert(txtCS.Text);
		}
	}
}
