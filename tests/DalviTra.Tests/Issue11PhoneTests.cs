using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DalviTra.Tests
{
    /// <summary>
    /// Phone remote control: SocketManager's line protocol against a listener in the test, and the
    /// replies and messages CommunicationManager gives each command. SocketManager.Connect first asks
    /// the server for the relay's address through HttpHelper, and CommunicationManager receives on the
    /// WPF dispatcher, so the tests start at the steps after those: SocketManager.Run (what Connect's
    /// thread runs) and CommunicationManager.HandleRequestMsg (what the dispatcher runs).
    /// </summary>
    public class Issue11PhoneTests : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<string> events = new List<string>();

        public Issue11PhoneTests()
        {
            listener.Start();
        }

        int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        static object Call(Type type, object target, string name, params object[] args)
        {
            return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, args);
        }

        /// <summary>
        /// Starts the manager's connection to the listener on a thread, as Connect does, and returns the
        /// listener's side.
        /// </summary>
        TcpClient Connect(SocketManager manager, Action<bool> callback)
        {
            new Thread(() => Call(typeof(SocketManager), manager, "Run", "127.0.0.1", Port, callback)) { IsBackground = true }.Start();
            var phone = listener.AcceptTcpClient();
            phone.ReceiveTimeout = 5000;
            return phone;
        }

        static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++) Thread.Sleep(50);
            return condition();
        }

        [Fact]
        public void SocketCarriesOneUtf8LinePerMessageAndReportsTheLostConnection()
        {
            var manager = new SocketManager();
            manager.MessageReceivedEvent += m => { lock (events) events.Add(m); };
            manager.NotifyConnectionStateEvent += c => { lock (events) events.Add("state " + c); };
            bool? connected = null;

            using (var phone = Connect(manager, ok => connected = ok))
            {
                Assert.True(WaitFor(() => connected == true && manager.IsConnected));
                var stream = phone.GetStream();
                var bytes = Encoding.UTF8.GetBytes("{\"a\":\"中\"}\n\n{\"b\":2}\n");
                stream.Write(bytes, 0, bytes.Length);
                manager.Send("{\"c\":\"文\"}");
                Assert.Equal("{\"c\":\"文\"}", new StreamReader(stream, Encoding.UTF8).ReadLine());
                Assert.True(WaitFor(() => events.Count == 3));
            }

            Assert.True(WaitFor(() => !manager.IsConnected && events.Count == 4));
            Assert.Equal(new[] { "state True", "{\"a\":\"中\"}", "{\"b\":2}", "state False" }, events);
            manager.Send("after");
        }

        [Fact]
        public void ARefusedConnectionFailsAndAnOwnDisconnectIsNotReportedAsLost()
        {
            var manager = new SocketManager();
            manager.NotifyConnectionStateEvent += c => { lock (events) events.Add("state " + c); };
            bool? connected = null;
            int closedPort = Port;
            listener.Stop();
            Call(typeof(SocketManager), manager, "Run", "127.0.0.1", closedPort, (Action<bool>)(ok => connected = ok));
            Assert.False(connected);
            Assert.False(manager.IsConnected);
            Assert.Empty(events);

            listener.Start();
            var phone = Connect(manager, ok => connected = ok);
            Assert.True(WaitFor(() => connected == true));
            manager.Dispose();

            Assert.Equal(0, phone.GetStream().Read(new byte[1], 0, 1));
            Thread.Sleep(200);
            Assert.False(manager.IsConnected);
            Assert.Equal(new[] { "state True" }, events);
            phone.Close();
        }

        class Receiver : BaseVM
        {
            public readonly List<MsgBase> Received = new List<MsgBase>();
            public Receiver(params ushort[] ids) { Register(ids.ToList()); }
            public override void ProcessEvent(MsgBase msg) { Received.Add(msg); }
        }

        static string Request(string command, long time, string extra = "")
        {
            return "{\"base_info\":{\"command\":\"req." + command + "\",\"send_time_miles\":" + time + ",\"os\":\"ios\"}" + extra + "}";
        }

        [Fact]
        public void EachPhoneCommandIsAnsweredAndARepeatedOneIsDealtOnlyOnce()
        {
            var receiver = new Receiver(DalviTraMsgConst.OnPageTurnNext, DalviTraMsgConst.OnPageTurnPrev, DalviTraMsgConst.OnVolumeAdd,
                DalviTraMsgConst.OnVolumeMinus, DalviTraMsgConst.OnGetRemoteRewardStudent, DalviTraMsgConst.OnGetRemoteOperationPicture);
            UserInfo.Token = null;
            SelectClassManager.CurrentClass = new ClassModel { class_id = 42 };
            bool? connected = null;
            var phone = Connect(SocketManager.Instance, ok => connected = ok);
            Assert.True(WaitFor(() => connected == true));
            var replies = new StreamReader(phone.GetStream(), Encoding.UTF8);
            Action<string> handle = msg => Call(typeof(CommunicationManager), null, "HandleRequestMsg", msg);
            try
            {
                handle(Request("page.nextpage", 1));
                handle(Request("page.nextpage", 1));
                handle(Request("page.prevpage", 2));
                handle(Request("volume.addvolume", 3));
                handle(Request("volume.minusvolume", 4));
                handle(Request("reward.rewardstudent", 5, ",\"sname\":\"小明\",\"reward_count\":2"));
                handle(Request("media.syncimage", 6, ",\"image_url\":\"http://127.0.0.1/a.png\""));
                handle(Request("auth.gettokeninfo", 7));
                handle(Request("group.getcurrentclass", 8));
                handle("not json");
                handle(Request("connection.interrupt", 9));
                CommunicationManager.SendRequestData("connection.heartbeat");

                var read = Enumerable.Range(0, 10).Select(i => JObject.Parse(replies.ReadLine())).ToList();
                Assert.Equal(new[] { "page.nextpage", "page.nextpage", "page.prevpage", "volume.addvolume", "volume.minusvolume",
                    "reward.rewardstudent", "media.syncimage", "group.getcurrentclass", "connection.interrupt" }.Select(c => "resp." + c).Concat(new[] { "req.connection.heartbeat" }),
                    read.Select(r => (string)r["base_info"]["command"]));
                Assert.Equal(new object[] { 0, "成功", GlobalConfig.CLIENT_ID, GlobalConfig.SCOPE_NAME, 0 },
                    new object[] { (int)read[0]["code"], (string)read[0]["msg"], (string)read[0]["base_info"]["client_id"], (string)read[0]["base_info"]["scope"], read[0]["data"].Count() });
                Assert.Equal(42, (int)read[7]["data"]["current_class_id"]);

                Assert.Equal(new ushort[] { DalviTraMsgConst.OnPageTurnNext, DalviTraMsgConst.OnPageTurnPrev, DalviTraMsgConst.OnVolumeAdd,
                    DalviTraMsgConst.OnVolumeMinus, DalviTraMsgConst.OnGetRemoteRewardStudent, DalviTraMsgConst.OnGetRemoteOperationPicture },
                    receiver.Received.Select(m => m.msgId));
                var reward = Assert.IsType<RequestRewardStudentModel>(receiver.Received[4].data);
                Assert.Equal("小明", reward.sname);
                Assert.Equal(2, reward.reward_count);
                Assert.Equal("http://127.0.0.1/a.png", receiver.Received[5].data);
            }
            finally
            {
                MessengerHelper.UnRegister(receiver);
                SelectClassManager.CurrentClass = null;
                SocketManager.Instance.Dispose();
                phone.Close();
            }
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
