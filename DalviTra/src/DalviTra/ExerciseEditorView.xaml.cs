using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ExerciseEditorView.xaml 的交互逻辑：习题的属性编辑，创建 ExerciseEditorVM
    /// </summary>
    public partial class ExerciseEditorView : UserControl
    {
        public ExerciseEditorView()
        {
            InitializeComponent();
        }
    }
}
