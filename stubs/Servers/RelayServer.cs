/*
 * Stand-in for the phone remote-control relay, the socket server whose address DalviTra asks the
 * education API for (HttpParam.GetSocketAddress: POST .../ketangbao/socket/getsocketserverconfiginfo).
 * TCP on loopback, one JSON message per line (UTF-8, ending in '\n'), as DalviTra's SocketManager
 * speaks it: every line a client sends goes on to every other connected client, unread and unchanged.
 * Start also gives the handler of that address request, which Program registers under
 * /education/api/ketangbao/socket/: {"code":0,"msg":"成功","data":{"ip":"127.0.0.1","port":<relay port>}}.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Servers
{
    public static class RelayServer
    {
        public const int DefaultPort = 5081;

        private static readonly UTF8Encoding Utf8 = new UTF8Encoding(false);
        private static readonly List<StreamWriter> Clients = new List<StreamWriter>();

        /// <summary>
        /// Starts the relay on 127.0.0.1:port; returns the handler of the address request.
        /// </summary>
        public static Func<HttpListenerContext, string, byte[]> Start(int port = DefaultPort)
        {
            var relay = new TcpListener(IPAddress.Loopback, port);
            relay.Start();
            var endPoint = (IPEndPoint)relay.LocalEndpoint;
            var reply = Utf8.GetBytes($"{{\"code\":0,\"msg\":\"成功\",\"validate\":\"\",\"data\":{{\"ip\":\"{endPoint.Address}\",\"port\":{endPoint.Port}}}}}");
            Console.WriteLine($"relay on {endPoint}");
            Run(() =>
            {
                while (true)
                {
                    var client = relay.AcceptTcpClient();
                    Run(() => Serve(client));
                }
            });
            return (context, path) => reply;
        }

        private static void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var writer = new StreamWriter(stream, Utf8) { NewLine = "\n", AutoFlush = true };
            lock (Clients) Clients.Add(writer);
            Console.WriteLine($"relay: client {client.Client.RemoteEndPoint} connected ({Clients.Count})");
            try
            {
                var reader = new StreamReader(stream, Utf8);
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lock (Clients)
                    {
                        foreach (var other in Clients)
                        {
                            if (other == writer) continue;
                            try { other.WriteLine(line); } catch (Exception) { }
                        }
                    }
                }
            }
            catch (Exception) { }
            lock (Clients) Clients.Remove(writer);
            client.Close();
            Console.WriteLine($"relay: a client left ({Clients.Count})");
        }

        private static void Run(Action action)
        {
            new Thread(() => action()) { IsBackground = true }.Start();
        }
    }
}
