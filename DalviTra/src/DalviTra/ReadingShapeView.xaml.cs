using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ReadingShapeView.xaml 的交互逻辑：点读形状的视图
    /// </summary>
    public partial class ReadingShapeView : UserControl
    {
        public ReadingShapeView()
        {
            InitializeComponent();
        }
    }
}
