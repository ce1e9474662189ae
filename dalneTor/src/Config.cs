/*
 * Settings held as public fields and read and written with XmlSerializer. Load gives an empty
 * Config when the file is absent, and Save writes whatever text Message.xmlserialize returns for
 * this instance.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace dalneTor
{
    /// <summary>
    /// 程序设置，保存在程序目录下的 Config.xml
    /// </summary>
    public class Config
    {
        public string Url;
        public string Url2;
        public string Title;
        public string Title2;
        public bool UseBak;
        public string LtCid;
        /// <summary>
        /// 升级服务器地址，以 / 结尾
        /// </summary>
        public string UPUrl;

        /// <summary>
        /// Resolved against the program's base directory, not the current directory.
        /// </summary>
        public static string FilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config.xml");

        public static Config Load()
        {
            if (!File.Exists(FilePath))
            {
                // All strings are null and UseBak is false until the file exists.
                return new Config();
            }
            XmlSerializer serializer = new XmlSerializer(typeof(Config));
            using (FileStream fs = File.OpenRead(FilePath))
            {
                return (Config)serializer.Deserialize(fs);
            }
        }

        public void Save()
        {
            File.WriteAllText(FilePath, Message.xmlserialize(this));
        }
    }
}
