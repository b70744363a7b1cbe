using DalviTra.PPTParse;
using fastJSON;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;

namespace DalviTra
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：显示 CurrentPage 对应的页面
    /// </summary>
    public partial class MainWindow : Window
    {
        public static MainWindow Instance;

        /// <summary>
        /// 各页面的视图（编辑和上课共用一个视图）
        /// </summary>
        private readonly Dictionary<PageType, UIElement> pages = new Dictionary<PageType, UIElement>();

        public MainWindow()
        {
            Instance = this;
            InitializeComponent();
            DataContext = new MainWindowVM();
            pages[PageType.HomePage] = new HomeView();
            pages[PageType.LoginPage] = new LoginView();
            pages[PageType.PreparePage] = pages[PageType.PlayPage] = new PrepareView();

            foreach (var page in new HashSet<UIElement>(pages.Values))
            {
                PageGrid.Children.Add(page);
            }
            MainWindowVM.Instance.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "CurrentPage")
                {
                    ShowPage();
                }
            };
            MessengerHelper.Register(this, MessageType.SwitchPlayLocationByKey, (MsgBase msg) =>
            {
                WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
            });
            ShowPage();
        }

        private void ShowPage()
        {
            UIElement current;
            pages.TryGetValue(MainWindowVM.Instance.CurrentPage, out current);
            foreach (UIElement page in PageGrid.Children)
            {
                page.Visibility = page == current ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        //键盘消息交给各界面
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            MessengerHelper.Send(MsgID.KeyDown, e);
        }

        private void CloseLoading_Click(object sender, RoutedEventArgs e)
        {
            LoadingManager.Hide();
        }

        //导入中取消：PPTParseManager 在下一步停止，导入不成功
        private void CancelPPT_Click(object sender, RoutedEventArgs e)
        {
            if (PPTParseManager.Status == PPTParseStatus.Started)
            {
                PPTParseManager.Status = PPTParseStatus.Cancling;
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
        }

        /// <summary>
        /// 其他进程通过 WindowMessengeHelper.SendWith 发来的消息：name 是消息ID
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WindowMessengeHelper.WM_OPEN_QJFile)
            {
                var data = (OpenDataStruct)Marshal.PtrToStructure(lParam, typeof(OpenDataStruct));
                var model = JSON.ToObject<WindowMessengerModel>(data.lpData);
                ushort msgId;
                if (model != null && ushort.TryParse(model.name, out msgId))
                {
                    MessengerHelper.Send(msgId, model.data, null, model.tag);
                }
                handled = true;
            }
            return IntPtr.Zero;
        }
    }
}
