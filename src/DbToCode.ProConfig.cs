/*
 * Loads and saves ProSettings as XML in "ProConfig.config", relative to the current working
 * directory. GetSettings returns a new ProSettings when the file cannot be opened or deserialized.
 * SaveSettings recreates the file each time.
 */
using System.IO;
using System.Xml.Serialization;
namespace DbToCode
{
	/// <summary>
	/// 采用XML配置文件方法
	/// </summary>
	public class ProConfig
	{
		//读取配置文件，若不存在配置文件，则使用默认设置
		public static ProSettings GetSettings()
		{
			ProSettings Settings = null;
			XmlSerializer Serializer=new XmlSerializer(typeof(ProSettings));
			try
			{		
                
                string file = "ProConfig.config";
                using (FileStream fs = new FileStream(file, System.IO.FileMode.Open))
                    Settings = (ProSettings)Serializer.Deserialize(fs);
			}
			catch
			{				
				// The catch covers both a missing file and invalid content.
				Settings=new ProSettings();				
			}			
			return Settings;
		}

        //重写配置文件
		public static void SaveSettings(ProSettings data)
		{
            string file = "ProConfig.config";
			XmlSerializer Serializer=new XmlSerializer(typeof(ProSettings));      
			FileStream fs=new FileStream(file,System.IO.FileMode.Create);
			Serializer.Serialize(fs,data);
			fs.Close();
		}
	}
}
