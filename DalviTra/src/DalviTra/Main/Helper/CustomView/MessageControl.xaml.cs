/*
 * Code-behind for a message banner that hides itself. Setting IsShow to true makes it visible and
 * starts a 2000 ms timer. The first tick stops the timer, clears MessageText and sets IsShow back
 * to false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DalviTra.Main.Helper.CustomView
{
    /// <summary>
    /// MessageControl.xaml 的交互逻辑
    /// </summary>
    public partial class MessageControl : UserControl
    {
        public MessageControl()
        {
            InitializeComponent();

            twinkleTimer.Tick += TwinkleTimer_Tick;
            twinkleTimer.Interval = new TimeSpan(0, 0, 0, 0, 2000);
        }

        /// <summary>
        /// Each control has its own timer, started and stopped only by the IsShow coerce callback
        /// and the tick handler.
        /// </summary>
        private readonly DispatcherTimer twinkleTimer = new DispatcherTimer();

        private void TwinkleTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each show last for a single tick; clearing IsShow then
            // collapses the banner through the coerce callback.
            twinkleTimer.Stop();
            MessageText = string.Empty;
            IsShow = false;
        }
        public static readonly DependencyProperty MessageTextProperty = DependencyProperty.Register("MessageText", typeof(string), typeof(MessageControl), new PropertyMetadata("", null));
        public string MessageText
        {
            get { return (string)GetValue(MessageTextProperty); }
            set { SetValue(MessageTextProperty, value); }
        }

        public static readonly DependencyProperty IsShowProperty =
            DependencyProperty.Register("IsShow", typeof(bool), typeof(MessageControl), new PropertyMetadata(false, null, (DependencyObject sender, object baseValue) =>
        {
            // The coerce callback keeps Visibility and the timer in step with the value; a base
            // value that is not a bool coerces to false.
            if (sender is MessageControl control && baseValue is bool isShow)
            {
                control.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                if (isShow) { control.twinkleTimer.Start(); }
                else { control.twinkleTimer.Stop(); }
                return isShow;
            }
            return false;
        }));
        public bool IsShow
        {
            get { return (bool)GetValue(IsShowProperty); }
            set { SetValue(IsShowProperty, value); }
        }
    }
}
