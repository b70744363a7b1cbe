using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// 首页：我的课件（UserCoursewareVM）和回收站（RecycleCoursewareVM）
    /// </summary>
    public partial class HomeView : UserControl
    {
        UserCoursewareVM coursewareVM;
        RecycleCoursewareVM recycleVM;

        public HomeView()
        {
            InitializeComponent();
            CoursewarePanel.DataContext = coursewareVM = new UserCoursewareVM();
            RecyclePanel.DataContext = recycleVM = new RecycleCoursewareVM();

            //回到首页时刷新我的课件
            MessengerHelper.Register(this, MsgID.ChangePage, msg =>
            {
                var change = msg.data as PageChangeMessage;
                if (change != null && change.NewPage == PageType.HomePage)
                {
                    ShowCourseware();
                }
            });
            //新建的课件、文件夹滚动到可见
            MessengerHelper.Register(this, MessageIds.UIEVENT_USERCOURSEWARE_BRINGINTOVIEW, msg =>
            {
                int index = (int)msg.data;
                if (index >= 0 && index < CoursewareList.Items.Count)
                {
                    CoursewareList.ScrollIntoView(CoursewareList.Items[index]);
                }
            });
        }

        void ShowCourseware()
        {
            recycleVM.Hide();
            coursewareVM.Show();
        }

        private void MyCourseware_Click(object sender, RoutedEventArgs e)
        {
            ShowCourseware();
        }

        private void Recycle_Click(object sender, RoutedEventArgs e)
        {
            coursewareVM.Hide();
            recycleVM.Show();
        }

        private void HomeView_MouseDown(object sender, MouseButtonEventArgs e)
        {
            MessengerHelper.Send(MessageIds.UIEVENT_USERCOURSEWARE_HIDE_RIGHTMEU);
        }

        private void CoursewareList_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //留出勾选框和滚动条的宽度
            MessengerHelper.Send(MessageIds.UIEVENT_USERCOURSEWARE_RESZIE_HEADLIST, new Size(System.Math.Max(0, e.NewSize.Width - 40), e.NewSize.Height));
        }

        private void CoursewareItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            coursewareVM.LeftClickCommand.Execute(((FrameworkElement)sender).DataContext);
        }

        private void CoursewareItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            coursewareVM.RightClickCommand.Execute(((FrameworkElement)sender).DataContext);
            e.Handled = true;
        }

        //重命名：出现时选中全部文字，回车或失去焦点时保存
        private void NameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)sender;
            if (box.IsVisible)
            {
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    box.Focus();
                    box.SelectAll();
                }));
            }
        }

        private void NameBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var box = (TextBox)sender;
            if (box.IsVisible)
            {
                coursewareVM.SaveCommand.Execute(box.DataContext);
            }
        }

        private void NameBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CoursewareList.Focus();
            }
        }

        private void RecycleItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            recycleVM.ItemDoubleClick.Execute(((FrameworkElement)sender).DataContext as PresentitionItemBaseModel);
        }

        private void RecycleItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            recycleVM.RightMenuClick.Execute(((FrameworkElement)sender).DataContext as PresentitionItemBaseModel);
            e.Handled = true;
        }

        //空白处右键：清空回收站
        private void RecycleList_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            recycleVM.RecycelRightMenuClick.Execute(null);
        }
    }
}
