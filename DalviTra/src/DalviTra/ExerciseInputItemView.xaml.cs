/*
 * Wraps a text box that is sized to the control's height. It tells a drag apart from a plain
 * click, and it shows an overlay while the box is disabled. A move with the left button held over
 * an unfocused box marks the gesture as a drag. A click without movement focuses the box and puts
 * the caret at the start.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    public partial class ExerciseInputItemView : UserControl
    {
        /// <summary>
        /// Set by a drag over the unfocused box and cleared by the next mouse-up, so that mouse-up
        /// does not focus the box.
        /// </summary>
        bool moved;
        public ExerciseInputItemView()
        {
            InitializeComponent();
            this.Loaded += (x, y) => {
                // ActualHeight is 0 before layout, and setting FontSize to 0 would throw.
                if (this.ActualHeight > 0)
                    textBox.FontSize = this.ActualHeight;
            };
        }


        private void TextBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (textBox.IsFocused)
                {
                    // While focused, the move is handled here so it does not route on to other
                    // handlers.
                    e.Handled = true;
                }
                else
                {
                    moved = true;
                    e.Handled = false;
                }

            }
        }

        private void TextBox_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (moved)
                moved = false;
            else
            {
                // Caret goes to position 0 with nothing selected before focus is given.
                textBox.SelectionLength = 0;
                textBox.SelectionStart = 0;
                textBox.Focus();
            }

        }

        private void textBox_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        /// <summary>
        /// Shows TextDisableShow while the box is disabled and hides it, still keeping its layout
        /// space, when the box is enabled.
        /// </summary>
        private void textBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!textBox.IsEnabled)
            {
                TextDisableShow.Visibility = Visibility.Visible;
            }
            else
            {
                TextDisableShow.Visibility = Visibility.Hidden;
            }
        }
    }
}
