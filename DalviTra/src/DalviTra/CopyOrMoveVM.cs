using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace DalviTra
{
    /// <summary>
    /// 选择目标文件夹（复制、移动、从回收站还原），确定后回调所选的课件组（DialogLayerView 显示）
    /// </summary>
    public class CopyOrMoveVM : BaseVM
    {
        public enum DialogActionType
        {
            Copy,
            Move,
            UnRecycle
        }

        public static CopyOrMoveVM Instance = new CopyOrMoveVM();

        Action<PresentationGroupDbModel> finish;
        List<int> excludeIds = new List<int>();

        /// <summary>
        /// 显示文件夹选择框
        /// </summary>
        /// <param name="type">复制、移动或还原</param>
        /// <param name="finish">确定后回调目标课件组</param>
        /// <param name="excludeIds">不能作为目标的课件组（如被移动的文件夹自身），也不能进入</param>
        public void Show(DialogActionType type, Action<PresentationGroupDbModel> finish, List<int> excludeIds)
        {
            DialogLayerView.Attach();
            this.finish = finish;
            this.excludeIds = excludeIds ?? new List<int>();
            Title = type == DialogActionType.Copy ? "复制到" : type == DialogActionType.Move ? "移动到" : "还原到";
            CurrentGroup = RootGroup();
            IsShow = true;
        }

        static PresentationGroupDbModel RootGroup()
        {
            return new PresentationGroupDbModel() { id = 0, parent_id = WebConfig.INVALID_INDEX, group_name = "我的课件" };
        }

        string title;
        public string Title
        {
            get { return title; }
            set { title = value; RaisePropertyChanged("Title"); }
        }

        bool isShow;
        public bool IsShow
        {
            get { return isShow; }
            set { isShow = value; RaisePropertyChanged("IsShow"); }
        }

        PresentationGroupDbModel currentGroup;
        /// <summary>
        /// 正在浏览的课件组，列出它的子文件夹
        /// </summary>
        public PresentationGroupDbModel CurrentGroup
        {
            get { return currentGroup; }
            set
            {
                currentGroup = value;
                var list = PresentationDbCommand.QueryPresentationGroupByParentId(currentGroup.id) ?? new List<PresentationGroupDbModel>();
                GroupList = new ObservableCollection<PresentationGroupDbModel>(list.Where(p => !excludeIds.Contains(p.id)));
                RaisePropertyChanged("CurrentGroup");
                RaisePropertyChanged("IsCanBack");
                RaisePropertyChanged("IsCanConfirm");
            }
        }

        ObservableCollection<PresentationGroupDbModel> groupList;
        public ObservableCollection<PresentationGroupDbModel> GroupList
        {
            get { return groupList; }
            set { groupList = value; RaisePropertyChanged("GroupList"); }
        }

        public bool IsCanBack
        {
            get { return currentGroup != null && currentGroup.id != 0; }
        }

        public bool IsCanConfirm
        {
            get { return currentGroup != null && !excludeIds.Contains(currentGroup.id); }
        }

        RelayCommand<PresentationGroupDbModel> openCommand;
        /// <summary>
        /// 进入子文件夹
        /// </summary>
        public RelayCommand<PresentationGroupDbModel> OpenCommand
        {
            get { return openCommand ?? (openCommand = new RelayCommand<PresentationGroupDbModel>(group => CurrentGroup = group)); }
        }

        RelayCommand backCommand;
        /// <summary>
        /// 回到上一级
        /// </summary>
        public RelayCommand BackCommand
        {
            get
            {
                return backCommand ?? (backCommand = new RelayCommand(() =>
                {
                    if (!IsCanBack)
                    {
                        return;
                    }
                    var parent = currentGroup.parent_id > 0 ? PresentationDbCommand.QueryPresentationGroupById(currentGroup.parent_id) : null;
                    CurrentGroup = parent != null && parent.id == currentGroup.parent_id ? parent : RootGroup();
                }));
            }
        }

        RelayCommand confirmCommand;
        public RelayCommand ConfirmCommand
        {
            get
            {
                return confirmCommand ?? (confirmCommand = new RelayCommand(() =>
                {
                    if (!IsCanConfirm)
                    {
                        return;
                    }
                    var action = finish;
                    finish = null;
                    IsShow = false;
                    action?.Invoke(currentGroup);
                }));
            }
        }

        RelayCommand cancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                return cancelCommand ?? (cancelCommand = new RelayCommand(() =>
                {
                    finish = null;
                    IsShow = false;
                }));
            }
        }
    }
}
