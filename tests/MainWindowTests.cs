using System.Windows.Forms;
using Xunit;

namespace DbToCode.Tests
{
	public class MainWindowTests
	{
		[Fact]
		public void StartShowsTheWindowAndAsksForTheLogin()
		{
			main form = new main();
			Form asked = null;
			// Cancel the connect dialog that the window opens at its start.
			Ui.Answering(f => { asked = f; f.DialogResult = DialogResult.Cancel; f.Close(); }, () => { form.Show(); Ui.Pump(); });
			try
			{
				Assert.True(form.Visible);
				Assert.IsType<LoginForm>(asked);
			}
			finally { form.Close(); form.Dispose(); }
		}
	}
}
