/*
 * Holds database connection choices as five string properties, each serialized as an XML element
 * named after the property.
 */
using System.Xml.Serialization;
namespace DbToCode
{
	/// <summary>
	/// 采用XML配置文件方法
	/// </summary>
	public class DbSettings
	{
		/// <summary>
		/// All fields start as null. XmlSerializer omits null string elements, and reading a file
		/// leaves absent elements null.
		/// </summary>
		private string _dbtype;
		private string _server;
		private string _uid; 
		private string _password; 
		private string _loginmode; 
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
		public string Server
		{
			get
			{
				return _server;
			}
			set
			{
				_server	= value;
			}
		}
		[XmlElementAttribute]
		public string Uid
		{
			get
			{
				return _uid;
			}
			set
			{
				_uid	= value;
			}
		}
		[XmlElementAttribute]
		public string Password
		{
			get
			{
				return _password;
			}
			set
			{
				_password	= value;
			}
		}
		[XmlElementAttribute]
		public string LoginMode
		{
			get
			{
				return _loginmode;
			}
			set
			{
				_loginmode	= value;
			}
		}
	}
}
