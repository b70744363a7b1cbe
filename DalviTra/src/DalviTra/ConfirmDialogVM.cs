using GalaSoft.MvvmLight.Command;
using System;

namespace DalviTra
{
    /// <summary>
    /// 确认框：确定或取消，回调时带回调用方（DialogLayerView 显示）
    /// </summary>
    public class ConfirmDialogVM : BaseVM
    {
        public static ConfirmDialogVM Instance = new ConfirmDialogVM();

        object sender;
        Action<object, bool> callBack;

        /// <summary>
        /// 显示确认框
        /// </summary>
        /// <param name="sender">调用方，原样交给回调</param>
        /// <param name="content">提示文字</param>
        /// <param name="callBack">回调：调用方，是否确定</param>
        public void Show(object sender, string content, Action<object, bool> callBack)
        {
            DialogLayerView.Attach();
            this.sender = sender;
            this.callBack = callBack;
            Content = content;
            IsShow = true;
        }

        void Close(bool result)
        {
            var action = callBack;
            callBack = null;
            IsShow = false;
            action?.Invoke(sender, result);
        }

        string content;
        public string Content
        {
            get { return content; }
            set { content = value; RaisePropertyChanged("Content"); }
        }

        bool isShow;
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }

        RelayCommand okCommand;
        public RelayCommand OkCommand
        {
            get { return okCommand ?? (okCommand = new RelayCommand(() => Close(true))); }
        }

        RelayCommand cancelCommand;
        public RelayCommand CancelCommand
        {
            get { return cancelCommand ?? (cancelCommand = new RelayCommand(() => Close(false))); }
        }
    }
}
