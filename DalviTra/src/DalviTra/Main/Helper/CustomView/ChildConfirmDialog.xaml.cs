/*
 * Code-behind for a confirm dialog control whose visibility follows the IsShow dependency property
 * and whose answer is left in ResultIsOk for the bound owner to read.
 */
using System.Windows;
using System.Windows.Controls;

namespace DalviTra.Main.Helper.CustomView
{
    /// <summary>
    /// ChildConfirmDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ChildConfirmDialog : UserControl
    {
        public ChildConfirmDialog()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty ShowTextProperty = DependencyProperty.Register("ShowText", typeof(string), typeof(ChildConfirmDialog), new PropertyMetadata(""));
        public string ShowText { get { return (string)GetValue(ShowTextProperty); } set { SetValue(ShowTextProperty, value); } }

        /// <summary>
        /// The coerce callback does the work: each time IsShow is set, it updates Visibility and
        /// sets ResultIsOk to false, so every show starts with a negative answer. A base value that
        /// is not a bool coerces to false.
        /// </summary>
        public static readonly DependencyProperty IsShowProperty = DependencyProperty.Register("IsShow", typeof(bool), typeof(ChildConfirmDialog), new PropertyMetadata(false, null, (DependencyObject d, object baseValue) =>
        {
            if (d is ChildConfirmDialog dialog && baseValue is bool isShow)
            {
                dialog.Visibility = isShow ? Visibility.Visible : Visibility.Collapsed;
                dialog.ResultIsOk = false;
                return isShow;
            }
            return false;
        }));
        public bool IsShow { get { return (bool)GetValue(IsShowProperty); } set { SetValue(IsShowProperty, value); } }

        /// <summary>
        /// Null until the dialog is first shown or answered.
        /// </summary>
        public static readonly DependencyProperty ResultIsOkProperty = DependencyProperty.Register("ResultIsOk", typeof(bool?), typeof(ChildConfirmDialog), new PropertyMetadata(null));
        public bool? ResultIsOk { get { return (bool?)GetValue(ResultIsOkProperty); } set { SetValue(ResultIsOkProperty, value); } }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hiding through IsShow runs the coerce callback, which also sets ResultIsOk to false.
            IsShow = false;
            Visibility = Visibility.Collapsed;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel records false and then hides the dialog through the close handler.
            ResultIsOk = false;
            btnClose_Click(sender, e);
        }

        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Confirm records true but does not hide the dialog.
            ResultIsOk = true;
        }
    }
}
