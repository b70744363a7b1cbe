/*
 * Runs the code-behind for a modal-style book resource dialog that sits on a dimmed canvas. The
 * title bar drags the dialog: mouse-down records the grab offset and the limits, mouse-move clamps
 * and sets the Canvas position, and mouse-up ends the drag. The wheel handler and the page click
 * handler both reach into the template of the horizontal page list to get its ScrollViewer. Any
 * mouse-down on the backdrop or a close click hides the control and stops the preview. A DockPanel
 * handler keeps clicks inside the dialog from reaching that hide logic.
 */
using CefSharp;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using DalviTra;
using System.Windows.Interop;
using CefSharp.Wpf;
using System.Text.RegularExpressions;

namespace DalviTra
{
    /// <summary>
    /// BookResourceDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class BookResourceDialogView : UserControl
    {

        public BookResourceDialogView()
        {
            InitializeComponent();
            DataContext = new BookResourceDialogManagerVM();

            Title.MouseLeftButtonDown += Title_MouseLeftButtonDown;
            Title.MouseLeftButtonUp += Title_MouseLeftButtonUp;
            Title.MouseMove += Title_MouseMove;
            // handledEventsToo is true because the list's own ScrollViewer marks wheel events
            // handled, which would otherwise keep this handler from ever running.
            listcontrol.AddHandler(MouseWheelEvent, new MouseWheelEventHandler(listcontrol_MouseWheel), true);

        }

        private void listcontrol_MouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // This assumes the first visual child of the ListBox template is a Decorator wrapping
            // the ScrollViewer, so it only works after the template is applied.
            System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)((Decorator)VisualTreeHelper.GetChild(listcontrol, 0)).Child;
            if (listcontrol != null)
            {
                // Delta is positive when the wheel turns away from the user, usually 120 per
                // notch; zero scrolls nothing.
                int value = e.Delta;

                if (value < 0)  // 滚轮向下滑动 看内容(右走)
                {
                    scrollViewer.LineRight();
                    scrollViewer.LineRight();
                }
                if (value > 0)  // 滚轮向上滑动 看内容(左走)
                {
                    scrollViewer.LineLeft();
                    scrollViewer.LineLeft();
                }
                // Vertical scrolling is disabled in the markup, so this pins the vertical offset
                // at zero after each step.
                scrollViewer.ScrollToTop();
            }
        }

        /// <summary>
        /// 有声读物试听播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AudioPlay_Click(object sender, RoutedEventArgs e)
        {
            // Each button's Content is bound to its list item, so the item's string is what gets
            // played.
            AudioPlayer.Play((sender as Button).Content.ToString());
        }

        /// <summary>
        /// 点击对话框外部区域时，关闭书本对话窗并停止试听播放
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            AudioPlayer.Stop(null);
        }

        /// <summary>
        /// 关闭书本对话窗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CloseBtn_n_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            AudioPlayer.Stop(null); //关闭对话框的时候，停止试听播放
        }


        //窗体鼠标事件
        bool isPress = false;
        double maxX = 0;
        double maxY = 0;
        double spanLeft = 0;
        double spanTop = 0;
        private void Title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isPress = true;
            // These are the largest Left and Top values that keep the whole dialog inside the
            // canvas. For example, a 1280x800 canvas with the fixed 960x640 dialog gives maxX 320
            // and maxY 160.
            maxX = canvas.ActualWidth - BookWindow.Width;
            maxY = canvas.ActualHeight - BookWindow.Height;
            // Capture keeps MouseMove and MouseLeftButtonUp arriving at Title even when a fast
            // drag leaves the title bar.
            Mouse.Capture(Title);
            spanLeft = e.GetPosition(Title).X; //鼠标相对左侧边框所在的距离
            spanTop = e.GetPosition(Title).Y; //鼠标相对顶部边框的距离
        }
        private void Title_MouseMove(object sender, MouseEventArgs e)
        {
			Title.Cursor = Cursors.SizeAll;
            if (isPress)
            {
                // For example, with a grab offset of 100 and the pointer at canvas X 350, the
                // dialog's Left becomes 250 before clamping to the range 0 to maxX.
                double currentX = e.GetPosition(canvas).X - spanLeft; //鼠标相对canvas边框的距离 减去 鼠标相对窗体边框的距离
                double currentY = e.GetPosition(canvas).Y - spanTop;
                if (currentX < 0)
                    currentX = 0;
                else if (currentX > maxX)
                    currentX = maxX;
                if (currentY < 0)
                    currentY = 0;
                else if (currentY > maxY)
                    currentY = maxY;
            Canvas.SetLeft(BookWindow, currentX);
            Canvas.SetTop(BookWindow, currentY);
            }

        }

        private void Title_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Title.ReleaseMouseCapture();
            spanLeft = spanTop = 0;
            isPress = false;
        }

        /// <summary>
        /// 再次打开窗口时 窗口显示在canvas中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This runs on both show and hide. For example, a 1280-wide control with the 960-wide
            // dialog gets Left 160.
            Canvas.SetLeft(BookWindow, this.ActualWidth / 2 - BookWindow.ActualWidth / 2);
            Canvas.SetTop(BookWindow, this.ActualHeight / 2 - BookWindow.ActualHeight / 2);
        }



        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // UserControl_MouseDown hides the dialog on any click, so this bubbling stop is what
            // lets clicks inside the dialog work.
            e.Handled = true; //阻止冒泡
        }

        private void pageBorder_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Controls.ScrollViewer scrollViewer = (System.Windows.Controls.ScrollViewer)((Decorator)VisualTreeHelper.GetChild(listcontrol, 0)).Child;
            // The sender is the clicked page Border, and it is passed to PositionHelper together
            // with the list's ScrollViewer to centre it horizontally.
            PositionHelper.ScrollViewToHorizontalCenter(sender as FrameworkElement, scrollViewer, scrollViewer.ActualWidth / 2);
        }
    }
}
