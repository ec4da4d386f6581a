/*
 * Shows a borderless about window shaped like a bitmap, which fades in and can be dragged. On
 * Load, drawimg builds the window Region from every pixel of img/i.bmp whose color differs from
 * the pixel at (1,1). The form's opacity is then reset to 0, and the timer raises it by 0.05 per
 * tick until it reaches 1. Paint draws the same bitmap on each repaint, and white is also made
 * transparent through TransparencyKey. MouseDown stores the grab point, and MouseMove moves the
 * form with the left button held. The context-menu item shows a message and then closes the form.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;

namespace DbToCode
{
	/// <summary>
	/// about 的摘要说明。
	/// </summary>
	public partial class FormAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;
		private System.Drawing.Rectangle ellipseBounds;
		private System.Drawing.Brush Brush ;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Drawing.Point m_point;

		public FormAbout()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Remembers where in the window the mouse went down, so that about_MouseMove drags it.
		/// </summary>
		private void about_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_point = new Point(e.X, e.Y);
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer1 = new System.Windows.Forms.Timer(this.components);
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuItem1});
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "我走？";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(192, 176);
			this.ContextMenu = this.contextMenu1;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "about";
			this.Opacity = 0;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "quavavo";
			this.TransparencyKey = System.Drawing.Color.White;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.about_MouseDown);
			this.Load += new System.EventHandler(this.about_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.about_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.about_MouseMove);

		}
		#endregion

		private void about_Load(object sender, System.EventArgs e)
		{
			drawimg();
			timer1.Enabled=true;
			// Reset after enabling the timer; ticks arrive later on the UI thread, so the fade
			// starts from fully transparent.
			this.Opacity=0;
		}
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			// Steps of 0.05 reach 1 in about 20 ticks. At the timer's default 100 ms interval,
			// that is roughly two seconds.
			if (this.Opacity<1)
				this.Opacity+=0.05;
			else
			{
				timer1.Enabled=false;
			}
		}
		private void about_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g=e.Graphics ;		
			// Loaded relative to the current directory on every repaint, and released after drawing.
			using (Bitmap b = new Bitmap(System.IO.Path.Combine("img", "i.bmp")))
				g.DrawImage(b,0,0,b.Width,b.Height ); 		
		}

		private void drawimg()
		{
			GraphicsPath GP = new GraphicsPath();
			Bitmap b = new Bitmap(System.IO.Path.Combine("img", "i.bmp"));
			System.Drawing.Rectangle r = new Rectangle();
			// The pixel at (1,1) is taken as the background color to cut away.
			Color c = b.GetPixel(1,1);
			for (int i=0;i<b.Width;i++)
			{
				for(int j=0;j<b.Height;j++)
				{
					if(!(b.GetPixel(i,j).Equals(c)))
					{
						// Every pixel that differs from the background adds a 1x1 rectangle, so a
						// W by H image can add up to W*H rectangles.
						r = new Rectangle(i,j,1,1);
						GP.AddRectangle(r);
					}
				}
			}
			this.Region = new Region(GP);
			b.Dispose();
			GP.Dispose();
		}

		private void about_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button==MouseButtons.Left)
			{
				Point MP = Control.MousePosition;
				// The form has no border, so the grab point equals the offset from the form's
				// corner. Example: grabbed at (10,20) with the cursor at screen (500,300) places
				// the form at (490,280).
				this.Location =new System.Drawing.Point(MP.X-m_point.X,MP.Y-m_point.Y);
			}
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
			MessageBox.Show(this,"【天道酬勤】\n快乐并非目的，而是人生旅途中的一种态度！",
				"quavavo",MessageBoxButtons.OKCancel,MessageBoxIcon.Information);
			// Closes whether OK or Cancel was pressed.
			this.Close();
		}
	}
}
