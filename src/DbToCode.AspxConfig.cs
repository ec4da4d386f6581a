/*
 * Loads and saves AspxSettings as XML in "AspxConfig.config", resolved against the current working
 * directory. GetSettings falls back to a new AspxSettings with default values when the file cannot
 * be opened or deserialized.
 */
using System.IO;
using System.Xml.Serialization;
namespace DbToCode
{
	/// <summary>
	/// 采用XML配置文件方法
	/// </summary>
	public class AspxConfig
	{
		//读取配置文件，若不存在配置文件，则使用默认设置
		public static AspxSettings GetSettings()
		{
			AspxSettings Settings = null;
			XmlSerializer Serializer=new XmlSerializer(typeof(AspxSettings));
			try
			{		
                
                string file = "AspxConfig.config";
                using (FileStream fs = new FileStream(file, System.IO.FileMode.Open))
                    Settings = (AspxSettings)Serializer.Deserialize(fs);
			}
			catch
			{				
				// Any failure, including a missing file or malformed XML, yields default settings
				// instead of an exception.
				Settings=new AspxSettings();				
			}			
			return Settings;
		}

        //重写配置文件
		public static void SaveSettings(AspxSettings data)
		{
            string file = "AspxConfig.config";
			XmlSerializer Serializer=new XmlSerializer(typeof(AspxSettings));      
			// FileMode.Create replaces any existing file.
			FileStream fs=new FileStream(file,System.IO.FileMode.Create);
			Serializer.Serialize(fs,data);
			fs.Close();
		}
	}
}
