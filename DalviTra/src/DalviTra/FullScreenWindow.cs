using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// 全屏显示一个元素的窗口（全屏播放视频），Esc或HideView退出全屏
    /// </summary>
    public class FullScreenWindow : Window
    {
        private static FullScreenWindow instance;

        public static FullScreenWindow GetInstance()
        {
            if (instance == null)
            {
                instance = new FullScreenWindow();
            }
            return instance;
        }

        //退出全屏时的回调，参数为全屏显示过的元素
        private Action<UIElement> hideCallBack;

        private FullScreenWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            WindowState = WindowState.Maximized;
            ShowInTaskbar = false;
            Topmost = true;
            Background = Brushes.Black;
            PreviewKeyDown += (a, b) =>
            {
                if (b.Key == Key.Escape)
                {
                    HideView();
                }
            };
            Closed += (a, b) =>
            {
                instance = null;
                HideView();
            };
        }

        /// <summary>
        /// 全屏显示元素
        /// </summary>
        public void ShowView(UIElement element, Action<UIElement> callBack)
        {
            hideCallBack = callBack;
            //随主窗口关闭
            if (Owner == null && Application.Current.MainWindow != this)
            {
                Owner = Application.Current.MainWindow;
            }
            Content = element;
            Show();
            Activate();
        }

        /// <summary>
        /// 退出全屏
        /// </summary>
        public void HideView()
        {
            UIElement element = Content as UIElement;
            Content = null;
            if (IsVisible)
            {
                Hide();
            }
            Action<UIElement> callBack = hideCallBack;
            hideCallBack = null;
            callBack?.Invoke(element);
        }
    }
}
