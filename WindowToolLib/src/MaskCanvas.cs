/*
 * The canvas that a full-screen window hosts to select a region of the primary screen. It owns
 * one IndicatorObject. Pressing outside the frame and dragging draws a new region (the frame's
 * Resize); pressing inside the frame and dragging moves it (the frame's Move); releasing after a
 * draw shows the frame's toolbar, whose buttons run SaveCommand and CancelCommand. The frame
 * reports every position to UpdateSelectionRegion, which keeps it in SelectionRegion and redraws
 * the dimming mask around it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WindowToolLib
{
    public class MaskCanvas : Canvas
    {
        private readonly Brush maskBrush = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
        private IndicatorObject indicator;
        private Point startPoint;
        private bool isSelecting;
        private bool isMoving;

        public MaskCanvas()
        {
            // A background lets the canvas receive the mouse inside the mask's hole and the frame;
            // nearly transparent, not fully: a layered window passes clicks on fully transparent
            // pixels through to the window below.
            Background = new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
            SelectionRegion = Rect.Empty;
            indicator = new IndicatorObject(this) { Visibility = Visibility.Collapsed };
            Children.Add(indicator);
        }

        /// <summary>
        /// 选区 (屏幕坐标), 由指示框每次调整后报告; 未选时为 Rect.Empty
        /// </summary>
        public Rect SelectionRegion { get; private set; }

        /// <summary>
        /// 保存图像命令 (工具栏的保存按钮)
        /// </summary>
        public ICommand SaveCommand
        {
            get { return indicator.SaveCommand; }
            set { indicator.SaveCommand = value; }
        }

        /// <summary>
        /// 取消命令 (工具栏的取消按钮)
        /// </summary>
        public ICommand CancelCommand
        {
            get { return indicator.CancelCommand; }
            set { indicator.CancelCommand = value; }
        }

        /// <summary>
        /// 指示框报告选区
        /// </summary>
        internal void UpdateSelectionRegion(Rect region)
        {
            SelectionRegion = region;
            InvalidateVisual();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            startPoint = e.GetPosition(this);
            // The toolbar's buttons handle their own press, so it never arrives here.
            if (indicator.Visibility == Visibility.Visible && indicator.IsMouseOver)
            {
                isMoving = true;
            }
            else
            {
                isSelecting = true;
                indicator.SetToolBar(false);
            }
            CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Point point = e.GetPosition(this);
            if (isSelecting)
            {
                indicator.Visibility = Visibility.Visible;
                indicator.Resize(new Rect(startPoint, point));
            }
            else if (isMoving)
            {
                indicator.Move(new Point(point.X - startPoint.X, point.Y - startPoint.Y));
                startPoint = point;
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            ReleaseMouseCapture();
            if (isSelecting && indicator.Visibility == Visibility.Visible)
            {
                indicator.SetToolBar(true);
            }
            isSelecting = false;
            isMoving = false;
        }

        /// <summary>
        /// 选区外绘制半透明遮罩
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            Geometry mask = new RectangleGeometry(new Rect(RenderSize));
            if (!SelectionRegion.IsEmpty)
            {
                mask = new CombinedGeometry(GeometryCombineMode.Exclude, mask, new RectangleGeometry(SelectionRegion));
            }
            dc.DrawGeometry(maskBrush, null, mask);
        }
    }
}
