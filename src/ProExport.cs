/*
 * A dialog that copies a web project folder into a release folder. It leaves out source code and
 * project files, chosen by extension, and any obj folder. On load it fills both path boxes from
 * the settings ProConfig returns. Each Browse button opens a folder picker that starts at the path
 * in its own box. Publishing checks the two paths, writes them back through ProConfig, and then
 * runs the recursive CopyProject. It ends by showing how many files were copied.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace DbToCode
{
	/// <summary>
	/// WEB项目发布：把项目复制到发布目录，去掉源代码和项目文件
	/// </summary>
	public class ProExport : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox txtSource;
		private System.Windows.Forms.TextBox txtTarget;
		private System.Windows.Forms.Button btnSource;
		private System.Windows.Forms.Button btnTarget;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnCancel;
		//不发布的文件
		private static readonly string[] skipExts = {".cs", ".vb", ".csproj", ".vbproj", ".sln", ".resx", ".user"};

		public ProExport()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.txtSource = new System.Windows.Forms.TextBox();
			this.txtTarget = new System.Windows.Forms.TextBox();
			this.btnSource = new System.Windows.Forms.Button();
			this.btnTarget = new System.Windows.Forms.Button();
			this.btnExport = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.label1.Location = new System.Drawing.Point(12, 20);
			this.label1.Size = new System.Drawing.Size(80, 20);
			this.label1.Text = "项目目录：";
			this.label2.Location = new System.Drawing.Point(12, 56);
			this.label2.Size = new System.Drawing.Size(80, 20);
			this.label2.Text = "发布目录：";
			this.txtSource.Location = new System.Drawing.Point(92, 18);
			this.txtSource.Size = new System.Drawing.Size(300, 21);
			this.txtTarget.Location = new System.Drawing.Point(92, 54);
			this.txtTarget.Size = new System.Drawing.Size(300, 21);
			this.btnSource.Location = new System.Drawing.Point(400, 17);
			this.btnSource.Size = new System.Drawing.Size(60, 23);
			this.btnSource.Text = "浏览...";
			this.btnSource.Click += new System.EventHandler(this.btnSource_Click);
			this.btnTarget.Location = new System.Drawing.Point(400, 53);
			this.btnTarget.Size = new System.Drawing.Size(60, 23);
			this.btnTarget.Text = "浏览...";
			this.btnTarget.Click += new System.EventHandler(this.btnTarget_Click);
			this.btnExport.Location = new System.Drawing.Point(300, 96);
			this.btnExport.Size = new System.Drawing.Size(75, 23);
			this.btnExport.Text = "发布";
			this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(385, 96);
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.Text = "关闭";
			this.AcceptButton = this.btnExport;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(476, 134);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.label1, this.label2, this.txtSource, this.txtTarget, this.btnSource, this.btnTarget, this.btnExport, this.btnCancel});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ProExport";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WEB项目发布";
			this.Load += new System.EventHandler(this.ProExport_Load);
		}

		private void ProExport_Load(object sender, System.EventArgs e)
		{
			ProSettings settings = ProConfig.GetSettings();
			txtSource.Text = settings.SourcePath;
			txtTarget.Text = settings.TargetPath;
		}

		private void btnSource_Click(object sender, System.EventArgs e)
		{
			SelectFolder(txtSource);
		}

		private void btnTarget_Click(object sender, System.EventArgs e)
		{
			SelectFolder(txtTarget);
		}

		private void SelectFolder(TextBox box)
		{
			FolderBrowserDialog fbd = new FolderBrowserDialog();
			fbd.SelectedPath = box.Text;
			if(fbd.ShowDialog(this) == DialogResult.OK)
			{
				box.Text = fbd.SelectedPath;
			}
		}

		private void btnExport_Click(object sender, System.EventArgs e)
		{
			string source = txtSource.Text.Trim();
			string target = txtTarget.Text.Trim();
			// Only the source folder must already exist. The target may be missing, since
			// CopyProject creates it and any subfolders it needs.
			if(source == "" || !Directory.Exists(source))
			{
				MessageBox.Show(this, "项目目录不存在！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			if(target == "")
			{
				MessageBox.Show(this, "请选择发布目录！", "系统提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			ProSettings settings = new ProSettings();
			settings.SourcePath = source;
			settings.TargetPath = target;
			// The paths are saved before the copy starts, so the chosen paths are kept even if the
			// copy later throws.
			ProConfig.SaveSettings(settings);

			this.Cursor = Cursors.WaitCursor;
			int count = CopyProject(source, target);
			this.Cursor = Cursors.Default;
			MessageBox.Show(this, "发布完成，共复制 " + count + " 个文件。", "完成", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		/// <summary>
		/// 复制目录，跳过源代码、项目文件和obj目录，返回复制的文件数
		/// </summary>
		private int CopyProject(string source, string target)
		{
			int count = 0;
			Directory.CreateDirectory(target);
			foreach(string file in Directory.GetFiles(source))
			{
				// Extensions are compared in lower case, so Default.ASPX.CS is skipped just like
				// .cs. A file with no extension yields an empty string and is copied. File.Copy
				// overwrites any file already in the target.
				if(Array.IndexOf(skipExts, Path.GetExtension(file).ToLower()) >= 0)
					continue;
				File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
				count++;
			}
			foreach(string dir in Directory.GetDirectories(source))
			{
				string name = Path.GetFileName(dir);
				// 发布到项目内部时不再复制发布目录本身
				if(name.ToLower() == "obj" || Path.GetFullPath(dir) == Path.GetFullPath(target).TrimEnd(Path.DirectorySeparatorChar))
					continue;
				count += CopyProject(dir, Path.Combine(target, name));
			}
			return count;
		}
	}
}
