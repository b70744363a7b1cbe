using CefSharp;
using CefSharp.Wpf;
using System;
using System.Windows.Media;

namespace DalviTra.Helper
{
    /// <summary>
    /// 内嵌浏览器的创建
    /// </summary>
    public static class WebBrowserHelper
    {
        /// <summary>
        /// 创建一个加载url的浏览器
        /// </summary>
        /// <param name="url">加载的地址</param>
        /// <param name="ifNotifyLoaded">每次加载完成后是否发出画板加载结果（NetPadEvents.NotifyWebLoaded，id取地址中的fileID）</param>
        /// <param name="loaded">每次加载完成后的回调（是否成功），可为空</param>
        /// <param name="ifTransparent">背景是否透明</param>
        /// <returns></returns>
        public static ChromiumWebBrowser CreateBrowser(string url, bool ifNotifyLoaded, Action<bool> loaded, bool ifTransparent)
        {
            ChromiumWebBrowser browser = new ChromiumWebBrowser();
            if (ifTransparent)
            {
                browser.Background = Brushes.Transparent;
            }
            browser.FrameLoadEnd += (sender, e) =>
            {
                bool isSuccess = e.HttpStatusCode == 200;
                loaded?.Invoke(isSuccess);
                if (ifNotifyLoaded)
                {
                    int index = e.Url.IndexOf("fileID=");
                    string id = index < 0 ? string.Empty : e.Url.Substring(index + "fileID=".Length).Split('&')[0];
                    MessengerHelper.Send(MSGID.Prepare_NetPad_LoadedResult, new NePadLoadedResult() { IsSuccess = isSuccess, id = id });
                }
            };
            browser.Address = url;
            return browser;
        }
    }
}
