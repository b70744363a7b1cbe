using CefSharp.Wpf;
using DalviTra.Helper;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 全屏显示网页的窗口（画板全屏），Esc或关闭按钮退出
    /// </summary>
    public class FullScreenWebWindow : Window
    {
        private static FullScreenWebWindow instance;
        private readonly Grid webGrid = new Grid();
        private ChromiumWebBrowser browser;

        /// <summary>
        /// 获取窗口，关闭后再获取时新建
        /// </summary>
        public static FullScreenWebWindow GetInstance()
        {
            return instance ?? (instance = new FullScreenWebWindow());
        }

        private FullScreenWebWindow()
        {
            WindowStyle = WindowStyle.None;
            WindowState = WindowState.Maximized;
            ResizeMode = ResizeMode.NoResize;
            Topmost = true;
            Background = Brushes.White;

            Button btnClose = new Button()
            {
                Content = "×",
                Width = 40,
                Height = 40,
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            };
            btnClose.Click += (sender, e) => Close();
            Grid grid = new Grid();
            grid.Children.Add(webGrid);
            grid.Children.Add(btnClose);
            Content = grid;

            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Escape)
                {
                    Close();
                }
            };
            Closed += (sender, e) =>
            {
                browser?.Dispose();
                browser = null;
                instance = null;
            };
        }

        /// <summary>
        /// 全屏显示网页
        /// </summary>
        /// <param name="url"></param>
        public void ShowUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }
            if (browser == null)
            {
                browser = WebBrowserHelper.CreateBrowser(url, false, null, false);
                webGrid.Children.Add(browser);
            }
            else if (browser.Address != url)
            {
                browser.GetBrowser().MainFrame.LoadUrl(url);
            }
            Show();
            Activate();
        }
    }
}
