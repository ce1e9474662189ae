/*
 * Runs the startup sequence of a borderless window that ends by loading a web page into an
 * embedded browser. On load it may first ask for a city through SelCity. A background thread then
 * checks for an update. Each worker thread hands its boolean result back to the UI thread through
 * BeginInvoke and the CallBack delegate, and that handler starts the next step. The update path
 * downloads, unpacks and launches an updater, then closes. Otherwise a connectivity check picks a
 * working line from Url and Url2, swapping them if needed, and navigates the browser. Page script
 * can call ChangXl and SetUserInfo, which write to Program.config and Program statics.
 */
using System;
using System.Drawing;
using System.Management;
using System.Security.Cryptography;
using System.Runtime.InteropServices;
using System.Threading;
using System.Web;
using System.Windows.Forms;

using System.IO;

namespace dalneTor
{
    /// <summary>
    /// COM visibility lets the page's window.external reach the public ChangXl and SetUserInfo
    /// methods when this form is the browser's scripting object.
    /// </summary>
    [ComVisible(true)]
    public class FrmLogin : BaseForm
    {
        /// <summary>
        /// Status label shown over the transparent form until CheckUrlOK hides it.
        /// </summary>
        private Label Stuts;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Carries a worker thread's result to a UI-thread handler via BeginInvoke, because Stuts
        /// and webBr must be touched only on the UI thread.
        /// </summary>
        public delegate void CallBack(bool Method);
        public FrmLogin()
        {
            InitializeComponent();
            webBr.WebBrowserShortcutsEnabled = false;
            // The handler runs after every navigation, including ChangXl's reloads, so the line
            // banner is injected again each time.
            webBr.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(DocumentCompleted);
        }

        private void FrmLogin_Load(object sender, EventArgs e)
        {
            Win32.SetForegroundWindow(this.Handle);
            Win32.ShowWindow(this.Handle, 5);
            bool IsOk = true;
            // With no Url configured, the city dialog must supply one; any result other than OK
            // closes the form and skips the update check.
            if (string.IsNullOrEmpty(Program.config.Url))
            {
                SelCity sc = new SelCity();
                DialogResult dr = sc.ShowDialog(this);
                if (dr == DialogResult.OK)
                {
                }
                else
                {
                    IsOk = false;
                    this.Close();
                    return;
                }
            }
            if (IsOk)
            {
                Stuts.Text = "正在检查更新...";
                ThreadStart ts = new ThreadStart(ThreadCheckUpdate);
                Thread th = new Thread(ts);
                th.Start();
            }
            // Reached only when the city step did not close the form, and started alongside the
            // update thread.
            Message nm = new Message();
            nm.StartReceive();
        }

        #region 主面板加载完成触发的事件
        /// <summary>
        /// 文档加载完成触发的事件
        /// </summary>
        private void DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Skips the blank page so script is never injected into an empty document.
            if (webBr.Url.ToString() != "about:blank")
            {
                if (Program.config.UseBak)
                {
                    // The backup-line banner has no switch link, unlike the Url2 branch below.
                    string script = "var xldiv = document.createElement('<div id=\"xlqh\" style=\"position:absolute; color:#ff0000; bottom:5px; font-size:14px; right:10px;\"></div>');\r\nxldiv.innerHTML = '您现在使用的是备用线路';\r\ndocument.body.appendChild(xldiv);";
                    mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)webBr.Document.Window.DomWindow;
                    win.execScript(script, "javascript");
                }
                else if (!string.IsNullOrEmpty(Program.config.Url2))
                {
                    // Title is concatenated into the script unescaped; the link calls ChangXl
                    // through window.external.
                    string script = "var xldiv = document.createElement('<div id=\"xlqh\" style=\"position:absolute; bottom:5px; font-size:14px; right:10px;\"></div>');\r\nxldiv.innerHTML = '您现在使用的是" + Program.config.Title + "线路<a style=\"display:inline-block; padding-left:10px;\" href=\"#\" onclick=\"window.external.ChangXl(); return false;\" >切换</a>'\r\ndocument.body.appendChild(xldiv);";
                    mshtml.IHTMLWindow2 win = (mshtml.IHTMLWindow2)webBr.Document.Window.DomWindow;
                    win.execScript(script, "javascript");
                }
            }
        }
        #endregion
        #region 加载软件更新
        private void ThreadCheckUpdate()
        {
            // Runs off the UI thread; both branches post the result back rather than touching
            // controls here.
            bool NeedUpdate = Ver.Update();
            if (NeedUpdate)
            {
                CallBack c = new CallBack(CheckUpdateOK);
                this.BeginInvoke(c, new Object[] { true });
            }
            else
            {
                CallBack c = new CallBack(CheckUpdateOK);
                this.BeginInvoke(c, new Object[] { false });
            }
        }
        private void CheckUpdateOK(bool Ok)
        {
            if (Ok)
            {
                Stuts.Text = "发现新版本,正在下载更新...";
                ThreadStart ts = new ThreadStart(ThreadDownFile);
                Thread th = new Thread(ts);
                th.Start();
            }
            else
            {
                Stuts.Text = "正在与服务器通讯...";
                ThreadStart ts = new ThreadStart(ThreadCheckUrl);
                Thread th = new Thread(ts);
                th.Start();
            }
        }
        private void ThreadDownFile()
        {
            bool Ok = Ver.DownFiles();
            if (Ok)
            {
                //解压文件到升级目录，并删除文件；
                string filename = Ver.UpPath + Ver.NewVer + ".zip";
                Common.UnpackFiles(filename, Ver.UpPath);
                // The archive is deleted only after unpacking, so the update folder keeps just the
                // extracted files.
                File.Delete(filename);
                CallBack c = new CallBack(DownFileOK);
                this.BeginInvoke(c, new Object[] { true });
            }
            else
            {
                CallBack c = new CallBack(DownFileOK);
                this.BeginInvoke(c, new Object[] { false });
            }
        }
        private void DownFileOK(bool Ok)
        {
            if (Ok)
            {
                Stuts.Text = "文件下载完成,开始升级...";
                //打开升级程序，并关闭本程序
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.CreateNoWindow = true;
                psi.FileName = Ver.UpPath + "update.bat";
                // Passes the running module's file name so the batch file receives which
                // executable launched it.
                psi.Arguments = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].Name;
                psi.WorkingDirectory = Ver.UpPath;
                psi.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                System.Diagnostics.Process.Start(psi);
                Close();
            }
            else
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                psi.FileName = "Update.exe";
                // Two space-separated arguments follow: the module name and UPUrl + NewVer +
                // ".zip", for example "...2.1.zip" when NewVer is "2.1".
                psi.Arguments = System.Reflection.Assembly.GetExecutingAssembly().GetModules()[0].Name + " " + Ver.UPUrl + Ver.NewVer + ".zip";
                System.Diagnostics.Process.Start(psi);
                Close();
            }
        }

        #endregion
        #region 进入加载主面板部分
        /// <summary>
        /// 线程检查URL是否可以访问
        /// </summary>
        private void ThreadCheckUrl()
        {
            CallBack cb = new CallBack(CheckUrlOK);
            bool IsOk = true;
            //检查主系统是否正常
            bool bol = Common.ConnectedBs(Program.config.Url + "/index.aspx");
            if (!bol)
            {
                //主系统未测通，查询备用系统是否可以使用---（主系统1）
                if (!string.IsNullOrEmpty(Program.config.Url2))
                {
                    //测试备份系统是否可以访问，如果备用系统可以访问则将备用系统的参数作为主系统
                    bol = Common.ConnectedBs(Program.config.Url2 + "/index.aspx");
                    if (bol)
                    {
                        SwapXl();
                    }
                }
                if (!bol)
                {
                    //备用系统未检测通过，则开始检测备份域名（主系统2），检查域名是否解析正常
                    if (Common.ConnectedBak(Program.config.Url))
                    {
                    }
                    else
                    {
                        IsOk = false;
                    }
                }
            }
            // Posted once whatever the outcome.
            this.BeginInvoke(cb, new Object[] { IsOk });
        }
        private void CheckUrlOK(bool Ok)
        {
            Stuts.Visible = false;
            if (Ok)
            {
                // The t parameter takes the current tick count, so each navigation uses a
                // different URL.
                webBr.Url = new Uri(Program.config.Url + "/index.aspx?ltcid=" + Program.config.LtCid + "&t=" + DateTime.Now.Ticks.ToString());
            }
            else
            {
                MessageBox.Show("网络故障，请稍后再访问！");
                this.Close();
            }
        }

        /// <summary>
        /// 主备线路互换
        /// </summary>
        private void SwapXl()
        {
            // Url and Title swap together so each title stays with its line. For example, Url=A,
            // Url2=B becomes Url=B, Url2=A.
            string s = Program.config.Url;
            Program.config.Url = Program.config.Url2;
            Program.config.Url2 = s;

            s = Program.config.Title;
            Program.config.Title = Program.config.Title2;
            Program.config.Title2 = s;
        }
        /// <summary>
        /// 页面上的“切换”：换到另一条线路并重新打开主面板
        /// </summary>
        public void ChangXl()
        {
            SwapXl();
            // Navigates to the newly swapped Url directly, without running ThreadCheckUrl's
            // connectivity test again.
            CheckUrlOK(true);
        }
        /// <summary>
        /// 页面登录后传入用户信息
        /// </summary>
        public void SetUserInfo(string uid, string ltcid, string ltname, string mobile, string truename, string uname, string upass)
        {
            // Stores the page-supplied values in Program statics, overwriting any earlier call's
            // values.
            Program.uid = uid;
            Program.ltcid = ltcid;
            Program.ltname = ltname;
            Program.mobile = mobile;
            Program.truename = truename;
            Program.uname = uname;
            Program.upass = upass;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BackColor matches TransparencyKey, so the form's own background is see-through and only
        /// the label and child controls show.
        /// </summary>
        private void InitializeComponent()
        {
            this.Stuts = new Label();
            this.SuspendLayout();
            // 
            // Stuts
            // 
            this.Stuts.BackColor = Color.DeepSkyBlue;
            this.Stuts.Font = new Font("宋体", 14F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.Stuts.ForeColor = Color.White;
            this.Stuts.Location = new Point(89, 138);
            this.Stuts.Name = "Stuts";
            this.Stuts.Size = new Size(318, 41);
            this.Stuts.TabIndex = 4;
            this.Stuts.Text = "正在加载请稍后...";
            this.Stuts.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // FrmLogin
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Fuchsia;
            this.ClientSize = new Size(490, 323);
            this.Controls.Add(this.Stuts);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "FrmLogin";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TransparencyKey = Color.Fuchsia;
            this.Load += new EventHandler(this.FrmLogin_Load);
            this.Controls.SetChildIndex(this.Stuts, 0);
            this.ResumeLayout(false);
        }
    }
}
