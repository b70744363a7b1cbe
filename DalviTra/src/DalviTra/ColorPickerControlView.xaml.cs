using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ColorPickerControlView.xaml 的交互逻辑：ColorPickerControlVM 的选颜色弹出框
    /// </summary>
    public partial class ColorPickerControlView : UserControl
    {
        public ColorPickerControlView()
        {
            InitializeComponent();
        }
    }
}
