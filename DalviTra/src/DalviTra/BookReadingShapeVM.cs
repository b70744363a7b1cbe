using DalviTra.BookReading;

namespace DalviTra
{
    /// <summary>
    /// 绘本形状：封面、阅读页和目录由 ReadPageVM 显示
    /// </summary>
    public class BookReadingShapeVM : ShapeBaseVM
    {
        /// <summary>
        /// 最近装载的绘本形状
        /// </summary>
        public static BookReadingShapeVM Instance;

        public BookReadingShapeVM()
        {
            Instance = this;
            ReadPage = new ReadPageVM(this);
        }

        /// <summary>
        /// 绘本数据
        /// </summary>
        public BookReadingExtStyle BookReadingData
        {
            get { return Shape?.extensionStyle as BookReadingExtStyle; }
        }

        /// <summary>
        /// 阅读页
        /// </summary>
        public ReadPageVM ReadPage { get; private set; }

        private bool isShowDirectory;
        /// <summary>
        /// 是否显示目录
        /// </summary>
        public bool IsShowDirectory
        {
            get { return isShowDirectory; }
            set { Set(ref isShowDirectory, value); }
        }

        private bool isShowDirectoryBtn;
        /// <summary>
        /// 是否显示目录按钮（有章节时显示）
        /// </summary>
        public bool IsShowDirectoryBtn
        {
            get { return isShowDirectoryBtn; }
            set { Set(ref isShowDirectoryBtn, value); }
        }

        private double zoomValue = 1;
        /// <summary>
        /// 文字的缩放
        /// </summary>
        public double ZoomValue
        {
            get { return zoomValue; }
            set { Set(ref zoomValue, value); }
        }

        public override void OnDataLoaded()
        {
            base.OnDataLoaded();
            Instance = this;
            RaisePropertyChanged("BookReadingData");
            IsShowDirectoryBtn = BookReadingData?.chapters != null && BookReadingData.chapters.Count > 0;
            ReadPage.LoadData();
        }

        public override void OnUnUsed()
        {
            base.OnUnUsed();
            ReadPage.OnUnloaded();
        }
    }
}
