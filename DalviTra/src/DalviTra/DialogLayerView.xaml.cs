using System.Windows.Controls;

namespace DalviTra
{
    /// <summary>
    /// 各页面共用的对话框层：选择文件夹、确认框、询问框、课件更新的加载框、右键菜单
    /// </summary>
    public partial class DialogLayerView : UserControl
    {
        static DialogLayerView instance;

        public DialogLayerView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 第一次显示对话框时放进主窗口：页面、PPT导入进度和加载框之上，提示之下
        /// </summary>
        public static void Attach()
        {
            if (instance == null)
            {
                instance = new DialogLayerView();
                MainWindow.Instance.ContentGrid.Children.Insert(3, instance);
            }
        }
    }
}
