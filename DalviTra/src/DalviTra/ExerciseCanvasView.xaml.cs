using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace DalviTra
{
    public partial class ExerciseCanvasView : UserControl
    {
        public bool IfMutipleLines;
        public bool IfShowingAnswer;

        public Line TempLine;

        public ExerciseLineItemView LineStartItem;
        public List<ExerciseLineInfo> rightAnswerLineList;

        public List<ExerciseLineInfo> userAnswerLineList = new List<ExerciseLineInfo>();
        private Grid contentGrid;
        #region init func

        public ExerciseCanvasView()
        {
            InitializeComponent();
            this.Loaded += (x, y) =>
            {
                var grid = contentGrid = UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid");
                grid.AddHandler(MouseMoveEvent, new MouseEventHandler(Grid_MouseMove));
                grid.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Grid_MouseLeftButtonUp));
                TempLine = new Line()
                {
                    StrokeThickness = 10,
                    Opacity = 0
                };
                CanvasView.Children.Add(TempLine);
            };
            //卸载时去掉装载时加的处理和临时线，再装载时重新加
            this.Unloaded += (x, y) =>
            {
                contentGrid.RemoveHandler(MouseMoveEvent, new MouseEventHandler(Grid_MouseMove));
                contentGrid.RemoveHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Grid_MouseLeftButtonUp));
                CanvasView.Children.Remove(TempLine);
            };
        }

        #endregion


        private Point dragPoint;
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && TempLine.Opacity == 1)
            {

                dragPoint = Mouse.GetPosition(CanvasView);
                TempLine.X2 = dragPoint.X;
                TempLine.Y2 = dragPoint.Y;
                e.Handled = true;
            }
        }

        private void Grid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (TempLine.Opacity == 1 && LineStartItem != null)
            {
                LineStartItem.IsSelected = false;
                LineStartItem = null;
                TempLine.Opacity = 0;
            }
        }

        public void ShowTempLine()
        {
            if (LineStartItem != null)
            {
                TempLine.Opacity = 1;
                TempLine.X1 = LineStartItem.LinePoint.X;
                TempLine.Y1 = LineStartItem.LinePoint.Y;
                dragPoint = Mouse.GetPosition(CanvasView);
                TempLine.X2 = dragPoint.X;
                TempLine.Y2 = dragPoint.Y;
                TempLine.Stroke = LineStartItem.LineBrushColor;
            }
        }

        public void AddLine(ExerciseLineItemView item)
        {
            if (LineStartItem != null)
            {
                ExerciseLineItemView startPoint = null;
                ExerciseLineItemView endPoint = null;
                //get index
                if (CommonUtils.IntFromString(LineStartItem.Tag as string) < CommonUtils.IntFromString(item.Tag as string))
                {
                    startPoint = LineStartItem;
                    endPoint = item;
                }
                else
                {
                    startPoint = item;
                    endPoint = LineStartItem;
                }
                bool present = false;
                List<ExerciseLineInfo> willDelLines = new List<ExerciseLineInfo>();
                //if there's already an same item inside
                foreach (ExerciseLineInfo item2 in userAnswerLineList)
                    if (item2.start == startPoint && item2.end == endPoint)
                    {
                        present = true;
                        break;
                    }
                    else
                    {
                        if (!IfMutipleLines)
                            if (item2.start == startPoint || item2.end == startPoint || item2.start == endPoint || item2.end == endPoint)
                            {
                                willDelLines.Add(item2);
                            }
                    }

                if (!present)
                {
                    //create line
                    Line line = new Line()
                    {
                        X1 = startPoint.LinePoint.X,
                        Y1 = startPoint.LinePoint.Y,
                        X2 = endPoint.LinePoint.X,
                        Y2 = endPoint.LinePoint.Y,
                        Stroke = startPoint.LineBrushColor,
                        StrokeThickness = 10
                    };
                    CanvasView.Children.Add(line);
                    ExerciseLineInfo info = new ExerciseLineInfo();
                    info.line = line;
                    info.start = startPoint;
                    info.end = endPoint;
                    userAnswerLineList.Add(info);
                }
                foreach (ExerciseLineInfo willDel in willDelLines)
                {
                    willDel.start.IfLined = false;
                    willDel.end.IfLined = false;
                    CanvasView.Children.Remove(willDel.line); //remove
                    userAnswerLineList.Remove(willDel);
                }
                startPoint.IfLined = true;
                startPoint.IsSelected = false;
                endPoint.IfLined = true;
                endPoint.IsSelected = false;
                LineStartItem = null;
            }
        }

        public void ShowAnswer()
        {
            if (!IfShowingAnswer)
            {
                IfShowingAnswer = true;
                if (rightAnswerLineList == null)
                {
                    rightAnswerLineList = new List<ExerciseLineInfo>();
                    List<string> presentMatch = new List<string>();

                    List<ExerciseLineItemView> pointsItems =
                        UIFindHelper.FindChildList<ExerciseLineItemView>(UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid"));
                    foreach (ExerciseLineItemView item in pointsItems)
                    {
                        if (!string.IsNullOrEmpty(item.RightAnswer))
                        {
                            string[] stringArr = item.RightAnswer.Split(',');
                            string index = item.Tag as string;
                            foreach (string str in stringArr)
                            {
                                if (!presentMatch.Contains(index + "," + str) && !presentMatch.Contains(str + "," + index))
                                {
                                    foreach (ExerciseLineItemView item2 in pointsItems)
                                    {
                                        if (item2.Tag.Equals(str))
                                        {
                                            Line line = new Line()
                                            {
                                                X1 = item.LinePoint.X,
                                                Y1 = item.LinePoint.Y,
                                                X2 = item2.LinePoint.X,
                                                Y2 = item2.LinePoint.Y,
                                                Stroke = item.LineBrushColor,
                                                StrokeThickness = 10
                                            };
                                            CanvasView.Children.Add(line);
                                            ExerciseLineInfo info = new ExerciseLineInfo();
                                            info.line = line;
                                            info.start = item;
                                            info.end = item2;
                                            rightAnswerLineList.Add(info);
                                            presentMatch.Add(index + "," + str);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //let useranswer hide , and right answer Show
                foreach (ExerciseLineInfo line in userAnswerLineList)
                {
                    line.line.Opacity = 0;
                    line.start.IfLined = false;
                    line.end.IfLined = false;
                }
                foreach (ExerciseLineInfo line in rightAnswerLineList)
                {
                    line.line.Opacity = 1;
                    line.start.IfLined = true;
                    line.end.IfLined = true;
                }
            }
        }

        public void HideAnswer()
        {
            if (IfShowingAnswer)
            {
                IfShowingAnswer = false;
                if(rightAnswerLineList!=null)
                foreach (ExerciseLineInfo line in rightAnswerLineList)
                {
                    line.line.Opacity = 0;
                    line.start.IfLined = false;
                    line.end.IfLined = false;
                }
                foreach (ExerciseLineInfo line in userAnswerLineList)
                {
                    line.line.Opacity = 1;
                    line.start.IfLined = true;
                    line.end.IfLined = true;
                }
            }
        }

        //形状不再使用（IfCanUse 为 false）时清掉连线，复用时从头作答
        private void CanvasView_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            if (!control.IsHitTestVisible)
            {
                if (rightAnswerLineList != null)
                {
                    foreach (ExerciseLineInfo line in rightAnswerLineList)
                    {
                        line.start.IfLined = false;
                        line.end.IfLined = false;
                        CanvasView.Children.Remove(line.line);
                    }
                    rightAnswerLineList = null;
                }

                foreach (ExerciseLineInfo line in userAnswerLineList)
                {
                    line.start.IfLined = false;
                    line.end.IfLined = false;
                    CanvasView.Children.Remove(line.line);
                }
                userAnswerLineList.Clear();
            }
        }

        
    }
}
