/*
 * Backs a shape's frame on an editing canvas. Thumb drags, mouse presses and moves, wheel turns
 * and two-finger pinches become MessengerHelper messages that carry ShapeId, and move-in, move-out
 * and shake storyboards play on ContentGrid when a matching message arrives. On Loaded it finds
 * the ContentPresenter parent and the Canvas above it, registers both animation handlers and
 * rotates the presenter about its center through a binding to the data context's rotation;
 * Unloaded drops the registrations. The resize math reads scale, sinAngle and cosAngle from that
 * presenter's transform, so a drag in the rotated frame becomes size and position changes that
 * keep the opposite edge in place.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DalviTra
{
    /// <summary>
    /// ShapeFrameView.xaml 的交互逻辑
    /// </summary>
    public partial class ShapeFrameView : UserControl
    {
        /// <summary>
        /// Compared with the shapeId of incoming animation messages, and sent as the first value of
        /// every message this control raises.
        /// </summary>
        public static readonly DependencyProperty shapeIdProperty = DependencyProperty.Register("ShapeId", typeof(int), typeof(ShapeFrameView));
        public int ShapeId
        {
            set { SetValue(shapeIdProperty, value); }
            get { return (int)GetValue(shapeIdProperty); }
        }

        /// <summary>
        /// When false, the corner thumbs keep the current width-to-height ratio; when true, a
        /// corner drag changes width and height independently.
        /// </summary>
        public static readonly DependencyProperty ifCanAutoDragProperty = DependencyProperty.Register("IfCanAutoDrag", typeof(bool), typeof(ShapeFrameView));
        public bool IfCanAutoDrag
        {
            set { SetValue(ifCanAutoDragProperty, value); }
            get { return (bool)GetValue(ifCanAutoDragProperty); }
        }

        /// <summary>
        /// When true, a press or a real move on the content sets ifNeedStopContenMouseUp, so the
        /// following left-button release is swallowed.
        /// </summary>
        public static readonly DependencyProperty ifTextTypeProperty = DependencyProperty.Register("IfTextType", typeof(bool), typeof(ShapeFrameView));
        public bool IfTextType
        {
            set { SetValue(ifTextTypeProperty, value); }
            get { return (bool)GetValue(ifTextTypeProperty); }
        }

        /// <summary>
        /// When true and DragGrid is visible, a Ctrl+left press is left alone instead of sending
        /// CtrlDownShape.
        /// </summary>
        public static readonly DependencyProperty ifNeedCtrlProperty = DependencyProperty.Register("IfNeedCtrl", typeof(bool), typeof(ShapeFrameView));
        public bool IfNeedCtrl
        {
            set { SetValue(ifNeedCtrlProperty, value); }
            get { return (bool)GetValue(ifNeedCtrlProperty); }
        }

        /// <summary>
        /// Set on Loaded and used without null checks by every resize and move handler, so those
        /// handlers need Loaded to have run first.
        /// </summary>
        private ContentPresenter parentUI;
        private Canvas canvasPanel;
        /// <summary>
        /// touchList and touchPoints are parallel: the same index holds a device and its last
        /// position relative to CaptureContent, so items are added and removed in pairs.
        /// </summary>
        private List<InputDevice> touchList = new List<InputDevice>();
        private List<Point> touchPoints = new List<Point>();

        /// <summary>
        /// Smallest width or height, in layout units, that a resize may leave; the same limit
        /// serves both axes.
        /// </summary>
        private const int minWidth = 5;

        /// <summary>
        /// Filled by ResetScaleAndAngle from the presenter's transform; a scale of 0 (the field
        /// default) means it has not been read yet.
        /// </summary>
        private double scale;
        private double sinAngle, cosAngle;
        /// <summary>
        /// The storyboard begun last, kept so a new animation or a stop can cancel it and so the
        /// move-out completion can tell whether it was replaced.
        /// </summary>
        private Storyboard currentStoryboard = null;

        public ShapeFrameView()
        {
            InitializeComponent();
            Loaded += (a, b) =>
            {
                //每次装载都重新注册，卸载时注销
                MessengerHelper.Register(this, (int)MessengerType.PlayShapeAnimation, PlayAnimationEvent);
                MessengerHelper.Register(this, (int)MessengerType.StopShapeAnimation, StopAnimationEvent);
                // The parent lookups expect the control to sit directly in a ContentPresenter
                // whose parent is the Canvas; mouse positions are measured against that Canvas.
                parentUI = VisualTreeHelper.GetParent(this) as ContentPresenter;
                canvasPanel = VisualTreeHelper.GetParent(parentUI) as Canvas;
                //形状绕中心旋转
                var rotate = new RotateTransform();
                // The source is the DataContext at load time. The rotation goes on the presenter,
                // not this control, so content and thumbs turn together, and ResetScaleAndAngle
                // later reads this same transform.
                BindingOperations.SetBinding(rotate, RotateTransform.AngleProperty, new Binding("Shape.shapeStyle.Rotation") { Source = DataContext });
                parentUI.RenderTransformOrigin = new Point(0.5, 0.5);
                parentUI.RenderTransform = rotate;
            };
            // Unregistering on every unload pairs with re-registering on every load, so a control
            // that is reloaded holds only one pair of registrations.
            Unloaded += (a, b) => { MessengerHelper.UnRegister(this); };
        }

        /// <summary>
        /// Builds and starts one storyboard for the ZAnimation in msg when its shapeId matches; the
        /// msg callback is invoked with null once the storyboard completes.
        /// </summary>
        public void PlayAnimationEvent(MsgBase msg)
        {
            if (msg.msgId == (int)MessengerType.PlayShapeAnimation)
            {
                ZAnimation zAnimation = msg.data as ZAnimation;
                if (zAnimation.shapeId == ShapeId)
                {
                    // Removing the previous storyboard clears its effect on ContentGrid, so the
                    // new one starts from base values rather than mid-animation.
                    if (currentStoryboard != null)
                    {
                        currentStoryboard.Remove(ContentGrid);
                        currentStoryboard = null;
                    }
                    if (zAnimation.animationType == AnimationType.MoveIn)
                    {
                        Storyboard storyboard = new Storyboard();
                        // BeginTime holds the start back by delay seconds; FillBehavior.Stop
                        // returns the animated values to their base once the storyboard ends.
                        storyboard.BeginTime = TimeSpan.FromSeconds(zAnimation.delay);
                        storyboard.FillBehavior = FillBehavior.Stop;
                        
                        DoubleAnimation animationX = new DoubleAnimation();
                        storyboard.Children.Add(animationX);
                        // These paths require ContentGrid's RenderTransform to be a group whose
                        // child 1 has X and Y and whose child 0 has Angle.
                        Storyboard.SetTargetProperty(animationX, new PropertyPath("RenderTransform.Children[1].X"));
                        animationX.Duration = new Duration(TimeSpan.FromSeconds(zAnimation.duration));
                        animationX.To = 0;
                        // Entering moves toward the named side: Left starts 1000 to the right,
                        // Right starts 1000 to the left, and any other direction leaves X fixed at
                        // 0.
                        if (zAnimation.animationDirection == AnimationDirection.Left)
                        {
                            animationX.From = 1000;
                        }
                        else if (zAnimation.animationDirection == AnimationDirection.Right)
                        {
                            animationX.From = -1000;
                        }
                        else
                        {
                            animationX.From = 0;
                        }

                        DoubleAnimation animationY = new DoubleAnimation();
                        storyboard.Children.Add(animationY);
                        Storyboard.SetTargetProperty(animationY, new PropertyPath("RenderTransform.Children[1].Y"));
                        animationY.Duration = new Duration(TimeSpan.FromSeconds(zAnimation.duration));
                        animationY.To = 0;
                        // Top starts 800 below and rises, Bottom starts 800 above and drops, and
                        // any other direction keeps Y at 0.
                        if (zAnimation.animationDirection == AnimationDirection.Top)
                        {
                            animationY.From = 800;
                        }
                        else if (zAnimation.animationDirection == AnimationDirection.Bottom)
                        {
                            animationY.From = -800;
                        }
                        else
                        {
                            animationY.From = 0;
                        }

                        // Shown before starting, since an earlier move-out may have collapsed the
                        // grid.
                        ContentGrid.Visibility = Visibility.Visible;
                        storyboard.Completed += (a, b) =>
                        {
                            msg.callBack?.Invoke(null);
                        };
                        // Begun as controllable against ContentGrid so a later Remove or Stop on
                        // the same grid can act on it.
                        storyboard.Begin(ContentGrid, true);
                        currentStoryboard = storyboard;
                    }
                    else if (zAnimation.animationType == AnimationType.MoveOut)
                    {
                        Storyboard storyboardOut = new Storyboard();
                        storyboardOut.BeginTime = TimeSpan.FromSeconds(zAnimation.delay);
                        storyboardOut.FillBehavior = FillBehavior.Stop;

                        DoubleAnimation animationXOut = new DoubleAnimation();
                        storyboardOut.Children.Add(animationXOut);
                        Storyboard.SetTargetProperty(animationXOut, new PropertyPath("RenderTransform.Children[1].X"));
                        animationXOut.Duration = new Duration(TimeSpan.FromSeconds(zAnimation.duration));
                        // Leaving moves toward the named side: Right ends at +1000, Left at -1000,
                        // Top at -800, Bottom at +800, and other directions stay at 0.
                        animationXOut.From = 0;
                        if (zAnimation.animationDirection == AnimationDirection.Right)
                        {
                            animationXOut.To = 1000;
                        }
                        else if (zAnimation.animationDirection == AnimationDirection.Left)
                        {
                            animationXOut.To = -1000;
                        }
                        else
                        {
                            animationXOut.To = 0;
                        }

                        DoubleAnimation animationYOut = new DoubleAnimation();
                        storyboardOut.Children.Add(animationYOut);
                        Storyboard.SetTargetProperty(animationYOut, new PropertyPath("RenderTransform.Children[1].Y"));
                        animationYOut.Duration = new Duration(TimeSpan.FromSeconds(zAnimation.duration));
                        animationYOut.From = 0;
                        if (zAnimation.animationDirection == AnimationDirection.Top)
                        {
                            animationYOut.To = -800;
                        }
                        else if (zAnimation.animationDirection == AnimationDirection.Bottom)
                        {
                            animationYOut.To = 800;
                        }
                        else
                        {
                            animationYOut.To = 0;
                        }

                        storyboardOut.Completed += (a, b) =>
                        {
                            msg.callBack?.Invoke(null);
                            // Because FillBehavior.Stop snaps the grid back into place, it is
                            // collapsed when play mode is on; the identity check skips this if a
                            // newer animation has replaced this one.
                            if(PrepareEditorView.IfPlayPage&&currentStoryboard == storyboardOut)
                            {
                                ContentGrid.Visibility = Visibility.Collapsed;
                            }
                        };
                        storyboardOut.Begin(ContentGrid, true);
                        currentStoryboard = storyboardOut;
                    }
                    else if (zAnimation.animationType == AnimationType.Shake)
                    {
                        Storyboard storyboardShake = new Storyboard();
                        storyboardShake.BeginTime = TimeSpan.FromSeconds(zAnimation.delay);
                        storyboardShake.FillBehavior = FillBehavior.Stop;

                        DoubleAnimation animationShake = new DoubleAnimation();
                        storyboardShake.Children.Add(animationShake);
                        // Swings the child 0 angle between -20 and 20 degrees, taking 0.08 s each
                        // way.
                        Storyboard.SetTargetProperty(animationShake, new PropertyPath("RenderTransform.Children[0].Angle"));
                        animationShake.Duration = new Duration(TimeSpan.FromSeconds(0.08));
                        animationShake.From = -20;
                        animationShake.To = 20;
                        animationShake.AutoReverse = true;
                        // AutoReverse makes each cycle 0.16 s, and the repeat runs for duration
                        // seconds; for example a duration of 1 gives about six swings back and
                        // forth.
                        animationShake.RepeatBehavior = new RepeatBehavior(TimeSpan.FromSeconds(zAnimation.duration));
                        storyboardShake.Completed += (a, b) =>
                        {
                            msg.callBack?.Invoke(null);
                        };
                        storyboardShake.Begin(ContentGrid, true);
                        currentStoryboard = storyboardShake;
                    }
                }
            }
        }

        /// <summary>
        /// Stops any running animation, which resets the animated values, and shows the grid again
        /// in case a move-out had hidden it.
        /// </summary>
        public void StopAnimationEvent(MsgBase msg)
        {
            if (msg.msgId == (int)MessengerType.StopShapeAnimation)
            {
                if (currentStoryboard != null)
                {
                    currentStoryboard.Stop(ContentGrid);
                    currentStoryboard = null;
                }
                ContentGrid.Visibility = Visibility.Visible;
            }
        }

        private void ResetScaleAndAngle()
        {
            // For a matrix of rotation times uniform scale, M11 and M12 are scale·cos and
            // scale·sin; with only the Loaded rotation, scale is 1 and, at 90°, cos is 0 and sin
            // is 1.
            Matrix m = parentUI.RenderTransform.Value;
            scale = Math.Sqrt(Math.Pow(m.M11, 2) + Math.Pow(m.M12, 2));
            cosAngle = m.M11 / scale;
            sinAngle = m.M12 / scale;
        }

        /// <summary>
        /// Reads the current rotation before a thumb drag, so the deltas that follow use the angle
        /// as it is now.
        /// </summary>
        private void DragStarted(object sender, DragStartedEventArgs e)
        {
            ResetScaleAndAngle();
        }

        //拉伸结束，记录这次修改
        private void DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // Sends the same release message as a mouse-up on the content.
            MessengerHelper.Send((int)MessengerType.LeftUpShape);
        }

        /// <summary>
        /// In ratio mode the height follows the width: at 200×100, dragging left by 10 gives
        /// widthChange 10 and heightChange 5. The negative offsets move the left and top edges out,
        /// so the bottom-right corner stays put.
        /// </summary>
        private void TopLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (!IfCanAutoDrag)
            {
                double widthChange = -e.HorizontalChange;
                double heightChange = -e.HorizontalChange * parentUI.ActualHeight / parentUI.ActualWidth;
                if (parentUI.ActualWidth + widthChange / scale > minWidth &&
                    parentUI.ActualHeight + heightChange / scale > minWidth)
                {
                    ChangeRotatoAndScaleHorizontal(widthChange, e.HorizontalChange);
                    ChangeRotatoAndScaleVertical(heightChange, -heightChange);
                }
                else if (parentUI.ActualWidth == 0)
                {
                    // If the ratio step is refused and the frame has no width yet, both sides get
                    // minWidth·scale so it has a size to work from.
                    ChangeRotatoAndScaleHorizontal(minWidth * scale);
                    ChangeRotatoAndScaleVertical(minWidth * scale);
                }
            }
            else
            {
                // In free mode each axis takes its own delta; the sign flips because dragging up
                // or left grows the frame while the offset moves the top and left edges.
                ChangeRotatoAndScaleHorizontal(-e.HorizontalChange, e.HorizontalChange);
                ChangeRotatoAndScaleVertical(-e.VerticalChange, e.VerticalChange);
            }
        }

        /// <summary>
        /// Dragging the top edge up gives a negative VerticalChange, which grows the height and
        /// moves the top by the same amount.
        /// </summary>
        private void TopCenter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ChangeRotatoAndScaleVertical(-e.VerticalChange, e.VerticalChange);
        }

        /// <summary>
        /// The right edge grows with no offset; in ratio mode the top edge moves so the bottom-left
        /// corner stays put.
        /// </summary>
        private void TopRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (!IfCanAutoDrag)
            {
                double widthChange = e.HorizontalChange;
                double heightChange = e.HorizontalChange * parentUI.ActualHeight / parentUI.ActualWidth;
                if (parentUI.ActualWidth + widthChange / scale > minWidth &&
                    parentUI.ActualHeight + heightChange / scale > minWidth)
                {
                    ChangeRotatoAndScaleHorizontal(widthChange);
                    ChangeRotatoAndScaleVertical(heightChange, -heightChange);
                }
                else if (parentUI.ActualWidth == 0)
                {
                    ChangeRotatoAndScaleHorizontal(minWidth * scale);
                    ChangeRotatoAndScaleVertical(minWidth * scale);
                }
            }
            else
            {
                ChangeRotatoAndScaleHorizontal(e.HorizontalChange);
                ChangeRotatoAndScaleVertical(-e.VerticalChange, e.VerticalChange);
            }
        }

        /// <summary>
        /// Grows by the leftward drag and shifts the left edge by the same delta, so the right edge
        /// stays put.
        /// </summary>
        private void MiddleLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ChangeRotatoAndScaleHorizontal(-e.HorizontalChange, e.HorizontalChange);
        }

        private void MiddleRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ChangeRotatoAndScaleHorizontal(e.HorizontalChange);
        }

        /// <summary>
        /// Mirror of TopRight: the left edge moves while the top edge stays.
        /// </summary>
        private void BottomLeft_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (!IfCanAutoDrag)
            {
                double widthChange = -e.HorizontalChange;
                double heightChange = -e.HorizontalChange * parentUI.ActualHeight / parentUI.ActualWidth;
                if (parentUI.ActualWidth + widthChange / scale > minWidth &&
                    parentUI.ActualHeight + heightChange / scale > minWidth)
                {
                    ChangeRotatoAndScaleHorizontal(widthChange, e.HorizontalChange);
                    ChangeRotatoAndScaleVertical(heightChange);
                }
                else if (parentUI.ActualWidth == 0)
                {
                    ChangeRotatoAndScaleHorizontal(minWidth * scale);
                    ChangeRotatoAndScaleVertical(minWidth * scale);
                }
            }
            else
            {
                ChangeRotatoAndScaleHorizontal(-e.HorizontalChange, e.HorizontalChange);
                ChangeRotatoAndScaleVertical(e.VerticalChange);
            }
        }

        private void BottomCenter_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            ChangeRotatoAndScaleVertical(e.VerticalChange);
        }

        /// <summary>
        /// Both growths use no offset, so the top-left corner stays put.
        /// </summary>
        private void BottomRight_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            if (!IfCanAutoDrag)
            {
                double widthChange = e.HorizontalChange;
                double heightChange = e.HorizontalChange * parentUI.ActualHeight / parentUI.ActualWidth;
                if (parentUI.ActualWidth + widthChange / scale > minWidth &&
                    parentUI.ActualHeight + heightChange / scale > minWidth)
                {
                    ChangeRotatoAndScaleHorizontal(widthChange);
                    ChangeRotatoAndScaleVertical(heightChange);
                }
                else if (parentUI.ActualWidth == 0)
                {
                    ChangeRotatoAndScaleHorizontal(minWidth * scale);
                    ChangeRotatoAndScaleVertical(minWidth * scale);
                }
            }
            else
            {
                ChangeRotatoAndScaleHorizontal(e.HorizontalChange);
                ChangeRotatoAndScaleVertical(e.VerticalChange);
            }
        }


        /// <summary>
        /// Changes the width along the shape's rotated x axis. The layout center moves by
        /// widthChange/2, while the visual center should move by widthChange/2 along (cos, sin);
        /// the difference is sent as an x and y offset, and xOffset adds a shift of the whole shape
        /// along that axis.
        /// </summary>
        private bool ChangeRotatoAndScaleHorizontal(double widthChange, double xOffset = 0)
        {
            // Covers drags that begin before any press or drag start has read the transform.
            if (scale == 0)
            {
                ResetScaleAndAngle();
            }
            // Refuses a change that would leave the width below minWidth and returns false; the
            // caller does not use the return value.
            if (parentUI.ActualWidth + widthChange / scale >= minWidth)
            {
                // For example, at 90°, widthChange 10 gives an x offset of 0−5 = −5 and a y offset
                // of 5, so the center moves down, along the rotated x axis.
                ChangeScaleHorizontal(widthChange,
                    widthChange / 2 * cosAngle - widthChange / 2 + xOffset * cosAngle);
                ChangeScaleVertical(0,
                    widthChange / 2 * sinAngle + xOffset * sinAngle);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as the horizontal case along the rotated y axis (−sin, cos), so a height change
        /// also shifts x by −sin times the center movement.
        /// </summary>
        private void ChangeRotatoAndScaleVertical(double heightChange, double yOffset = 0)
        {
            if (scale == 0)
            {
                ResetScaleAndAngle();
            }
            if (parentUI.ActualHeight + heightChange / scale >= minWidth)
            {
                ChangeScaleVertical(heightChange,
                    heightChange / 2 * cosAngle - heightChange / 2 + yOffset * cosAngle);
                ChangeScaleHorizontal(0
                    , -heightChange / 2 * sinAngle - yOffset * sinAngle);
            }
        }

        /// <summary>
        /// Sends ChangeShapeSize as {ShapeId, dx, dy, dWidth, dHeight}; each axis change therefore
        /// raises two messages, one for size and one for the offset on the other axis.
        /// </summary>
        private void ChangeScaleHorizontal(double widthChange, double xOffset = 0)
        {
            // When scale is 1, as with the rotation-only transform, this is just xOffset.
            double totalXOffset = widthChange * (scale - 1) / 2 + xOffset * scale;
            MessengerHelper.Send((int)MessengerType.ChangeShapeSize
                , new double[] { ShapeId, totalXOffset, 0, widthChange, 0 });
        }

        private void ChangeScaleVertical(double heightChange, double yOffset = 0)
        {
            double totalYOffset = heightChange * (scale - 1) / 2 + yOffset * scale;
            MessengerHelper.Send((int)MessengerType.ChangeShapeSize
                , new double[] { ShapeId, 0, totalYOffset, 0, heightChange });
        }

        private Point lastMovePoint;
        /// <summary>
        /// isDragingStart stays true from a plain left press until the release, and it gates mouse
        /// moves.
        /// </summary>
        private bool isDragingStart = false;
        /// <summary>
        /// Set by a Ctrl press, by a press on a text-type shape while DragGrid is hidden, or by a
        /// real move of a text shape; it tells the release handler to swallow the event.
        /// </summary>
        public bool ifNeedStopContenMouseUp = false;
        private bool isTouchScaling = false;

        /// <summary>
        /// A Ctrl press toggles selection through CtrlDownShape and is marked handled; a plain
        /// press starts a drag and sends LeftDownShape only while DragGrid is hidden.
        /// </summary>
        private void Content_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // Returning without handling lets the press reach the content as usual.
                if (DragGrid.Visibility == Visibility.Visible && IfNeedCtrl)
                {
                    return;
                }
                MessengerHelper.Send((int)MessengerType.CtrlDownShape, ShapeId);
                e.Handled = true;
                ifNeedStopContenMouseUp = true;
            }
            else
            {
                // Starting point for the drag deltas, in Canvas coordinates.
                lastMovePoint = Mouse.GetPosition(canvasPanel);
                isDragingStart = true;

                ResetScaleAndAngle();
                if (DragGrid.Visibility != Visibility.Visible)
                {
                    // Setting the flag here makes the first release on a text shape take focus
                    // rather than pass on to the content.
                    if (IfTextType)
                    {
                        ifNeedStopContenMouseUp = true;
                    }
                    MessengerHelper.Send((int)MessengerType.LeftDownShape, ShapeId);
                }
            }
        }

        private void Content_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The release is swallowed only when no TextBox or RichTextBox has keyboard focus, so
            // a click inside active text editing still gets through.
            if (ifNeedStopContenMouseUp && !(Keyboard.FocusedElement is TextBox) && !(Keyboard.FocusedElement is RichTextBox))
            {
                ShapeContent.Focus();
                e.Handled = true;
            }
            ifNeedStopContenMouseUp = false;
            isDragingStart = false;
            // Ends the drag begun on press and frees the capture taken during the move.
            ShapeContent.ReleaseMouseCapture();
            MessengerHelper.Send((int)MessengerType.LeftUpShape);
        }

        private void Content_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A right press also sends LeftDownShape while DragGrid is hidden.
            if (DragGrid.Visibility != Visibility.Visible)
            {
                MessengerHelper.Send((int)MessengerType.LeftDownShape, ShapeId);
            }
        }

        private void Content_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Marking it handled keeps the press from bubbling past the shape.
            ShapeContent.Focus();
            e.Handled = true;
        }

        private void DragGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Keeps presses on the frame from bubbling further up.
            e.Handled = true;
        }
        

        private void Content_MouseMove(object sender, MouseEventArgs e)
        {
            // && binds tighter than ||: moves happen on a left-button drag with no touches, or
            // with exactly one touch when no pinch has happened since all fingers last lifted.
            if (e.LeftButton == MouseButtonState.Pressed && isDragingStart && touchList.Count == 0 || touchList.Count == 1 && !isTouchScaling)
            {
                Point newMovePoint = e.GetPosition(canvasPanel);
                if (!ShapeContent.IsFocused)
                {
                    ShapeContent.Focus();
                }
                if (!ShapeContent.IsMouseCaptured)
                {
                    ShapeContent.CaptureMouse();
                }
                // A text shape that actually moved swallows its release, so the drag does not
                // start text editing.
                if (IfTextType)
                {
                    if (newMovePoint.X != lastMovePoint.X || newMovePoint.Y != lastMovePoint.Y)
                    {
                        ifNeedStopContenMouseUp = true;
                    }
                }
                // MoveShape carries {dx, dy, ShapeId}, with the delta measured from the last
                // stored point.
                MessengerHelper.Send((int)MessengerType.MoveShape
                    , new double[] { newMovePoint.X - lastMovePoint.X, newMovePoint.Y - lastMovePoint.Y, ShapeId });
                e.Handled = true;
                // Adding ShapeAttachManager.FixPoint to the stored point takes that amount off the
                // next delta.
                lastMovePoint.X = newMovePoint.X + ShapeAttachManager.FixPoint.X;
                lastMovePoint.Y = newMovePoint.Y+ ShapeAttachManager.FixPoint.Y;
            }
        }

        private void ContentGrid_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Passes the raw wheel delta, so the receiver decides the step and its direction.
            MessengerHelper.Send((int)MessengerType.ScaleShape
                , new[] { ShapeId, e.Delta });
        }

        private void ShapeContent_TouchDown(object sender, TouchEventArgs e)
        {
            touchList.Add(e.Device);
            // Positions are taken relative to PrepareEditorView.Instance.CaptureContent, the same
            // element used in TouchMove.
            touchPoints.Add(e.GetTouchPoint(PrepareEditorView.Instance.CaptureContent).Position);
            // Capturing keeps this finger's moves and release coming here even once it leaves the
            // shape.
            ShapeContent.CaptureTouch(e.Device as TouchDevice);
        }

        private void ShapeContent_TouchUp(object sender, TouchEventArgs e)
        {
            // Removing from both lists at the same index keeps them aligned; an unknown device
            // leaves them unchanged.
            int touchIndex = touchList.IndexOf(e.Device);
            if (touchIndex > -1)
            {
                touchList.RemoveAt(touchIndex);
                touchPoints.RemoveAt(touchIndex);
                ShapeContent.ReleaseTouchCapture(e.Device as TouchDevice);
            }
            // Pinch mode ends only once every finger has lifted, so one remaining finger cannot
            // drag right after a pinch.
            if (touchList.Count == 0)
            {
                isTouchScaling = false;
            }
        }

        /// <summary>
        /// Turns a two-finger pinch into step-by-step scale messages; with any other number of
        /// touches nothing is sent.
        /// </summary>
        private void ShapeContent_TouchMove(object sender, TouchEventArgs e)
        {
            if (touchList.Count == 2)
            {
                int touchIndex = touchList.IndexOf(e.Device);
                if (touchIndex <= 1 && touchIndex > -1)
                {
                    isTouchScaling = true;
                    double oriDistance = Math.Sqrt((touchPoints[0].X - touchPoints[1].X) * (touchPoints[0].X - touchPoints[1].X) + (touchPoints[0].Y - touchPoints[1].Y) * (touchPoints[0].Y - touchPoints[1].Y));
                    // Two touches at the same point would divide by zero, so the move is skipped
                    // without storing the new position.
                    if (oriDistance == 0) return;
                    // Storing the new position makes each ratio relative to the previous move, not
                    // to where the pinch began.
                    touchPoints[touchIndex] = e.GetTouchPoint(PrepareEditorView.Instance.CaptureContent).Position;
                    double newDistance = Math.Sqrt((touchPoints[0].X - touchPoints[1].X) * (touchPoints[0].X - touchPoints[1].X) + (touchPoints[0].Y - touchPoints[1].Y) * (touchPoints[0].Y - touchPoints[1].Y));
                    double scaleChange = newDistance / oriDistance;
                    // Clamps each step to between 0.95 and 1.06; for example, fingers moving from
                    // 100 to 110 apart give 1.1, which is sent as 1.06.
                    if (scaleChange > 1.06)
                    {
                        scaleChange = 1.06;
                    }
                    if (scaleChange < 0.95)
                    {
                        scaleChange = 0.95;
                    }
                    // Sent as an int in thousandths, truncated by the cast; a clamped 1.06 arrives
                    // as 1060.
                    MessengerHelper.Send((int)MessengerType.TouchScaleShape
                        , new[] { ShapeId, (int)(scaleChange * 1000) });
                }
            }
        }
    }
}
