/*
 * Holds the project and publish paths for the web publish dialog, each marked so XmlSerializer
 * writes it as an element.
 */
using System.Xml.Serialization;
namespace DbToCode
{
	/// <summary>
	/// WEB项目发布的设置：项目目录和发布目录
	/// </summary>
	public class ProSettings
	{
		private string _sourcepath;
		private string _targetpath;
		[XmlElementAttribute]
		public string SourcePath
		{
			get
			{
				return _sourcepath;
			}
			set
			{
				_sourcepath	= value;
			}
		}
		[XmlElementAttribute]
		public string TargetPath
		{
			get
			{
				return _targetpath;
			}
			set
			{
				_targetpath	= value;
			}
		}
	}
}
