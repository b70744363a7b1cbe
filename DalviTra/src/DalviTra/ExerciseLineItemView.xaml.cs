/*
 * Lets a user draw lines between answer items: on load each item finds the ExerciseCanvasView
 * inside the ancestor grid named ExciseContentGrid and takes the next colour from a palette shared
 * by every instance. A left press makes the item the canvas's LineStartItem if none is set, and a
 * release over a different item calls AddLine with that item. The border and end ellipse show on
 * hover or selection. Disabling the grid makes the canvas show the answer; enabling it hides the
 * answer.
 */
using DalviTra.Main.Application.Prepare.ViewModel.Shapes.Detail.SubViewModel;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// ExerciseLineItemView.xaml 的交互逻辑
    /// </summary>
    public partial class ExerciseLineItemView : UserControl
    {
        public static readonly DependencyProperty LinePointProperty =
            DependencyProperty.Register("LinePoint", typeof(Point), typeof(ExerciseLineItemView));

        public static readonly DependencyProperty RightAnswerProperty =
            DependencyProperty.Register("RightAnswer", typeof(String), typeof(ExerciseLineItemView), new PropertyMetadata(""));

        /// <summary>
        /// Eleven hex colour strings used in turn; because they are static, this list and the index
        /// below are shared by every ExerciseLineItemView.
        /// </summary>
        static List<string> colorList = new List<string>() { "#6abb00", "#ed9500", "#2ea1c9", "#f02b4a", "#fe6b01", "#3c3c3c", "#eac30e" ,
        "#20ffff", "#e35fe6", "#000000", "#757575"
        };
        static int currentColorChoose = 0;
        /// <summary>
        /// While true, the ellipse stays visible even when the item is neither hovered nor
        /// selected.
        /// </summary>
        public bool IfLined
        {
            get { return ifLined; }
            set
            {
                ifLined = value;
                if (value)
                {
                    EllipseView.Visibility = Visibility.Visible;
                }
                else
                {
                    EllipseView.Visibility = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Selecting shows the border and the ellipse; deselecting hides the border, but hides the
        /// ellipse only if the item has no line.
        /// </summary>
        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                if (value)
                {
                    BorderView.Visibility = Visibility.Visible;
                    EllipseView.Visibility = Visibility.Visible;
                }
                else
                {
                    BorderView.Visibility = Visibility.Collapsed;
                    if (!IfLined)
                    {
                        EllipseView.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }


        private bool ifLined;
        private bool isSelected;

        public ExerciseCanvasView canvasView;
        public Brush LineBrushColor;
        public ExerciseLineItemView()
        {
            InitializeComponent();
            //设置连接线
            this.Loaded += (a, b) =>
                {
                    Grid exciseGrid = UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid");
                    // The mouse and enabled-state handlers all reach the canvas through this
                    // reference, so they rely on this lookup in Loaded.
                    canvasView = UIFindHelper.FindChild<ExerciseCanvasView>(exciseGrid, null);
                    //颜色设置,循环处理颜色
                    String color = colorList[currentColorChoose++];
                    // Wraps the index: with 11 colours, after index 10 is used the counter becomes
                    // 11 and the modulo returns it to 0.
                    currentColorChoose %= colorList.Count;
                    LineBrushColor = (Brush)new BrushConverter().ConvertFromString(color);

                    this.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // A comma after the first character marks several right answers: "A,C"
                        // gives IndexOf 1 and switches the canvas to multiple lines, while ",A"
                        // gives 0 and does not; nothing here sets the flag back to false.
                        if (!String.IsNullOrEmpty(this.RightAnswer)&& RightAnswer.IndexOf(",")>0)
                        {
                            canvasView.IfMutipleLines = true;
                        }
                    }));
                };
        }

        //线条显示
        private void GridView_MouseEnter(object sender, MouseEventArgs e)
        {
                BorderView.Visibility = Visibility.Visible;
                EllipseView.Visibility = Visibility.Visible;
        }

        private void GridView_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!isSelected)
            {
                BorderView.Visibility = Visibility.Collapsed;
                if (!IfLined)
                {
                    EllipseView.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void GridView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only a press while the canvas has no start item claims the start; pressing another
            // item afterwards keeps the start but still shows the temporary line.
            if (canvasView.LineStartItem == null)
            {
                IsSelected = true;
                canvasView.LineStartItem = this;
            }
            canvasView.ShowTempLine();
            e.Handled = true;

        }

        private void GridView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing over the start item itself adds no line.
            if (canvasView.LineStartItem != null && canvasView.LineStartItem != this)
            {
                canvasView.AddLine(this);
            }
            canvasView.TempLine.Opacity = 0;
            e.Handled = true;
        }

        //练习录入完成之后设置为可选，激发查看结果操作
        private void GridView_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (GridView.IsEnabled)
            {
                canvasView.HideAnswer();
            }
            else
            {
                canvasView.ShowAnswer();
            }
        }

        public Point LinePoint //最右边的Point
        {
            get { return (Point)GetValue(LinePointProperty); }
            set { SetValue(LinePointProperty, value); }
        }

        public String RightAnswer
        {
            get { return (String)GetValue(RightAnswerProperty); }
            set { SetValue(RightAnswerProperty, value); }
        }

    }
}
