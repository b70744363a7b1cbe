using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ReadingEditorView.xaml 的交互逻辑：点读的属性编辑，创建 ReadingEditorVM
    /// </summary>
    public partial class ReadingEditorView : UserControl
    {
        public ReadingEditorView()
        {
            InitializeComponent();
        }
    }
}
