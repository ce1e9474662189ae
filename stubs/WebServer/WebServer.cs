// Stand-in for the agency's web system and its update server, which can't be had here: a small
// HTTP server on localhost. GET serves the files of its folder (index.aspx, the update's version
// file and zip); POST .../Service/qlan.ashx keeps the posted listing XML in a file of the folder
// and answers with a receipt computed from it.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace WebServer
{
    public class WebServer
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string folder;

        public WebServer(int port, string folder)
        {
            this.folder = Path.GetFullPath(folder);
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: WebServer.exe PORT FOLDER");
                Environment.Exit(2);
            }
            new WebServer(int.Parse(args[0]), args[1]).Start();
            Console.WriteLine("serving " + args[1] + " on http://localhost:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            listener.Start();
            Thread th = new Thread(Serve);
            th.IsBackground = true;
            th.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                int status = 200;
                string text = null;
                byte[] body = null;
                string name = Uri.UnescapeDataString(ctx.Request.Url.AbsolutePath).TrimStart('/');
                try
                {
                    if (ctx.Request.HttpMethod == "POST" && name.EndsWith("Service/qlan.ashx", StringComparison.OrdinalIgnoreCase))
                    {
                        text = Receipt(ctx.Request);
                    }
                    else if (File.Exists(Path.Combine(folder, name)))
                    {
                        body = File.ReadAllBytes(Path.Combine(folder, name));
                    }
                    else
                    {
                        status = 404;
                        text = "not found: " + name;
                    }
                }
                catch (Exception ex)
                {
                    status = 400;
                    text = ex.Message;
                }
                Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " " + status);
                body = body ?? Encoding.UTF8.GetBytes(text);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// Keeps the posted XML as qlan-N.xml and counts its houses (kind elements) and pictures.
        /// </summary>
        private string Receipt(HttpListenerRequest request)
        {
            string xml;
            using (StreamReader sr = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                xml = sr.ReadToEnd();
            }
            string file = Path.Combine(folder, "qlan-" + (Directory.GetFiles(folder, "qlan-*.xml").Length + 1) + ".xml");
            File.WriteAllText(file, xml, Encoding.UTF8);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return "OK houses=" + doc.GetElementsByTagName("kind").Count + " pics=" + doc.GetElementsByTagName("tu").Count + " file=" + Path.GetFileName(file);
        }
    }
}
