using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void MainWindowOpensWithItsMenusAndToolbar()
		{
			main form = new main();
			// Cancel the connect dialog that the window opens at its start.
			Ui.Answering(f => { f.DialogResult = DialogResult.Cancel; f.Close(); }, () => { form.Show(); Ui.Pump(); });
			try
			{
				Assert.True(form.Visible);
				Assert.StartsWith(".NET(C#)代码自动生成器", form.Text);
				string[] menus = form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text.Split('(')[0]).ToArray();
				Assert.Equal(new[] { "系统", "工具", "代码生成", "查询", "窗口", "帮助" }, menus);
				ToolBar toolBar = Ui.Get<ToolBar>(form, "toolBar1");
				Assert.True(toolBar.Visible);
				Assert.Equal(8, toolBar.Buttons.Count);
				Assert.Equal("重新连接服务器", toolBar.Buttons[0].ToolTipText);
			}
			finally { form.Close(); form.Dispose(); }
		}
	}
}
