/*
 * Base envelope for requests. The constructor fills client_id and scope from GlobalConfig.
 * ToJsonString prepends "req." unless the command already starts with it, so "page.nextpage" and
 * "req.page.nextpage" serialize the same.
 */
using System;

namespace DalviTra
{
    /// <summary>
    /// 请求信息数据模型
    /// </summary>
    public class RequestBaseModel
    {
        #region 属性
        public const string CMDPREFIX = "req.";
        public BaseInfoModel base_info { get; set; }
        #endregion

        #region 构造方法
        public RequestBaseModel()
        {
            this.base_info = new BaseInfoModel();
            this.base_info.client_id = GlobalConfig.CLIENT_ID;
            this.base_info.scope = GlobalConfig.SCOPE_NAME;
        }
        #endregion

        #region 自定义方法

        public virtual string ToJsonString()
        {
            if (!this.base_info.command.StartsWith(CMDPREFIX))
            {
                this.base_info.command = $"{CMDPREFIX}{this.base_info.command}";
            }
            return fastJSON.JSON.ToJSON(this);
        }
        #endregion
    }
}
