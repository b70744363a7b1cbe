using GalaSoft.MvvmLight.Command;
using System;

namespace DalviTra
{
    /// <summary>
    /// 盖在当前界面上的登录框（登录过期时 HttpHelper 打开，登录后重发请求）
    /// </summary>
    public class CoverLoginDialogVM : BaseVM
    {
        CoverLoginDialogView view;
        Action<bool> finishAction;

        bool ifShow;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IfShow
        {
            get { return ifShow; }
            set { ifShow = value; RaisePropertyChanged("IfShow"); }
        }

        RelayCommand closeCommand;
        /// <summary>
        /// 关闭（不登录）
        /// </summary>
        public RelayCommand CloseCommand
        {
            get { return closeCommand ?? (closeCommand = new RelayCommand(() => Finish(false))); }
        }

        /// <summary>
        /// 显示登录框，登录成功或关闭后回调（登录页面只有输入账号密码一页）
        /// </summary>
        public void Show(LoginPages page, Action<bool> finish)
        {
            if (view == null)
            {
                view = new CoverLoginDialogView { DataContext = this };
                MainWindow.Instance.ContentGrid.Children.Add(view);
            }
            //已经打开时，登录后每个等待的请求都回调
            finishAction += finish;
            if (!IfShow)
            {
                LoginVM.Instance.ErrorText = null;
                IfShow = true;
            }
        }

        /// <summary>
        /// 关闭登录框并回调是否登录成功
        /// </summary>
        public void Finish(bool success)
        {
            IfShow = false;
            Action<bool> action = finishAction;
            finishAction = null;
            action?.Invoke(success);
        }
    }
}
