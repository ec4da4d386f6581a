/*
 * Settings dialog that reads a ModuleSettings from ModuleConfig when it is built and shows its
 * values in the controls. On OK it copies the controls back into that same object and saves it
 * through ModuleConfig. Cancel closes without writing. The architecture and data-access choices
 * are stored as fixed codes, which must match in both the constructor and btnOk_Click.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DbToCode
{
	/// <summary>
	/// 系统设置：编辑 ModuleConfig 保存的 ModuleSettings。
	/// </summary>
	public class OptionFrm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ComboBox cmbDbType;
		private System.Windows.Forms.TextBox txtNameSpace;
		private System.Windows.Forms.TextBox txtFolder;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.RadioButton rad_s3;
		private System.Windows.Forms.RadioButton rad_f3;
		private System.Windows.Forms.RadioButton rad_custom;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.RadioButton rad_sql;
		private System.Windows.Forms.RadioButton rad_Param;
		private System.Windows.Forms.RadioButton rad_Proc;
		private System.Windows.Forms.ComboBox cmbFont;
		private System.Windows.Forms.NumericUpDown numFontSize;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Loaded once in the constructor; btnOk_Click edits and saves this same instance.
		/// </summary>
		private ModuleSettings setting;

		public OptionFrm()
		{
			InitializeComponent();

			setting = ModuleConfig.GetSettings();
			cmbDbType.Text = setting.DbType;
			txtNameSpace.Text = setting.StrNameSpace;
			txtFolder.Text = setting.Folder;
			// If AppFrame matches none of the three codes, no button in the group is checked, and
			// btnOk_Click then keeps the stored value; the same holds for DALType.
			rad_s3.Checked = setting.AppFrame == "s3";
			rad_f3.Checked = setting.AppFrame == "f3";
			rad_custom.Checked = setting.AppFrame == "custom";
			rad_sql.Checked = setting.DALType == "sql";
			rad_Param.Checked = setting.DALType == "Param";
			rad_Proc.Checked = setting.DALType == "Proc";
			foreach (FontFamily ff in FontFamily.Families)
			{
				cmbFont.Items.Add(ff.Name);
			}
			cmbFont.Text = setting.EditFont;
			// Assigning a Value outside the 6 to 72 range set in InitializeComponent throws
			// ArgumentOutOfRangeException, so a stored size must fall in that range.
			numFontSize.Value = (decimal)setting.EditFontSize;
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
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.cmbDbType = new System.Windows.Forms.ComboBox();
			this.txtNameSpace = new System.Windows.Forms.TextBox();
			this.txtFolder = new System.Windows.Forms.TextBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rad_s3 = new System.Windows.Forms.RadioButton();
			this.rad_f3 = new System.Windows.Forms.RadioButton();
			this.rad_custom = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.rad_sql = new System.Windows.Forms.RadioButton();
			this.rad_Param = new System.Windows.Forms.RadioButton();
			this.rad_Proc = new System.Windows.Forms.RadioButton();
			this.cmbFont = new System.Windows.Forms.ComboBox();
			this.numFontSize = new System.Windows.Forms.NumericUpDown();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numFontSize)).BeginInit();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 19);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(80, 16);
			this.label1.Text = "数据库类型：";
			// 
			// cmbDbType
			// 
			this.cmbDbType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDbType.Items.AddRange(new object[] { "SQLServer", "SQLServer2005", "Oracle", "OleDb" });
			this.cmbDbType.Location = new System.Drawing.Point(104, 16);
			this.cmbDbType.Name = "cmbDbType";
			this.cmbDbType.Size = new System.Drawing.Size(200, 20);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(16, 51);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(80, 16);
			this.label2.Text = "命名空间：";
			// 
			// txtNameSpace
			// 
			this.txtNameSpace.Location = new System.Drawing.Point(104, 48);
			this.txtNameSpace.Name = "txtNameSpace";
			this.txtNameSpace.Size = new System.Drawing.Size(200, 21);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(16, 83);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(80, 16);
			this.label3.Text = "所在文件夹：";
			// 
			// txtFolder
			// 
			this.txtFolder.Location = new System.Drawing.Point(104, 80);
			this.txtFolder.Name = "txtFolder";
			this.txtFolder.Size = new System.Drawing.Size(200, 21);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.rad_s3);
			this.groupBox1.Controls.Add(this.rad_f3);
			this.groupBox1.Controls.Add(this.rad_custom);
			this.groupBox1.Location = new System.Drawing.Point(16, 112);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(330, 48);
			this.groupBox1.Text = "架构方式";
			// 
			// rad_s3
			// 
			this.rad_s3.Location = new System.Drawing.Point(12, 20);
			this.rad_s3.Name = "rad_s3";
			this.rad_s3.Size = new System.Drawing.Size(90, 20);
			this.rad_s3.Text = "简单三层";
			// 
			// rad_f3
			// 
			this.rad_f3.Location = new System.Drawing.Point(108, 20);
			this.rad_f3.Name = "rad_f3";
			this.rad_f3.Size = new System.Drawing.Size(100, 20);
			this.rad_f3.Text = "工厂模式三层";
			// 
			// rad_custom
			// 
			this.rad_custom.Location = new System.Drawing.Point(216, 20);
			this.rad_custom.Name = "rad_custom";
			this.rad_custom.Size = new System.Drawing.Size(90, 20);
			this.rad_custom.Text = "自定义";
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.rad_sql);
			this.groupBox2.Controls.Add(this.rad_Param);
			this.groupBox2.Controls.Add(this.rad_Proc);
			this.groupBox2.Location = new System.Drawing.Point(16, 168);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(330, 48);
			this.groupBox2.Text = "数据访问层类型";
			// 
			// rad_sql
			// 
			this.rad_sql.Location = new System.Drawing.Point(12, 20);
			this.rad_sql.Name = "rad_sql";
			this.rad_sql.Size = new System.Drawing.Size(90, 20);
			this.rad_sql.Text = "SQL语句";
			// 
			// rad_Param
			// 
			this.rad_Param.Location = new System.Drawing.Point(108, 20);
			this.rad_Param.Name = "rad_Param";
			this.rad_Param.Size = new System.Drawing.Size(100, 20);
			this.rad_Param.Text = "参数";
			// 
			// rad_Proc
			// 
			this.rad_Proc.Location = new System.Drawing.Point(216, 20);
			this.rad_Proc.Name = "rad_Proc";
			this.rad_Proc.Size = new System.Drawing.Size(90, 20);
			this.rad_Proc.Text = "存储过程";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 231);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(80, 16);
			this.label4.Text = "编辑器字体：";
			// 
			// cmbFont
			// 
			this.cmbFont.Location = new System.Drawing.Point(104, 228);
			this.cmbFont.Name = "cmbFont";
			this.cmbFont.Size = new System.Drawing.Size(140, 20);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(252, 231);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(40, 16);
			this.label5.Text = "字号：";
			// 
			// numFontSize
			// 
			this.numFontSize.DecimalPlaces = 1;
			this.numFontSize.Increment = new decimal(new int[] { 5, 0, 0, 65536 });
			this.numFontSize.Location = new System.Drawing.Point(292, 228);
			this.numFontSize.Maximum = new decimal(new int[] { 72, 0, 0, 0 });
			this.numFontSize.Minimum = new decimal(new int[] { 6, 0, 0, 0 });
			this.numFontSize.Name = "numFontSize";
			this.numFontSize.Size = new System.Drawing.Size(54, 21);
			this.numFontSize.Value = new decimal(new int[] { 9, 0, 0, 0 });
			// 
			// btnOk
			// 
			this.btnOk.Location = new System.Drawing.Point(184, 268);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 24);
			this.btnOk.Text = "确定";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(271, 268);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.Text = "取消";
			// 
			// OptionFrm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(362, 308);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbDbType);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.txtNameSpace);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.txtFolder);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.cmbFont);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.numFontSize);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionFrm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "系统设置";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.numFontSize)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 确定：保存所选设置
		/// </summary>
		private void btnOk_Click(object sender, System.EventArgs e)
		{
			setting.DbType = cmbDbType.Text;
			setting.StrNameSpace = txtNameSpace.Text.Trim();
			setting.Folder = txtFolder.Text.Trim();
			// 没有选中的单选组保留原来的值。
			if(rad_s3.Checked)
			{
				setting.AppFrame = "s3";
			}
			if(rad_f3.Checked)
			{
				setting.AppFrame = "f3";
			}
			if(rad_custom.Checked)
			{
				setting.AppFrame = "custom";
			}
			if(rad_sql.Checked)
			{
				setting.DALType = "sql";
			}
			if(rad_Param.Checked)
			{
				setting.DALType = "Param";
			}
			if(rad_Proc.Checked)
			{
				setting.DALType = "Proc";
			}
			// A blank font box keeps the previous EditFont instead of saving an empty name.
			if(cmbFont.Text.Trim() != "")
			{
				setting.EditFont = cmbFont.Text.Trim();
			}
			setting.EditFontSize = (float)numFontSize.Value;
			ModuleConfig.SaveSettings(setting);
			// btnOk has no DialogResult of its own, so OK is set here only after SaveSettings has
			// returned without throwing.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}
	}
}
