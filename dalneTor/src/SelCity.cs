/*
 * City picker: City records are read from City.xml into a list box, which shows each City by its
 * Name. On OK, the chosen city's addresses, titles and LtCid are copied into Program.config. The
 * settings are saved and the dialog closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace dalneTor
{
    /// <summary>
    /// 城市及其线路，列在程序目录下的 City.xml
    /// </summary>
    public class City
    {
        public string Name;
        public string Url;
        public string Url2;
        public string Title;
        public string Title2;
        public string LtCid;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// 首次启动选择城市
    /// </summary>
    public class SelCity : Form
    {
        private Label lblTip;
        private ListBox lstCity;
        private Button btnOK;
        private Button btnCancel;

        public SelCity()
        {
            InitializeComponent();
            // The root element is named Cities instead of XmlSerializer's default ArrayOfCity.
            XmlSerializer serializer = new XmlSerializer(typeof(List<City>), new XmlRootAttribute("Cities"));
            // A missing City.xml throws from the constructor, so the form never opens.
            using (FileStream fs = File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "City.xml")))
            {
                foreach (City c in (List<City>)serializer.Deserialize(fs))
                {
                    lstCity.Items.Add(c);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            City c = lstCity.SelectedItem as City;
            // With nothing selected, DialogResult is left unset and the dialog stays open.
            if (c == null)
            {
                return;
            }
            // Only these five fields change; UseBak and UPUrl keep their earlier values.
            Program.config.Url = c.Url;
            Program.config.Url2 = c.Url2;
            Program.config.Title = c.Title;
            Program.config.Title2 = c.Title2;
            Program.config.LtCid = c.LtCid;
            Program.config.Save();
            // Setting DialogResult on a modally shown form closes it.
            this.DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.lblTip = new Label();
            this.lstCity = new ListBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // lblTip
            // 
            this.lblTip.Location = new Point(12, 9);
            this.lblTip.Name = "lblTip";
            this.lblTip.Size = new Size(260, 20);
            this.lblTip.Text = "请选择您所在的城市：";
            // 
            // lstCity
            // 
            this.lstCity.Location = new Point(12, 32);
            this.lstCity.Name = "lstCity";
            this.lstCity.Size = new Size(260, 160);
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(116, 204);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 25);
            this.btnOK.Text = "确定";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(197, 204);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 25);
            this.btnCancel.Text = "取消";
            // 
            // SelCity
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(284, 241);
            this.Controls.Add(this.lblTip);
            this.Controls.Add(this.lstCity);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelCity";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "选择城市";
            this.ResumeLayout(false);
        }
    }
}
