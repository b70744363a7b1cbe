/*
 * Gives ExerciseQLineItemView items the same drag-to-join behaviour as ExerciseCanvasView, with
 * thickness 4 lines and item tags held as boxed ints rather than strings. A drag opens once
 * LineStartItem is set and ShowTempLine is called, and handlers on the ancestor ExciseContentGrid
 * track it. AddLine ends the drag by storing the pair in userAnswerLineList, and a mouse-up with
 * the drag still open cancels it. ShowAnswer builds rightAnswerLineList from each item's
 * RightAnswer tags on first use and swaps visibility with the user lines; HideAnswer swaps back.
 * Losing hit-test visibility removes all lines.
 */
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
        /// <summary>
        /// When false, a new line replaces every user line touching either of its two items.
        /// </summary>
        public bool IfMutipleLines;
        /// <summary>
        /// Makes ShowAnswer and HideAnswer act only on a real change of state.
        /// </summary>
        public bool IfShowingAnswer;

        /// <summary>
        /// Drag preview; Opacity 1 marks an open drag and 0 marks none. It stays null until Loaded
        /// runs.
        /// </summary>
        public Line TempLine;

        /// <summary>
        /// Item the drag started from; null whenever no drag is open.
        /// </summary>
        public ExerciseQLineItemView LineStartItem;
        /// <summary>
        /// Key lines; null until the first ShowAnswer, and reset to null when hit testing is turned
        /// off.
        /// </summary>
        public List<ExerciseQLineInfo> rightAnswerLineList;

        /// <summary>
        /// User lines, each stored with the lower-tagged item as start.
        /// </summary>
        public List<ExerciseQLineInfo> userAnswerLineList = new List<ExerciseQLineInfo>();
        #region init func

        public ExerciseQCanvasView()
        {
            InitializeComponent();
            this.Loaded += (x, y) =>
            {
                // Handlers are attached to the ancestor grid so the drag keeps following the
                // cursor after it leaves the canvas.
                var grid = UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid");
                grid.AddHandler(MouseMoveEvent, new MouseEventHandler(Grid_MouseMove));
                grid.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Grid_MouseLeftButtonUp));
                // Same thickness as the stored lines; invisible until a drag opens.
                TempLine = new Line()
                {
                    StrokeThickness = 4,
                    Opacity = 0
                };
                CanvasView.Children.Add(TempLine);
            };
        }

        #endregion


        /// <summary>
        /// Cursor position relative to CanvasView, the space in which the line ends are set.
        /// </summary>
        private Point dragPoint;
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only while the button is held and the preview is visible; handling the event
            // keeps later handlers on the route from reacting.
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
            // A release with the drag still open cancels it: the start item is deselected and the
            // preview hidden.
            if (TempLine.Opacity == 1 && LineStartItem != null)
            {
                LineStartItem.IsSelected = false;
                LineStartItem = null;
                TempLine.Opacity = 0;
            }
        }

        /// <summary>
        /// Anchors the preview at the start item's LinePoint, points it at the cursor and colours
        /// it with the item's brush; does nothing without a start item.
        /// </summary>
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

        /// <summary>
        /// Joins LineStartItem to item when a drag is open. The casts require each Tag to hold a
        /// boxed int. Example: starting on tag 5 and ending on tag 2 tests 5 &lt; 2, which is
        /// false, so start is tag 2 and end tag 5, giving the same order as a drag from 2 to 5.
        /// </summary>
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
                // An exact match skips drawing. Removals are collected first, because
                // userAnswerLineList cannot be changed while the foreach runs over it.
                bool present = false;
                List<ExerciseQLineInfo> willDelLines = new List<ExerciseQLineInfo>();
                //if there's already an same item inside
                foreach (ExerciseQLineInfo userLine in userAnswerLineList)
                    if (userLine.start == startPoint && userLine.end == endPoint)
                    {
                        present = true;
                        break;
                    }
                    else
                    {
                        // Single-line mode. Example: with 2–6 present, joining 2–3 queues 2–6
                        // because it shares item 2.
                        if (!IfMutipleLines)
                            if (userLine.start == startPoint || userLine.end == startPoint || userLine.start == endPoint || userLine.end == endPoint)
                                willDelLines.Add(userLine);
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
                    // Stroke is taken from the lower-tagged item, whichever item the drag began
                    // on.
                    CanvasView.Children.Add(line);
                    ExerciseQLineInfo info = new ExerciseQLineInfo();
                    info.line = line;
                    info.start = startPoint;
                    info.end = endPoint;
                    userAnswerLineList.Add(info);
                }
                foreach (ExerciseQLineInfo willDel in willDelLines)
                {
                    // Removed lines clear IfLined on both ends before the new pair is set back to
                    // true, so a shared item stays marked.
                    willDel.start.IfLined = false;
                    willDel.end.IfLined = false;
                    CanvasView.Children.Remove(willDel.line); //remove
                    userAnswerLineList.Remove(willDel);
                }
                startPoint.IfLined = true;
                startPoint.IsSelected = false;
                endPoint.IfLined = true;
                endPoint.IsSelected = false;
                // Ends the drag so the mouse-up handler finds no start item to reset.
                LineStartItem = null;
            }
        }

        /// <summary>
        /// Builds the key's lines once, then hides the user's lines and shows the key's, keeping
        /// IfLined in step.
        /// </summary>
        public void ShowAnswer()
        {
            if (!IfShowingAnswer)
            {
                IfShowingAnswer = true;
                if (rightAnswerLineList == null)
                {
                    rightAnswerLineList = new List<ExerciseQLineInfo>();
                    // Keys of pairs already drawn, tested in both orders so a link listed by both
                    // of its items is drawn once.
                    List<string> presentMatch = new List<string>();

                    // Items are gathered from the whole ExciseContentGrid, not only from this
                    // canvas.
                    List<ExerciseQLineItemView> pointsItems =
                        UIFindHelper.FindChildList<ExerciseQLineItemView>(UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid"));
                    foreach (ExerciseQLineItemView item in pointsItems)
                    {
                        if (!string.IsNullOrEmpty(item.RightAnswer))
                        {
                            string[] answerTags = item.RightAnswer.Split(',');
                            // The int is joined as decimal text. Example: index 2 with answer tag
                            // "7" gives the key "2,7", and item 7 listing "2" finds it through the
                            // reversed check.
                            int index = (int)item.Tag;
                            foreach (string answerTag in answerTags)
                            {
                                if (!presentMatch.Contains(index + "," + answerTag) && !presentMatch.Contains(answerTag + "," + index))
                                {
                                    foreach (ExerciseQLineItemView answerItem in pointsItems)
                                    {
                                        // Tag is turned into text to compare with the tags split
                                        // from RightAnswer; the break keeps the first match only.
                                        if (answerItem.Tag.ToString() == answerTag)
                                        {
                                            Line line = new Line()
                                            {
                                                X1 = item.LinePoint.X,
                                                Y1 = item.LinePoint.Y,
                                                X2 = answerItem.LinePoint.X,
                                                Y2 = answerItem.LinePoint.Y,
                                                Stroke = item.LineBrushColor,
                                                StrokeThickness = 4
                                            };
                                            CanvasView.Children.Add(line);
                                            ExerciseQLineInfo info = new ExerciseQLineInfo();
                                            info.line = line;
                                            info.start = item;
                                            info.end = answerItem;
                                            rightAnswerLineList.Add(info);
                                            presentMatch.Add(index + "," + answerTag);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                //let useranswer hide , and right answer Show
                foreach (ExerciseQLineInfo lineInfo in userAnswerLineList)
                {
                    // Hidden, not removed, so HideAnswer restores the user's answer as it was.
                    lineInfo.line.Opacity = 0;
                    lineInfo.start.IfLined = false;
                    lineInfo.end.IfLined = false;
                }
                foreach (ExerciseQLineInfo lineInfo in rightAnswerLineList)
                {
                    lineInfo.line.Opacity = 1;
                    lineInfo.start.IfLined = true;
                    lineInfo.end.IfLined = true;
                }
            }
        }

        /// <summary>
        /// Undoes ShowAnswer when an answer is showing. Key items are cleared first, so any item
        /// the user also linked ends up lined.
        /// </summary>
        public void HideAnswer()
        {
            if (IfShowingAnswer)
            {
                IfShowingAnswer = false;
                if (rightAnswerLineList != null)
                    foreach (ExerciseQLineInfo lineInfo in rightAnswerLineList)
                    {
                        lineInfo.line.Opacity = 0;
                        lineInfo.start.IfLined = false;
                        lineInfo.end.IfLined = false;
                    }
                foreach (ExerciseQLineInfo lineInfo in userAnswerLineList)
                {
                    lineInfo.line.Opacity = 1;
                    lineInfo.start.IfLined = true;
                    lineInfo.end.IfLined = true;
                }
            }
        }

        private void CanvasView_IsHitTestVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement control = sender as FrameworkElement;
            // Only losing hit-test visibility clears lines; regaining it needs no work.
            if (!control.IsHitTestVisible)
            {
                if (rightAnswerLineList != null)
                {
                    foreach (ExerciseQLineInfo lineInfo in rightAnswerLineList)
                    {
                        lineInfo.start.IfLined = false;
                        lineInfo.end.IfLined = false;
                        CanvasView.Children.Remove(lineInfo.line);
                    }
                    // Null rather than empty, so ShowAnswer rebuilds the key from the items as
                    // they are then.
                    rightAnswerLineList = null;
                }

                foreach (ExerciseQLineInfo lineInfo in userAnswerLineList)
                {
                    lineInfo.start.IfLined = false;
                    lineInfo.end.IfLined = false;
                    CanvasView.Children.Remove(lineInfo.line);
                }
                // Cleared in place, so outside references to this public list see it empty as
                // well.
                userAnswerLineList.Clear();
            }
        }
    }
}
