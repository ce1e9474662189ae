/*
 * Entry point and process-wide state: settings and the signed-in user's details sit in static
 * fields that every form reads and writes. Main loads the settings before the first form opens.
 */
using System;
using System.Windows.Forms;

namespace dalneTor
{
    public static class Program
    {
        /// <summary>
        /// 设置，启动时从程序目录下的 Config.xml 读取
        /// </summary>
        public static Config config = new Config();

        /// <summary>
        /// 登录用户，由页面通过 window.external.SetUserInfo 传入
        /// </summary>
        public static string uid;
        public static string ltcid;
        public static string ltname;
        public static string mobile;
        public static string truename;
        public static string uname;
        public static string upass;

        /// <summary>
        /// Windows Forms and the WebBrowser ActiveX control need a single-threaded apartment.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Replaces the default instance; a malformed Config.xml throws here before any window
            // appears.
            config = Config.Load();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmLogin());
        }
    }
}
