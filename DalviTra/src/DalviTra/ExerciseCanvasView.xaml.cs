/*
 * Lets the user join point items on this canvas by dragging and can swap the user's lines for the
 * answer key's lines. Once LineStartItem is set, ShowTempLine shows a preview line. Handlers on
 * the ancestor grid stretch that line to the cursor. AddLine turns the drag into a stored line
 * between two items, and a mouse-up with the drag still open cancels it. User lines live in
 * userAnswerLineList. The key's lines are built once from each item's RightAnswer tags into
 * rightAnswerLineList. ShowAnswer and HideAnswer switch which set is visible by opacity and by
 * each item's IfLined flag.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

namespace DalviTra
{
    public partial class ExerciseCanvasView : UserControl
    {
        /// <summary>
        /// When false, joining two items first drops every existing user line that touches either
        /// of them, so those items end up on the new line only.
        /// </summary>
        public bool IfMutipleLines;
        /// <summary>
        /// Guards ShowAnswer and HideAnswer so that calling either one twice in a row does nothing
        /// the second time.
        /// </summary>
        public bool IfShowingAnswer;

        /// <summary>
        /// Drag preview whose Opacity doubles as the drag flag: 1 while a drag is open, 0
        /// otherwise. It is created in Loaded, so it is null before the control first loads.
        /// </summary>
        public Line TempLine;

        /// <summary>
        /// Item the current drag began from; AddLine and the mouse-up handler both set it back to
        /// null.
        /// </summary>
        public ExerciseLineItemView LineStartItem;
        /// <summary>
        /// Answer-key lines; null until the first ShowAnswer builds them, and null again after hit
        /// testing is turned off, which forces a rebuild.
        /// </summary>
        public List<ExerciseLineInfo> rightAnswerLineList;

        /// <summary>
        /// Lines the user has drawn, each stored with the lower-tagged item as start.
        /// </summary>
        public List<ExerciseLineInfo> userAnswerLineList = new List<ExerciseLineInfo>();
        /// <summary>
        /// Kept so that Unloaded removes the handlers from the same grid that Loaded attached them
        /// to.
        /// </summary>
        private Grid contentGrid;
        #region init func

        public ExerciseCanvasView()
        {
            InitializeComponent();
            this.Loaded += (x, y) =>
            {
                // The handlers go on the ancestor grid rather than on this control, so the drag
                // keeps tracking while the cursor is outside the canvas.
                var grid = contentGrid = UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid");
                grid.AddHandler(MouseMoveEvent, new MouseEventHandler(Grid_MouseMove));
                grid.AddHandler(MouseLeftButtonUpEvent, new MouseButtonEventHandler(Grid_MouseLeftButtonUp));
                // Thickness matches the stored lines so the preview looks like the final line; it
                // stays invisible until ShowTempLine.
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


        /// <summary>
        /// Last cursor position, taken relative to CanvasView so it shares the coordinate space of
        /// the line ends.
        /// </summary>
        private Point dragPoint;
        private void Grid_MouseMove(object sender, MouseEventArgs e)
        {
            // Only moves made with the button held during an open drag count; marking them handled
            // stops later handlers on the route from also reacting.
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
            // Releasing the button while the drag is still open cancels it: the start item is
            // deselected and the preview hidden.
            if (TempLine.Opacity == 1 && LineStartItem != null)
            {
                LineStartItem.IsSelected = false;
                LineStartItem = null;
                TempLine.Opacity = 0;
            }
        }

        /// <summary>
        /// Starts the preview at the start item's LinePoint, ends it at the cursor and takes the
        /// item's brush; does nothing if no start item is set.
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
        /// Joins LineStartItem to item, or does nothing if no drag is open. Example: dragging from
        /// tag "3" to tag "1" tests 3 &lt; 1, which is false, so start becomes tag 1 and end tag 3.
        /// The pair is stored in the same order whichever way the user dragged, which lets the
        /// equality check below find duplicates.
        /// </summary>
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
                // present means this exact pair already exists, so no second line is drawn.
                // Deletions are gathered in willDelLines, because removing from userAnswerLineList
                // inside its own foreach would throw.
                bool present = false;
                List<ExerciseLineInfo> willDelLines = new List<ExerciseLineInfo>();
                //if there's already an same item inside
                foreach (ExerciseLineInfo userLine in userAnswerLineList)
                    if (userLine.start == startPoint && userLine.end == endPoint)
                    {
                        present = true;
                        break;
                    }
                    else
                    {
                        if (!IfMutipleLines)
                            if (userLine.start == startPoint || userLine.end == startPoint || userLine.start == endPoint || userLine.end == endPoint)
                            {
                                willDelLines.Add(userLine);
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
                    // The colour comes from the lower-tagged item, not from the item the drag
                    // started on.
                    CanvasView.Children.Add(line);
                    ExerciseLineInfo info = new ExerciseLineInfo();
                    info.line = line;
                    info.start = startPoint;
                    info.end = endPoint;
                    userAnswerLineList.Add(info);
                }
                foreach (ExerciseLineInfo willDel in willDelLines)
                {
                    // Both ends of a removed line are cleared here, and the new pair is set back
                    // to true afterwards, so an item shared with a removed line still ends up
                    // marked as lined.
                    willDel.start.IfLined = false;
                    willDel.end.IfLined = false;
                    CanvasView.Children.Remove(willDel.line); //remove
                    userAnswerLineList.Remove(willDel);
                }
                startPoint.IfLined = true;
                startPoint.IsSelected = false;
                endPoint.IfLined = true;
                endPoint.IsSelected = false;
                // Clearing the start item closes the drag, so the mouse-up handler has nothing to
                // deselect.
                LineStartItem = null;
            }
        }

        /// <summary>
        /// Builds the key's lines on first use, then hides the user's lines and shows the key's,
        /// setting IfLined to match.
        /// </summary>
        public void ShowAnswer()
        {
            if (!IfShowingAnswer)
            {
                IfShowingAnswer = true;
                if (rightAnswerLineList == null)
                {
                    rightAnswerLineList = new List<ExerciseLineInfo>();
                    // Records pairs already drawn, checked in both orders. Example: if tag 1 lists
                    // "3" and tag 3 lists "1", item 3 finds "1,3" under the reversed check, so
                    // only one line is drawn.
                    List<string> presentMatch = new List<string>();

                    // Searches the whole ExciseContentGrid, not just this canvas, for items to
                    // connect.
                    List<ExerciseLineItemView> pointsItems =
                        UIFindHelper.FindChildList<ExerciseLineItemView>(UIFindHelper.FindParent<Grid>(this, "ExciseContentGrid"));
                    foreach (ExerciseLineItemView item in pointsItems)
                    {
                        if (!string.IsNullOrEmpty(item.RightAnswer))
                        {
                            // RightAnswer is split on commas only, so a tag with surrounding
                            // spaces matches no item.
                            string[] answerTags = item.RightAnswer.Split(',');
                            string index = item.Tag as string;
                            foreach (string answerTag in answerTags)
                            {
                                if (!presentMatch.Contains(index + "," + answerTag) && !presentMatch.Contains(answerTag + "," + index))
                                {
                                    foreach (ExerciseLineItemView answerItem in pointsItems)
                                    {
                                        // Tag is compared as an object with the string, so it
                                        // matches only when Tag holds an equal string; the break
                                        // keeps the first matching item.
                                        if (answerItem.Tag.Equals(answerTag))
                                        {
                                            Line line = new Line()
                                            {
                                                X1 = item.LinePoint.X,
                                                Y1 = item.LinePoint.Y,
                                                X2 = answerItem.LinePoint.X,
                                                Y2 = answerItem.LinePoint.Y,
                                                Stroke = item.LineBrushColor,
                                                StrokeThickness = 10
                                            };
                                            // Key lines go onto the canvas as soon as they are
                                            // built; the loops below decide whether they show.
                                            CanvasView.Children.Add(line);
                                            ExerciseLineInfo info = new ExerciseLineInfo();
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
                foreach (ExerciseLineInfo lineInfo in userAnswerLineList)
                {
                    // User lines are hidden rather than removed, so HideAnswer can bring them back
                    // unchanged.
                    lineInfo.line.Opacity = 0;
                    lineInfo.start.IfLined = false;
                    lineInfo.end.IfLined = false;
                }
                foreach (ExerciseLineInfo lineInfo in rightAnswerLineList)
                {
                    lineInfo.line.Opacity = 1;
                    lineInfo.start.IfLined = true;
                    lineInfo.end.IfLined = true;
                }
            }
        }

        /// <summary>
        /// Reverses ShowAnswer and does nothing unless an answer is showing. IfLined is cleared on
        /// the key's items before it is set on the user's, so an item used by both sets ends up
        /// lined.
        /// </summary>
        public void HideAnswer()
        {
            if (IfShowingAnswer)
            {
                IfShowingAnswer = false;
                if(rightAnswerLineList!=null)
                foreach (ExerciseLineInfo lineInfo in rightAnswerLineList)
                {
                    lineInfo.line.Opacity = 0;
                    lineInfo.start.IfLined = false;
                    lineInfo.end.IfLined = false;
                }
                foreach (ExerciseLineInfo lineInfo in userAnswerLineList)
                {
                    lineInfo.line.Opacity = 1;
                    lineInfo.start.IfLined = true;
                    lineInfo.end.IfLined = true;
                }
            }
        }

        //形状不再使用（IfCanUse 为 false）时清掉连线，复用时从头作答
        private void CanvasView_IsHitTestVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the switch to not hit-testable does anything; turning hit testing back on
            // leaves the already empty state as it is.
            FrameworkElement control = sender as FrameworkElement;
            if (!control.IsHitTestVisible)
            {
                if (rightAnswerLineList != null)
                {
                    foreach (ExerciseLineInfo lineInfo in rightAnswerLineList)
                    {
                        lineInfo.start.IfLined = false;
                        lineInfo.end.IfLined = false;
                        CanvasView.Children.Remove(lineInfo.line);
                    }
                    // Null, not an empty list, so the next ShowAnswer rebuilds the key from the
                    // items as they are then.
                    rightAnswerLineList = null;
                }

                foreach (ExerciseLineInfo lineInfo in userAnswerLineList)
                {
                    lineInfo.start.IfLined = false;
                    lineInfo.end.IfLined = false;
                    CanvasView.Children.Remove(lineInfo.line);
                }
                // The list is cleared in place rather than replaced, so any outside reference to
                // this public field sees it empty too.
                userAnswerLineList.Clear();
            }
        }

        
    }
}
