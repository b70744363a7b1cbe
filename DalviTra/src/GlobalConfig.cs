using System;
using System.Configuration;
using System.Net;
using DalviTra;

/// <summary>
/// 全局配置
/// </summary>
public static class GlobalConfig
{
    /// <summary>
    /// 服务器环境（HttpParam.GetHttpPre）
    /// </summary>
    public static HttpDebugType DebugType = HttpDebugType.Normal;

    public const string SCOPE_NAME = "teacher";
    public const string CLIENT_ID = "dalvitra_pc";
    public const string CLIENT_SECRET = "dalvitra_pc_secret";
    public const string APP_ID = "dalvitra";

    /// <summary>
    /// 当前程序的版本号，与服务器上的版本比较
    /// </summary>
    public static int VersionId = 1;

    /// <summary>
    /// 画板（NetPad）的授权码，登录后获取
    /// </summary>
    public static string NetPadCode = "";

    /// <summary>
    /// 是否可以导出大美课件（.config 中的 IfCanMakeDaMei）
    /// </summary>
    public static bool IfCanMakeDaMei = ConfigurationManager.AppSettings["IfCanMakeDaMei"] == "true";

    /// <summary>
    /// .config 中 "Server:原地址前缀" 的设置把该前缀的请求转到设置的地址（例如本机的替代服务器）；
    /// 没有设置时使用代码中的地址
    /// </summary>
    public static void RegisterServerAddresses()
    {
        foreach (string key in ConfigurationManager.AppSettings.AllKeys)
        {
            if (key.StartsWith("Server:"))
            {
                WebRequest.RegisterPrefix(key.Substring("Server:".Length), new RedirectRequestCreator(key.Substring("Server:".Length), ConfigurationManager.AppSettings[key]));
            }
        }
    }

    private class RedirectRequestCreator : IWebRequestCreate
    {
        private readonly string from;
        private readonly string to;

        public RedirectRequestCreator(string from, string to)
        {
            this.from = from;
            this.to = to;
        }

        public WebRequest Create(Uri uri)
        {
            return WebRequest.CreateHttp(to + uri.AbsoluteUri.Substring(from.Length));
        }
    }
}
