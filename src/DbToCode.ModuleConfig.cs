/*
 * Loads and saves ModuleSettings as XML in "config.config" under the application's startup folder,
 * so the file's location does not depend on the current directory. GetSettings returns a new
 * ModuleSettings with its defaults if the file is missing or cannot be deserialized. SaveSettings
 * overwrites the file completely.
 */
using System.IO;
using System.Xml.Serialization;
using System.Windows.Forms;
namespace DbToCode
{
	/// <summary>
	/// 采用XML配置文件方法
	/// </summary>
	public class ModuleConfig
	{
		//读取配置文件，若不存在配置文件，则使用默认设置
        /// <summary>
        /// 获取方法
        /// </summary>
        /// <returns></returns>
		public static ModuleSettings GetSettings()
		{
			ModuleSettings Settings = null;
			XmlSerializer Serializer=new XmlSerializer(typeof(ModuleSettings));
			try
			{		
                
               string path = Application.StartupPath;
                string file = path + "\\config.config";
                using (FileStream fs = new FileStream(file, FileMode.Open))
                    Settings = (ModuleSettings)Serializer.Deserialize(fs);
			}
			catch
			{				
				// Any read or parse failure results in defaults instead of an exception.
				Settings=new ModuleSettings();				
			}			
			return Settings;
		}

        //重写配置文件
        /// <summary>
        /// 保存设置
        /// </summary>
        /// <param name="data"></param>
		public static void SaveSettings(ModuleSettings data)
		{
            string path = Application.StartupPath;
            string file = path + "\\config.config";
			XmlSerializer Serializer=new XmlSerializer(typeof(ModuleSettings));      
			// FileMode.Create truncates or creates the file before writing.
			FileStream fs=new FileStream(file,System.IO.FileMode.Create);
			Serializer.Serialize(fs,data);
			fs.Close();
		}
	}
}
