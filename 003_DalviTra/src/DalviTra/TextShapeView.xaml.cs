using DalviTra.Main.Application.Prepare.ViewModel.Shapes.Detail;
using System.Windows;
using System.Windows.Controls;
namespace DalviTra
{
    /// <summary>
    /// TextShapeView.xaml 的交互逻辑
    /// </summary>
    public partial class TextShapeView : UserControl
    {
        public TextShapeView()
        {
            InitializeComponent();
        }
    }
}
