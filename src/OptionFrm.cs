using System.Windows.Forms;

namespace DbToCode
{
	// PLACEHOLDER: written for real by the issue "Options and batch output".
	public class OptionFrm : Form
	{
	}
	public class CodeExport : Form
	{
	}
}
