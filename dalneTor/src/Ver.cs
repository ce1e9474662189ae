/*
 * Update check and download. Update reads the version on the server into NewVer and reports
 * whether it differs from this assembly's version. DownFiles uses NewVer to fetch the zip, so
 * Update must run first. UpPath creates the update folder whenever it is read.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;

namespace dalneTor
{
    /// <summary>
    /// 软件升级：升级服务器 UPUrl 下的 ver.txt 写着最新版本号，新版本文件为 UPUrl + 版本号 + ".zip"
    /// </summary>
    public static class Ver
    {
        /// <summary>
        /// Stays "" until Update succeeds; DownFiles called before that would fetch UPUrl + ".zip".
        /// </summary>
        public static string NewVer = "";

        public static string UPUrl
        {
            get { return Program.config.UPUrl; }
        }

        /// <summary>
        /// 升级目录，以目录分隔符结尾
        /// </summary>
        public static string UpPath
        {
            get
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>
        /// 查询最新版本，与本程序版本不同时返回 true
        /// </summary>
        public static bool Update()
        {
            // With no update server configured, no request is made.
            if (string.IsNullOrEmpty(UPUrl))
            {
                return false;
            }
            try
            {
                using (WebClient wc = new WebClient())
                {
                    // UPUrl is expected to end with '/'; Trim drops a trailing newline in ver.txt.
                    NewVer = wc.DownloadString(UPUrl + "ver.txt").Trim();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return NewVer != "" && NewVer != Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// 下载新版本文件到升级目录
        /// </summary>
        public static bool DownFiles()
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    wc.DownloadFile(UPUrl + NewVer + ".zip", UpPath + NewVer + ".zip");
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
