/*
 * Shows a web pad page for the id held in webGrid.Tag inside a Chromium browser, with an overlay
 * (defaultImage, txtMsg, btnRetry) that reports the loading, failed and login-required states.
 * ShowWeb reuses the browser by loading a new URL when its main frame exists and otherwise builds
 * a new browser. currentId then links later load-result messages to that request. Messages from
 * MessengerHelper trigger showing, full-screen display, load results and the not-logged-in prompt.
 * Unloaded unregisters them and disposes the browser. Wheel input disables the browser's focus and
 * webGrid's hit testing until the next press or mouse entry.
 */
using CefSharp.Wpf;
using DalviTra.Helper;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace DalviTra
{
    /// <summary>
    /// NetPadShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class NetPadShapeView : UserControl
    {
        
        /// <summary>
        /// Set only when ShowWeb starts a load without an exception. Load results for any other id
        /// are ignored, and Retry reloads this id.
        /// </summary>
        private String currentId = String.Empty;
        public NetPadShapeView()
        {
            InitializeComponent();

            // The reload is queued on the dispatcher, so it reads webGrid.Tag when it runs rather
            // than inside the change notification.
            this.DataContextChanged += NetPadShapeView_DataContextChanged;

            MessengerHelper.Register(this, MSGID.Main_Prepare_ShowNetPadFullScreen, (MsgBase msg) =>
            {
                FullScreenWebWindow.GetInstance().ShowUrl(GetUrl(Convert.ToString(msg.data)));
            });

            MessengerHelper.Register(this, MSGID.Prepare_NetPad_Show, (MsgBase msg) =>
            {
                // Ignores ids meant for another pad. For example, with Tag "a" a message for "b"
                // is only logged. When Tag is null, any id is shown.
                if (webGrid.Tag != null && Convert.ToString(msg.data) != Convert.ToString(webGrid.Tag))
                {
                    Console.WriteLine($"msg.data.ToString() != webGrid.Tag:{webGrid.Tag}");
                    return;
                }
                ShowWeb(Convert.ToString(msg.data));
            });

            MessengerHelper.Register(this, MSGID.Prepare_NetPad_LoadedResult, (MsgBase msg) =>
            {
                OnWebLoadedResult((NePadLoadedResult)msg.data);
            });

            //用户未登录
            MessengerHelper.Register(this, MSGID.Main_NotLogin, (MsgBase msg) =>
            {
                txtMsg.Text = "请登录之后再使用画板...";
                btnRetry.Visibility = Visibility.Hidden;
                defaultImage.Visibility = Visibility.Visible;
            });

            // Once the browser is disposed and set to null, the next ShowWeb builds a new one.
            this.Unloaded += (a, b) =>
            {
                MessengerHelper.UnRegister(this);
                //关闭浏览器
                if (browser != null)
                {
                    browser.Dispose();
                    browser = null;
                }


            };
        }

        private void NetPadShapeView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
            {
                ShowWeb(Convert.ToString(webGrid.Tag));
            }));
        }

        private void OnWebLoadedResult(NePadLoadedResult data)
        {
            // Drops results when nothing has loaded yet or when they belong to an earlier id, so a
            // late result cannot change the overlay for the current page.
            if (string.IsNullOrEmpty(this.currentId) || !this.currentId.Equals(data.id))
            {
                return;
            }
            if (data.IsSuccess)
            {
                // On success the overlay is hidden after 600 ms, passed through the dispatcher
                // before any control is touched.
                TimerHelper.Deley(600, () =>
                {
                    Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                    {

                        txtMsg.Text = "";
                        btnRetry.Visibility = Visibility.Hidden;
                        defaultImage.Visibility = Visibility.Hidden;

                    }));

                });
            }
            else
            {
                // Failure shows the message and the retry button over the default image.
                Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
                {
                    txtMsg.Text = "加载失败，请检查网络后";
                    btnRetry.Visibility = Visibility.Visible;
                    defaultImage.Visibility = Visibility.Visible;

                }));
            }

        }

        private string GetUrl(string padId)
        {
            // An empty id gives an empty URL rather than calling HttpParam.
            if (string.IsNullOrEmpty(padId))
            {
                return string.Empty;
            }
            return HttpParam.GetLocalNetPadURL(padId, false);
        }
        private void ShowWeb(string id)
        {
            // When the user is not logged in, only the prompt is shown, and no browser is created
            // or loaded.
            if (!UserInfo.IfLogin)
            {
                txtMsg.Text = "请登录之后再使用画板...";
                btnRetry.Visibility = Visibility.Hidden;
                defaultImage.Visibility = Visibility.Visible;
                return;
            }

            string url = GetUrl(id);
            // Lets the catch block limit retries. If a browser existed, it is disposed and ShowWeb
            // runs once more, this time with none. If that attempt fails too, lastBrowser is null
            // and the retry button is shown instead of recursing again.
            var lastBrowser = browser;
            try
            {


                defaultImage.Visibility = Visibility.Visible;
                txtMsg.Text = "加载中...";
                btnRetry.Visibility = Visibility.Hidden;

                //加载url

                if (browser == null || browser.GetBrowser() == null || browser.GetBrowser().MainFrame == null)
                {
                    if (browser != null)
                    {
                        webGrid.Children.Remove(browser);
                        browser.Dispose();
                    }
                    this.browser = WebBrowserHelper.CreateBrowser(url, true, null, true);
                    webGrid.Children.Add(browser);
                }
                else
                {
                    browser.GetBrowser().MainFrame.LoadUrl(url);
                }
                // Reached only when no exception occurred, so a failed load keeps the previous id.
                this.currentId = id;
            }
            catch (Exception err)
            {
                LogHelper.Log("画板加载出错");
                LogHelper.Log(err);
                if (this.browser != null)
                {
                    webGrid.Children.Remove(browser);
                    browser.Dispose();
                }
                this.browser = null;
                //新建的浏览器也出错时不再重试，显示重试按钮
                if (lastBrowser == null)
                {
                    txtMsg.Text = "加载失败，请检查网络后";
                    btnRetry.Visibility = Visibility.Visible;
                    return;
                }
                ShowWeb(id);
            }
        }

        private void UserControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            //显示网页全屏
            if (UserInfo.IfLogin)
            {
                // Full screen opens only for a logged-in user and uses the id in webGrid.Tag.
                FullScreenWebWindow.GetInstance().ShowUrl(GetUrl(Convert.ToString(webGrid.Tag)));
            }
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            // Reloads the last id whose load started without an exception.
            ShowWeb(currentId);
        }


        /// <summary>
        /// Null before the first show, after a failed load and after Unloaded.
        /// </summary>
        private ChromiumWebBrowser browser;

        private void webGrid_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse moves over the page stop here and do not bubble to outer elements.
            e.Handled = true;
        }

        private void UserControl_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.browser != null)
            {
                // While scrolling, the browser can take no focus and webGrid no hit tests, so
                // wheel input stays away from the page.
                this.browser.Focusable = false;
            }
            webGrid.IsHitTestVisible = false;
        }

        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press restores hit testing and focuses the browser so the page takes input again.
            webGrid.IsHitTestVisible = true;
            if (this.browser != null)
            {
                this.browser.Focusable = true;
                this.browser.Focus();
            }
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            // Entering the control restores hit testing without moving focus.
            webGrid.IsHitTestVisible = true;
        }
    }
}
