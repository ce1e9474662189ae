/*
 * Tests of how FrmLogin chooses between its two lines. Each test instance serves a temporary site
 * with dl/ and dl2/ index pages and writes both lines into the static Program.config before
 * showing the form. The tests then check which address has ended up in Url.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using dalneTor;
using Xunit;

namespace Tests
{
    public class LineTests
    {
        private readonly string server;

        public LineTests()
        {
            string site = Support.TempDir();
            Directory.CreateDirectory(Path.Combine(site, "dl"));
            Directory.CreateDirectory(Path.Combine(site, "dl2"));
            File.WriteAllText(Path.Combine(site, "dl", "index.aspx"), "<html></html>");
            File.WriteAllText(Path.Combine(site, "dl2", "index.aspx"), "<html></html>");
            // Holds the base address returned by Support.StartServer; the line addresses are built
            // from it.
            server = Support.StartServer(site);
        }

        /// <summary>
        /// Starts FrmLogin with the lines given and waits until the line check has opened the main
        /// page: the status label goes. Mono's WebBrowser has no engine and keeps no Url to read.
        /// </summary>
        private static void Start(FrmLogin f, string url, string url2)
        {
            // Program.config is static and shared, so each test replaces it completely before
            // showing the form.
            Program.config = new Config { Url = url, Url2 = url2, Title = "电信", Title2 = "联通", LtCid = "7" };
            f.Show();
            Control stuts = f.Controls["Stuts"];
            // Waits at most 1000 × 20 ms, about 20 seconds; DoEvents pumps messages so the form's
            // work runs on this thread.
            for (int i = 0; i < 1000 && stuts.Visible; i++)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            // Still visible after the wait means the line check never finished.
            Assert.False(stuts.Visible);
            Assert.True(f.Visible);
        }

        [Fact]
        public void ServerUpOpensMainPageAndChangXlOpensTheOtherLine()
        {
            using (FrmLogin f = new FrmLogin())
            {
                Start(f, server + "/dl", server + "/dl2");
                Assert.Equal(server + "/dl", Program.config.Url);

                // ChangXl is expected to swap the lines, moving Url2 and Title2 into Url and
                // Title.
                f.ChangXl();
                Assert.Equal(server + "/dl2", Program.config.Url);
                Assert.Equal("联通", Program.config.Title);
            }
        }

        [Fact]
        public void UrlDownAndUrl2UpSwapsLines()
        {
            // A port nothing listens on, so this line cannot answer.
            string down = "http://localhost:" + Support.FreePort() + "/dl";
            using (FrmLogin f = new FrmLogin())
            {
                Start(f, down, server + "/dl2");
                // When the first line fails and the second answers, the addresses and titles swap
                // places.
                Assert.Equal(server + "/dl2", Program.config.Url);
                Assert.Equal(down, Program.config.Url2);
                Assert.Equal("电信", Program.config.Title2);
            }
        }

        [Fact]
        public void ConnectedBakTellsWhetherTheDomainResolves()
        {
            // Only the host is resolved, so port 1 does not matter.
            Assert.True(Common.ConnectedBak("http://localhost:1/dl"));
            // The .invalid top-level domain never resolves.
            Assert.False(Common.ConnectedBak("http://nosuchhost.invalid/dl"));
        }
    }
}
