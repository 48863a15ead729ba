/*
 * Sets up a web folder for the tests. It copies the named test certificates into a folder, runs
 * the example's Publish to write certlist.xml for them, and serves the folder over HTTP on a free
 * loopback port until disposed. A background thread maps each request's URL path to a file in the
 * folder. A missing file answers 404, which the failed-download test relies on.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Security.Tests
{
    /// <summary>
    /// A folder of certificates with its certlist.xml, served on 127.0.0.1 while the test runs.
    /// </summary>
    public sealed class WebFolder : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly string Dir;
        public readonly string Url;

        public WebFolder(string dir, params string[] certs)
        {
            Dir = dir;
            Directory.CreateDirectory(dir);
            foreach (string cert in certs)
            {
                File.Copy(TestBase.Data(cert + ".cer"), Path.Combine(dir, cert + ".cer"));
            }
            CertDistribExample.Program.Publish(dir);

            // Binding a TcpListener to port 0 lets the system choose a free port. The port is read
            // and released, then handed to HttpListener.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            listener.Prefixes.Add(Url);
            listener.Start();
            // A background thread doesn't keep the test process alive after the tests end.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                string path = Path.Combine(Dir, ctx.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);
                    ctx.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    ctx.Response.StatusCode = 404;
                }
                ctx.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
