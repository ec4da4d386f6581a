// Stand-in for the outside WiB.Pinkie.Controls library's XP-style button: a plain button that takes
// and keeps its colour scheme and image settings.
using System.Drawing;
using System.Windows.Forms;

namespace WiB.Pinkie.Controls
{
	public class ButtonXP : Button
	{
		public enum Schemes { Blue, BlueWhite }

		public Schemes Scheme { get; set; }
		public bool DefaultScheme { get; set; }
		public Image _Image { get; set; }
	}
}
