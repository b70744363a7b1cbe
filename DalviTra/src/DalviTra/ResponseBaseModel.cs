/*
 * Envelope for replies. The constructor fills client_id and scope and sets code 0, a success
 * message and an empty dictionary as data. Serialization prepends "resp." unless it is already
 * present. data can only be set through ToJsonString<T>, and a null argument leaves the earlier
 * data in place, so an object reused for two replies keeps the first payload.
 */
using System;
using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 响应信息数据模型
    /// </summary>
    public class ResponseBaseModel
    {
        public const string CMDPREFIX = "resp.";

        /// <summary>
        /// 通信基础类
        /// </summary>
        public BaseInfoModel base_info { get; set; }

        public int code { get; set; }

        public string msg { get; set; }

        public object data { get; private set; }

        public ResponseBaseModel()
        {
            this.base_info = new BaseInfoModel();
            this.code = 0;
            this.msg = "成功";
            this.data = new Dictionary<string, object>();
            this.base_info.client_id = GlobalConfig.CLIENT_ID;
            this.base_info.scope = GlobalConfig.SCOPE_NAME;
        }

        public virtual string ToJsonString<T>(T t = default(T))
        {
            if (t != null)
            {
                this.data = t;
            }
            return this.ToJsonString();
        }

        public virtual string ToJsonString()
        {
            if (!this.base_info.command.StartsWith(CMDPREFIX))
            {
                this.base_info.command = $"{CMDPREFIX}{this.base_info.command}";
            }
            // A null data becomes an empty dictionary, so the serialized reply always has a data
            // field.
            if (this.data == null)
            {
                this.data = new Dictionary<string, object>();
            }
            return fastJSON.JSON.ToJSON(this);
        }
    }
}
