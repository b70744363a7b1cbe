/*
 * Stand-in servers for DalviTra on this machine (loopback only): the update file server that
 * DalviTraUpdate's App.UriBase names, and the servers that DalviTra's App.config points here: the
 * sign-in (oauth), the education and courseware-sync API, the file storage of uploaded courseware
 * resources and the teacher JSON files (version info).
 * Start: Servers.exe [--port 5080] [--update-dir DIR] [--data-dir DIR] [--version-code N] [--aes-key KEY]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Servers
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var options = new Dictionary<string, string> { ["--port"] = "5080", ["--update-dir"] = "update", ["--data-dir"] = "data", ["--aes-key"] = "YOUR_AES_KEY" };
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                options[args[i]] = args[i + 1];
            }
            var prefix = $"http://127.0.0.1:{options["--port"]}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            var update = new UpdateServer(Path.GetFullPath(options["--update-dir"]));
            var data = Path.GetFullPath(options["--data-dir"]);
            var signIn = new SignInServer();
            options.TryGetValue("--version-code", out var versionCode);
            // path prefix -> handler(context, path after the prefix): the reply body, or null for 404
            var handlers = new Dictionary<string, Func<HttpListenerContext, string, byte[]>>
            {
                ["/update/"] = (context, path) => update.Get(path),
                ["/oauth/"] = signIn.Handle,
                ["/education/"] = new EducationServer(data, signIn).Handle,
                ["/files/"] = new FileStorage(Path.Combine(data, "files")).Handle,
                ["/teacher/"] = new TeacherFiles(Path.Combine(data, "teacher"), options["--aes-key"], versionCode).Handle,
                ["/education/api/ketangbao/socket/"] = RelayServer.Start(),
                ["/netpad/"] = (context, path) => NetPadServer.Handle(context, "/netpad/" + path),
                ["/education/api/thirdparty/"] = (context, path) => NetPadServer.Handle(context, "/education/api/thirdparty/" + path),
            };
            Console.WriteLine($"listening on {prefix} (update files from {update.Folder}, data in {data})");
            while (true)
            {
                var context = listener.GetContext();
                ThreadPool.QueueUserWorkItem(_ => Handle(context, handlers));
            }
        }

        private static void Handle(HttpListenerContext context, Dictionary<string, Func<HttpListenerContext, string, byte[]>> handlers)
        {
            var response = context.Response;
            try
            {
                var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                // the longest prefix wins, so a handler may take over a part of another's path
                var handler = handlers.Where(p => path.StartsWith(p.Key)).OrderByDescending(p => p.Key.Length).FirstOrDefault();
                byte[] body = handler.Value?.Invoke(context, path.Substring(handler.Key.Length));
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
