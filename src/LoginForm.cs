using System.Windows.Forms;

namespace DbToCode
{
	// PLACEHOLDER: written for real by the issue "Connect and browse".
	public class LoginForm : Form
	{
		public TextBox txtServer = new TextBox();
		public RadioButton radioButton1 = new RadioButton();
		public TextBox txtUser = new TextBox();
		public TextBox txtPass = new TextBox();
	}
	public class LoginOra : Form
	{
	}
	public class LoginOledb : Form
	{
	}
}
