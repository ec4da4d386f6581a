/*
 * Holds the four page-fragment strings that AspxConfig serializes, each written as its own XML
 * element.
 */
using System.Xml.Serialization;
namespace DbToCode
{
	/// <summary>
	/// 采用XML配置文件方法
	/// </summary>
	public class AspxSettings
	{
		/// <summary>
		/// Empty-string defaults mean a freshly created instance has no null text values.
		/// </summary>
		private string _head=""; 
		private string _cssfile=""; 
		private string _bodybegin=""; 
		private string _bodyend=""; 

		[XmlElementAttribute]
		public string Head
		{
			get
			{
				return _head;
			}
			set
			{
				_head	= value;
			}
		}

		[XmlElementAttribute]
		public string CssFile
		{
			get
			{
				return _cssfile;
			}
			set
			{
				_cssfile	= value;
			}
		}

		[XmlElementAttribute]
		public string BodyBegin
		{
			get
			{
				return _bodybegin;
			}
			set
			{
				_bodybegin	= value;
			}
		}

		[XmlElementAttribute]
		public string BodyEnd
		{
			get
			{
				return _bodyend;
			}
			set
			{
				_bodyend	= value;
			}
		}
	}
}
