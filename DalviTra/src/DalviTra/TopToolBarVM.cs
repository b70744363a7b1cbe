using GalaSoft.MvvmLight.Command;

namespace DalviTra
{
    /// <summary>
    /// 编辑界面顶部工具条：撤销、恢复、插入文本框、媒体和表格、关闭
    /// </summary>
    public class TopToolBarVM : BaseVM
    {
        public static TopToolBarVM Instance = new TopToolBarVM();

        /// <summary>
        /// 能否撤销
        /// </summary>
        public bool IfCanBack { get { return ActionManager.CanBack(); } }

        /// <summary>
        /// 能否恢复
        /// </summary>
        public bool IfCanForward { get { return ActionManager.CanForward(); } }

        /// <summary>
        /// 操作记录变化后刷新撤销、恢复按钮
        /// </summary>
        public void ResetBackAndForwardButton()
        {
            RaisePropertyChanged("IfCanBack");
            RaisePropertyChanged("IfCanForward");
        }

        RelayCommand backClick;
        /// <summary>
        /// 撤销
        /// </summary>
        public RelayCommand BackClick
        {
            get { return backClick ?? (backClick = new RelayCommand(ActionManager.BackAction)); }
        }

        RelayCommand forwardClick;
        /// <summary>
        /// 恢复
        /// </summary>
        public RelayCommand ForwardClick
        {
            get { return forwardClick ?? (forwardClick = new RelayCommand(ActionManager.ForwardAction)); }
        }

        RelayCommand addTextClick;
        /// <summary>
        /// 插入文本框
        /// </summary>
        public RelayCommand AddTextClick
        {
            get { return addTextClick ?? (addTextClick = new RelayCommand(() => PrepareEditorVM.Instance.AddNewShape(ShapeFactory.BlankTextShape()))); }
        }

        RelayCommand addFourLineClick;
        /// <summary>
        /// 插入四线三格
        /// </summary>
        public RelayCommand AddFourLineClick
        {
            get { return addFourLineClick ?? (addFourLineClick = new RelayCommand(() => PrepareEditorVM.Instance.AddNewShape(ShapeFactory.BlankFourLineShape()))); }
        }

        RelayCommand addChineseCharacterClick;
        /// <summary>
        /// 插入拼音汉字
        /// </summary>
        public RelayCommand AddChineseCharacterClick
        {
            get { return addChineseCharacterClick ?? (addChineseCharacterClick = new RelayCommand(() => PrepareEditorVM.Instance.AddNewShape(ShapeFactory.GetChineseCharacterShape()))); }
        }

        RelayCommand addResourceClick;
        /// <summary>
        /// 插入本地图片、动图、音频、视频
        /// </summary>
        public RelayCommand AddResourceClick
        {
            get { return addResourceClick ?? (addResourceClick = new RelayCommand(AddOutsideResourceManager.Open)); }
        }

        RelayCommand addTableClick;
        /// <summary>
        /// 插入表格
        /// </summary>
        public RelayCommand AddTableClick
        {
            get { return addTableClick ?? (addTableClick = new RelayCommand(() => PrepareEditorVM.Instance.AddNewShape(ShapeFactory.GridTableShape(3, 3)))); }
        }

        RelayCommand addNetPadClick;
        /// <summary>
        /// 插入画板：打开画板资源窗口
        /// </summary>
        public RelayCommand AddNetPadClick
        {
            get { return addNetPadClick ?? (addNetPadClick = new RelayCommand(() => NetPadResourceDialogVM.Instance.Show())); }
        }

        RelayCommand addBookClick;
        /// <summary>
        /// 插入教材资源：打开书本资源对话框
        /// </summary>
        public RelayCommand AddBookClick
        {
            get { return addBookClick ?? (addBookClick = new RelayCommand(() => Send((ushort)ExerciseQuestionEvents.ShowBook))); }
        }

        RelayCommand closeClick;
        /// <summary>
        /// 关闭课件，返回
        /// </summary>
        public RelayCommand CloseClick
        {
            get { return closeClick ?? (closeClick = new RelayCommand(() => Send(MsgID.PageClose))); }
        }
    }
}
