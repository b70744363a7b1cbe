/*
 * Code-behind for the outer prepare screen: it switches the layout between editing and playing
 * when page-change messages arrive and turns mouse input into app messages. Size changes,
 * Ctrl+wheel and double clicks on the top panel are passed to other parts of the app through
 * MessengerHelper. Name text boxes are also checked here. A click on the backmost layer is
 * forwarded to PrepareEditorView.Instance, so this view relies on the editor view being loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace DalviTra
{
    /// <summary>
    /// PrepareView.xaml 的交互逻辑
    /// </summary>
    public partial class PrepareView : UserControl
    {
        public PrepareView()
        {
            InitializeComponent();
            this.DataContext = new PrepareVM();
            MessengerHelper.Register(this, MessageType.PageChange, (MsgBase msg) =>
            {
                if (msg.msgId == MessageType.PageChange)
                {
                    PageChangeMessage pageChangeMessage = (PageChangeMessage)msg.data;

                    if (pageChangeMessage.NewPage == PageType.PreparePage)
                    {
                        this.SlidePanel.Visibility = Visibility.Visible;
                        this.AttributePanel.Visibility = Visibility.Visible;
                        this.TopPanel.Visibility = Visibility.Visible;
                        // The prepare page shows the side, attribute and top panels around the
                        // editor.
                        this.EditorBackBack.Background = (Brush)new BrushConverter().ConvertFromString("#FFE2E9F2");

                        this.EditorBack.Margin = new Thickness(-1);
                        this.PlayLesson.Visibility = Visibility.Collapsed;
                    }
                    else if (pageChangeMessage.NewPage == PageType.PlayPage)
                    {
                        this.SlidePanel.Visibility = Visibility.Collapsed;
                        this.AttributePanel.Visibility = Visibility.Collapsed;
                        // Hidden rather than Collapsed keeps the top panel's layout space, which
                        // the negative margin below then covers.
                        this.TopPanel.Visibility = Visibility.Hidden;
                        this.EditorBackBack.Background = (Brush)new BrushConverter().ConvertFromString("#000");
                        // The negative top margin lets the editor grow upward into the space left
                        // by the hidden top panel during play.
                        this.EditorBack.Margin = new Thickness(-1, -93, -1, -1);
                        this.PlayLesson.Visibility = Visibility.Visible;
                    }
                }
            });
            this.Unloaded += (a, b) =>
            {
                MessengerHelper.UnRegister(this);
            };
        }

        private void EditorBack_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sizes are cut down to whole pixels before they are sent as the slider size limit.
            MessengerHelper.Send(MessageType.SliderSizeChangeLimit, new int[] { (int)this.EditorBack.ActualWidth, (int)this.EditorBack.ActualHeight });
        }

        private void EditorBack_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var focusedElement = Keyboard.FocusedElement;
            if (focusedElement != null)
            {
                TextBox textBox;
                // Wheel input is left alone while a text box has focus, so scrolling inside text
                // does not change pages.
                if ((textBox = focusedElement as TextBox) != null)
                {
                    if (textBox.IsFocused)
                        return;
                }

                RichTextBox richTextBox;
                if ((richTextBox = focusedElement as RichTextBox) != null)
                {
                    if (richTextBox.IsFocused)
                        return;
                }
            }

            // Only the left Ctrl key is checked. Wheel up (positive Delta) sends true and wheel
            // down sends false.
            if (Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                MessengerHelper.Send(MessageType.GoNextPrevious, e.Delta > 0);
                e.Handled = true;
            }
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // As a tunnelling Preview handler, this runs for every left press inside the view
            // before any child control handles it.
            MessengerHelper.Send(MessageType.CancelVisualHost);
        }

        //双击小屏幕
        private long lastTopPanelClick = 0L;

        private void TopPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var timestamp = TimeHelper.GetTimeStamp();
            // Two clicks fewer than 300 apart, as measured by TimeHelper.GetTimeStamp, count as a
            // double click. The stored time is then reset, so a third quick click starts a new
            // pair.
            if (timestamp - lastTopPanelClick < 300)
            {
                MessengerHelper.Send(MessageType.SwitchPlayLocationByKey);
                lastTopPanelClick = 0L;
                return;
            }
            else
            {
                lastTopPanelClick = timestamp;
            }
        }

        #region 输入框检验

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (CommonUtils.LimitSpecialCharacter(e.Text))
            {
                var textBox = sender as TextBox;
                // Only * and | are removed from the existing text, and the typed character is
                // blocked by setting Handled.
                var s = textBox.Text.Replace(@"*", "");
                s = s.Replace(@"|", "");
                textBox.Text = s;

                TipManager.Tips("名称不能包含以下字符:\n\\ / : * ? \" < > |");
                e.Handled = true;
            }
        }

        //修改ppt名称时,不能为空
        private string oldPrepareName = null;

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            if (textBox.Text.Trim() == "")
            {
                TipManager.Tips("名称不能为空！");
                // Relies on GotFocus having stored the old name first; a blank name is replaced by
                // that value, trimmed.
                textBox.Text = oldPrepareName.Trim();
                return;
            }
            else
            {
                textBox.Text = textBox.Text.Trim();
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            // Saves the name at focus time so LostFocus can restore it.
            oldPrepareName = textBox.Text;
        }

        #endregion

        //最底层,防止上面遮住
        private void EditorBackBack_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Forwards the click as an editor press with null arguments, so clicks on this
            // background layer also clear the selection and advance playback.
            PrepareEditorView.Instance.EditorGrid_MouseDown(null, null);
            e.Handled = true;
        }
    }
}
