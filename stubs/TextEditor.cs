// Stand-in for the outside LTP.TextEditor library (a code editor control): a plain multi-line text box
// that shows and edits text, loads a file with its Encoding, and takes and keeps the display settings
// the forms give it. It draws no highlighting.
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace LTP.TextEditor
{
	public class TextEditorControl : TextBox
	{
		public enum Languages { Text, CS, HTML }

		private LTP.TextEditor.Document.TextDocument document = new LTP.TextEditor.Document.TextDocument();

		public TextEditorControl()
		{
			Multiline = true;
			AcceptsTab = true;
			AcceptsReturn = true;
			WordWrap = false;
			ScrollBars = ScrollBars.Both;
			MaxLength = 0;
			Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericMonospace, 9);
		}

		public Encoding Encoding { get; set; } = Encoding.Default;
		public Languages Language { get; set; }
		public bool IsIconBarVisible { get; set; }
		public bool ShowEOLMarkers { get; set; }
		public bool ShowInvalidLines { get; set; }
		public bool ShowSpaces { get; set; }
		public bool ShowTabs { get; set; }
		public bool ShowVRuler { get; set; }
		public LTP.TextEditor.Document.TextDocument Document { get { return document; } }

		/// <summary>Reads the file with the editor's Encoding (or the one its byte order mark names).</summary>
		public void LoadFile(string fileName, bool autoLoadHighlighting)
		{
			using (StreamReader reader = new StreamReader(fileName, Encoding ?? Encoding.Default, true))
			{
				Text = reader.ReadToEnd();
			}
		}
	}
}

namespace LTP.TextEditor.Document
{
	public class HighlightingStrategy
	{
		public HighlightingStrategy(string name) { Name = name; }
		public string Name { get; private set; }
	}

	public static class HighlightingStrategyFactory
	{
		public static HighlightingStrategy CreateHighlightingStrategy(string name)
		{
			return new HighlightingStrategy(name);
		}
	}

	public class TextDocument
	{
		public HighlightingStrategy HighlightingStrategy { get; set; }
	}
}
