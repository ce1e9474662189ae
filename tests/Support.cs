/*
 * Helpers for the test classes: free loopback ports, unique temporary folders and an HTTP server
 * over a folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace Tests
{
    static class Support
    {
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            // The port is released before returning, so another socket may take it before the
            // caller binds it.
            l.Stop();
            return port;
        }

        public static string TempDir()
        {
            // Format "N" gives 32 hex digits without hyphens, so every call creates a new folder;
            // nothing deletes them.
            string dir = Path.Combine(Path.GetTempPath(), "dalneTor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// The stand-in web server on a free port, serving folder; returns its address.
        /// </summary>
        public static string StartServer(string folder)
        {
            int port = FreePort();
            // Nothing here stops the server once started.
            new WebServer.WebServer(port, folder).Start();
            return "http://localhost:" + port;
        }
    }
}
