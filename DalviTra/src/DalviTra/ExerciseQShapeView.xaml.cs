using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ExerciseQShapeView.xaml 的交互逻辑：习题Q化的视图
    /// </summary>
    public partial class ExerciseQShapeView : UserControl
    {
        public ExerciseQShapeView()
        {
            InitializeComponent();
        }
    }
}
