namespace DalviTra
{
    /// <summary>
    /// 主窗口的viewmodel：当前页面、提示、加载和进度
    /// </summary>
    public class MainWindowVM : BaseVM
    {
        public static MainWindowVM Instance;

        public MainWindowVM()
        {
            Instance = this;
        }

        PageType currentPage = PageType.LoginPage;
        /// <summary>
        /// 当前页面，切换时通知各界面
        /// </summary>
        public PageType CurrentPage
        {
            get { return currentPage; }
            set
            {
                var message = new PageChangeMessage { OldPage = currentPage, NewPage = value };
                currentPage = value;
                RaisePropertyChanged("CurrentPage");
                Send(MsgID.ChangePage, message);
            }
        }

        string tipText;
        /// <summary>
        /// 提示文字，为空时不显示
        /// </summary>
        public string TipText
        {
            get { return tipText; }
            set { tipText = value; RaisePropertyChanged("TipText"); }
        }

        string loadingText;
        /// <summary>
        /// 加载中的文字，为空时不显示
        /// </summary>
        public string LoadingText
        {
            get { return loadingText; }
            set { loadingText = value; RaisePropertyChanged("LoadingText"); }
        }

        bool ifCanCancelLoading;
        /// <summary>
        /// 加载框是否可以关闭
        /// </summary>
        public bool IfCanCancelLoading
        {
            get { return ifCanCancelLoading; }
            set { ifCanCancelLoading = value; RaisePropertyChanged("IfCanCancelLoading"); }
        }

        int progress = 100;
        /// <summary>
        /// 进度（0-100），100时不显示
        /// </summary>
        public int Progress
        {
            get { return progress; }
            set { progress = value; RaisePropertyChanged("Progress"); RaisePropertyChanged("IfShowProgress"); }
        }

        public bool IfShowProgress { get { return progress < 100; } }

        /// <summary>
        /// 显示进度（PPT导入），100结束
        /// </summary>
        public void ShowProgress(int value)
        {
            Progress = value;
        }
    }
}
