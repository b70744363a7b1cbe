using System;

namespace DalviTra
{
    /// <summary>
    /// 从服务器更新用户的数据
    /// </summary>
    public static class UserDataUpdataManager
    {
        /// <summary>
        /// 获取画板令牌，存入 GlobalConfig.NetPadCode；请求结束（成功或失败）后回调
        /// </summary>
        /// <param name="finish"></param>
        public static void GetNetPadCode(Action finish = null)
        {
            HttpHelper.Post(HttpParam.GetNetPadCode(), (data, response) =>
            {
                GlobalConfig.NetPadCode = response.data as string;
                finish?.Invoke();
            }, (msg, response) =>
            {
                finish?.Invoke();
            }, false);
        }
    }
}
