/*
 * Tests first-start city selection and the update path against throwaway folders. Each test drives
 * the modal SelCity dialog from its Shown handler, because ShowDialog blocks until the form
 * closes. The update tests serve a temporary folder over HTTP and point Program.config.UPUrl at it
 * before calling Ver.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using dalneTor;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so every test gets its own empty Config.xml
        /// location and a fresh Program.config.
        /// </summary>
        public StartTests()
        {
            Config.FilePath = Path.Combine(Support.TempDir(), "Config.xml");
            Program.config = new Config();
        }

        /// <summary>
        /// Looks up only direct children of the form by Name; it yields null if no such child
        /// exists.
        /// </summary>
        private static T Find<T>(Form f, string name) where T : Control
        {
            return (T)f.Controls[name];
        }

        [Fact]
        public void FirstStartCityChosenFillsAndSavesSettingsForNextStart()
        {
            SelCity sc = new SelCity();
            sc.Shown += (s, e) =>
            {
                // Picks the first list entry; the four expected values below are the settings tied
                // to that entry.
                Find<ListBox>(sc, "lstCity").SelectedIndex = 0;
                Find<Button>(sc, "btnOK").PerformClick();
            };
            Assert.Equal(DialogResult.OK, sc.ShowDialog());
            Assert.Equal("http://localhost:8090/dl", Program.config.Url);

            // Reloading from Config.FilePath proves OK also saved the file, not only
            // Program.config.
            Config next = Config.Load();
            Assert.Equal("http://localhost:8090/dl", next.Url);
            Assert.Equal("http://localhost:8091/dl", next.Url2);
            Assert.Equal("联通", next.Title2);
            Assert.Equal("1", next.LtCid);
        }

        [Fact]
        public void FirstStartNoCityKeepsDialogOpenAndCancelSavesNothing()
        {
            SelCity sc = new SelCity();
            bool stayedOpen = false;
            sc.Shown += (s, e) =>
            {
                // PerformClick runs the handler inline, so right after it the dialog must still be
                // visible with DialogResult None.
                Find<Button>(sc, "btnOK").PerformClick();
                stayedOpen = sc.Visible && sc.DialogResult == DialogResult.None;
                Find<Button>(sc, "btnCancel").PerformClick();
            };
            Assert.Equal(DialogResult.Cancel, sc.ShowDialog());
            Assert.True(stayedOpen);
            Assert.False(File.Exists(Config.FilePath));
        }

        [Fact]
        public void UpdateFindsNewerVersionOnlyWhenServerHasOne()
        {
            string site = Support.TempDir();
            Directory.CreateDirectory(Path.Combine(site, "update"));
            Program.config.UPUrl = Support.StartServer(site) + "/update/";

            File.WriteAllText(Path.Combine(site, "update", "ver.txt"), "1.0.0.1");
            Assert.True(Ver.Update());
            Assert.Equal("1.0.0.1", Ver.NewVer);

            File.WriteAllText(Path.Combine(site, "update", "ver.txt"), "1.0.0.0");
            Assert.False(Ver.Update());

            // Nothing listens on a fresh free port, so an unreachable server must yield false
            // rather than throw.
            Program.config.UPUrl = "http://localhost:" + Support.FreePort() + "/update/";
            Assert.False(Ver.Update());
        }

        [Fact]
        public void DownloadedUpdateIsUnpackedIntoUpPath()
        {
            string site = Support.TempDir();
            string content = Support.TempDir();
            File.WriteAllText(Path.Combine(content, "update.bat"), "copy /y * ..");
            File.WriteAllText(Path.Combine(content, "readme.txt"), "新版本");
            Directory.CreateDirectory(Path.Combine(site, "update"));
            ZipFile.CreateFromDirectory(content, Path.Combine(site, "update", "1.0.0.9.zip"));
            Program.config.UPUrl = Support.StartServer(site) + "/update/";
            Ver.NewVer = "1.0.0.9";
            // UpPath is used with plain concatenation, so it ends in a separator. The old readme
            // checks that unpacking overwrites existing files.
            File.WriteAllText(Ver.UpPath + "readme.txt", "旧版本");

            // DownFiles is expected to save the archive as UpPath + NewVer + ".zip".
            Assert.True(Ver.DownFiles());
            Common.UnpackFiles(Ver.UpPath + "1.0.0.9.zip", Ver.UpPath);
            Assert.Equal("新版本", File.ReadAllText(Ver.UpPath + "readme.txt"));
            Assert.True(File.Exists(Ver.UpPath + "update.bat"));

            // The server has no 1.0.1.0.zip, so DownFiles must return false.
            Ver.NewVer = "1.0.1.0";
            Assert.False(Ver.DownFiles());
        }
    }
}
