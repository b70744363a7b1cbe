using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// RightAttributeView.xaml 的交互逻辑：右侧属性栏，AttributeListVM 决定显示哪些属性编辑器
    /// </summary>
    public partial class RightAttributeView : UserControl
    {
        public RightAttributeView()
        {
            InitializeComponent();
        }

        //改了飞入（Tag 为 true）或飞出的方向
        private void Direction_DropDownClosed(object sender, System.EventArgs e)
        {
            AnimateEditorVM.Instance.DirectChange.Execute((sender as FrameworkElement).Tag);
        }

        //改了飞入（Tag 为 0）、抖动（1）或飞出（2）的时长、延迟
        private void Time_LostFocus(object sender, RoutedEventArgs e)
        {
            AnimateEditorVM.Instance.TimeChange.Execute((sender as FrameworkElement).Tag);
        }

    }
}
