/*
 * Code-behind for movable timer panels on a canvas. A press on a panel captures the mouse and
 * records where inside the panel it was grabbed, moves reposition the panel by that offset, and
 * release clamps it back inside the canvas. Text-input handlers keep the boxes to a single digit,
 * filtered by range. Visibility handlers fade a panel in or out, hand the position between
 * miniMode and unfoldMode so switching keeps the timer in place, and recentre the visible panel
 * when full mode closes. All binding goes to the shared TimerToolsVM.Instance.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace DalviTra.Main.Application.Play.View.TimerTools
{
    /// <summary>
    /// TimerToolsView.xaml 的交互逻辑
    /// </summary>
    public partial class TimerToolsView : UserControl
    {
        /// <summary>
        /// Drag bounds computed at press time: the largest left and top that keep the dragged panel
        /// inside the canvas.
        /// </summary>
        private double maxX;
        private double maxY;
        /// <summary>
        /// Pointer offset inside the panel at press; subtracting it during the move keeps the
        /// grabbed point under the cursor instead of snapping the panel's corner to it.
        /// </summary>
        private double spanLeft;
        private double spanTop;

        /// <summary>
        /// HighReg lets through input starting with 0 to 5, LowReg any digit 0 to 9; only the first
        /// character is checked.
        /// </summary>
        static readonly Regex HighReg = new Regex("^[0-5]{1}");
        static readonly Regex LowReg = new Regex("^[0-9]{1}");
        /// <summary>
        /// Static, so the dragging flag is shared by every TimerToolsView instance, while the
        /// offsets and bounds above belong to each instance.
        /// </summary>
        static bool IsPress = false;

        public TimerToolsView()
        {
            InitializeComponent();
            // Every view binds to the same TimerToolsVM instance, so all views show one shared
            // state.
            DataContext = TimerToolsVM.Instance;
        }



        private void AlignToCenter(FrameworkElement obj)
        {
            // ActualWidth is 0 before layout; Convert.ToInt32 rounds it, so any value below 0.5
            // falls back to the declared Width, and likewise for height.
            double width = Convert.ToInt32(obj.ActualWidth) == 0 ? obj.Width : obj.ActualWidth;
            double height = Convert.ToInt32(obj.ActualHeight) == 0 ? obj.Height : obj.ActualHeight;
            // Centres against PlayLessonView.ContentSize, not the canvas: for a 1920×1080 content
            // area and a 400×300 panel, left = 960 − 200 = 760 and top = 540 − 150 = 390.
            double canvasWidth = PlayLessonView.ContentSize.Width;
            double canvasHeith = PlayLessonView.ContentSize.Height;
            var l = canvasWidth / 2 - width / 2;
            var t = canvasHeith / 2 - height / 2;
            Canvas.SetLeft(obj, l);
            Canvas.SetTop(obj, t);
        }
        private void HighTextInputFilter(object sender, TextCompositionEventArgs e)
        {
            // Marking the event handled drops the typed text, so only input that matches the
            // pattern reaches the box.
            e.Handled = !HighReg.IsMatch(e.Text);
        }
        private void LowTextInputFilter(object sender, TextCompositionEventArgs e)
        {
            e.Handled = !LowReg.IsMatch(e.Text);
        }

        /// <summary>
        /// Keeps the box at exactly one character: empty text becomes "0", and two characters are
        /// cut down to the one just typed.
        /// </summary>
        private void InputCountFilter(object sender, TextChangedEventArgs e)
        {
            var tb = (TextBox)sender;
            if (tb.Text.Length <= 0)
            {
                // Assigning Text raises TextChanged again; the nested call sees a single character
                // and leaves it as it is.
                tb.Text = "0";
                return;
            }
            e.Handled = true;
            // The caret shows where the new character went: with "3" and the caret after it,
            // typing 5 gives "35" with the caret at 2, so Substring(1, 1) keeps "5"; with the
            // caret before it the text is "53" with the caret at 1, and Substring(0, 1) keeps "5".
            switch (tb.CaretIndex)
            {
                case 1:
                    ((TextBox)e.Source).Text = tb.Text.Substring(0, 1);
                    break;
                case 2:
                    ((TextBox)e.Source).Text = tb.Text.Substring(1, 1);
                    break;
            }
            // With the caret after the single digit, the next keystroke appends and the caret-2
            // branch replaces the old digit.
            tb.CaretIndex = 1;

        }
        private void MouseDragEnter(object sender, MouseButtonEventArgs e)
        {
            var grid = (Grid)sender;
            // Capture keeps move and release events coming to the panel even after the pointer
            // leaves it or the canvas.
            Mouse.Capture(grid);
            // Bounds come from the panel's Width and Height: on a 1000-wide canvas a 200-wide
            // panel gives maxX = 800.
            maxX = canvas.ActualWidth - grid.Width;
            maxY = canvas.ActualHeight - grid.Height;
            spanLeft = e.GetPosition(grid).X;
            spanTop = e.GetPosition(grid).Y;
            IsPress = true;
        }

        private void MouseDragMove(object sender, MouseEventArgs e)
        {
            // Without a press first, plain hovering does not move the panel.
            if (!IsPress)
            {
                return;
            }
            var grid = (Grid)sender;
            grid.Cursor = Cursors.SizeAll;
            // Nothing is clamped here, so during a drag the panel can pass the canvas edges;
            // MouseDragLeave pulls it back on release.
            double left = e.GetPosition(canvas).X - spanLeft;
            double top = e.GetPosition(canvas).Y - spanTop;
            Canvas.SetLeft(grid, left);
            Canvas.SetTop(grid, top);
        }

        private void MouseDragLeave(object sender, MouseButtonEventArgs e)
        {
            var grid = (Grid)sender;
            grid.ReleaseMouseCapture();
            var left = e.GetPosition(canvas).X - spanLeft;
            // Only an out-of-range position is rewritten, since the last move already placed the
            // panel; with maxX = 800 a release at left 850 sets 800 and one at −30 sets 0.
            if (left < 0 || left > maxX)
            {
                left = left < 0 ? 0 : left;
                left = left > maxX ? maxX : left;
                Canvas.SetLeft(grid, left);
            }
            var top = e.GetPosition(canvas).Y - spanTop;
            if (top < 0 || top > maxY)
            {
                top = top < 0 ? 0 : top;
                top = top > maxY ? maxY : top;
                Canvas.SetTop(grid, top);
            }
            spanLeft = spanTop = 0;//鼠标释放时，置0
            IsPress = false;//表示不拖动

        }
        /// <summary>
        /// Recentres the panel on every change of the watched property, whatever the new value.
        /// </summary>
        private void ToCenter(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = (Grid)sender;
            AlignToCenter(grid);
        }

        private void Setting_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var grid = (Grid)sender;
            // Each change starts a new one-second opacity animation, which replaces any fade still
            // running on the panel.
            DoubleAnimation show = new DoubleAnimation(0, 1, new Duration(TimeSpan.FromSeconds(1)));
            DoubleAnimation hide = new DoubleAnimation(1, 0, new Duration(TimeSpan.FromSeconds(1)));
            if ((bool)e.NewValue)
                grid.BeginAnimation(Grid.OpacityProperty, show);
            else
            {
                grid.BeginAnimation(Grid.OpacityProperty, hide);
            }
        }

        private void MiniMode_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Both positions are read relative to the canvas before anything moves, so the panel
            // becoming visible takes the spot of the one being hidden.
            var miniPosition = miniMode.TranslatePoint(new Point(0, 0), canvas);
            var unfoldPosition = unfoldMode.TranslatePoint(new Point(0, 0), canvas);
            if ((bool)e.NewValue)
            {
                Canvas.SetLeft(miniMode, unfoldPosition.X);
                Canvas.SetTop(miniMode, unfoldPosition.Y);
            }
            else
            {
                Canvas.SetLeft(unfoldMode, miniPosition.X);
                Canvas.SetTop(unfoldMode, miniPosition.Y);
            }
        }


        private void FullMode_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hit testing on the canvas is turned off on every change of full mode and turned back
            // on only in the hiding branch below.
            canvas.IsHitTestVisible = false;

            if (!(bool)e.NewValue)
            {
                // The visible panel is recentred; if unfoldMode is not visible, miniMode is taken
                // without checking it.
                Grid grid = unfoldMode.Visibility == Visibility.Visible ? unfoldMode : miniMode;
                AlignToCenter(grid);
                // Hit testing comes back 500 ms later through TimerHelper.Deley, so clicks during
                // that delay do not reach the canvas.
                TimerHelper.Deley(500, () =>
                {
                    canvas.IsHitTestVisible = true;
                });
            }
        }
    }
}
