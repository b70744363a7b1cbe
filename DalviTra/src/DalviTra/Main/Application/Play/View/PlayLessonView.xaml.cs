using System.Windows;
using System.Windows.Controls;

namespace DalviTra.Main.Application.Play.View
{
    /// <summary>
    /// PlayLessonView.xaml 的交互逻辑：盖在上课页面上的工具层
    /// </summary>
    public partial class PlayLessonView : UserControl
    {
        /// <summary>
        /// 上课页面内容区的大小，工具窗在其中居中
        /// </summary>
        public static Size ContentSize { get; private set; }

        public PlayLessonView()
        {
            InitializeComponent();
        }

        private void PlayLessonView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ContentSize = e.NewSize;
        }
    }
}
