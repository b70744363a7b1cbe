/*
 * Code-behind for the slide editing surface: it starts page-level fly-in animations, runs
 * rubber-band selection, takes dropped files or text, renders thumbnails and sizes the ruler
 * indicator. All of this talks to the rest of the app through MessengerHelper messages registered
 * in the constructor and removed on Unload. Page-change messages set the static IfPreparePage and
 * IfPlayPage flags, and the mouse handlers read those flags. A mouse press either starts a
 * selection or advances playback. A mouse release sends EndSpacialInput, and the handler for that
 * message hides the indicator toolbar.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace DalviTra
{
    /// <summary>
    /// PrepareEditorView.xaml 的交互逻辑
    /// </summary>
    public partial class PrepareEditorView : UserControl
    {
        /// <summary>
        /// Set to the most recent instance in the constructor and cleared on Unloaded, so callers
        /// such as PrepareView must handle a null value.
        /// </summary>
        public static PrepareEditorView Instance = null;

        /// <summary>
        /// Filled only in the Loaded handler, so GetThumbnail returns null until the control has
        /// loaded.
        /// </summary>
        public FrameworkElement CaptureContent;
        public VisualBrush CaptureBrush;

        /// <summary>
        /// Holds the only page-level storyboard this control keeps track of, so a new one can be
        /// removed and a running one stopped.
        /// </summary>
        private Storyboard currentStoryboard;
        /// <summary>
        /// At most one of the two flags is true, because the PageChange handler clears both before
        /// it sets one.
        /// </summary>
        public static bool IfPreparePage = false;
        public static bool IfPlayPage = false;

        public PrepareEditorView()
        {
            InitializeComponent();
            this.DataContext = new PrepareEditorVM();
            Instance = this;

            this.Loaded += (a, b) =>
            {
                CaptureContent = EditorGrid;
                // The VisualBrush tracks EditorGrid live, so each thumbnail shows the grid as it
                // looks at that moment.
                CaptureBrush = new VisualBrush(CaptureContent);
                CaptureBrush.Stretch = Stretch.Fill;
            };
            this.Unloaded += (a, b) =>
            {
                Instance = null;
                MessengerHelper.UnRegister(this);
            };

            MessengerHelper.Register(this, MessageType.PlayAnimation, PlayAnimationEvent);
            MessengerHelper.Register(this, MessageType.StopAnimation, StopAnimationEvent);
            MessengerHelper.Register(this, MessageType.PageChange, (MsgBase msg) =>
             {
                 // Both flags are reset first, so any page other than these two leaves mouse
                 // presses without a page-specific action.
                 IfPreparePage = false;
                 IfPlayPage = false;

                 if (((PageChangeMessage)msg.data).NewPage == PageType.PreparePage)
                 {
                     IfPreparePage = true;
                     // Resizes the ruler to match the presentation's aspect ratio each time the
                     // prepare page is entered.
                     initIndicator();
                 }
                 else if (((PageChangeMessage)msg.data).NewPage == PageType.PlayPage)
                 {
                     IfPlayPage = true;
                 }
             });
            MessengerHelper.Register(this, MessageType.EndSpacialInput, (MsgBase msg) =>
            {
                hideIndicator();
            });
        }

        public void PlayAnimationEvent(MsgBase msg)
        {
            if (msg.msgId == MessageType.PlayAnimation)
            {
                ZAnimation anim = msg.data as ZAnimation;
                // A shapeId of -1 marks an animation of the whole page; animations of individual
                // shapes are ignored here.
                if (anim.shapeId == -1)
                {
                    if (currentStoryboard != null)
                    {
                        // Removes the previous storyboard so its values no longer apply before the
                        // new animation starts.
                        currentStoryboard.Remove(this);
                        currentStoryboard = null;
                    }

                    //如果是飞入进来
                    if (anim.animationType == AnimationType.MoveIn)
                    {
                        Storyboard sb = new Storyboard();
                        sb.BeginTime = TimeSpan.FromSeconds(anim.delay);
                        // With FillBehavior.Stop, the animated properties go back to their base
                        // values when the animation ends.
                        sb.FillBehavior = FillBehavior.Stop;

                        DoubleAnimation xMoveIn = new DoubleAnimation();
                        sb.Children.Add(xMoveIn);
                        // The property path needs the control's RenderTransform to expose X and Y,
                        // as a TranslateTransform does.
                        Storyboard.SetTargetProperty(xMoveIn, new PropertyPath("RenderTransform.X"));
                        xMoveIn.Duration = new Duration(TimeSpan.FromSeconds(anim.duration));
                        xMoveIn.To = 0.0;
                        if (anim.animationDirection == AnimationDirection.Left)
                        {
                            // Example: with ActualWidth 800, Left starts X at 800 and slides it to
                            // 0, so the page enters from the right edge and moves leftward.
                            xMoveIn.From = this.ActualWidth;
                        }
                        else if (anim.animationDirection == AnimationDirection.Right)
                        {
                            xMoveIn.From = -this.ActualWidth;
                        }
                        else
                        {
                            // Top and Bottom move only vertically, so X stays at 0 for them.
                            xMoveIn.From = 0.0;
                        }

                        DoubleAnimation yMoveIn = new DoubleAnimation();
                        sb.Children.Add(yMoveIn);
                        Storyboard.SetTargetProperty(yMoveIn, new PropertyPath("RenderTransform.Y"));
                        yMoveIn.Duration = new Duration(TimeSpan.FromSeconds(anim.duration));
                        yMoveIn.To = 0.0;
                        if (anim.animationDirection == AnimationDirection.Top)
                        {
                            // Example: with ActualHeight 600, Top starts Y at 600 and slides it up
                            // to 0.
                            yMoveIn.From = this.ActualHeight;
                        }
                        else if (anim.animationDirection == AnimationDirection.Bottom)
                        {
                            yMoveIn.From = -this.ActualHeight;
                        }
                        else
                        {
                            yMoveIn.From = 0.0;
                        }

                        // Starting the storyboard as controllable is what lets the later Remove
                        // and Stop calls on this control act on it.
                        sb.Begin(this, true);
                        currentStoryboard = sb;
                    }
                }
            }
        }

        public void StopAnimationEvent(MsgBase msg)
        {
            if (msg.msgId == MessageType.StopAnimation)
            {
                if (currentStoryboard != null)
                {
                    // Stop stops the running storyboard and clears its effect on the page.
                    currentStoryboard.Stop(this);
                    currentStoryboard = null;
                }
            }
        }

        #region 鼠标操作画布

        //左键按下选择
        private Point selectStartPoint = new Point(0.0, 0.0);
        private Point selectEndPoint = new Point(0.0, 0.0);
        /// <summary>
        /// Public because PrepareView calls it with null sender and null args when its backmost
        /// layer is clicked, which is why e is checked before use.
        /// </summary>
        public void EditorGrid_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            this.EditorGrid.Focus();
            // Capturing the mouse keeps MouseMove and MouseUp events coming to EditorGrid while a
            // drag leaves its bounds.
            this.EditorGrid.CaptureMouse();
            MessengerHelper.Send(MessageType.UnSelectElement);
            // Points are taken relative to ShapeList, so the selection rectangle and the sent
            // coordinates share ShapeList's coordinate space.
            selectStartPoint = Mouse.GetPosition(ShapeList);
            selectEndPoint = selectStartPoint;
            PrepareEditorVM.Instance.DownPoint = selectStartPoint;
            if (IfPreparePage)
            {
                ifDraggingSelect = true;
                // The selection rectangle starts with zero size at the press point; MouseMove then
                // grows it.
                Canvas.SetLeft(SelectRect, selectStartPoint.X);
                Canvas.SetTop(SelectRect, selectStartPoint.Y);
                SelectRect.Width = 0;
                SelectRect.Height = 0;
            }
            //上课时点击空白处到下一步
            else if (IfPlayPage)
            {
                PrepareEditorVM.Instance.PlayNext();
            }

            if (e != null)
                e.Handled = true;
        }

        //拖动选择
        private bool ifDraggingSelect;
        /// <summary>
        /// Places the rectangle at the smaller corner with absolute sizes, so it can be dragged in
        /// any direction. Example: start (100,50) and end (40,80) give left 40, top 50, width 60,
        /// height 30.
        /// </summary>
        private void EditorGrid_MouseMove(object sender, MouseEventArgs e)
        {
            if (ifDraggingSelect)
            {
                selectEndPoint = Mouse.GetPosition(ShapeList);
                Canvas.SetLeft(SelectRect, selectStartPoint.X < selectEndPoint.X ? selectStartPoint.X : selectEndPoint.X);
                Canvas.SetTop(SelectRect, selectStartPoint.Y < selectEndPoint.Y ? selectStartPoint.Y : selectEndPoint.Y);
                SelectRect.Width = Math.Abs(selectEndPoint.X - selectStartPoint.X);
                SelectRect.Height = Math.Abs(selectEndPoint.Y - selectStartPoint.Y);

                // The raw start and end corners are sent without being ordered, so the receiver
                // has to normalize them itself.
                double[] arr = new double[] { selectStartPoint.X, selectStartPoint.Y, selectEndPoint.X, selectEndPoint.Y };
                // A SelectElement message is sent on every move while dragging, so the selection
                // updates live.
                MessengerHelper.Send(MessageType.SelectElement, arr);
            }
        }

        //鼠标抬起
        private void EditorGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.EditorGrid.ReleaseMouseCapture();
            ifDraggingSelect = false;
            Canvas.SetLeft(SelectRect, 0);
            Canvas.SetTop(SelectRect, 0);
            SelectRect.Width = 0;
            SelectRect.Height = 0;
            // EndSpacialInput is also handled in this class, where it hides the indicator toolbar.
            MessengerHelper.Send(MessageType.EndSpacialInput);
        }

        #endregion

        #region 拖放文件

        private void EditorGrid_Drop(object sender, DragEventArgs e)
        {
            //播放页面禁止拖动添加媒体
            if (MainWindowVM.Instance.CurrentPage == PageType.PlayPage)
                return;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Each file is sent on as OpenFile in order; after a PPT or Dalvitra file the loop
                // stops, so files dropped after it are not opened.
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                foreach (var file in files)
                {
                    try
                    {
                        MessengerHelper.Send(MessageType.OpenFile, file);
                        if (FileManager.GetFileType(file) == FileManager.LocalFileType.PPT || FileManager.GetFileType(file) == FileManager.LocalFileType.Dalvitra)
                            break;
                    }
                    catch (Exception)
                    {
                        // A failure on one file shows a message and the loop moves on to the next
                        // file.
                        MessageBox.Show("已存在此文件或导入了无法识别文件！");
                    }
                }
                e.Handled = true;
            }
            else if (e.Data.GetDataPresent(DataFormats.Text))
            {
                // Dropped text is passed on as HTML page content.
                string html = e.Data.GetData(DataFormats.Text).ToString();
                MessengerHelper.Send(MessageType.AddHtmlPage, html);
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// 当前页面的缩略图
        /// </summary>
        public BitmapImage GetThumbnail()
        {
            // Returns null before the control has loaded or while the grid has no size, which also
            // avoids dividing by a zero width.
            if (CaptureBrush == null || EditorGrid.ActualWidth <= 0 || EditorGrid.ActualHeight <= 0)
            {
                return null;
            }
            // The width is fixed at 320 and the height keeps the grid's aspect ratio. Example: a
            // 1280×720 grid gives 320×180.
            int width = 320, height = (int)(width * EditorGrid.ActualHeight / EditorGrid.ActualWidth);
            var visual = new DrawingVisual();
            using (var context = visual.RenderOpen())
            {
                // The brush is drawn stretched to the target rectangle, so the whole grid is
                // scaled into the thumbnail.
                context.DrawRectangle(CaptureBrush, null, new Rect(0, 0, width, height));
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return ImageConvertHelper.RenderTargetBitmapToBitmapImage(bitmap);
        }

        #region 标尺

        private void initIndicator()
        {
            // Ratios within 0.1 of 4:3 get the larger ruler; other ratios, such as 16:9, get the
            // smaller one.
            if (Math.Abs(PrepareVM.Instance.Presentation.ratio - (4 / 3f)) < 0.1)
            {
                indicatorGrid.Height = 28;
                indicatorGrid.Margin = new Thickness(6, 0, 6, 4);
                indicator_text.FontSize = 12;
                indicator_text.Margin = new Thickness(8);
            }
            else
            {
                indicatorGrid.Height = 21;
                indicatorGrid.Margin = new Thickness(6, 0, 6, 3);
                indicator_text.FontSize = 10;
                indicator_text.Margin = new Thickness(4);
            }

            // The ruler height is published with the rectangle's stroke counted on both sides plus
            // 1. Example: a height of 28 and a stroke of 1 give 31.
            PrepareEditorVM.Instance.IndicatorHeight = indicatorGrid.Height + showRect.StrokeThickness * 2 + 1;
        }

        private void hideIndicator()
        {
            indicator_toolbar.Visibility = Visibility.Hidden;
        }

        private void Indicator_toolbar_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var isVisible = (bool)e.NewValue;
            // The ruler is sized again only when the toolbar becomes visible, because hiding it
            // needs no layout.
            if(!isVisible)
                return;
            
            initIndicator();
        }

        #endregion
    }
}
