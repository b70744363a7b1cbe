using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// GridTableEditorView.xaml 的交互逻辑：表格的属性编辑，创建 GridTableEditorVM
    /// </summary>
    public partial class GridTableEditorView : UserControl
    {
        public GridTableEditorView()
        {
            InitializeComponent();
        }
    }
}
