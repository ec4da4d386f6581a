// Stand-in for the outside LTP.SplashScrForm library's splash window: a plain form.
using System.Windows.Forms;

namespace LTP.SplashScrForm
{
	public class SplashForm : Form
	{
	}
}
