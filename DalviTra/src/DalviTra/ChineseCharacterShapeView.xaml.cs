using CefSharp.Wpf;
using DalviTra.Helper;
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace DalviTra
{
    /// <summary>
    /// ChineseCharacterShapeView.xaml 的交互逻辑：拼音汉字形状的视图
    /// 格子里的输入和按键发给 ChineseCharacterShapeVM，按它的消息移动焦点、播放笔顺动画
    /// </summary>
    public partial class ChineseCharacterShapeView : UserControl
    {
        /// <summary>
        /// 播放笔顺动画的浏览器和它所在的汉字
        /// </summary>
        private ChromiumWebBrowser browser;
        private ChineseCharacterModel browserModel;

        public ChineseCharacterShapeView()
        {
            InitializeComponent();

            Loaded += (a, b) =>
            {
                MessengerHelper.Register(this, (ushort)PrepareEvents.ChineseFocusLeft, FocusBox);
                MessengerHelper.Register(this, (ushort)PrepareEvents.ChineseFocusRight, FocusBox);
                MessengerHelper.Register(this, (ushort)PrepareEvents.ChineseInputFocusIndexChange, FocusBox);
                MessengerHelper.Register(this, (ushort)PrepareEvents.ChineseAnimationPlay, PlayAnimation);
                MessengerHelper.Register(this, (ushort)PrepareEvents.ChineseAnimationStop, (MsgBase msg) =>
                {
                    if (msg.data == browserModel)
                        StopAnimation();
                });
            };
            Unloaded += (a, b) =>
            {
                MessengerHelper.UnRegister(this);
                StopAnimation();
            };
        }

        /// <summary>
        /// 汉字所在格子的控件（不是这个视图的汉字时为空）
        /// </summary>
        private T FindInBox<T>(object model, string name) where T : class
        {
            var container = CharacterList.ItemContainerGenerator.ContainerFromItem(model) as ContentPresenter;
            return container == null ? null : container.ContentTemplate.FindName(name, container) as T;
        }

        private void FocusBox(MsgBase msg)
        {
            //新插入的格子等生成之后再取
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                var box = FindInBox<TextBox>(msg.data, "box");
                if (box != null)
                {
                    box.Focus();
                    box.CaretIndex = box.Text.Length;
                }
            }));
        }

        private void PlayAnimation(MsgBase msg)
        {
            var webGrid = FindInBox<Grid>(msg.data, "webGrid");
            if (webGrid == null)
                return;
            StopAnimation();
            var model = (ChineseCharacterModel)msg.data;
            browserModel = model;
            browser = WebBrowserHelper.CreateBrowser((string)msg.tag, false, ifSuccess =>
            {
                MessengerHelper.Send((ushort)PrepareEvents.ChineseWebLoaded, model, null, ifSuccess);
            }, true);
            browser.Unloaded += (a, b) => MessengerHelper.Send((ushort)PrepareEvents.ChineseWebUnloaded, model);
            webGrid.Children.Add(browser);
        }

        private void StopAnimation()
        {
            if (browser != null)
            {
                (browser.Parent as Grid)?.Children.Remove(browser);
                browser.Dispose();
                browser = null;
                browserModel = null;
            }
        }

        private void Box_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            //文字由VM写入格子
            e.Handled = true;
            MessengerHelper.Send((ushort)PrepareEvents.ChineseTextChange, (sender as TextBox).DataContext, null, e.Text);
        }

        private void Box_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var keys = new[] { Key.Back, Key.Delete, Key.Left, Key.Right };
            var ids = new[] { PrepareEvents.ChineseTextKeyBack, PrepareEvents.ChineseTextRemove, PrepareEvents.ChineseTextKeyLeft, PrepareEvents.ChineseTextKeyRight };
            int index = Array.IndexOf(keys, e.Key);
            if (index >= 0)
            {
                e.Handled = true;
                MessengerHelper.Send((ushort)ids[index], (sender as TextBox).DataContext);
            }
        }
    }
}
