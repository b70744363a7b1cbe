using GalaSoft.MvvmLight.Command;
using System;

namespace DalviTra
{
    /// <summary>
    /// 关闭课件时课件还在同步到网络的提示框：可以继续等待，或不等同步完成直接返回
    /// </summary>
    public class SyncCoursewareDialogVM : BaseVM
    {
        public static SyncCoursewareDialogVM Instance = new SyncCoursewareDialogVM();

        SyncCoursewareDialogView view;
        Action backAction;

        bool ifShow;
        /// <summary>
        /// 是否显示
        /// </summary>
        public bool IfShow
        {
            get { return ifShow; }
            set { ifShow = value; RaisePropertyChanged("IfShow"); }
        }

        RelayCommand backCommand;
        /// <summary>
        /// 直接返回
        /// </summary>
        public RelayCommand BackCommand
        {
            get
            {
                return backCommand ?? (backCommand = new RelayCommand(() =>
                {
                    Action action = backAction;
                    Hide();
                    action?.Invoke();
                }));
            }
        }

        RelayCommand waitCommand;
        /// <summary>
        /// 继续等待
        /// </summary>
        public RelayCommand WaitCommand
        {
            get { return waitCommand ?? (waitCommand = new RelayCommand(Hide)); }
        }

        /// <summary>
        /// 显示提示框，选择直接返回时执行 back
        /// </summary>
        public void Show(Action back)
        {
            if (view == null)
            {
                view = new SyncCoursewareDialogView { DataContext = this };
                MainWindow.Instance.ContentGrid.Children.Add(view);
            }
            backAction = back;
            IfShow = true;
        }

        public void Hide()
        {
            backAction = null;
            IfShow = false;
        }
    }
}
