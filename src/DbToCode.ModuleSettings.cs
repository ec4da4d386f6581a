/*
 * Holds the module options that ModuleConfig saves and loads. Each property maps to an XML
 * element. The field initializers are the values used when no configuration file can be read.
 * Elements missing from a file keep these initial values, because XmlSerializer sets only the
 * elements it finds.
 */
using System.Xml.Serialization;
namespace DbToCode
{
	/// <summary>
	/// 模块设置
	/// </summary>
	public class ModuleSettings
	{
		/// <summary>
		/// Unlike the other fields, this has no default and stays null until it is set.
		/// </summary>
		private string _dbtype; 
		private string _strnamespace="LTP"; 
		private string _folder="Folder"; 
		private string _appframe="f3"; 
		private string _daltype="sql";
        private string _editfont = "新宋体";
        /// <summary>
        /// Font size in points, passed as a float.
        /// </summary>
        private float _editfontsize = 9;
		[XmlElementAttribute]
		public string DbType
		{
			get
			{
				return _dbtype;
			}
			set
			{
				_dbtype	= value;
			}
		}
		[XmlElementAttribute]
		public string StrNameSpace
		{
			get
			{
				return _strnamespace;
			}
			set
			{
				_strnamespace	= value;
			}
		}
		[XmlElementAttribute]
		public string Folder
		{
			get
			{
				return _folder;
			}
			set
			{
				_folder	= value;
			}
		}
		[XmlElementAttribute]
		public string AppFrame
		{
			get
			{
				return _appframe;
			}
			set
			{
				_appframe	= value;
			}
		}
		[XmlElementAttribute]
		public string DALType
		{
			get
			{
				return _daltype;
			}
			set
			{
				_daltype=value;
			}
		}
		[XmlElementAttribute]
		public string EditFont
		{
			get
			{
				return _editfont;
			}
			set
			{
				_editfont=value;
			}
		}
		[XmlElementAttribute]
		public float EditFontSize
		{
			get
			{
				return _editfontsize;
			}
			set
			{
				_editfontsize=value;
			}
		}

	}
}
