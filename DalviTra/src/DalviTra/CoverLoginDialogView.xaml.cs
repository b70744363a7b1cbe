using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// CoverLoginDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class CoverLoginDialogView : UserControl
    {
        public CoverLoginDialogView()
        {
            InitializeComponent();
        }
    }
}
