using System.Collections.Generic;

namespace DalviTra
{
    /// <summary>
    /// 课件更新（下载最新资源）时的加载框，带进度（DialogLayerView 显示）
    /// </summary>
    public class LoadingDialogVM : BaseVM
    {
        /// <summary>
        /// 更新完成后要做的事
        /// </summary>
        public enum LoadingType
        {
            Inport,
            Open,
            Copy,
            Export
        }

        static readonly Dictionary<LoadingType, string> TEXTS = new Dictionary<LoadingType, string>()
        {
            { LoadingType.Inport, "课件导入中..." },
            { LoadingType.Open, "课件打开中..." },
            { LoadingType.Copy, "课件复制中..." },
            { LoadingType.Export, "课件导出中..." }
        };

        public static LoadingDialogVM Instance = new LoadingDialogVM();

        public void Start(LoadingType type)
        {
            DialogLayerView.Attach();
            Text = TEXTS[type];
            ProgressValue = 0;
            IsShow = true;
        }

        public void Hide()
        {
            IsShow = false;
        }

        /// <summary>
        /// 进度（0-100）
        /// </summary>
        public void Progress(int progress)
        {
            ProgressValue = progress;
        }

        string text;
        public string Text
        {
            get { return text; }
            set { text = value; RaisePropertyChanged("Text"); }
        }

        int progressValue;
        public int ProgressValue
        {
            get { return progressValue; }
            set { progressValue = value; RaisePropertyChanged("ProgressValue"); }
        }

        bool isShow;
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }
    }
}
