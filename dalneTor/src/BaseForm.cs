/*
 * Form whose whole client area is a WebBrowser that scripts on the page can call back into.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace dalneTor
{
    /// <summary>
    /// 窗体基类：铺满窗口的浏览器，页面通过 window.external 调用本窗体
    /// </summary>
    [ComVisible(true)]
    public class BaseForm : Form
    {
        protected WebBrowser webBr;

        public BaseForm()
        {
            this.webBr = new WebBrowser();
            this.webBr.Dock = DockStyle.Fill;
            this.webBr.Name = "webBr";
            // ObjectForScripting accepts only a COM-visible object, which is why the class carries
            // ComVisible(true).
            this.webBr.ObjectForScripting = this;
            this.Controls.Add(this.webBr);
        }
    }
}
