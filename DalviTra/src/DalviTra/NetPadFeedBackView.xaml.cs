/*
 * Shows feedback bound to the shared NetPadFeedBackViewModel instance; the close button hides the
 * control with Visibility.Hidden, so it keeps its layout space.
 */
using DalviTra.Main.Application.Prepare.ViewModel.Shapes.Detail.SubViewModel;
using System.Windows;
using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// NetPadFeedBackView.xaml 的交互逻辑
    /// </summary>
    public partial class NetPadFeedBackView : UserControl
    {
        public NetPadFeedBackView()
        {
            InitializeComponent();
            this.DataContext = NetPadFeedBackViewModel.Instance;
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Hidden;
        }
    }
}
