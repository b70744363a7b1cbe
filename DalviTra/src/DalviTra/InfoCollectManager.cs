using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 一条统计埋点
    /// </summary>
    public class InfoCollect
    {
        public int event_type { get; set; }
        public string event_desc { get; set; }
        public string target_id { get; set; }
        public long add_time { get; set; }
    }

    /// <summary>
    /// 统计埋点：登录后提交到服务器
    /// </summary>
    public class InfoCollectManager
    {
        public static readonly InfoCollectManager Instance = new InfoCollectManager();

        public void AddEvent(EventType type, string desc, string targetId)
        {
            if (!UserInfo.IfLogin)
            {
                return;
            }
            var list = new List<InfoCollect>
            {
                new InfoCollect { event_type = (int)type, event_desc = desc, target_id = targetId, add_time = TimeHelper.GetTimeStamp(true) }
            };
            HttpHelper.Post(HttpParam.SubmitCollectSession(list), null, (string msg) => LogHelper.Log("统计提交失败：" + msg), false);
        }
    }
}
