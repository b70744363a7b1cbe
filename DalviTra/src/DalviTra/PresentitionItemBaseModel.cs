namespace DalviTra
{
    /// <summary>
    /// 课件列表的一项：课件和课件组共用的显示状态
    /// </summary>
    public class PresentitionItemBaseModel : BaseModel
    {
        /// <summary>
        /// 是否为课件组
        /// </summary>
        public virtual bool IfGroup
        {
            get { return false; }
        }

        /// <summary>
        /// 是否有修改未同步到网络
        /// </summary>
        public virtual bool IsNeedSync
        {
            get { return false; }
        }

        /// <summary>
        /// 显示的名称，重命名时编辑的也是它
        /// </summary>
        public virtual string NameText { get; set; }

        /// <summary>
        /// 显示的更新时间
        /// </summary>
        public virtual string TimeText
        {
            get { return string.Empty; }
        }

        private bool isNew;

        /// <summary>
        /// 是否在编辑名称（新建或重命名）
        /// </summary>
        public bool IsNew
        {
            set { isNew = value; RaisePropertyChanged("IsNew"); }
            get { return isNew; }
        }

        private bool isSelect;

        /// <summary>
        /// 多选时是否勾选
        /// </summary>
        public bool IsSelect
        {
            set { isSelect = value; RaisePropertyChanged("IsSelect"); }
            get { return isSelect; }
        }

        private bool isShowMorePopup;

        /// <summary>
        /// 是否显示“更多”弹出菜单
        /// </summary>
        public bool IsShowMorePopup
        {
            set { isShowMorePopup = value; RaisePropertyChanged("IsShowMorePopup"); }
            get { return isShowMorePopup; }
        }

        private bool playSyncIcon;

        /// <summary>
        /// 是否播放同步中的图标
        /// </summary>
        public bool PlaySyncIcon
        {
            set { playSyncIcon = value; RaisePropertyChanged("PlaySyncIcon"); }
            get { return playSyncIcon; }
        }

        private bool isSyncSucceed = true;

        /// <summary>
        /// 上次同步是否成功
        /// </summary>
        public bool IsSyncSucceed
        {
            set { isSyncSucceed = value; RaisePropertyChanged("IsSyncSucceed"); }
            get { return isSyncSucceed; }
        }
    }
}
