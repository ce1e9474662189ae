/*
 * Drives the program's Message class end to end over loopback TCP. An Ftb instance listens on a
 * random port and publishes it in the registry. It sends gb2312 JSON to Message.PORT_ERP and reads
 * back what the program sends to its own listener. One Ftb, one started Message and one temporary
 * HTTP-served site are shared by every test in MessageTests. Each test therefore drains exactly
 * the messages it makes the program send; otherwise a later Next() picks up the leftover. Picture
 * puts real PNG files in that site for listings, and tests read the generated XML back from the
 * same folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using dalneTor;
using LitJson;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Plays FTB on loopback: listens on the port named PORT_FTB in the registry and talks gb2312
    /// JSON to the program's PORT_ERP.
    /// </summary>
    public class Ftb
    {
        /// <summary>
        /// Registry location where the Ftb constructor writes PORT_FTB and where the tests read
        /// PORT_ERP and set or delete ZDFTB.
        /// </summary>
        public const string Key = "HKEY_LOCAL_MACHINE\\SOFTWARE\\PELVONOR";
        /// <summary>
        /// Every byte written to or read from the program uses this code page, including the tests
        /// that write to a socket directly.
        /// </summary>
        public static readonly Encoding Gb2312 = Encoding.GetEncoding("gb2312");
        /// <summary>
        /// Port 0 lets the OS pick a free port; the constructor reads the chosen one back from
        /// LocalEndpoint before publishing it.
        /// </summary>
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);

        public Ftb()
        {
            listener.Start();
            Registry.SetValue(Key, "PORT_FTB", ((IPEndPoint)listener.LocalEndpoint).Port.ToString());
        }

        /// <summary>
        /// Opens a new connection per message and closes it on leaving the using block. The JSON
        /// text is sent with no length prefix or delimiter.
        /// </summary>
        public static void Send(string json)
        {
            using (TcpClient c = new TcpClient())
            {
                c.Connect(IPAddress.Loopback, Message.PORT_ERP);
                byte[] buff = Gb2312.GetBytes(json);
                c.GetStream().Write(buff, 0, buff.Length);
            }
        }

        /// <summary>
        /// The next message that the program sends to FTB.
        /// </summary>
        public MessageInfo Next()
        {
            // The Poll below bounds the wait for a connection: 30,000,000 microseconds is 30 s. If
            // nothing connects, s is null and Assert.NotNull fails the test instead of hanging.
            listener.Server.ReceiveTimeout = 30000;
            using (Socket s = listener.Server.Poll(30000000, SelectMode.SelectRead) ? listener.AcceptSocket() : null)
            {
                Assert.NotNull(s);
                // Each Receive waits at most 30,000 ms for data.
                s.ReceiveTimeout = 30000;
                MemoryStream ms = new MemoryStream();
                byte[] buff = new byte[65536];
                // Keeps reading until the accumulated bytes parse as a MessageInfo. Incomplete
                // JSON throws JsonException, which is swallowed so the loop reads more. A read of
                // 0 means the program closed the connection before sending parseable JSON, which
                // fails the assert. Only the first message on each accepted connection is read.
                while (true)
                {
                    int n = s.Receive(buff);
                    Assert.True(n > 0);
                    ms.Write(buff, 0, n);
                    try
                    {
                        // Decodes the whole buffer each time, so a two-byte gb2312 character split
                        // across two reads decodes correctly once both halves are in.
                        return JsonMapper.ToObject<MessageInfo>(Gb2312.GetString(ms.ToArray()));
                    }
                    catch (JsonException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Sends m on its own connection and takes the program's next outgoing message as the
        /// answer.
        /// </summary>
        public MessageInfo Ask(MessageInfo m)
        {
            Send(JsonMapper.ToJson(m));
            return Next();
        }
    }

    public class MessageTests
    {
        /// <summary>
        /// Static field initialisers run in textual order before the static constructor body. So
        /// this listener and its PORT_FTB entry exist before program.StartReceive runs.
        /// </summary>
        private static readonly Ftb ftb = new Ftb();
        private static readonly Message program = new Message();
        private static readonly string site = Support.TempDir();

        /// <summary>
        /// Program.config.Url is set to the HTTP address of site plus /dl. The user-info test
        /// compares the reply's Url with it, and receipts name files that the tests open under
        /// site.
        /// </summary>
        static MessageTests()
        {
            program.StartReceive();
            Directory.CreateDirectory(Path.Combine(site, "dl"));
            Program.config = new Config { Url = Support.StartServer(site) + "/dl" };
        }

        /// <summary>
        /// Writes a blank 4×4 PNG at site/name and returns its full path; reusing a name overwrites
        /// the file.
        /// </summary>
        private static string Picture(string name)
        {
            string path = Path.Combine(site, name);
            using (Bitmap bmp = new Bitmap(4, 4))
            {
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
            }
            return path;
        }

        [Fact]
        public void StartReceiveRegistersPortAndAnswersTestConnection()
        {
            // StartReceive is expected to publish the program's own port as a string under
            // PORT_ERP.
            Assert.Equal(Message.PORT_ERP.ToString(), Registry.GetValue(Ftb.Key, "PORT_ERP", null));
            MessageInfo back = ftb.Ask(new MessageInfo { MessageType = MessageType.TestConnectionTo, Title = "连接测试" });
            Assert.Equal(MessageType.TestConnectionBack, back.MessageType);
            Assert.Equal("连接测试", back.Title);

            // Checks that the program keeps reading one open connection after its first message:
            // each of the two titles must be echoed back.
            using (TcpClient c = new TcpClient())
            {
                c.Connect(IPAddress.Loopback, Message.PORT_ERP);
                foreach (string title in new[] { "第一条", "同一连接的第二条" })
                {
                    byte[] buff = Ftb.Gb2312.GetBytes(JsonMapper.ToJson(new MessageInfo { MessageType = MessageType.TestConnectionTo, Title = title }));
                    c.GetStream().Write(buff, 0, buff.Length);
                    Assert.Equal(title, ftb.Next().Title);
                }
            }
        }

        [Fact]
        public void GetFCUserInfoSendsTheUserThePageHandedOver()
        {
            // The form is disposed right away, so the reply below can only pass if SetUserInfo
            // leaves the user where Message finds it afterwards.
            using (FrmLogin page = new FrmLogin())
            {
                page.SetUserInfo("12", "3", "大连店", "13800000000", "张三", "zhangsan", "secret");
            }
            MessageInfo user = ftb.Ask(new MessageInfo { MessageType = MessageType.GetFCUserInfo });
            Assert.Equal(MessageType.SendFCUserInfo, user.MessageType);
            Assert.Equal("12", user.Uid);
            Assert.Equal("大连店", user.LtName);
            Assert.Equal("secret", user.UPass);
            Assert.Equal(Program.config.Url, user.Url);
        }

        [Fact]
        public void FYCSAddPostsListingsAndReturnsTheReceipt()
        {
            // Two houses with two pictures in all: huxingtu plus one PicList entry on the first,
            // none on the second, hence pics=2. The second beizhu holds &, < and > to test
            // escaping.
            List<Message_FY_CS> houses = new List<Message_FY_CS>
            {
                new Message_FY_CS { xiaoqu = "星海小区", jiage = "1500000", jianyu = "2005年", huxingtu = Picture("cs-hx.png"),
                    PicList = new List<MessagePic> { new MessagePic { Id = 1, Path = Picture("cs-1.png") } } },
                new Message_FY_CS { xiaoqu = "海景园", jiage = "800000", beizhu = "南北通透 & 近地铁 <急售>", PicList = new List<MessagePic>() }
            };
            MessageInfo back = ftb.Ask(new MessageInfo { MessageType = MessageType.FYCSAdd, CsList = houses });
            Assert.Equal(MessageType.FYCSAddReturn, back.MessageType);
            // Content reads "OK houses=N pics=M file=NAME"; the text after "file=" (five
            // characters) is a file name resolved under site.
            Assert.StartsWith("OK houses=2 pics=2 file=", back.Content);
            string xml = File.ReadAllText(Path.Combine(site, back.Content.Substring(back.Content.IndexOf("file=") + 5)));
            Assert.Contains("<xiaoqu>海景园</xiaoqu>", xml);
            // Element text must be escaped: & becomes &amp;, < and > become &lt; and &gt;.
            Assert.Contains("<beizhu>南北通透 &amp; 近地铁 &lt;急售&gt;</beizhu>", xml);
        }

        [Fact]
        public void FYCZAddPostsListingsAndReturnsTheReceipt()
        {
            // One house with one PicList picture, hence pics=1; the title carries markup
            // characters as well.
            List<Message_FY_CZ> houses = new List<Message_FY_CZ>
            {
                new Message_FY_CZ { xiaoqu = "星海小区", jiage = "2500", title = "整租 <拎包入住> & 家电全", PicList = new List<MessagePic> { new MessagePic { Id = 1, Path = Picture("cz-1.png") } } }
            };
            MessageInfo back = ftb.Ask(new MessageInfo { MessageType = MessageType.FYCZAdd, CzList = houses });
            Assert.Equal(MessageType.FYCZAddReturn, back.MessageType);
            Assert.StartsWith("OK houses=1 pics=1 file=", back.Content);
        }

        [Fact]
        public void FYCZPicAddPostsOnlyTheFailedPictures()
        {
            // Only the Fail picture should be posted again. So the receipt counts pics=1 and the
            // XML has tuid='1' but not tuid='2'. FyhaoServer is expected as the fyhao attribute.
            Message_FY_CZ house = new Message_FY_CZ
            {
                FyhaoServer = "9001",
                PicList = new List<MessagePic>
                {
                    new MessagePic { Id = 1, Path = Picture("fail.png"), State = MessagePic.CSPicState.Fail },
                    new MessagePic { Id = 2, Path = Picture("ok.png"), State = MessagePic.CSPicState.Sucess }
                }
            };
            MessageInfo back = ftb.Ask(new MessageInfo { MessageType = MessageType.FYCZPicAdd, CzList = new List<Message_FY_CZ> { house } });
            // A picture-only post is answered with the same FYCZAddReturn type as a full FYCZAdd.
            Assert.Equal(MessageType.FYCZAddReturn, back.MessageType);
            Assert.StartsWith("OK houses=1 pics=1 file=", back.Content);
            string xml = File.ReadAllText(Path.Combine(site, back.Content.Substring(back.Content.IndexOf("file=") + 5)));
            Assert.Contains("fyhao='9001'", xml);
            Assert.Contains("<kind>Rent</kind>", xml);
            Assert.Contains("tuid='1'", xml);
            Assert.DoesNotContain("tuid='2'", xml);
        }

        [Fact]
        public void MessageThatFailsComesBackAsServerErr()
        {
            // Bytes that are not JSON must still get exactly one reply, typed ServerErr with a
            // non-empty Content.
            Ftb.Send("这不是JSON");
            MessageInfo err = ftb.Next();
            Assert.Equal(MessageType.ServerErr, err.MessageType);
            Assert.False(string.IsNullOrEmpty(err.Content));
        }

        [Fact]
        public void GetXMLByCSPriceInTenThousandsYearCutEmptyFieldsEmpty()
        {
            // 1234567 divided by 10000 is 123.4567, expected as 123.46. The expected text is built
            // with the current culture's decimal separator. "2005年" loses its trailing character.
            // Unset qu and shi become empty elements, and dong is expected as 0.
            Message_FY_CS house = new Message_FY_CS { jiage = "1234567", jianyu = "2005年", PicList = new List<MessagePic>() };
            string xml = Message.GetXMLByCS(new List<Message_FY_CS> { house }, "0", MessageType.FYCSAdd);
            Assert.Contains("<jiage>" + 123.46 + "</jiage>", xml);
            Assert.Contains("<jianyu>2005</jianyu>", xml);
            Assert.Contains("<qu />", xml);
            Assert.Contains("<shi />", xml);
            Assert.Contains("<dong>0</dong>", xml);
        }

        [Fact]
        public void SendFYCZReachesFtbWithTheIds()
        {
            // Here the program starts the exchange itself: the int ids 7 and 8 reach FTB as the
            // strings "7" and "8" in SendFylist.
            program.SendFY_CZ(new List<int> { 7, 8 }, "dl", new List<string>());
            MessageInfo m = ftb.Next();
            Assert.Equal(MessageType.FYSend, m.MessageType);
            Assert.Equal(new[] { "7", "8" }, m.SendFylist.ConvertAll(s => s.FyId));
        }

        [Fact]
        public void CheckConnectionTrueOnlyWhileFtbAnswers()
        {
            // A helper thread answers for FTB while the main thread blocks in CheckConnection. It
            // reads the TestConnectionTo probe and echoes its Title back as TestConnectionBack.
            Thread answer = new Thread(() =>
            {
                MessageInfo to = ftb.Next();
                Ftb.Send(JsonMapper.ToJson(new MessageInfo { MessageType = MessageType.TestConnectionBack, Title = to.Title }));
            });
            answer.Start();
            Assert.True(program.CheckConnection());
            answer.Join();

            // With nobody answering, CheckConnection must return false. Its probe still reached
            // the listener and is drained by Next so the next test does not receive it.
            Assert.False(program.CheckConnection());
            ftb.Next();
        }

        [Fact]
        public void StartFTBNoPathNoFileSucess()
        {
            // Deleting ZDFTB (no error if absent) gives NoPath. A path to a file that does not
            // exist gives NoFile, and /bin/true, an existing executable on Unix-like systems,
            // gives Sucess.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\PELVONOR"))
            {
                key.DeleteValue("ZDFTB", false);
            }
            Assert.Equal(StartType.NoPath, program.StartFTB());
            Registry.SetValue(Ftb.Key, "ZDFTB", Path.Combine(site, "FTB.exe"));
            Assert.Equal(StartType.NoFile, program.StartFTB());
            Registry.SetValue(Ftb.Key, "ZDFTB", "/bin/true");
            Assert.Equal(StartType.Sucess, program.StartFTB());
        }
    }
}
