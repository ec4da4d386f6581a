/*
 * An empty Windows Forms window titled for page template settings, with designer setup and a Load
 * handler that does nothing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DbToCode
{
	public class WebFormSet : System.Windows.Forms.Form
	{
		/// <summary>
		/// Holds designer components; InitializeComponent adds none, so it stays null and Dispose
		/// skips it.
		/// </summary>
		private System.ComponentModel.Container components = null;
	
		public WebFormSet()
		{
			InitializeComponent();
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
			// 
			// WebFormSet
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(608, 477);
			this.Name = "WebFormSet";
			this.Text = "页面模版设置";
			this.Load += new System.EventHandler(this.WebFormSet_Load);

		}
		#endregion

		private void WebFormSet_Load(object sender, System.EventArgs e)
		{
		
		}
		
	}
}
