/*
 * Gives each test a new, uniquely named temp folder as the current directory, with the launcher's
 * static paths reset to match; Dispose restores the previous current directory and deletes the
 * folder with its contents. WithUpdateServer adds an HttpListener on a free port that serves files
 * from update-server under the test output folder. It makes that listener the default web proxy,
 * so a request to any host reaches it. A background thread answers requests until the listener is
 * closed.
 */
using System;
using System.IO;
using System.Net;
using System.Threading;
using Launcher.Src;

namespace Launcher.Tests
{
    // Runs a test in a fresh current folder, with the launcher's static paths as it starts with them.
    public abstract class InTempFolder : IDisposable
    {
        /// <summary>
        /// Captured at construction, before the constructor changes the current directory, so
        /// Dispose can return to it.
        /// </summary>
        readonly string previous = Environment.CurrentDirectory;
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        protected InTempFolder()
        {
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            // Cleared so that a path set during an earlier test doesn't carry over.
            Config.LocalPath = null;
            Plugins.folder = Folder + "\\Plugins";
        }

        public virtual void Dispose()
        {
            Environment.CurrentDirectory = previous;
            // Runs after the current directory is moved away, since Windows won't delete a folder
            // that is a process's current directory; true removes all contents.
            Directory.Delete(Folder, true);
        }
    }

    // Serves stubs/update-server on loopback; the proxy setting sends the launcher's requests there.
    public abstract class WithUpdateServer : InTempFolder
    {
        static readonly string Root = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update-server");
        protected readonly HttpListener Server = new HttpListener();

        protected WithUpdateServer()
        {
            int port = FreePort();
            // The + wildcard matches any host name, so proxied requests for the configured update
            // host still match.
            Server.Prefixes.Add("http://+:" + port + "/");
            Server.Start();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port + "/");
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Port 0 lets the system pick a free port; the probe is stopped to release it before the
        /// listener binds.
        /// </summary>
        static int FreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                // GetContext throws once Server is closed, which ends this thread.
                try { context = Server.GetContext(); }
                catch (Exception) { return; }
                // TrimStart is needed because Path.Combine drops Root when the second part is
                // rooted; e.g. /Patch/Updates.xml maps to update-server/Patch/Updates.xml,
                // whatever the host.
                string path = Path.Combine(Root, context.Request.Url.AbsolutePath.TrimStart('/'));
                if (File.Exists(path))
                {
                    byte[] data = File.ReadAllBytes(path);
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                    context.Response.StatusCode = 404;
                // Close sends the response, with an empty body in the 404 case.
                context.Response.Close();
            }
        }

        public override void Dispose()
        {
            // Closed before the base Dispose, so the serving thread has stopped before the folder
            // is deleted.
            Server.Close();
            base.Dispose();
        }
    }
}
