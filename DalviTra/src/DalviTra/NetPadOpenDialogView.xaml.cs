using CefSharp.Wpf;
using DalviTra.Helper;
using fastJSON;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 画板编辑、预览弹框：在浏览器中显示画板页面，保存画板
    /// </summary>
    public partial class NetPadOpenDialogView : UserControl
    {
        private ChromiumWebBrowser browser;

        public NetPadOpenDialogView()
        {
            InitializeComponent();
            DataContext = new NetPadOpenDialogManager();

            MessengerHelper.Register(this, MessengerKeys.DLG_REM_LOAD_URL, (MsgBase msg) =>
            {
                ShowWeb(Convert.ToString(msg.data));
            });
            MessengerHelper.Register(this, MessengerKeys.DLG_REM_PREV_URL, (MsgBase msg) =>
            {
                ShowWeb(Convert.ToString(msg.data));
            });
            //清空画板
            MessengerHelper.Register(this, MessengerKeys.DLG_RETURN, (MsgBase msg) =>
            {
                webGrid.Children.Clear();
                browser?.Dispose();
                browser = null;
            });
            MessengerHelper.Register(this, MessengerKeys.DLG_REM_INFO, (MsgBase msg) =>
            {
                SaveNetPad(msg.data as NetPadExtStyle);
            });
        }

        private void ShowWeb(string url)
        {
            if (browser == null)
            {
                browser = WebBrowserHelper.CreateBrowser(url, true, null, false);
                webGrid.Children.Add(browser);
            }
            else
            {
                browser.GetBrowser().MainFrame.LoadUrl(url);
            }
        }

        /// <summary>
        /// 保存画板：新建的（id为0）新增，其余修改；保存的结果（作品数据）交给 NetPadOpenDialogManager
        /// </summary>
        /// <param name="style"></param>
        private void SaveNetPad(NetPadExtStyle style)
        {
            Action<HttpRquestHelper.HttpResponseData> finish = (response) =>
            {
                string info = null;
                try
                {
                    var root = JSON.Parse(response.Data) as Dictionary<string, object>;
                    var content = (root["response"] as Dictionary<string, object>)["content"] as Dictionary<string, object>;
                    info = content == null ? null : JSON.ToJSON(content);
                }
                catch (Exception e)
                {
                    LogHelper.Log(e);
                }
                NetPadOpenDialogManager.Instance.OnSaveResult(info != null, info);
            };
            if (style.id == 0)
            {
                HttpRquestHelper.Post(HttpParam.GetSaveNetPadURL(style.id), finish, null, HttpParam.SaveNetPad(style));
            }
            else
            {
                HttpRquestHelper.Put(HttpParam.GetSaveNetPadURL(style.id), finish, null, HttpParam.SaveNetPad(style));
            }
        }
    }
}
