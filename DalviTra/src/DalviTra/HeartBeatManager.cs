namespace DalviTra
{
    /// <summary>
    /// 手机遥控连接的心跳：连接期间定时发送心跳请求
    /// </summary>
    public static class HeartBeatManager
    {
        const string Command_heartbeat = "connection.heartbeat";
        const string TimerSign = "HeartBeatManager";
        const int Interval = 10000;

        /// <summary>
        /// 开始发送心跳，再次调用时重新计时；连接断开后停止
        /// </summary>
        public static void Start()
        {
            TimerHelper.Deley(Interval, Beat, TimerSign);
        }

        static void Beat()
        {
            if (!SocketManager.Instance.IsConnected)
            {
                return;
            }
            CommunicationManager.SendRequestData(Command_heartbeat);
            Start();
        }
    }
}
