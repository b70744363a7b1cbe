/*
 * Stand-in servers for DalviTra on this machine (loopback only): replaces the update file server
 * that DalviTraUpdate's App.UriBase names. Start: Servers.exe [--port 5080] [--update-dir DIR]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string> { ["--port"] = "5080", ["--update-dir"] = "update" };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            var prefix = $"http://127.0.0.1:{options["--port"]}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var update = new UpdateServer(Path.GetFullPath(options["--update-dir"]));
            Console.WriteLine($"listening on {prefix} (update files from {update.Folder})");
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context, update));
            }
        }

        private static void Handle(HttpListenerContext context, UpdateServer update)
        {
            var response = context.Response;
            try
            {
                var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                byte[] body = null;
                if (path.StartsWith("/update/"))
                {
                    body = update.Get(path.Substring("/update/".Length));
                }
                body = body ?? NetPadServer.Handle(context, path);
                if (body == null)
                {
                    response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("not found");
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }
    }
}
