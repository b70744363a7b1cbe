using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;

namespace DalviTra
{
    /// <summary>
    /// 询问框：一段文字和两个或三个按钮，点击后回调 ClickResult（DialogLayerView 显示）
    /// </summary>
    public class DialogManager : ObservableObject
    {
        public static DialogManager Instance = new DialogManager();

        Action<ClickResult> clickAction;

        /// <summary>
        /// 两个按钮：Yes、No
        /// </summary>
        public static void Show(string content, string yesText, string noText, Action<ClickResult> click)
        {
            Show(content, yesText, noText, null, click);
        }

        /// <summary>
        /// 三个按钮：Yes、No、Cancel
        /// </summary>
        public static void Show(string content, string yesText, string noText, string cancelText, Action<ClickResult> click)
        {
            DialogLayerView.Attach();
            Instance.clickAction = click;
            Instance.Content = content;
            Instance.YesText = yesText;
            Instance.NoText = noText;
            Instance.CancelText = cancelText;
            Instance.IsShow = true;
        }

        string content;
        public string Content
        {
            get { return content; }
            set { content = value; RaisePropertyChanged("Content"); }
        }

        string yesText;
        public string YesText
        {
            get { return yesText; }
            set { yesText = value; RaisePropertyChanged("YesText"); }
        }

        string noText;
        public string NoText
        {
            get { return noText; }
            set { noText = value; RaisePropertyChanged("NoText"); }
        }

        string cancelText;
        public string CancelText
        {
            get { return cancelText; }
            set { cancelText = value; RaisePropertyChanged("CancelText"); RaisePropertyChanged("IfHaveCancel"); }
        }

        /// <summary>
        /// 是否有第三个按钮
        /// </summary>
        public bool IfHaveCancel
        {
            get { return !string.IsNullOrEmpty(cancelText); }
        }

        bool isShow;
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }

        RelayCommand<ClickResult> clickCommand;
        public RelayCommand<ClickResult> ClickCommand
        {
            get
            {
                return clickCommand ?? (clickCommand = new RelayCommand<ClickResult>(result =>
                {
                    var action = clickAction;
                    clickAction = null;
                    IsShow = false;
                    action?.Invoke(result);
                }));
            }
        }
    }
}
