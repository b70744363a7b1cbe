using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DalviTra
{
    /// <summary>
    /// 画板素材对话框：我的画板、分类、翻页、插入、删除、新建
    /// </summary>
    public partial class NetPadResourceDialogView : UserControl
    {
        private readonly NetPadResourceDialogVM vm;

        public NetPadResourceDialogView()
        {
            InitializeComponent();
            DataContext = vm = new NetPadResourceDialogVM();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            vm.IsShow = Visibility.Collapsed;
        }

        private void TreeItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            vm.ClickTreeItemCommand.Execute((sender as FrameworkElement).DataContext);
        }

        private void NetPadItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            vm.SingleClickCommand.Execute(null);
        }

        private void PrevPage_Click(object sender, RoutedEventArgs e)
        {
            if (vm.PageNo > 1)
            {
                vm.PageNo--;
            }
        }

        private void NextPage_Click(object sender, RoutedEventArgs e)
        {
            if (vm.PageNo < vm.TotalPage)
            {
                vm.PageNo++;
            }
        }

        /// <summary>
        /// 确认删除：DeleteIsOk 变为 true 时删除，先复位，上次确认过也能再次删除
        /// </summary>
        private void DeleteOk_Click(object sender, RoutedEventArgs e)
        {
            vm.DeleteIsOk = false;
            vm.DeleteIsOk = true;
        }

        private void DeleteCancel_Click(object sender, RoutedEventArgs e)
        {
            vm.DeleteIsOk = false;
            vm.DeleteIsShow = false;
        }
    }
}
