/*
 * Static helpers: extract a zip archive into a folder, check that a page answers within five
 * seconds, and check that a URL's host resolves in DNS. Both checks turn every failure into false
 * instead of throwing.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;

namespace dalneTor
{
    public static class Common
    {
        /// <summary>
        /// 解压 zip 中的全部文件到目录，覆盖已有文件
        /// </summary>
        public static void UnpackFiles(string zip, string folder)
        {
            using (ZipArchive archive = ZipFile.OpenRead(zip))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(folder, entry.FullName);
                    // A directory entry such as "a/b/" gives the target "folder/a/b/", whose
                    // directory part "folder/a/b" is created here.
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    // Directory entries have an empty Name, so for them only the folder is created
                    // and nothing is extracted.
                    if (entry.Name != "")
                    {
                        entry.ExtractToFile(target, true);
                    }
                }
            }
        }

        /// <summary>
        /// 页面是否可以访问（几秒内返回 HTTP 200）
        /// </summary>
        public static bool ConnectedBs(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 5000;
                // GetResponse throws on error status codes such as 404, which the catch turns into
                // false; a 2xx other than 200 also gives false.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return response.StatusCode == HttpStatusCode.OK;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 域名是否解析正常
        /// </summary>
        public static bool ConnectedBak(string url)
        {
            try
            {
                return Dns.GetHostAddresses(new Uri(url).Host).Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
