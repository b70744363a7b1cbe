using System.Windows;

namespace DalviTra.Main.Application.Prepare.ViewModel.Shapes.Detail.SubViewModel
{
    /// <summary>
    /// 画板反馈窗口（NetPadFeedBackView）的VM
    /// </summary>
    public class NetPadFeedBackViewModel : BaseVM
    {
        public static NetPadFeedBackViewModel Instance { get; } = new NetPadFeedBackViewModel();

        private Visibility isShow = Visibility.Hidden;
        /// <summary>
        /// 反馈窗口是否显示（窗口关闭按钮通过双向绑定改回）
        /// </summary>
        public Visibility IsShow
        {
            get { return isShow; }
            set
            {
                isShow = value;
                RaisePropertyChanged("IsShow");
            }
        }

        /// <summary>
        /// 显示或隐藏反馈窗口
        /// </summary>
        /// <param name="ifShow"></param>
        public void SetShow(bool ifShow)
        {
            IsShow = ifShow ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
