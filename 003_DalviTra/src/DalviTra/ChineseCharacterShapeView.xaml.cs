using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ChineseCharacterShapeView.xaml 的交互逻辑：拼音汉字形状的视图
    /// </summary>
    public partial class ChineseCharacterShapeView : UserControl
    {
        public ChineseCharacterShapeView()
        {
            InitializeComponent();
        }
    }
}
