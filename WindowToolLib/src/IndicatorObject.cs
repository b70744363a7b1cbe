/*
 * Positions a selection frame on the owning MaskCanvas through the Canvas Left and Top attached
 * properties. Resize applies a new position and size, reports it to the canvas, then calls Move
 * with a zero offset so the frame is clamped to the primary screen. Move shifts the frame, clamps
 * it, picks a toolbar margin based on how close the frame is to the bottom edge, and reports the
 * final rectangle to the canvas again. SetToolBar switches the toolbar's visibility and, when
 * showing it, reruns Move so the margin matches the current position.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace WindowToolLib
{
    internal class IndicatorObject : ContentControl
    {
        /// <summary>
        /// Receives every region update from Resize and Move. It is set only in the constructor and
        /// is used without a null check.
        /// </summary>
        private MaskCanvas canvasOwner;
        public static readonly DependencyProperty CancelCommandProperty;
        public static readonly DependencyProperty SaveCommandProperty;
        public static readonly DependencyProperty ToolBarMarginProperty;
        public static readonly DependencyProperty ToolBarVisibilityProperty;
        
        public IndicatorObject(MaskCanvas canvasOwner)
        {
            this.canvasOwner = canvasOwner;
        }

        #region 指示框属性绑定
        static IndicatorObject()
        {
            CancelCommandProperty = DependencyProperty.Register(
                "CancelCommand", typeof(ICommand), typeof(IndicatorObject), new PropertyMetadata());

            SaveCommandProperty = DependencyProperty.Register(
                "SaveCommand", typeof(ICommand), typeof(IndicatorObject), new PropertyMetadata());
            // The default bottom margin of -30 applies only until the first Move call replaces it.
            ToolBarMarginProperty = DependencyProperty.Register(
                "ToolBarMargin", typeof(Thickness), typeof(IndicatorObject), new PropertyMetadata(new Thickness(0, 0, 0, -30)));
            // Hidden by default, so the toolbar stays out of view until SetToolBar(true) is
            // called.
            ToolBarVisibilityProperty = DependencyProperty.Register(
                "ToolBarVisibility", typeof(Visibility), typeof(IndicatorObject), new PropertyMetadata(Visibility.Hidden));
            Type thisType = typeof(IndicatorObject);
            // A null focus visual style stops WPF from drawing a focus rectangle around the frame.
            FocusVisualStyleProperty.OverrideMetadata(thisType, new FrameworkPropertyMetadata(null));
            DefaultStyleKeyProperty.OverrideMetadata(thisType, new FrameworkPropertyMetadata(thisType));
            // The frame can never be smaller than 5 by 5 units.
            MinWidthProperty.OverrideMetadata(thisType, new FrameworkPropertyMetadata(5.0));
            MinHeightProperty.OverrideMetadata(thisType, new FrameworkPropertyMetadata(5.0));
        }
        #endregion

        public ICommand CancelCommand
        {
            get { return (ICommand)GetValue(CancelCommandProperty); }
            set { this.SetValue(CancelCommandProperty, value); }
        }

        /// <summary>
        /// 保存图像命令
        /// </summary>
        public ICommand SaveCommand
        {
            get { return (ICommand)GetValue(SaveCommandProperty); }
            set { this.SetValue(SaveCommandProperty,value); }
        }


        /// <summary>
        /// 图像编辑面板外边距
        /// </summary>
        public Thickness ToolBarMargin
        {
            get { return (Thickness)this.GetValue(ToolBarMarginProperty); }
            set { this.SetValue(ToolBarMarginProperty,value); }
        }

        /// <summary>
        /// 图像编辑面板控制
        /// </summary>
        public Visibility ToolBarVisibility
        {
            get { return (Visibility)this.GetValue(ToolBarVisibilityProperty); }
            set { this.SetValue(ToolBarVisibilityProperty,value); }
        }

        /// <summary>
        /// 重置图像区域
        /// </summary>
        /// <param name="region"></param>
        public void Resize(Rect region)
        {
            Canvas.SetLeft(this, region.X);
            Canvas.SetTop(this, region.Y);
            Width = region.Width;
            Height = region.Height;

            this.canvasOwner.UpdateSelectionRegion(region);
            // A zero offset adds no movement; it only clamps the new position and refreshes the
            // toolbar margin.
            Move(new Point(0, 0));
        }

        /// <summary>
        /// 移动截图区域
        /// </summary>
        public void Move(Point offset)
        {
            // Every limit comes from the primary screen's bounds, so the frame cannot be dragged
            // onto other monitors.
            var maxWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            var maxHeight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            double left = Canvas.GetLeft(this) + offset.X;
            double top = Canvas.GetTop(this) + offset.Y;

            //防止指示框超过 >>>
            if (left <= 0)
            {
                left = 0;
            }
            if (top <= 0)
            {
                top = 0;
            }
            // For example, with a screen width of 1920 and a Width of 400, left is capped at 1520.
            // Width and Height are the size just set by Resize (ActualWidth lags until the next
            // layout pass). These upper checks run after the zero checks, so they win when both apply.
            if(left >= (maxWidth - Width))
            {
                left = maxWidth - Width;
            }
            if (top >= (maxHeight - Height))
            {
                top = maxHeight - Height;
            }
            //防止指示框超过 <<< 

            Canvas.SetLeft(this, left);
            Canvas.SetTop(this, top);
            // For example, with a screen height of 1080 and a Height of 300, any top of 730 or more
            // leaves under 50 units below the frame. The bottom margin then becomes 0 instead of -50.
            if (top >= maxHeight - (Height + 50))
            {
                ToolBarMargin = new Thickness(-350, 0, 0, 0);
            }
            else
            {
                ToolBarMargin = new Thickness(-350, 0, 0, -50);
            }
            canvasOwner.UpdateSelectionRegion(new Rect(left, top, Width, Height));
        }

        public void SetToolBar(bool isShow =true)
        {
            ToolBarVisibility = isShow ? Visibility.Visible : Visibility.Hidden;
            if (isShow)
            {
                // Only showing the toolbar repositions it. Hiding it leaves the last margin in
                // place.
                Move(new Point(0, 0));
            }
        }
    }
}
