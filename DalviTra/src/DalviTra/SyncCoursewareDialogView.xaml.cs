using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// SyncCoursewareDialogView.xaml 的交互逻辑
    /// </summary>
    public partial class SyncCoursewareDialogView : UserControl
    {
        public SyncCoursewareDialogView()
        {
            InitializeComponent();
        }
    }
}
