using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace DalviTra
{
    /// <summary>
    /// 手机遥控的长连接：向服务器要中转地址（HttpParam.GetSocketAddress），TCP连接，
    /// 每条消息是一行JSON（UTF-8，以换行结束）
    /// </summary>
    public class SocketManager
    {
        public static readonly SocketManager Instance = new SocketManager();

        /// <summary>
        /// 服务器回复的中转地址
        /// </summary>
        class SocketAddressModel
        {
            public string ip;
            public int port;
        }

        readonly object locker = new object();
        TcpClient client;
        StreamWriter writer;
        //连接时的线程上下文（界面线程），连接结果和状态在那里通知
        SynchronizationContext context;

        /// <summary>
        /// 收到一条消息（在接收线程上）
        /// </summary>
        public event Action<string> MessageReceivedEvent;

        /// <summary>
        /// 连接状态变化：连上或断开
        /// </summary>
        public event Action<bool> NotifyConnectionStateEvent;

        public bool IsConnected
        {
            get { lock (locker) return client != null; }
        }

        /// <summary>
        /// 取中转地址后连接，callback返回是否连上
        /// </summary>
        public void Connect(Action<bool> callback)
        {
            context = SynchronizationContext.Current;
            HttpHelper.Post(HttpParam.GetSocketAddress(), (data, response) =>
            {
                SocketAddressModel address = response.GetData<SocketAddressModel>();
                new Thread(() => Run(address.ip, address.port, callback)) { IsBackground = true }.Start();
            }, (msg) =>
            {
                LogHelper.Log("获取socket地址失败：" + msg);
                callback?.Invoke(false);
            });
        }

        void Run(string ip, int port, Action<bool> callback)
        {
            TcpClient tcp = new TcpClient();
            StreamReader reader;
            try
            {
                tcp.Connect(ip, port);
                NetworkStream stream = tcp.GetStream();
                reader = new StreamReader(stream, new UTF8Encoding(false));
                lock (locker)
                {
                    Close();
                    client = tcp;
                    writer = new StreamWriter(stream, new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("socket连接失败：" + e.Message);
                tcp.Close();
                Post(() => callback?.Invoke(false));
                return;
            }
            Post(() =>
            {
                callback?.Invoke(true);
                NotifyConnectionStateEvent?.Invoke(true);
            });

            try
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Length > 0) MessageReceivedEvent?.Invoke(line);
                }
            }
            catch (Exception e)
            {
                LogHelper.Log("socket接收中断：" + e.Message);
            }
            Lost(tcp);
        }

        /// <summary>
        /// 发送一条消息
        /// </summary>
        public void Send(string message)
        {
            TcpClient current;
            lock (locker)
            {
                current = client;
                if (current == null) return;
                try
                {
                    writer.WriteLine(message);
                    return;
                }
                catch (Exception e)
                {
                    LogHelper.Log("socket发送失败：" + e.Message);
                }
            }
            Lost(current);
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public void Dispose()
        {
            lock (locker) Close();
        }

        /// <summary>
        /// 连接意外断开时通知；已经断开或换了新连接时不通知
        /// </summary>
        void Lost(TcpClient tcp)
        {
            lock (locker)
            {
                if (client != tcp) return;
                Close();
            }
            Post(() => NotifyConnectionStateEvent?.Invoke(false));
        }

        void Close()
        {
            if (client == null) return;
            client.Close();
            client = null;
            writer = null;
        }

        void Post(Action action)
        {
            if (context != null) context.Post(_ => action(), null);
            else action();
        }
    }
}
