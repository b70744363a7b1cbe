using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace DalviTra
{
    public partial class ExerciseQCanvasView : UserControl
    {
        public bool IfMutipleLines;
        public bool IfShowingAnswer;

        public Line TempLine;

        public ExerciseQLineItemView LineStartItem;
        public List<ExerciseQLineInfo> rightAnswerLineList;

        public List<ExerciseQLineInfo> userAnswerLineList = new List<ExerciseQLineInfo>();
        #region init func

        public ExerciseQCanvasView()
        {
            InitializeComponent();
            this.Loaded += (x, y) =>
            {
                var grid = UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid");
                grid.AddHandler(MouseMoveEvent, new MouseEventHandler(Grid_MouseMove));
                grid.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Grid_MouseLeftButtonUp));
                TempLine = new Line()
                {
                    StrokeThickness = 4,
                    Opacity = 0
                };
                CanvasView.Children.Add(TempLine);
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

        public void AddLine(ExerciseQLineItemView item)
        {
            if (LineStartItem != null)
            {
                ExerciseQLineItemView startPoint = null;
                ExerciseQLineItemView endPoint = null;
                //get index
                if ((int)LineStartItem.Tag < (int)item.Tag)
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
                List<ExerciseQLineInfo> willDelLines = new List<ExerciseQLineInfo>();
                //if there's already an same item inside
                foreach (ExerciseQLineInfo item2 in userAnswerLineList)
                    if (item2.start == startPoint && item2.end == endPoint)
                    {
                        present = true;
                        break;
                    }
                    else
                    {
                        if (!IfMutipleLines)
                            if (item2.start == startPoint || item2.end == startPoint || item2.start == endPoint || item2.end == endPoint)
                                willDelLines.Add(item2);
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
                        StrokeThickness = 4
                    };
                    CanvasView.Children.Add(line);
                    ExerciseQLineInfo info = new ExerciseQLineInfo();
                    info.line = line;
                    info.start = startPoint;
                    info.end = endPoint;
                    userAnswerLineList.Add(info);
                }
                foreach (ExerciseQLineInfo willDel in willDelLines)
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
                    rightAnswerLineList = new List<ExerciseQLineInfo>();
                    List<string> presentMatch = new List<string>();

                    List<ExerciseQLineItemView> pointsItems =
                        UIFindHelper.FindChildList<ExerciseQLineItemView>(UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid"));
                    foreach (ExerciseQLineItemView item in pointsItems)
                    {
                        if (!string.IsNullOrEmpty(item.RightAnswer))
                        {
                            string[] stringArr = item.RightAnswer.Split(',');
                            int index = (int)item.Tag;
                            foreach (string str in stringArr)
                            {
                                if (!presentMatch.Contains(index + "," + str) && !presentMatch.Contains(str + "," + index))
                                {
                                    foreach (ExerciseQLineItemView item2 in pointsItems)
                                    {
                                        if (item2.Tag.ToString() == str)
                                        {
                                            Line line = new Line()
                                            {
                                                X1 = item.LinePoint.X,
                                                Y1 = item.LinePoint.Y,
                                                X2 = item2.LinePoint.X,
                                                Y2 = item2.LinePoint.Y,
                                                Stroke = item.LineBrushColor,
                                                StrokeThickness = 4
                                            };
                                            CanvasView.Children.Add(line);
                                            ExerciseQLineInfo info = new ExerciseQLineInfo();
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
                foreach (ExerciseQLineInfo line in userAnswerLineList)
                {
                    line.line.Opacity = 0;
                    line.start.IfLined = false;
                    line.end.IfLined = false;
                }
                foreach (ExerciseQLineInfo line in rightAnswerLineList)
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
                if (rightAnswerLineList != null)
                    foreach (ExerciseQLineInfo line in rightAnswerLineList)
                    {
                        line.line.Opacity = 0;
                        line.start.IfLined = false;
                        line.end.IfLined = false;
                    }
                foreach (ExerciseQLineInfo line in userAnswerLineList)
                {
                    line.line.Opacity = 1;
                    line.start.IfLined = true;
                    line.end.IfLined = true;
                }
            }
        }

        private void CanvasView_IsHitTestVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            if (!control.IsHitTestVisible)
            {
                if (rightAnswerLineList != null)
                {
                    foreach (ExerciseQLineInfo line in rightAnswerLineList)
                    {
                        line.start.IfLined = false;
                        line.end.IfLined = false;
                        CanvasView.Children.Remove(line.line);
                    }
                    rightAnswerLineList = null;
                }

                foreach (ExerciseQLineInfo line in userAnswerLineList)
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
