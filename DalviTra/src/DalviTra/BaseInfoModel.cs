/*
 * Holds the header fields shared by every request and response message. The constructor sets the
 * string fields to empty, so a newly built instance never has a null command when the prefix
 * checks in ToJsonString read it.
 */
namespace DalviTra
{
    /// <summary>
    /// 消息基础信息数据模型
    /// </summary>
    public class BaseInfoModel
    {
        public BaseInfoModel()
        {
            this.scope = string.Empty;
            this.os = string.Empty;
            this.device_id = string.Empty;
            this.client_id = string.Empty;
            this.command = string.Empty;
        }

        public int app_version { get; set; }

        public string scope { get; set; }

        public string os { get; set; }

        public string device_id { get; set; }

        public int business_id { get; set; }

        public int subject_id { get; set; }

        public string client_id { get; set; }

        public long send_time_miles { get; set; }

        public string command { get; set; }
    }
}
