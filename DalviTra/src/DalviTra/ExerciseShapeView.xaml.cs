using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// ExerciseShapeView.xaml 的交互逻辑：作业习题原版的视图
    /// </summary>
    public partial class ExerciseShapeView : UserControl
    {
        public ExerciseShapeView()
        {
            InitializeComponent();
        }
    }
}
